/*
 * Each frame, turns the object by rotateship degrees per second and moves it by moveship units per
 * second in local space. With autochangecourse set, it occasionally picks a new random course.
 */
using UnityEngine;


public class flyai : MonoBehaviour
{


    public bool autochangecourse;
    public bool delaystart;
    public Vector3 rotateship = new Vector3(0f, 0.0f, 0.0f);
    public Vector3 moveship = new Vector3(0f, 0.0f, 0.0f);

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (autochangecourse == false)
        {
            transform.Rotate(rotateship * Time.deltaTime);
            transform.Translate(moveship * Time.deltaTime);
        }
        if (autochangecourse == true)
        {
            // A value from Range(0,2) exceeds 1.99 with a chance of 0.005 per frame. At 60 fps
            // that is 0.3 changes per second, or about one every 3.3 seconds.
            if (Random.Range(0f,2f)>1.99f)
            { 
                rotateship = new Vector3(Random.Range(0f,5f), Random.Range(0f, 5f), Random.Range(0f, 5f));
                moveship = new Vector3(0f, Random.Range(-2.5f, 2.5f), Random.Range(0f, 5f));
            }
            transform.Rotate(rotateship * Time.deltaTime);
            transform.Translate(moveship * Time.deltaTime);
        }
    }
}
