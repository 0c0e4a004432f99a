using UnityEngine;

public class rotateradarhostile : MonoBehaviour
{

    public Vector3 DegreesPerSecond = new Vector3(0f, 10f, 0f);


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        // A stopped radar restarts with about a 0.1% chance per frame, roughly every 1000 frames;
        // useradarhostile stops it.
        if (DegreesPerSecond.y == 0f)
        {
            //stopped
            if (Random.Range(0f, 1f) > 0.999f)
            {
                DegreesPerSecond.y = 10f;
            }
        }
        else
        {
            transform.Rotate(DegreesPerSecond * Time.deltaTime);
        }

    }

}
