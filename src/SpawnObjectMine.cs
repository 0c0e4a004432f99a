using UnityEngine;

/// <summary>
/// Both callbacks are empty; attaching this component has no effect.
/// </summary>
public class SpawnObjectMine : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
