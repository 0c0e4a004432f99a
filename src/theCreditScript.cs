using UnityEngine;

public class theCreditScript : MonoBehaviour
{

    /// <summary>
    /// Static, so there is one balance shared by every script, not one per instance.
    /// </summary>
    public static int theCredits=0;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
