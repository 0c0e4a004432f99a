/*
 * Randomizes the scene at Start: RegenerateCosmos gives the "Infinite Dust" starfield a random
 * colour and a brightness from 0 to 0.25, and scatters the objects named DRN-01 and DRN-02.
 */
using UnityEngine;

public class Regenerate : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        RegenerateCosmos();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RegenerateCosmos()
    {

        GameObject infinitedust = GameObject.Find("Infinite Dust");
        infinitedust.GetComponent<SgtBoxStarfield>().Color = new Color(Random.value, Random.value, Random.value);
        infinitedust.GetComponent<SgtBoxStarfield>().Brightness = Random.Range(0f, 0.25f);



        GameObject pythoness01 = GameObject.Find("DRN-01");
        // Random.value lies in [0,1], so each axis lands between -3000 and 3000; for example, 0.25
        // gives 0.25*6000-3000 = -1500.
        pythoness01.transform.position = new Vector3(Random.value * 6000 - 3000, Random.value * 6000 - 3000, Random.value * 6000 - 3000);

        GameObject pythoness02 = GameObject.Find("DRN-02");
        pythoness02.transform.position = new Vector3(Random.value * 6000 - 3000, Random.value * 6000 - 3000, Random.value * 6000 - 3000);
    }
}
