using UnityEngine;

public class ObjectSpawnerMine : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // About 30% of mines stay active; the rest start hidden.
        if (Random.Range(0f, 1f) < 0.7f)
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
