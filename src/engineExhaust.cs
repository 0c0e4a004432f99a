using UnityEngine;

/// <summary>
/// Drives exhaust lights and particle speed from the throttle. engineForce must be on this same
/// object, not a parent.
/// </summary>
public class engineExhaust : MonoBehaviour
{
    //Exhaust particle systems and effects
    public GameObject engineExhaustLeft;
    public GameObject engineExhaustRight;

    //Pointer to propulsion script
    private engineForce engineForceScript;
    private float throttle;

    //Particle system pointers
    ParticleSystem particleLeft;
    ParticleSystem particleRight;

    //The lights
    Light leftLight;
    Light rightLight;

    //Variables for controlling exhaust
    private float particleSpeed;
    /// <summary>
    /// Both scale linearly with the throttle fraction. At 50% the light intensity is 4 and the
    /// particle start speed is 17.5; at 100% they are 8 and 35.
    /// </summary>
    private float lightIntensity;

    // Use this for initialization
    void Start ()
    {
        particleLeft = engineExhaustLeft.GetComponent<ParticleSystem>();
        particleRight = engineExhaustRight.GetComponent<ParticleSystem>();

        engineForceScript = GetComponent<engineForce>();

        rightLight = engineExhaustRight.GetComponentInChildren<Light>();
        leftLight = engineExhaustLeft.GetComponentInChildren<Light>();

    }
	
	// Update is called once per frame
	void Update ()
    {
        //Get throttle level as a percentage of available
        throttle = (engineForceScript.throttlePosition() / 100);

        //Light intensity responds to target amount of thrust
        lightIntensity = throttle * 8;

        //Apply light intensity to the lights
        rightLight.intensity = lightIntensity;
        leftLight.intensity = lightIntensity;

        //Exhaust particle speed responds to target amount of thrust
        particleSpeed = throttle * 35;

        //Apply exhaust particle speed to the particles
        particleLeft.startSpeed = particleSpeed;
        particleRight.startSpeed = particleSpeed;

    }

}
