/*
 * Spins the object at DegreesPerSecond while y is positive. Each frame there is about a 1-in-10000
 * chance that y drops to 0, which halts it until useradarfriendly sets y back.
 */
using UnityEngine;

public class rotateradarfriendly : MonoBehaviour
{

    public Vector3 DegreesPerSecond = new Vector3(0f, 10f, 0f);


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (DegreesPerSecond.y > 0f)
        {
            if (Random.Range(0f, 1f) > 0.9999f)
            {
                DegreesPerSecond.y = 0f;
            }
            else
            {
                transform.Rotate(DegreesPerSecond * Time.deltaTime);
            }

        }

     
    }

}
