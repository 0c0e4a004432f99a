/*
 * Removes the missile object a set number of seconds after it starts.
 */
using UnityEngine;
using UnityEngine.UI;


public class destroyMissile : MonoBehaviour {

	public float missileDestructionTime = 20.0f;

	// Use this for initialization
	void Start ()
	{
		Destroy (gameObject, missileDestructionTime);
	
	}
}
