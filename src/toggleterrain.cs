/*
 * Switches theTerrain on or off each time PickUpItem runs, then plays pickupSound when one is set.
 * Start locates the player via the CameraControl on the main camera and turns off collision
 * between this collider and the player's capsule.
 */
using UnityEngine;

public class toggleterrain : MonoBehaviour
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

    public GameObject theTerrain;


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


        // The test reads theTerrain's own active flag, so repeated calls alternate off, on, off,
        // whatever state its parents are in.
        if (theTerrain.activeSelf)
        {
            theTerrain.SetActive(false);
        }
        else
        {
            theTerrain.SetActive(true);
        }


        if (pickupSound)
        {
        
            PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
        }

    }

    
}
