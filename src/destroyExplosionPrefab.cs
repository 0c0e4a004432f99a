using UnityEngine;
using UnityEngine.UI;


public class destroyExplosionPrefab : MonoBehaviour {
	
	// Update is called once per frame
	void Update ()
	{
		// Called every frame; each call schedules removal 20 seconds later.
		Destroy (this.gameObject, 20.0f);
	}
}
