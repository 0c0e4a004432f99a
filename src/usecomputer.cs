using UnityEngine;

/// <summary>
/// Console that changes the player's credits by creditsToAdd each time it is used.
/// </summary>
public class usecomputer : MonoBehaviour
{
	private GameObject playerObj;
	private Transform myTransform;
	
	[Tooltip("Sound to play when using this item.")]
	public AudioClip pickupSound;				//Sound to play when using this item.
	[Tooltip("Sound to play when item cannot be used.")]
	public AudioClip fullSound;					//Sound to play when item cannot be used.
	public FPSPlayer FPSPlayerComponent;
	public Texture2D weaponPickupReticle;
	
	[Tooltip("True if this item can only be used once.")]
	public bool removeOnUse = true;				//True if this item can only be used once.
	[Tooltip("Amount of credits to add/substract when using this item.")]
	public int creditsToAdd = 10;				//Amount of credits to add/substract when using this item.
	
	void Start ()
	{
		myTransform = transform;
		// Needs Camera.main to carry a CameraControl with playerObj set, and this object needs a
		// Collider. Otherwise Start throws.
		playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;			//Set reference to player object.
		FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();
		Physics.IgnoreCollision(myTransform.GetComponent<Collider>(), FPSPlayerComponent.FPSWalkerComponent.capsule, true);			//Ignore collisions with the player.
	}
	
	public void PickUpItem ()
	{
		// A negative creditsToAdd spends credits. For example, with 30 credits and -10, the result
		// is 20.
		theCreditScript.theCredits = theCreditScript.theCredits + creditsToAdd;
		FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);
		
		FPSPlayerComponent.UpdateThirst(-creditsToAdd);
		
		if (pickupSound)
		{
			PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0F, 1.0F, 1.0F, 500.0f);			//Play pickup sound.
		}
		
		// When false, the console can be used any number of times.
		if (removeOnUse)
		{
			Destroy(gameObject);			//Destroy this object.
		}
	}
	
}
