using UnityEngine;

public class StartMessage : MonoBehaviour {


	public GUIStyle style;
	public string Message = "You are falling. Look down and wait for the ground to hit you!";
	public float displayTime = 5;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		displayTime -= Time.deltaTime;
	}
	
	void OnGUI()
	{
		if(displayTime > 0)
		{
			// Update counts down once a frame, as OnGUI runs for each GUI event; disabling the
			// component stops the label.
			GUI.Label(new Rect(Screen.width * 0.5f - 100, Screen.height*0.5f - 100, 200, 200) , Message, style); 
		}
		else
		{
			this.enabled = false;
		}
	
	}
}
