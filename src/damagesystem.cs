/*
 * Tracks shield and hull points for one object: shields regenerate over time, hits drain shields
 * before hull, and a destroyed flag is raised once hull reaches zero and is never cleared.
 */
using UnityEngine;
using UnityEngine.UI;


public class damageSystem : MonoBehaviour {

	public float hullPoints = 500.0f;
	public float shieldPoints = 500.0f;
	public float maxHullPoints;
	public float maxShieldPoints;
	public float shieldRechargeRate = 10.0f;
	private bool targetDestroyed;
	
	
	// Use this for initialization
	void Awake ()
	{
		targetDestroyed = false;
		maxHullPoints = hullPoints;
		maxShieldPoints = shieldPoints;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (shieldPoints < maxShieldPoints)
		{
			shieldPoints += shieldRechargeRate * Time.deltaTime;	
		}
		if (hullPoints <= 0)
		{
			targetDestroyed = true;
		}		
	}
	
	public void applyDamage (float shieldDamage, float hullDamage)
	{
		if (shieldPoints > 0)
		{
			shieldPoints -= shieldDamage;
		}
		// Shields take a hit first: shield 10 hit for 15 drops to -5, is clamped to 0, and the
		// hull then takes the full hullDamage in that same hit.
		if (shieldPoints <= 0)
		{
			shieldPoints = 0;
			hullPoints -= hullDamage;
			if (hullPoints <= 0)
			{
				targetDestroyed = true;
			}	
		}
	}
	
	public bool isTargetDestroyed()
	{
		return targetDestroyed;
	}
}
