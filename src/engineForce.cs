using UnityEngine;

/// <summary>
/// Engine thrust goes through ConstantForce every physics step, while extra lift is added directly
/// to the Rigidbody.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(ConstantForce))]
public class engineForce : MonoBehaviour
{
    //Game objects to swivel
    public GameObject engineOne;
    public GameObject engineTwo;
    public float maxSpeed = 5.0f;

	public float climbSpeed = 5.0f;

	public float lift = 1;

	//Cannot go negative
    private float minThrottle = 0;
    private float maxThrottle = 100;

    private float throttleLevel;
    private float liftAngle;
    private float engineAngle;

    //pointer to constant force
    private ConstantForce engineConstantForce;
    private Rigidbody mainRigidbody;

    private float upForce;
    private float forwardForce;

    //Engine angle keys
    private bool rotUp;
    private bool rotDown;

    private bool accelerate;
    private bool decelerate;
    private bool climb;

    void Awake()
    {
        //pointer to main rigidbody
        mainRigidbody = GetComponent<Rigidbody>();

        //pointer to constant force
        engineConstantForce = GetComponent<ConstantForce>();
    }

    // Update is called once per frame
    void Update ()
    {
	    //Controller inputs
        rotUp = Input.GetKey("e");
        rotDown = Input.GetKey("q");

        accelerate = Input.GetKey("w");
        decelerate = Input.GetKey("s");

        //Get angle of lift
        liftAngle = mainRigidbody.rotation.eulerAngles.x;

        //Accelerate engine thrust
        if (accelerate && throttleLevel < maxThrottle)
        {
            // Steps are per rendered frame, so the rate follows frame rate. The limit is tested
            // before the step, so the level can end slightly past 100 or below 0.
            throttleLevel += 0.3f;
        }

        //Decelerate engine thrust
        if (decelerate && throttleLevel > minThrottle)
        {
            throttleLevel -= 0.3f;
        }

        //Rotate engines
        if(rotUp && engineAngle < 0)
        {
            // engineAngle runs from 0 (engines forward) to about -90 (engines down) in 1.3 degree
            // steps, tested before the step like the throttle.
            engineAngle += 1.3f;
        }

        if(rotDown && engineAngle > -90.0f)
        {
            engineAngle -= 1.3f;
        }

        //Rotation in local space
		engineOne.transform.localRotation = Quaternion.Euler(engineAngle, 0, 0);
		engineTwo.transform.localRotation = Quaternion.Euler(engineAngle, 0, 0);

        //Calculate engine force based on engine angle
        forwardForce = (((engineAngle + 90) / 90) * throttleLevel);
        // Convert negative engine angle to positive
        upForce = ((engineAngle / -90) * throttleLevel);

        //Limit force
        upForce = Mathf.Clamp(upForce, 0, 100);
        // At angle 0 all throttle is forward and at -90 it is all up. At -45 with throttle 80,
        // each is 40. The clamps keep both within 0 to 100 when the angle or throttle steps past
        // its limit.
        forwardForce = Mathf.Clamp(forwardForce, 0, 100);

    }


    /// <summary>
    /// Forward speed is the local Z velocity, and extra lift is only added above 10.
    /// </summary>
    void FixedUpdate()
    {
        //Get the forward speed
		float forwardSpeed = transform.InverseTransformDirection(mainRigidbody.velocity).z;

        //Apply constant engine force
        //Zero in local X, local Y and Z dependant on engine angle
        engineConstantForce.relativeForce = new Vector3(0, upForce * 0.7f, forwardForce * 1.2f);

		if(forwardSpeed > 10)
		{
		if(liftAngle > 270)
			{
			// Folds the X euler angle, for example 350 becomes 10. The folded value stays in the
			// field until the next Update reads it again.
			liftAngle = 360 - liftAngle;
			}

		// Lift equals forward speed capped per band: 33 up to 15 degrees, 22 up to 40, and 0.1 up
		// to 105. Angles between 105 and 270 get none.
		if (liftAngle <= 15)               //Ramp rocket lift force
			{
			mainRigidbody.AddForce(Vector3.up * Mathf.Clamp(forwardSpeed, 0, 33));
			}

		if (liftAngle <= 40 && liftAngle > 15)               //Ramp rocket lift force
			{
			mainRigidbody.AddForce(Vector3.up * Mathf.Clamp(forwardSpeed, 0, 22));
			}

		if (liftAngle <= 105 && liftAngle > 40)               //Ramp rocket lift force
			{
			mainRigidbody.AddForce(Vector3.up * Mathf.Clamp(forwardSpeed, 0, 0.1f));
			}
		}
    }

    //Speed getter for other scripts
    public float throttlePosition()
    {
        return throttleLevel;
    }

    //Engine angle getter for other scripts
    public float getEngineAngle()
    {
        return engineAngle;
    }

    //Control keys getters
    public bool getRotUp()
    {
        return rotUp;
    }

    public bool getRotDown()
    {
        return rotDown;
    }

    public bool getAccelerate()
    {
        return accelerate;
    }

    public bool getDeclerate()
    {
        return decelerate;
    }

}
