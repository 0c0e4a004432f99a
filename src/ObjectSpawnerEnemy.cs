using UnityEngine;

public class ObjectSpawnerEnemy : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
       // Always hides the SoldierPlacer child; about one in four objects stays active.
       transform.Find("SoldierPlacer").gameObject.SetActive(false);

        if (Random.Range(0f, 1f) < 0.75f)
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
