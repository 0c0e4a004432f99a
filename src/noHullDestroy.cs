/*
 * Watches the sibling damageSystem and acts once it reports destruction. The player takes damage
 * through FPSPlayer, while other objects explode, are removed, and may pay out credits.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class noHullDestroy : MonoBehaviour 
{
	
	public GameObject explosionPrefab;
	public GameObject playerDeathCam;
	public Canvas restartDemoCanvas;
	private damageSystem damageSystemScript;
	private bool isDestroyed;
	public FPSPlayer FPSPlayerComponent;

	// Use this for initialization
	void Start () 
	{
		damageSystemScript = this.GetComponent<damageSystem> ();
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// LateUpdate runs after every Update, so a hull that hits zero in Update is seen in the
		// same frame.
		isDestroyed = damageSystemScript.isTargetDestroyed ();
	
		if (isDestroyed == true)
		{
			if (this.gameObject.tag == "Player")
			{
				// The flag stays set, so this 200 damage repeats every frame.
				FPSPlayerComponent.ApplyDamage(200, null, false);
			}
			else
			{	
				Instantiate(explosionPrefab, transform.position, Quaternion.identity);
				Destroy (this.gameObject);
				if(gameObject.name.Contains ("AST-"))
				{					
					theCreditScript.theCredits += 10;
					FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);
				}
				// The two name checks are independent, so a name containing both tags earns 20
				// credits.
				if(gameObject.name.Contains ("DRN-"))
				{
					theCreditScript.theCredits += 10;
					FPSPlayerComponent.UpdateThirst(theCreditScript.theCredits);
				}
			}
		}
	}
}
