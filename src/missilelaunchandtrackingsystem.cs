/*
 * Fires homing missiles on right-click, handing each one the target currently chosen by the
 * targetingSystem component on the same object. Launches are limited by ammo and a cooldown.
 */
using UnityEngine;
using UnityEngine.UI;


public class missileLaunchAndTrackingSystem : MonoBehaviour {
	
	public GameObject homingMissilePrefab;
	public Transform launchPoint;
	public float fireSpeed = 1.0f;
	public float velocity = 1.0f;
	public int missileAmmo = 15;
	private float waitTillNextFire = 0.0f;

	private targetingSystem targetSystemScript;
	public GameObject selectedTarget;

	// Use this for initialization
	void Start ()
	{
		targetSystemScript = this.GetComponent<targetingSystem> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		selectedTarget = targetSystemScript.getSelectedTarget ();


		// GetMouseButtonDown fires once per press, and the cooldown lasts 1/fireSpeed seconds.
		// Without a selected target, the missile flies straight.
		if (Input.GetMouseButtonDown (1) && waitTillNextFire <= 0.0f && missileAmmo > 0)
		{
			GameObject spawnedHomingMissile = (GameObject)Instantiate (homingMissilePrefab, launchPoint.position, launchPoint.rotation);
			homingMissile missileComponent = spawnedHomingMissile.GetComponent<homingMissile>();

			if (selectedTarget)
			{
				missileComponent.setMissileTarget(selectedTarget);
			}
			missileAmmo -= 1;
			waitTillNextFire = 1.0f;
		}

		waitTillNextFire -= Time.deltaTime * fireSpeed;
	}
}
