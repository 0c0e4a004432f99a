/*
 * Saves screenshots named by a start-time prefix and a running index. It takes one shot per '-'
 * press, or one every frame while '=' has toggled recording on, and plays a sound cue.
 */
using UnityEngine;
using System;

public class captureimage : MonoBehaviour {

	
	string thefileprefix;
	string thefilename;
	private int theIndex = 1;
	private bool vidcap = false;
	public GameObject theSoundEffect;
	
	// Use this for initialization
	void Start () {
		
		
		
		// The time parts are not zero-padded, so 9:05:07 gives 957 in the prefix.
		thefileprefix = "SEE Capture " + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + " " + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + " ";
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Input.GetKeyDown("-")){
			thefilename = thefileprefix + theIndex + ".png";
			Application.CaptureScreenshot(thefilename);
			theSoundEffect.GetComponent<AudioSource>().loop = false;
			theSoundEffect.GetComponent<AudioSource>().Play();
			theIndex = theIndex + 1;
			
		}
		
		if(Input.GetKeyDown("=")){
			if(vidcap){
				vidcap = false;
				theSoundEffect.GetComponent<AudioSource>().Stop();
			}
			else{
				vidcap = true;
				theSoundEffect.GetComponent<AudioSource>().loop = true;
				theSoundEffect.GetComponent<AudioSource>().Play();
				
			}			
		}
		
		// This runs in the same frame recording is switched on, and after a '-' capture in that
		// frame it takes the next index.
		if(vidcap){
			thefilename = thefileprefix + theIndex + ".png";
			Application.CaptureScreenshot(thefilename);
			theIndex = theIndex + 1;
			
		}
		
		
		
	}
}
