using UnityEngine;
using UnityEngine.UI;


public class destroyBulletImpact : MonoBehaviour {
	
	// Update is called once per frame
	void Update ()
	{
		// Called every frame; each call schedules removal one second later.
		Destroy (this.gameObject, 1.0f);
	}
}
