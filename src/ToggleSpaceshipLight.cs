/*
 * Pressing L switches theLights on or off. showLights starts true whatever the lights' real state,
 * so the first press deactivates them.
 */
using UnityEngine;

public class ToggleSpaceshipLight : MonoBehaviour
{

    public GameObject theLights;

    bool showLights;
    // Use this for initialization
    void Start()
    {
        showLights = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("l"))
        {
            if (showLights == false)
            {
                //turn on

                theLights.SetActive(true);
                showLights = true;
                // The return stops the following check from undoing this toggle in the same frame.
                return;
            }
            if (showLights == true)
            {
                theLights.SetActive(false);
                showLights = false;
                return;

            }

        }
    }
}
