using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

        // Roughly a 50% chance the object starts hidden; Start runs only once.
        if (Random.Range(0f, 1f) < 0.5)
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
