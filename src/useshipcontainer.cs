/*
 * Each PickUpItem call shows or hides theTop and plays pickupSound if one is assigned. Start
 * fetches the player through the main camera's CameraControl and disables collision between this
 * collider and the player's capsule.
 */
using UnityEngine;

public class useshipcontainer : MonoBehaviour
{
    GameObject playerObj;
    Transform myTransform;

    [Tooltip("Sound to play when using this item.")]
    public AudioClip pickupSound;

    public FPSPlayer FPSPlayerComponent;

    public Texture2D weaponPickupReticle;

    public GameObject theTop;

    Transform theNewLocation;
    float theX; 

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


        // The check uses theTop's own active flag, so successive calls alternate between hiding
        // and showing it.
        if (theTop.activeSelf)
        {
            theTop.SetActive(false);
        }
        else
        {
            theTop.SetActive(true);
        }


        if (pickupSound)
        {
        
            PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
        }

    }
}
