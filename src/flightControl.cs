using UnityEngine;

public class flightControl : MonoBehaviour
{

    private Rigidbody mainRigidbody;

    //Roll left or right
    private float roll;

    //Pitch up or down
    private float pitch;

    //Yaw left or right
    private bool yawLeft;
    private bool yawRight;

    //Sensitivities
    public float pitchSens = 1.0f;
    public float yawSens = 1.0f;
    public float rollSens = 1.0f;

    // Use this for initialization
    void Start ()
    {

        //pointer to the rigidbody
        mainRigidbody = GetComponent<Rigidbody>();
	}

    /// <summary>
    /// Holding tab suspends all steering, and pitch and roll keep their last values for the
    /// getters.
    /// </summary>
    void FixedUpdate()
    {
        //Can still use tab key
        if (Input.GetKey("tab"))
        {
        }

        else
        {
            //Handles yaw keys
            yawLeft = Input.GetKey("a");
            yawRight = Input.GetKey("d");

        
            //Pitch and roll
            pitch = Input.GetAxis("Mouse Y");
			roll = Input.GetAxis("Mouse X");

            // Torque is added every physics step while the mouse moves, so the sensitivities scale
            // turn rate directly.
            mainRigidbody.AddRelativeTorque(pitch * pitchSens, 0, -roll * rollSens);

            //Yaw
            if(yawLeft)
            {
               mainRigidbody.AddRelativeTorque(0, -yawSens, 0);
            }

            if(yawRight)
            {
                mainRigidbody.AddRelativeTorque(0, yawSens, 0);
            }

        }

    }
    
    // Roll, pitch getters
    public float getPitch()
    {
        return pitch;
    }

    public float getRoll()
    {
        return roll;
    }
}
