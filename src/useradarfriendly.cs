/*
 * Acts only while the radar's rotateradarfriendly has stopped, with DegreesPerSecond.y at 0. In
 * that case it adds creditsToAdd to the shared balance, reports the balance and then a capped
 * deduction to the player's UpdateThirst, restarts the radar, plays pickupSound and may destroy
 * itself. While the radar is spinning, it plays fullSound instead.
 */
using UnityEngine;

public class useradarfriendly : MonoBehaviour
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


        if (theRadar.GetComponent<rotateradarfriendly>().DegreesPerSecond.y ==0f)
        {

            theCreditScript.theCredits = theCreditScript.theCredits + creditsToAdd;
            FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);

            // The deduction is capped at thirstPoints. With thirstPoints 6 and creditsToAdd 10,
            // 6-10 is not above 0, so UpdateThirst(-6) is called instead of UpdateThirst(-10).
            if (FPSPlayerComponent.thirstPoints - creditsToAdd > 0.0f)
            {
                FPSPlayerComponent.UpdateThirst(-creditsToAdd);
            }
            else
            {
                FPSPlayerComponent.UpdateThirst(-FPSPlayerComponent.thirstPoints);
            }

            // A positive y makes rotateradarfriendly spin again, and its random stop can later
            // make this item usable again if removeOnUse is off.
            theRadar.GetComponent<rotateradarfriendly>().DegreesPerSecond.y = 10.0f;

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
