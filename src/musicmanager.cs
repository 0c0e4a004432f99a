/*
 * Switches among three music tracks with the left and right arrows and steps their volume with up
 * and down. Switching assumes one track is active: it stops and deactivates that track, then
 * activates and plays its neighbour. With no track active, a press does nothing.
 */
using UnityEngine;

public class musicmanager : MonoBehaviour {
	
	public GameObject theTrack1;
	public GameObject theTrack2;
	public GameObject theTrack3;
	
	// Use this for initialization
	void Start () {
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Input.GetKeyDown("right")){
			// Right cycles 1 to 2 to 3 to 1. The else-if chain moves each press only one step,
			// even though the next track becomes active inside the branch.
			if(theTrack1.activeInHierarchy){
				theTrack1.GetComponent<AudioSource>().Stop();
				theTrack1.SetActive(false);
				theTrack2.SetActive(true);
				theTrack2.GetComponent<AudioSource>().Play();
				
			}
			else if(theTrack2.activeSelf){
				theTrack2.GetComponent<AudioSource>().Stop();
				theTrack2.SetActive(false);
				theTrack3.SetActive(true);
				theTrack3.GetComponent<AudioSource>().Play();
				
			}
				else if(theTrack3.activeSelf){
				theTrack3.GetComponent<AudioSource>().Stop();
				theTrack3.SetActive(false);
				theTrack1.SetActive(true);
				theTrack1.GetComponent<AudioSource>().Play();
				
			}
		}
		
		if(Input.GetKeyDown("left")){
			// Left cycles the other way: 1 to 3, 3 to 2, 2 to 1.
			if(theTrack1.activeInHierarchy){
				theTrack1.GetComponent<AudioSource>().Stop();
				theTrack1.SetActive(false);
				theTrack3.SetActive(true);
				theTrack3.GetComponent<AudioSource>().Play();
				
			}
			else if(theTrack2.activeSelf){
				theTrack2.GetComponent<AudioSource>().Stop();
				theTrack2.SetActive(false);
				theTrack1.SetActive(true);
				theTrack1.GetComponent<AudioSource>().Play();
				
			}
				else if(theTrack3.activeSelf){
				theTrack3.GetComponent<AudioSource>().Stop();
				theTrack3.SetActive(false);
				theTrack2.SetActive(true);
				theTrack2.GetComponent<AudioSource>().Play();
				
			}
		}
		
		if(Input.GetKeyDown("up")){
			// Only track 1's volume gates the step, so all three change by 0.1 together and stay
			// matched only if they started equal.
			if(theTrack1.GetComponent<AudioSource>().volume < 1.0f){
				theTrack1.GetComponent<AudioSource>().volume += 0.1f;
				theTrack2.GetComponent<AudioSource>().volume += 0.1f;
				theTrack3.GetComponent<AudioSource>().volume += 0.1f;
			}
		}
		
		if(Input.GetKeyDown("down")){
			if(theTrack1.GetComponent<AudioSource>().volume > 0.0f){
				theTrack1.GetComponent<AudioSource>().volume -= 0.1f;
				theTrack2.GetComponent<AudioSource>().volume -= 0.1f;
				theTrack3.GetComponent<AudioSource>().volume -= 0.1f;
			}
		}
	}
}
