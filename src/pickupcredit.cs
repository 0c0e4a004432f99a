/*
 * Credit pickup: adds creditsToAdd to the static credit counter, passes values to the player's
 * thirst update, plays a sound and removes itself. PickUpItem relies on Start having found the
 * player through the main camera.
 */
using UnityEngine;
using System;

public class pickupcredit : MonoBehaviour {
	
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
	public int creditsToAdd = 5;
	
	
	void Start(){
		myTransform = transform;
		playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;
		FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();
		Physics.IgnoreCollision(myTransform.GetComponent<Collider>(), FPSPlayerComponent.FPSWalkerComponent.capsule, true);
	}
	
	public void PickUpItem(){
		theCreditScript.theCredits += creditsToAdd;
		// Passes the new credit total, then subtracts creditsToAdd. With 20 credits and
		// creditsToAdd 5, the two calls receive 25 and -5.
		FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);
		FPSPlayerComponent.UpdateThirst(-creditsToAdd);
		if(pickupSound)
			PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0f, 1.0f, 1.0f, 500.0f);
		if(removeOnUse)
			UnityEngine.Object.Destroy(gameObject);
	}
	
}
