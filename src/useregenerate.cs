/*
 * Lets the player spend or gain credits by using an object, then reshuffles a space scene. Start
 * caches the transform and player component that PickUpItem uses, so PickUpItem must run after
 * Start. PickUpItem checks and updates the shared credit balance, plays a sound and calls
 * RegenerateCosmos. RegenerateCosmos rotates lights, picks one dust field or none, and scatters
 * the assigned object groups at random positions.
 */
using UnityEngine;

public class useregenerate : MonoBehaviour
{
	private GameObject playerObj;
	private Transform myTransform;
	
	[Tooltip("Sound to play when using this item.")]
	public AudioClip pickupSound;				//Sound to play when using this item.
	[Tooltip("Sound to play when item cannot be used.")]
	public AudioClip fullSound;					//Sound to play when item cannot be used.
	public FPSPlayer FPSPlayerComponent;
	public Texture2D weaponPickupReticle;
	
	public GameObject[] group_directionallights;
	public GameObject[] group_infinitedust;
	public GameObject[] group_stars;
	public GameObject[] group_flares;
	public GameObject[] group_nebula;
	public GameObject[] group_asteriods;
	public GameObject[] group_planetoids;
	public GameObject[] group_shieldrings;
	public GameObject[] group_radiotowers;
	public GameObject[] group_drones;
	public GameObject[] group_commandships;
	public GameObject[] group_planetoidinfrastructure;
	public GameObject theTerranovus;
	/// <summary>
	/// Scratch values used only inside RegenerateCosmos; nothing reads them between calls.
	/// </summary>
	private int theDustChoice;
	private float theScale;
	
	[Tooltip("True if this item can only be used once.")]
	public bool removeOnUse = true;				//True if this item can only be used once.
	[Tooltip("Amount of credits to add/substract when using this item.")]
	public int creditsToAdd = 10;				//Amount of credits to add/substract when using this item.
	/// <summary>
	/// Edge length of the origin-centred cube most groups are scattered in; 10000 gives coordinates
	/// from -5000 to 5000.
	/// </summary>
	public int theCosmosSize = 10000;
	
	/// <summary>
	/// Needs the main camera to carry CameraControl with a player assigned, and this object to have
	/// a Collider.
	/// </summary>
	void Start ()
	{
		myTransform = transform;
		playerObj = Camera.main.transform.GetComponent<CameraControl>().playerObj;			//Set reference to player object.
		FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();
		Physics.IgnoreCollision(myTransform.GetComponent<Collider>(), FPSPlayerComponent.FPSWalkerComponent.capsule, true);			//Ignore collisions with the player.
	}
	
	public void PickUpItem ()
	{
		// With a negative creditsToAdd this is a price: at -50 and a balance of 30, 30 < 50, so
		// the fail sound plays and nothing changes; with the default 10 it fails only below -10.
		if (theCreditScript.theCredits < creditsToAdd * -1)
		{
			PlayAudioAtPos.PlayClipAt(fullSound, myTransform.position, 0.75f, 1.0F, 1.0F, 1.0F, 500);
			return;
		}
		// theCredits is reached through the type name, so the balance is shared static state; 80
		// with -50 leaves 30.
		theCreditScript.theCredits = theCreditScript.theCredits + creditsToAdd;
		// Passes the new total, not the change.
		FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);
		
		if (pickupSound)
		{
			PlayAudioAtPos.PlayClipAt(pickupSound, myTransform.position, 0.75f, 1.0F, 1.0F, 1.0F, 500.0f);			//Play pickup sound.
		}
		
		RegenerateCosmos();
		
		if (removeOnUse)
		{
			Destroy(gameObject);			//Destroy this object.
		}
	}
	
	/// <summary>
	/// Every array and theTerranovus must be assigned, and group_infinitedust needs at least three
	/// entries.
	/// </summary>
	public void RegenerateCosmos()
	{
		//Randomize all directional lights.
		for (int i = 0; i < group_directionallights.Length; i++)
		{
			// Rotate adds these angles to the current rotation rather than setting an absolute
			// one.
			group_directionallights[i].transform.Rotate(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
		}
		
		// Integer Range excludes the maximum, so this yields -1, 0, 1 or 2 with equal odds; -1
		// hides all three dust objects, any other value shows only that index.
		theDustChoice = Random.Range(-1, 3);
		switch (theDustChoice)
		{
			case -1:
			group_infinitedust[0].SetActive(false);
			group_infinitedust[1].SetActive(false);
			group_infinitedust[2].SetActive(false);
			break;
			case 0:
			group_infinitedust[0].SetActive(true);
			group_infinitedust[1].SetActive(false);
			group_infinitedust[2].SetActive(false);
			break;
			case 1:
			group_infinitedust[0].SetActive(false);
			group_infinitedust[1].SetActive(true);
			group_infinitedust[2].SetActive(false);
			break;
			case 2:
			group_infinitedust[0].SetActive(false);
			group_infinitedust[1].SetActive(false);
			group_infinitedust[2].SetActive(true);
			break;
		}
		
		for (int i = 0; i < group_flares.Length; i++)
		{
			theScale = Random.Range(10.0f, 50.0f);
			// theCosmosSize/2 is integer division: 10000 gives Random.value*10000 - 5000, so each
			// axis lands in [-5000, 5000].
			group_flares[i].transform.position = new Vector3(Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2);
			group_flares[i].transform.localScale = new Vector3(theScale, theScale, theScale);
			// Every flare, star and nebula must carry spaceCollision, whose flag is reset after
			// each move.
			group_flares[i].GetComponent<spaceCollision>().hasCollided = false;
		}
		
		for (int i = 0; i < group_stars.Length; i++)
		{
			theScale = Random.Range(10.0f, 50.0f);
			// Stars use a fixed cube of [-3000, 3000] per axis, independent of theCosmosSize.
			group_stars[i].transform.position = new Vector3(Random.value * 6000.0f - 3000.0f, Random.value * 6000.0f - 3000.0f, Random.value * 6000.0f - 3000.0f);
			group_stars[i].transform.localScale = new Vector3(theScale, theScale, theScale);
			group_stars[i].GetComponent<spaceCollision>().hasCollided = false;
		}
		
		for (int i = 0; i < group_nebula.Length; i++)
		{
			theScale = Random.Range(10.0f, 100.0f);
			// Reading material gives this renderer its own material copy, so the random opaque
			// tint affects only this nebula.
			group_nebula[i].GetComponent<Renderer>().material.SetColor("_Color_Tint", new Color(Random.value, Random.value, Random.value, 1.0f));
			group_nebula[i].transform.position = new Vector3(Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2);
			group_nebula[i].transform.localScale = new Vector3(theScale, theScale, theScale);
			group_nebula[i].GetComponent<spaceCollision>().hasCollided = false;
		}
		
		// The remaining groups are only moved; their scale, rotation and collision flags are left
		// unchanged.
		for (int i = 0; i < group_asteriods.Length; i++)
		{
			group_asteriods[i].transform.position = new Vector3(Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2);
		}
		for (int i = 0; i < group_planetoids.Length; i++)
		{
			group_planetoids[i].transform.position = new Vector3(Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2);
		}
		for (int i = 0; i < group_shieldrings.Length; i++)
		{
			group_shieldrings[i].transform.position = new Vector3(Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2);
		}
		for (int i = 0; i < group_radiotowers.Length; i++)
		{
			group_radiotowers[i].transform.position = new Vector3(Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2);
		}
		for (int i = 0; i < group_drones.Length; i++)
		{
			group_drones[i].transform.position = new Vector3(Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2);
		}
		for (int i = 0; i < group_commandships.Length; i++)
		{
			group_commandships[i].transform.position = new Vector3(Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2, Random.value * theCosmosSize - theCosmosSize/2);
		}
		
		// Hides theTerranovus after every regeneration; nothing here turns it back on.
		theTerranovus.SetActive(false);
	}
	
}
