using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps distance-sorted lists of tagged enemies and waypoints and cycles a selection through them
/// with keys. It places HUD boxes over the selections and toggles landmark visibility.
/// </summary>
public class targetingSystem : MonoBehaviour
{
    //Targeting
    private List<GameObject> enemyTargets = null;
    private GameObject selectedEnemyTarget = null;
    private int trgtIndex;

    //Projections
    public Camera cockpitCamera;

    //Waypoints
    /// <summary>
    /// Public, but Awake replaces whatever list is set here with the waypoints found by tag.
    /// </summary>
    public List<GameObject> waypoints;
    public GameObject selectedWaypoint = null;
    public int index;

    private Vector3 myPosition;

    //HUD UI targetbox and vars
    public Image targetBox;
    private Vector3 viewportTarget;

    //HUD UI waypoint box and vars
    public Image waypointBox;
    private Vector3 viewportWaypoint;

    //Keys
    private bool nextTarget;
    private bool closeTarget;
    private bool noTarget;

    private bool nextWaypoint;
    private bool closeWaypoint;
    private bool noWaypoint;

    //The ship to rotate upon selection
    public GameObject theShip;

    //Gates
    bool dolookatwaypoint;
    bool dolookattarget;
    bool dotogglewaypointvisibility;

    public GameObject theCloakHomeBase;
    public GameObject theCloakTerranovus;
    public GameObject theCloakAmmoDepot;
    public GameObject theCloakRadar;
    public GameObject theCloakToxicWaste;
    public GameObject theCloakShieldRings;
    public GameObject theCloakDrones;
    public GameObject theCloakCommandShip;
    public GameObject theCloakStation1;
    public GameObject theCloakStation2;
    public GameObject theCloakStation3;
    public GameObject theCloakStation4;
    public GameObject theCloakStation5;

    public GameObject theplanetoidinfrastructure1;
    public GameObject theplanetoidinfrastructure2;
    public GameObject theplanetoidinfrastructure3;

    //Manual visibility registration
    //In this context seems it was worth it
    public bool theCloakHomeBaseVisible = true;
    public bool theCloakAmmoDepotVisible = true;
    public bool theCloakStation1Visible = true;
    public bool theCloakStation2Visible = true;
    public bool theCloakStation3Visible = true;

    //Visibility array
    private Renderer[] lChildRenderers;

    //Collect enemies and waypoints at startup
    void Awake ()
    {
        // Both lists are built once. Objects tagged later are never added. Destroyed enemies are
        // pruned each frame, while waypoints are not.
        enemyTargets = new List<GameObject>();
        addEnemyTargets();
        // With nothing selected yet, the counter starts the index at 1. The noTarget set below is
        // overwritten by the U key on the first Update; the counter also resets while nothing is selected.
        trgtIndex = trgtIndexCounter();
        noTarget = true;

        waypoints = new List<GameObject>();
        addWaypoints();
        index = indexCounter();
        noWaypoint = true;
    }

    void Update()
    {

      //Get keys
        nextTarget = Input.GetKeyDown("t");
        closeTarget = Input.GetKeyDown("y");
        // Each flag is true only on the frame its key goes down.
        noTarget = Input.GetKeyDown("u");

    nextWaypoint = Input.GetKeyDown("g");
    closeWaypoint = Input.GetKeyDown("h");
    noWaypoint = Input.GetKeyDown("j");
	

        //Drop destroyed targets
        enemyTargets.RemoveAll(delegate(GameObject enemy) { return enemy == null; });

        //Select next nearest enemy target
        selectTarget();

        //Waypoints as well
        selectWaypoints();

        //Look and toggle
        if (Input.GetKeyDown("["))
        {
            // LookAt turns theShip's transform at once, outside the Rigidbody's torque.
            dolookattarget = true;
            lookattarget();
        }

        if (Input.GetKeyDown("]"))
        {
            dolookatwaypoint = true;
            lookatwaypoint();
        }

        ///Developer visibility toggles
        if (Input.GetKeyDown("0"))
        {
            // Key 0 hides every landmark group and marks them hidden, so the next press of 1, 3,
            // 5, 6 or 7 reveals that group.
            togglewaypointvisibility0();
        }
        if (Input.GetKeyDown("1"))
        {
            togglewaypointvisibility1();
        }
        if (Input.GetKeyDown("2"))
        {
            togglewaypointvisibility2();
        }
        if (Input.GetKeyDown("3"))
        {
            togglewaypointvisibility3();
        }
        if (Input.GetKeyDown("4"))
        {
            togglewaypointvisibility4();
        }
        if (Input.GetKeyDown("5"))
        {
            togglewaypointvisibility5();
        }
        if (Input.GetKeyDown("6"))
        {
            togglewaypointvisibility6();
        }
        if (Input.GetKeyDown("7"))
        {
            togglewaypointvisibility7();
        }

    }

    //Target selection and display
    public void selectTarget()
    {
        //Sort enemies by distance and get the closest target
        if (enemyTargets.Count > 0)
        {
            //Get the player ship
            myPosition = transform.position;

            //Sort enemies to selected
            enemyTargets.Sort(compareTrgtDistance);

            //Select next on the list
            if (nextTarget)
            {
                trgtIndexCounter();
                // The counter is 1-based, hence the minus one. If pruning shrank the list below
                // the index, the counter wraps to 1 first.
                selectedEnemyTarget = enemyTargets[trgtIndex - 1];
            }

            //Select closest on the list
            if (closeTarget)
            {
                //1 at a time
                selectedEnemyTarget = enemyTargets[0];
            }

            //Deselect any targets
            if (noTarget)
            {
                //Release target
                selectedEnemyTarget = null;
            }
        }

        //Targetbox conversion
        if (selectedEnemyTarget)
        {
            //Find the viewport of the target
            viewportTarget = cockpitCamera.WorldToViewportPoint(selectedEnemyTarget.transform.position);

            //Disable targetbox if target behind the player
            if (viewportTarget.z < 0)
            {
                // Negative z means the point is behind the camera, where its x and y would land
                // mirrored on screen.
                targetBox.enabled = false;
            }

            //Otherwise clamp the target within the radar display field
            else
            {
                //Convert
                targetBox.enabled = true;

                //Return UI position
                targetBox.rectTransform.anchorMax = viewportTarget;
                // Pinning both anchors to the viewport point places the box at that fraction of
                // its parent rect. For example, (0.5, 0.5) is the parent's centre.
                targetBox.rectTransform.anchorMin = viewportTarget;
            }
        }

        //Hide targetbox if there are no targets
        if (!selectedEnemyTarget)
        {
            // Also true for a selected target that has since been destroyed.
            targetBox.enabled = false;
        }
    }

    //Attempts to find tagged enemies
    public void addEnemyTargets()
    {
        //Find enemies
        GameObject[] possibleTargets = GameObject.FindGameObjectsWithTag("enemies");

        //Add to list
        foreach (GameObject target in possibleTargets)
            enemyTargets.Add(target);
    }

    //Sort list by closest
    private int compareTrgtDistance(GameObject a, GameObject b)
    {
        float aTrgtDistance = Vector3.Distance(a.transform.position, myPosition);
        float bTrgtDistance = Vector3.Distance(b.transform.position, myPosition);

        // List.Sort is unstable, so enemies at equal distance may swap places between frames.
        return aTrgtDistance.CompareTo(bTrgtDistance);
    }

    //Select next nearest enemy with list handling
    public int trgtIndexCounter()
    {
        //Select nearest enemy if no target selected
        if (noTarget || !selectedEnemyTarget)
            {
            //Force array into nearest selected
                trgtIndex = 1;
                noTarget = false;
            }

        //Get next nearest enemy
        else if (trgtIndex < enemyTargets.Count)
            {
                trgtIndex++;
            }

        //Back to nearest enemy
        else
            {
                trgtIndex = 1;
            }

        // Returns a 1-based position that wraps from Count back to 1. With 3 entries, the sequence
        // from 1 is 2, 3, 1.
        return trgtIndex;
    }

    //Selected waypoints
    public void selectWaypoints()
    {
        //Get player's position
        myPosition = transform.position;

        //Sort waypoints by distance
        waypoints.Sort(compareDistance);

        //Select next on the list
        if (nextWaypoint && waypoints.Count > 0)
        {
            indexCounter();
            // Same 1-based cycling as targets. An empty list is skipped by the Count checks.
            selectedWaypoint = waypoints[index - 1];
        }

        //Select closest on the list
        if (closeWaypoint && waypoints.Count > 0)
        {
            //Only one at a time for now
            selectedWaypoint = waypoints[0];
        }

        //Deselect any waypoints
        if (noWaypoint)
        {
            //Release
            selectedWaypoint = null;
        }

        //Waypointbox conversion
        if (selectedWaypoint)
        {
            //Find the viewport of the waypoint
            viewportWaypoint = cockpitCamera.WorldToViewportPoint(selectedWaypoint.transform.position);

            //Disable waypointbox if waypoint behind the player
            if (viewportWaypoint.z < 0)
            {
                waypointBox.enabled = false;
            }

            //Otherwise clamp the waypoint within the radar display field
            else
            {
                //Convert
                waypointBox.enabled = true;

                //Return UI position
                waypointBox.rectTransform.anchorMax = viewportWaypoint;
                waypointBox.rectTransform.anchorMin = viewportWaypoint;
            }
        }

        //Hide waypointbox if there are no waypoints
        if (!selectedWaypoint)
        {
            waypointBox.enabled = false;
        }
    }

    //Point ship at selected target
    public void lookattarget()
    {
        //Only point at the target if we have one and the command is on
        if (selectedEnemyTarget != null && dolookattarget)
        {
            // Acts only when the [ key set the flag this frame and a target exists.
            theShip.transform.LookAt(selectedEnemyTarget.transform);
        }

    }

    //Point ship at selected waypoint
    public void lookatwaypoint()
    {
        //Only point at the waypoint if we have one and the command is on
        if (selectedWaypoint != null && dolookatwaypoint)
        {
            theShip.transform.LookAt(selectedWaypoint.transform);
        }

    }

    //Made the choice for cloak control for each object in case we want objects visible later
    public void togglewaypointvisibility0()
    {
        // Hiding disables renderers only, so colliders and scripts keep running. Groups hidden
        // with SetActive(false) stop entirely.
        lChildRenderers = theCloakHomeBase.GetComponentsInChildren<Renderer>();
        foreach (Renderer currentChildRenderer in lChildRenderers)
            currentChildRenderer.enabled = false;

        theCloakHomeBaseVisible = false;

        theCloakTerranovus.SetActive(false);

        //And now the ammo depot
        lChildRenderers = theCloakAmmoDepot.GetComponentsInChildren<Renderer>();
        foreach (Renderer currentChildRenderer in lChildRenderers)
            currentChildRenderer.enabled = false;

        lChildRenderers = theCloakRadar.GetComponentsInChildren<Renderer>();
        foreach (Renderer currentChildRenderer in lChildRenderers)
            currentChildRenderer.enabled = false;

        lChildRenderers = theCloakToxicWaste.GetComponentsInChildren<Renderer>();
        foreach (Renderer currentChildRenderer in lChildRenderers)
            currentChildRenderer.enabled = false;
        
        theCloakAmmoDepotVisible = false;
        
        //And now the alien base
        theCloakShieldRings.SetActive(false);
        theCloakDrones.SetActive(false);
        theCloakCommandShip.SetActive(false);

        lChildRenderers = theCloakStation1.GetComponentsInChildren<Renderer>();
        foreach (Renderer currentChildRenderer in lChildRenderers)
            currentChildRenderer.enabled = false;
        theCloakStation1Visible = false;

        lChildRenderers = theCloakStation2.GetComponentsInChildren<Renderer>();
        foreach (Renderer currentChildRenderer in lChildRenderers)
            currentChildRenderer.enabled = false;
        theCloakStation2Visible = false;

        lChildRenderers = theCloakStation3.GetComponentsInChildren<Renderer>();
        foreach (Renderer currentChildRenderer in lChildRenderers)
            currentChildRenderer.enabled = false;
        theCloakStation3Visible = false;

        theplanetoidinfrastructure1.SetActive(false);
        theplanetoidinfrastructure2.SetActive(false);
        theplanetoidinfrastructure3.SetActive(false);
    }
    public void togglewaypointvisibility1()
    {
        // A bool tracks renderer groups because they have no single on/off flag. activeSelf is
        // used for the groups that are deactivated instead.
        if (theCloakHomeBaseVisible == true)
        {
            //hide
            lChildRenderers = theCloakHomeBase.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                currentChildRenderer.enabled = false;

            //update what is seen and tracked in code
            theCloakHomeBaseVisible = false;
        }
        else
        {
            //reveal
            //enable render in every descendent with render component
            lChildRenderers = theCloakHomeBase.GetComponentsInChildren<Renderer>();
            // The foreach body is only the if below, and the flag assignment after it runs once.
            // Renderers on objects named M4 stay off on reveal, though hiding still turns them
            // off.
            foreach (Renderer currentChildRenderer in lChildRenderers)
        
        //But not the aiship marker
            if (currentChildRenderer.transform.gameObject.name != "M4")
            {
                currentChildRenderer.enabled = true;
            }

                //update what is seen and tracked in code
                theCloakHomeBaseVisible = true;
        }
    }
    public void togglewaypointvisibility2()
    {
        // activeSelf reads this object's own flag, regardless of its parents.
        if (theCloakTerranovus.activeSelf == true)
        {
            theCloakTerranovus.SetActive(false);
        }
        else
        {
            theCloakTerranovus.SetActive(true);
        }
    }
    public void togglewaypointvisibility3()
    {
        // Ammo depot, radar, toxic waste and the three planetoid infrastructure objects all share
        // this one flag.
        if (theCloakAmmoDepotVisible == true)
        {
            //hide
            lChildRenderers = theCloakAmmoDepot.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                currentChildRenderer.enabled = false;

            lChildRenderers = theCloakRadar.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                currentChildRenderer.enabled = false;

            lChildRenderers = theCloakToxicWaste.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                currentChildRenderer.enabled = false;

            //update what is seen and tracked in code
            theCloakAmmoDepotVisible = false;


            //hide
            theplanetoidinfrastructure1.SetActive(false);
            theplanetoidinfrastructure2.SetActive(false);
            theplanetoidinfrastructure3.SetActive(false);

        }
        else
        {
            //reveal
            //enable render in every descendent with render component
            lChildRenderers = theCloakAmmoDepot.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                //But not the aiship marker
                if (currentChildRenderer.transform.gameObject.name != "M4")
                {
                    currentChildRenderer.enabled = true;
                }

            lChildRenderers = theCloakRadar.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                //But not the aiship marker
                if (currentChildRenderer.transform.gameObject.name != "M4")
                {
                    currentChildRenderer.enabled = true;
                }

            lChildRenderers = theCloakToxicWaste.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                //But not the aiship marker
                if (currentChildRenderer.transform.gameObject.name != "M4")
                {
                    currentChildRenderer.enabled = true;
                }

            //update what is seen and tracked in code
            theCloakAmmoDepotVisible = true;


            //reveal
            theplanetoidinfrastructure1.SetActive(true);
            theplanetoidinfrastructure2.SetActive(true);
            theplanetoidinfrastructure3.SetActive(true);
        }
    }
    public void togglewaypointvisibility4()
    {
        // Drones and command ship follow the shield rings' state. If they drift apart, one press
        // sets all three to the opposite of the rings.
        if (theCloakShieldRings.activeSelf == true)
        {
            theCloakShieldRings.SetActive(false);
            theCloakDrones.SetActive(false);
            theCloakCommandShip.SetActive(false);
        }
        else
        {
            theCloakShieldRings.SetActive(true);
            theCloakDrones.SetActive(true);
            theCloakCommandShip.SetActive(true);
        }
    }
    public void togglewaypointvisibility5()
    {
        if (theCloakStation1Visible == true)
        {
            //hide
            lChildRenderers = theCloakStation1.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                currentChildRenderer.enabled = false;

            //update what is seen and tracked in code
            theCloakStation1Visible = false;
        }
        else
        {
            //reveal
            //enable render in every descendent with render component
            lChildRenderers = theCloakStation1.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                //But not the aiship marker
                if (currentChildRenderer.transform.gameObject.name != "M4")
                {
                    currentChildRenderer.enabled = true;
                }

            //update what is seen and tracked in code
            theCloakStation1Visible = true;
        }
    }
    public void togglewaypointvisibility6()
    {
        if (theCloakStation2Visible == true)
        {
            //hide
            lChildRenderers = theCloakStation2.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                currentChildRenderer.enabled = false;

            //update what is seen and tracked in code
            theCloakStation2Visible = false;
        }
        else
        {
            //reveal
            //enable render in every descendent with render component
            lChildRenderers = theCloakStation2.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                //But not the aiship marker
                if (currentChildRenderer.transform.gameObject.name != "M4")
                {
                    currentChildRenderer.enabled = true;
                }

            //update what is seen and tracked in code
            theCloakStation2Visible = true;
        }
    }
    public void togglewaypointvisibility7()
    {
        if (theCloakStation3Visible == true)
        {
            //hide
            lChildRenderers = theCloakStation3.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                currentChildRenderer.enabled = false;

            //update what is seen and tracked in code
            theCloakStation3Visible = false;
        }
        else
        {
            //reveal
            //enable render in every descendent with render component
            lChildRenderers = theCloakStation3.GetComponentsInChildren<Renderer>();
            foreach (Renderer currentChildRenderer in lChildRenderers)
                //But not the aiship marker
                if (currentChildRenderer.transform.gameObject.name != "M4")
                {
                    currentChildRenderer.enabled = true;
                }

            //update what is seen and tracked in code
            theCloakStation3Visible = true;
        }
    }

    //Attempts to find tagged waypoints
    public void addWaypoints()
    {
        //Find waypoints
        GameObject[] possibleWaypoints = GameObject.FindGameObjectsWithTag("waypoint");

        //Add to list
        foreach (GameObject waypoint in possibleWaypoints)
            waypoints.Add(waypoint);
    }

    //Sort list by closest
    private int compareDistance(GameObject a, GameObject b)
    {
        // Unstable sort, as with enemies, so equal distances can swap between frames.
        float aDistance = Vector3.Distance(a.transform.position, myPosition);
        float bDistance = Vector3.Distance(b.transform.position, myPosition);

        return aDistance.CompareTo(bDistance);
    }

    //Select next nearest waypoint
    public int indexCounter()
    {
        //Select nearest waypoint if no waypoint selected
        if (noWaypoint || !selectedWaypoint)
        {
            //Force array into nearest selected
            index = 1;
            noWaypoint = false;
        }

        //Get next nearest waypoint
        else if(index < waypoints.Count)
        {
            index++;
        }

        //Back to nearest waypoint
        else
        {
            index = 1;
        }

        return index;
    }

    //Local waypoint getter for other scripts
    public GameObject getSelectedWaypoint()
    {
        // Can return a destroyed object, which compares equal to null, so callers should test it
        // as a bool.
        return selectedWaypoint;
    }

    //Local target getter for other scripts
    public GameObject getSelectedTarget()
    {
        return selectedEnemyTarget;
    }

}
