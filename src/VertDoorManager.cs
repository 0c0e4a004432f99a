/*
 * Opens the assigned vertical door when something enters this trigger, if one is set.
 */
using UnityEngine;

public class VertDoorManager : MonoBehaviour {
	
	public DoorVert door1;

	void OnTriggerEnter(){
		if(door1 != null)
			door1.OpenDoor();
	}
}
