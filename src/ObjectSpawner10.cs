using UnityEngine;

public class ObjectSpawner10 : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

        // Only about 10% of these objects stay active after Start.
        if (Random.Range(0f, 1f) < 0.9f)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
