using UnityEngine;

public class setplanetoid : MonoBehaviour {
	
	public SgtTerrain thePlanetoid;
	public GameObject thePlayer;
	public GameObject theShip;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnTriggerEnter(Collider other){
		
		// Matches by object name, so renaming the player object stops the snapping.
		if(other.name == "FPS Player"){
			// Sets the terrain before enabling, so the component starts with its target.
			thePlayer.GetComponent<SgtSnapToTerrain>().Terrain = thePlanetoid;
			thePlayer.GetComponent<SgtSnapToTerrain>().enabled = true;
		}
	}
}
