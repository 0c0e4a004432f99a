/*
 * Acts as a usable item that sets the hull points of five drones to zero, adds credits to a static
 * counter, updates the player's thirst value and plays a sound. PickUpItem relies on Start having
 * found the player through the main camera and cached the transform.
 */
using UnityEngine;
using System;

public class UseCommandShip : MonoBehaviour {
	
	private GameObject playerObj;
	private Transform myTransform;
	[Tooltip("Sound to play when using this item.")]
	public AudioClip pickupSound;
	[Tooltip("Sound to play when item cannot be used.")]
	public AudioClip fullSound;
	public FPSPlayer FPSPlayerComponent;
	public Texture2D weaponPickupReticle;
	[Tooltip("True if this item can only be used once.")]
	public bool removeOnUse = true;
	[Tooltip("Amount of credits to add/substract when using this item.")]
	public int creditsToAdd = 10;
	public GameObject theDrone1;
	public GameObject theDrone2;
	public GameObject theDrone3;
	public GameObject theDrone4;
	public GameObject theDrone5;
	
	
	void Start(){
		myTransform = transform;
		playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;
		FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();
		// Stops the item's collider from blocking the player's capsule.
		Physics.IgnoreCollision(myTransform.GetComponent<Collider>(), FPSPlayerComponent.FPSWalkerComponent.capsule, true);
	}
	
	public void PickUpItem(){
		theDrone1.GetComponent<damageSystem>().hullPoints = 0.0f;
		theDrone2.GetComponent<damageSystem>().hullPoints = 0.0f;
		theDrone3.GetComponent<damageSystem>().hullPoints = 0.0f;
		theDrone4.GetComponent<damageSystem>().hullPoints = 0.0f;
		theDrone5.GetComponent<damageSystem>().hullPoints = 0.0f;
		theCreditScript.theCredits += creditsToAdd;
		FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);
		// thirstPoints is read after the preceding call. With 6 points and creditsToAdd 10, 6 - 10
		// is not above zero, so -6 is passed instead of -10.
		if((FPSPlayerComponent.thirstPoints - creditsToAdd) > 0.0f)
			FPSPlayerComponent.UpdateThirst(-creditsToAdd);
		else	
			FPSPlayerComponent.UpdateThirst(-FPSPlayerComponent.thirstPoints);
		
		if(pickupSound)
			PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
		if(removeOnUse)
			UnityEngine.Object.Destroy(gameObject);
	}
	
}
