using UnityEngine;

public class vectorIndicator : MonoBehaviour
{

    private Rigidbody mainRigid;
    private Vector3 currentDirection;
    private Vector3 currentRotation;
    //pointer to vector indicator
    private RectTransform vectorRect;

	// Use this for initialization
	void Start ()
    {
        vectorRect = GetComponent<RectTransform>();
        mainRigid = GetComponentInParent<Rigidbody>();
	}
	
	/// <summary>
	/// Runs on the physics step. Velocity is turned into ship-local axes and scaled by 0.0015, so
	/// about 333 units/s on a local axis reaches the 0.5 clamp.
	/// </summary>
	void FixedUpdate ()
    {
        //Get current velocity vector
        currentDirection = mainRigid.transform.InverseTransformDirection(mainRigid.velocity * 0.0015f);

        //Limit travel within the HUD radar readout
        currentDirection.x = Mathf.Clamp(currentDirection.x, -0.5f, 0.5f);
        currentDirection.y = Mathf.Clamp(currentDirection.y, -0.5f, 0.5f);
        // Forward speed is dropped so the marker stays flat on the display.
        currentDirection.z = 0;

        //Apply limited vector travel to vector display graphic
        vectorRect.localPosition = currentDirection;
    }
}
