/*
 * Slides a door along its local X axis and back using OTween callbacks named by string. OpenDoor
 * eases a value from 0 to -translateValue into UpdateOpenDoor, which offsets from the position
 * saved in Start. EndOpen saves the reached position and, after waitTime, eases 0 to
 * translateValue into UpdateCloseDoor.
 */
using UnityEngine;
using System.Collections;

public class DoorHori : MonoBehaviour {
	public float translateValue;
	public float easeTime;
	public OTween.EaseType ease;
	public float waitTime;
	
	Vector3 StartlocalPos;
	Vector3 endlocalPos;
	
	void Start () {
		StartlocalPos = transform.localPosition;
		gameObject.isStatic = false;
	}
	
	public void OpenDoor () {
		OTween.ValueTo(gameObject, ease, 0.0f, -translateValue, easeTime, 0.0f, "StartOpen", "UpdateOpenDoor", "EndOpen");	
		this.GetComponent<AudioSource>().Play();
	}
	
	//handle open updates
	private void UpdateOpenDoor(float f){
		
		Vector3 transformDir = transform.TransformDirection(new Vector3(1.0f, 0.0f, 0.0f));
		transform.localPosition = StartlocalPos + transformDir*f;
	}
	
	//handle close updates
	private void UpdateCloseDoor(float f){
		// Subtracting the direction of -f adds f along local X, so with translateValue 2 the door
		// moves back the 2 units it opened.
		Vector3 transformDir = transform.TransformDirection(new Vector3(-f, 0.0f, 0.0f));
		transform.localPosition = endlocalPos - transformDir;
	}
	
	//end open animation
	private void EndOpen(){
		endlocalPos = transform.localPosition;
		StartCoroutine(WaitToClose());
	}
	
	IEnumerator WaitToClose(){
		yield return new WaitForSeconds(waitTime);
		
		OTween.ValueTo(gameObject, ease, 0.0f, translateValue, easeTime, 0.0f, "StartClose", "UpdateCloseDoor", "EndClose");	
		this.GetComponent<AudioSource>().Play();
	}
}
