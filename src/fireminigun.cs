/*
 * Drives a mouse-fired minigun that must spin up before firing and that overheats. Update handles
 * barrel spin, fire timing, ammo and heat, while FixedUpdate casts the hit ray under the same
 * trigger, heat, cooldown, ammo and spin checks and applies damage and impact force. Both read
 * shared state, so the two conditions must stay in step.
 */
using UnityEngine;
using UnityEngine.UI;


public class fireMinigun : MonoBehaviour {
	
	public GameObject minigunBarrel;
	public GameObject raycastOrigin;
	public Transform aimTarget;
	public ParticleSystem tracerParticles;
	public GameObject bulletImpact;
	public float shieldDamage = 15.0f;
	public float hullDamage = 15.0f;
	public float fireSpeed = 1.0f;
	public int bulletAmmo = 2000; // 2000
	private float maxHeat = 100.0f;
	private float weaponOverheatTimer = 1.0f;
	private float bulletForce = 150.0f;
	private float waitTillNextFire = 0.0f;
	private float triggerTimer = 0.0f;
	public float heatGenerationAmount = 20.0f;
	private float currentHeat = 0.0f;
	private bool weaponOverheat = false;
	public float weaponHeatLockTime = 0.2f;
	private RaycastHit minigunHit;
	private Ray minigunRay;
	public float heatCooldDownAmount;
	
	private float lastInputValue;
	private float curInputValue;
	private float rotationSpeed;
	
	// Use this for initialization
	void Start ()
	{
		// Tracers and the hit ray are aimed at aimTarget once here. Tracers stay off until a burst
		// fires.
		tracerParticles.transform.LookAt(aimTarget);
		raycastOrigin.transform.LookAt (aimTarget);
		tracerParticles.emissionRate = 0;
	}

	// Update is called once per frame
	void Update ()
	{
		// triggerTimer is the spin-up level, kept between 0 and 10. Firing needs it above 7, which
		// takes about 1.2 seconds from rest at 6 per second.
		triggerTimer = Mathf.Clamp (triggerTimer, 0.0f, 10.0f);
		
		if (Input.GetMouseButton (0) && currentHeat < maxHeat)
		{
			spoolUpMinigun ();
			if (waitTillNextFire <= 0.0f && bulletAmmo > 0 && triggerTimer > 7.0f)
			{
				if (weaponOverheat == false)
				{
					// With fireSpeed 1, the one-second wait gives one burst per second. Each burst
					// uses 4 rounds and adds heatGenerationAmount, so the defaults reach 100 heat
					// after five bursts.
					waitTillNextFire = 1.0f;				
					tracerParticles.emissionRate = 41;
					bulletAmmo -= 4;
					currentHeat += heatGenerationAmount;
					if (currentHeat >= maxHeat)
					{
						weaponOverheat = true;
						weaponOverheatTimer = 1.0f;
					}
				}
				
			}
			
			else if (waitTillNextFire > -1.0f)
			{
				// While the gun cannot fire, the countdown stops at about -1.
				waitTillNextFire -= Time.deltaTime * fireSpeed;
			}
		}		
		else
		{
			tracerParticles.emissionRate = 0;
			spoolDownMinigun();	
			if (weaponOverheat == true)
			{
				// The overheat lock only counts down with the trigger released. At 0.2 per second
				// it lasts 5 seconds.
				weaponOverheatTimer -= Time.deltaTime * weaponHeatLockTime;
				if (weaponOverheatTimer <= 0.0f)
				{
					weaponOverheat = false;
				}	
			}
			
			else if (currentHeat > 0.0f)
			{
				// Heat falls by a fixed amount each frame, not each second, and only once the lock
				// has cleared.
				currentHeat -= heatCooldDownAmount;
			}	
		}
		
	}
	
	void FixedUpdate ()
	{
		minigunRay = new Ray (raycastOrigin.transform.position, raycastOrigin.transform.forward);
		
			if (Input.GetMouseButton (0) && currentHeat < maxHeat && waitTillNextFire <= 0.0f && bulletAmmo > 0 && triggerTimer > 7.0f)
			{
				if (Physics.Raycast (minigunRay, out minigunHit, 10000))
				{
					Instantiate (bulletImpact, minigunHit.point, Quaternion.identity);
					
					if (minigunHit.collider.gameObject.tag == "enemies")
					{
						minigunHit.collider.GetComponent<damageSystem>().applyDamage(shieldDamage, hullDamage);
					}	
				}
				if (minigunHit.rigidbody) 
				{
					// The push follows this object's forward direction, not the ray direction.
					minigunHit.rigidbody.AddForceAtPosition (transform.forward * bulletForce, minigunHit.point);
				}
			}
	}
	
	public void spoolDownMinigun()
	{
		if (triggerTimer > 0.0f)
		{
		triggerTimer -= Time.deltaTime * 3.5f;
		curInputValue = curInputValue * triggerTimer;
		rotationSpeed = Mathf.Lerp(lastInputValue, triggerTimer, (Time.deltaTime));
		lastInputValue = curInputValue;		
		// Barrel spin speed follows triggerTimer, so the barrel slows as the timer runs down at
		// 3.5 per second.
		minigunBarrel.transform.Rotate(0, 0, rotationSpeed * Time.deltaTime * 5000);
		}
	}
	
	public void spoolUpMinigun()
	{
		triggerTimer += Time.deltaTime * 6.0f;
		curInputValue = curInputValue * triggerTimer;
		rotationSpeed = Mathf.Lerp(lastInputValue, triggerTimer, (Time.deltaTime));
		lastInputValue = curInputValue;			
		minigunBarrel.transform.Rotate(0, 0, rotationSpeed * Time.deltaTime * 5000);
	}
	
	public float getCurrentHeat()
	{
		return currentHeat;
	}
}
