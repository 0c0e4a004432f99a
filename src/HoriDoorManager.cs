/*
 * Opens both assigned doors when something enters this trigger, skipping empty slots.
 */
using UnityEngine;

public class HoriDoorManager : MonoBehaviour {
	
	public DoorHori door1;
	public DoorHori door2;

	void OnTriggerEnter(){
		if(door1 != null)
			door1.OpenDoor();
		if(door2 != null)
			door2.OpenDoor();
	}
}
