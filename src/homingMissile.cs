/*
 * Steers a rigidbody missile at a constant speed. After an arming delay it turns toward its
 * assigned target whenever the target lies within 45 degrees of its nose. On a collision after
 * arming, it explodes, pushing nearby rigidbodies and damaging enemies.
 */
using UnityEngine;
using UnityEngine.UI;


public class homingMissile : MonoBehaviour
{
	
	public GameObject missileExplosionPrefab;
	public GameObject homingTarget;
	public float expForce = 1.0f;
	public float expRadius = 1.0f;
	public float missileSpeed = 400.0f;
	public float homingActivationTimer = 1.0f;
	public float turnSpeed = 5.0f;
	public float shieldDamage = 1500.0f;
	public float hullDamage = 2000.0f;
	
	
	private Rigidbody missileRigidbody;
	Collider missileCollider;
	private bool inFrontOfTarget;
	private float targetAngle;
	
	// Use this for initialization
	void Start ()
	{
		missileRigidbody = GetComponent<Rigidbody>();
		missileCollider = GetComponent<Collider>();
		// Rotation is frozen so collisions cannot spin the missile. Only trackTarget turns it.
		missileRigidbody.freezeRotation = true;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		homingActivationTimer -= Time.deltaTime;
		
		if (homingTarget)
		{
			targetAngle = Vector3.Angle(transform.forward, homingTarget.transform.position - transform.position);
		}
		
		// With no target, the last computed angle is kept, which starts at 0. Homing still needs a
		// target.
		if (targetAngle < 45)
		{
			inFrontOfTarget = true;
		}
		else
		{	
			inFrontOfTarget = false;
		}
		
		if (homingActivationTimer <= 0 && homingTarget && inFrontOfTarget == true)
		{
			trackTarget();
		}
	}
	
	void FixedUpdate ()
	{
		
		// Velocity is reset each physics step, so the missile always flies along its current nose
		// direction.
		missileRigidbody.velocity = transform.forward * missileSpeed;
	}
	
	void OnCollisionEnter ()
	{
		// Collisions during the arming delay, such as with the launcher, are ignored.
		if (homingActivationTimer <= 0)
		{
			gameObject.GetComponent<homingMissile>().enabled = false;
			Instantiate (missileExplosionPrefab, transform.position, Quaternion.identity);
			
			Vector3 explosionPosition = transform.position;
			Collider[] colliders = Physics.OverlapSphere (explosionPosition, expRadius);
			foreach (Collider explosionHit in colliders)
			{
				if (explosionHit && explosionHit.GetComponent<Rigidbody>())
				{
					// The 3.0 upward modifier adds a lift to the impulse.
					explosionHit.GetComponent<Rigidbody>().AddExplosionForce (expForce, explosionPosition, expRadius, 3.0F, ForceMode.Impulse);
				}
				if (explosionHit.gameObject.tag == "enemies")
				{
					explosionHit.GetComponent<damageSystem>().applyDamage (shieldDamage, hullDamage);
				}
			}							
				
			// Removing the rigidbody and collider stops further collisions. The object itself
			// stays in the scene.
			Destroy (missileRigidbody);
			Destroy (missileCollider);
		}
	}
	
	public void setMissileTarget (GameObject missileTarget)
	{
		homingTarget = missileTarget;
	}
	
	void trackTarget ()
	{
		Quaternion targetRotation = Quaternion.LookRotation (homingTarget.transform.position - transform.position);
		// RotateTowards turns the missile by at most turnSpeed degrees per frame, so the turn rate
		// depends on frame rate.
		missileRigidbody.MoveRotation (Quaternion.RotateTowards (transform.rotation, targetRotation, turnSpeed));
	}
}
