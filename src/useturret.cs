/*
 * PickUpItem charges or grants creditsToAdd against the static balance in theCreditScript. It then
 * passes the new balance and a deduction capped at thirstPoints to the player's UpdateThirst,
 * plays a sound and may destroy itself. Start must run before any call, because it caches the
 * player and the transform.
 */
using UnityEngine;

public class useturret : MonoBehaviour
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

    public GameObject theTurret;


    void Start()
    {
        myTransform = transform;
        playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;
        // Needs the main camera's CameraControl to expose playerObj, and that object to carry
        // FPSPlayer.
        FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();

        //Ignore collision with player.
        Physics.IgnoreCollision(myTransform.GetComponent<Collider>(), FPSPlayerComponent.FPSWalkerComponent.capsule, true);

    }

    /// <summary>
    /// Applies creditsToAdd; a negative value is a price, refused while the balance can't cover it.
    /// </summary>
    public void PickUpItem()
    {
        // With creditsToAdd = -30, a balance of 40 passes (40 >= 30) and is left at 10, while a
        // balance of 25 is refused.
        if (theCreditScript.theCredits < ((creditsToAdd) * -1))
        {
            if (fullSound)
            {
                PlayAudioAtPos.PlayClipAt(fullSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
            }
            return;
        }

        theCreditScript.theCredits = theCreditScript.theCredits + creditsToAdd;
        FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);

        // When creditsToAdd is negative, this test adds rather than subtracts. With thirstPoints 5
        // and creditsToAdd -30, 5+30 = 35 > 0, so UpdateThirst(30) is called.
        if (FPSPlayerComponent.thirstPoints - creditsToAdd > 0.0f)
        {
            FPSPlayerComponent.UpdateThirst(-creditsToAdd);
        }
        else
        {
            FPSPlayerComponent.UpdateThirst(-FPSPlayerComponent.thirstPoints);
        }


        // The sound plays only after the balance and the thirst updates have been applied.
        if (pickupSound)
        {
            PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
        }

        if (removeOnUse)
        {
            Destroy(gameObject);
        }

    }
}
