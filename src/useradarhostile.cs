/*
 * Acts only while rotateradarhostile is spinning, with DegreesPerSecond.y above 0. In that case it
 * adds creditsToAdd to the balance, calls UpdateThirst with the balance and then a capped
 * deduction, stops the radar, plays pickupSound and may destroy itself. While the radar is
 * stopped, it plays fullSound.
 */
using UnityEngine;

public class useradarhostile : MonoBehaviour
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

    public GameObject theRadar;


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


        if (theRadar.GetComponent<rotateradarhostile>().DegreesPerSecond.y >0f)
        {

            theCreditScript.theCredits = theCreditScript.theCredits + creditsToAdd;
            FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);

            // With thirstPoints 25 and creditsToAdd 10, 25-10 = 15 > 0, so the full
            // UpdateThirst(-10) is used. Had thirstPoints been 8, UpdateThirst(-8) would be called
            // instead.
            if (FPSPlayerComponent.thirstPoints - creditsToAdd > 0.0f)
            {
                FPSPlayerComponent.UpdateThirst(-creditsToAdd);
            }
            else
            {
                FPSPlayerComponent.UpdateThirst(-FPSPlayerComponent.thirstPoints);
            }

            // Setting y to 0 stops the rotation. rotateradarhostile then has a 1-in-1000 chance
            // per frame of setting it back to 10, about every 17 seconds at 60 fps.
            theRadar.GetComponent<rotateradarhostile>().DegreesPerSecond.y = 0.0f;

            if (pickupSound)
            {
                PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
            }

            if (removeOnUse)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if (fullSound)
            {
                PlayAudioAtPos.PlayClipAt(fullSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
            }
        }
    }
}
