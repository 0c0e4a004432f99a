using UnityEngine;

public class ObjectSpawnerLight : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

        if (Random.Range(0f, 1f) < 0.6f)
        {
            gameObject.SetActive(false);
        }
        else
        {
           gameObject.SetActive(true);
            Light light = gameObject.GetComponent(typeof(Light)) as Light;
            // Integer Random.Range excludes the max, so range is a whole number from 5 to 24.
            light.range = Random.Range(5, 25);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
