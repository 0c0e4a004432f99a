using UnityEngine;

public class Camera_Orbit_Target : MonoBehaviour
{

    public GameObject theTarget;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        // Orbits the world origin, not theTarget, at 20 degrees per second.
        transform.RotateAround(Vector3.zero, Vector3.up, 20 * Time.deltaTime);
    }
}
