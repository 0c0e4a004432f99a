using UnityEngine;
using System.Collections;

/// <summary>
/// DoorHori's vertical twin: slides up along its local up axis, then back down after waitTime.
/// </summary>
public class DoorVert : MonoBehaviour {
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
		// OTween calls the named methods by string. Needs an AudioSource on this object.
		OTween.ValueTo(gameObject, ease, 0.0f, translateValue, easeTime, 0.0f, "StartOpen", "UpdateOpenDoor", "EndOpen");
		this.GetComponent<AudioSource>().Play();
	}
	
	//handle open updates
	private void UpdateOpenDoor(float f){
		// The local up axis in the parent's space, where localPosition lives.
		transform.localPosition = StartlocalPos + transform.localRotation * Vector3.up * f;
	}
	
	//handle close updates
	private void UpdateCloseDoor(float f){
		transform.localPosition = endlocalPos - transform.localRotation * Vector3.up * f;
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
