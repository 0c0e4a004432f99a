/*
 * Sells minigun ammunition. PickUpItem refuses when the shared balance can't cover a negative
 * creditsToAdd. Otherwise it adds 1000 to bulletAmmo on theShip's fireMinigun, applies
 * creditsToAdd to the balance, reports it through UpdateThirst, plays pickupSound and may destroy
 * itself.
 */
using UnityEngine;

public class useshipminigunammo : MonoBehaviour
{
    GameObject playerObj;
    Transform myTransform;

    [Tooltip("Sound to play when using this item.")]
    public AudioClip pickupSound;

    [Tooltip("Sound to play when item cannot be used.")]
    public AudioClip fullSound;
    public FPSPlayer FPSPlayerComponent;

    [Tooltip("True if this item can only be used once.")]
    public bool removeOnUse = true;

    [Tooltip("Amount of credits to add/substract when using this item.")]
    public int creditsToAdd = 10;

    public Texture2D weaponPickupReticle;

    public GameObject theShip;


    void Start()
    {
        myTransform = transform;
        playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;
        FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();

        //Ignore collision with player.
        Physics.IgnoreCollision(myTransform.GetComponent<Collider>(), FPSPlayerComponent.FPSWalkerComponent.capsule, true);

    }

    public void PickUpItem()
    {


        // With creditsToAdd = -20, a balance of 19 is refused because 19 < 20. A balance of 20
        // passes and is left at 0 after the charge.
        if (theCreditScript.theCredits < ((creditsToAdd) * -1))
        {
            PlayAudioAtPos.PlayClipAt(fullSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
            return;
        }

        theShip.GetComponent<fireMinigun>().bulletAmmo = theShip.GetComponent<fireMinigun>().bulletAmmo + 1000;

        theCreditScript.theCredits = theCreditScript.theCredits + creditsToAdd;
        // UpdateThirst receives the full new balance, not the amount just charged.
        FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);


        if (pickupSound)
        {
            PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
        }

        if (removeOnUse)
        {
            // With removeOnUse false, the item stays and can be bought again as long as the
            // credits allow.
            Destroy(gameObject);
        }

    }

    
}
