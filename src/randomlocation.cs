using UnityEngine;

public class randomlocation : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        MoveObject();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void MoveObject()
    {
        // Each axis is uniform in -3000..3000, the same cube Regenerate uses.
        transform.position = new Vector3(Random.value * 6000 - 3000, Random.value * 6000 - 3000, Random.value * 6000 - 3000);
    }


}
