using UnityEngine;

/// <summary>
/// Shows an arrow aimed at the waypoint selected in the parent targetingSystem, and hides it when
/// none is selected. Aiming is done in LateUpdate so it runs after every Update of that frame.
/// </summary>
public class waypointPointer : MonoBehaviour
{

    //Radar arrow pointer
    public GameObject waypointPointerGo;

    //Reference to the targeting system
    private targetingSystem targetingSystemScript;

    //pointer to waypoint arrow renderer
    private Renderer renderPointer;

    //pointer to get current waypoint
    private GameObject currentWaypoint;

    //At startup
    void Start()
    {
        //pointer to the target script
        targetingSystemScript = GetComponentInParent<targetingSystem>();

        //pointer to renderer
        renderPointer = waypointPointerGo.GetComponent<Renderer>();

        //Clear the pointer
        renderPointer.enabled = false;


    }


    //Late update for this one
    void LateUpdate ()
    {

        //Get current selected waypoint
     currentWaypoint = targetingSystemScript.getSelectedWaypoint();

        //If we have one...
        if(currentWaypoint)
        {

            //Switch on
            renderPointer.enabled = true;

            //Always point at waypoint
            waypointPointerGo.transform.LookAt(currentWaypoint.transform);
        }

        //If no current waypoint selected...
        else 
        {
            //Clean up the pointer
            renderPointer.enabled = false;
        }


	}
}
