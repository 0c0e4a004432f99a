using UnityEngine;

/// <summary>
/// Swings both struts between a hover and a lowered rotation on V, and switches hull gravity with
/// them.
/// </summary>
public class landingStrut : MonoBehaviour
{

    //Speed multiplier
    private float rotationSpeed = 0.7f;

    //Keys
    private bool toggleKey;

    //Rotations
    private Quaternion positionHover;
    private Quaternion positionDown;

    //Will interpolate to
    private Quaternion newRotation = Quaternion.AngleAxis(0, Vector3.zero);

    //Game objects to swivel
    public GameObject strutOne;
    public GameObject strutTwo;

    //Strut position
    int strutPos = 1;

    private GameObject theHull;

    // Use this for initialization
    void Awake()
    {
        positionHover = Quaternion.AngleAxis(90, Vector3.right);
        positionDown = Quaternion.AngleAxis(359, Vector3.right);

        strutOne.transform.localRotation = positionHover;
        strutTwo.transform.localRotation = positionHover;
        newRotation = positionHover;

        // strutPos 1 means the hover position and 0 the lowered one. strutPosition exposes it.
        strutPos = 1;

    }

    // Update is called once per frame
    void Update ()
    {
        //Get controller button input
        toggleKey = Input.GetKeyDown("v");

        //Rotate
        strutRotate();

    }


    //Rotate strut gameobject by transform local value
    void strutRotate()
    {
            //Gear Up
            if (strutPos == 0 && toggleKey)
            {

              newRotation = positionHover;

              strutPos = 1;

            // Finds the hull by name on each toggle. If no object has that name, Find returns null
            // and the next line throws.
            theHull = GameObject.Find("fa309_hull");
            // Returning to hover turns gravity on, and lowering the struts turns it off.
            theHull.GetComponent<Rigidbody>().useGravity = true;
            }

            //Gear down
            else if(strutPos == 1 && toggleKey)
            {
              newRotation = positionDown;

              strutPos = 0;

            theHull = GameObject.Find("fa309_hull");
            theHull.GetComponent<Rigidbody>().useGravity = false;
            }

        //Lerp to the selected rotation
	    strutOne.transform.localRotation = Quaternion.Lerp(strutOne.transform.localRotation, newRotation, Time.deltaTime * rotationSpeed);
        // Each frame moves a fraction (deltaTime × 0.7) of the remaining angle, so the struts ease
        // in and only approach the target.
        strutTwo.transform.localRotation = Quaternion.Lerp(strutTwo.transform.localRotation, newRotation, Time.deltaTime * rotationSpeed);
    }

    public int strutPosition()
    {
        return strutPos;
    }


}
