/*
 * Awards 5 credits once: the first time an object named "fa309_hull" or "FPS Player" enters this
 * trigger. It passes the new balance to the player's UpdateThirst and plays theSoundEffect's
 * AudioSource.
 */
using UnityEngine;

public class spaceCollision : MonoBehaviour
{
    public bool hasCollided;
    GameObject playerObj;
    FPSPlayer FPSPlayerComponent;
    public GameObject theSoundEffect; 
	// Use this for initialization
	void Start () {
      hasCollided = false;
        playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;
        FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

   void OnTriggerEnter(Collider other) {
        
          if (hasCollided == false)
          {
              if ((other.name == "fa309_hull")||(other.name=="FPS Player"))
           {


               theCreditScript.theCredits = theCreditScript.theCredits + 5;
               FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);

               // Once hasCollided is true, later entries by either object give nothing.
               hasCollided = true;

           // Clearing loop makes the clip play a single time.
           theSoundEffect.GetComponent<AudioSource>().loop = false;
           theSoundEffect.GetComponent<AudioSource>().Play(); 

  }
          
          }
   }
 }
