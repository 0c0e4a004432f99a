/*
 * Sells ship upgrades. PickUpItem checks the shared credit balance and applies the product named
 * by theProduct to theShip's components or to theContainer. It then adds creditsToAdd to the
 * balance, plays a sound and may destroy itself. Start must already have run, because it finds the
 * player through the main camera's CameraControl.
 */
using UnityEngine;

public class shippickup : MonoBehaviour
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
    public string theProduct;
    public GameObject theContainer;

    void Start()
    {
        myTransform = transform;
        // The player comes from the CameraControl on Camera.main, so the main camera must carry
        // that component with playerObj set.
        playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;
        FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();

        //Ignore collision with player.
        Physics.IgnoreCollision(myTransform.GetComponent<Collider>(), FPSPlayerComponent.FPSWalkerComponent.capsule, true);

    }

    public void PickUpItem()
    {


        // A negative creditsToAdd acts as a price. With creditsToAdd = -50 and a balance of 30, 30
        // < 50, so the purchase is refused and fullSound plays.
        if (theCreditScript.theCredits < ((creditsToAdd) * -1))
        {
            PlayAudioAtPos.PlayClipAt(fullSound, myTransform.position, 0.75f,1.0f,1.0f,1.0f,500.0f);
            return; 
        }

        // theProduct must match one of these strings exactly. Any other value applies nothing, but
        // the credits below are still applied.
        switch (theProduct)
        {
            case "shield":

                theShip.GetComponent<damageSystem>().shieldPoints = theShip.GetComponent<damageSystem>().maxShieldPoints;
               

                break;
            case "hull":
                theShip.GetComponent<damageSystem>().hullPoints = theShip.GetComponent<damageSystem>().maxHullPoints;
                     break;
            case "minigun":
                theShip.GetComponent<fireMinigun>().bulletAmmo =  theShip.GetComponent<fireMinigun>().bulletAmmo + 1000;
                
                break;
            case "engine":

                theShip.GetComponent<engineForce>().maxSpeed = theShip.GetComponent<engineForce>().maxSpeed + 2.0f;

                break;
            case "container":

                theContainer.SetActive(true); 

                break;
        }
                

        // The new balance, not the change, is what gets passed to the player's UpdateThirst.
        theCreditScript.theCredits = theCreditScript.theCredits + creditsToAdd;
        FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);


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
