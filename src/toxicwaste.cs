/*
 * Grants 5 credits the first time a collider named "usetoxicwaste" enters this trigger, and passes
 * the new balance to the player's UpdateThirst. hasCollided then blocks every later entry.
 */
using UnityEngine;

public class toxicwaste : MonoBehaviour
{

    bool hasCollided;
    GameObject playerObj;
    FPSPlayer FPSPlayerComponent;
    // Use this for initialization
    void Start()
    {
        hasCollided = false;
        // This lookup needs the main camera to carry a CameraControl whose playerObj has an
        // FPSPlayer.
        playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;
        FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (hasCollided == false)
        {
            if (other.name == "usetoxicwaste")
            {
                theCreditScript.theCredits = theCreditScript.theCredits + 5;

                FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);
                hasCollided = true;
            }
        }
    }
}
