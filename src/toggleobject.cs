/*
 * Flips theObject between active and inactive on each PickUpItem call, then plays pickupSound if
 * one is assigned. Start finds the player through the main camera's CameraControl and disables
 * physics collision between this collider and the player's capsule, so Start must run first.
 */
using UnityEngine;

public class toggleobject : MonoBehaviour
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

    public GameObject theObject;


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


        // activeSelf is the object's own flag, not whether a parent hides it, so the flip follows
        // that flag even while an inactive parent keeps the object hidden.
        if (theObject.activeSelf)
        {
            theObject.SetActive(false);
        }
        else
        {
            theObject.SetActive(true);
        }


        if (pickupSound)
        {
        
            PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
        }

    }

   
}
