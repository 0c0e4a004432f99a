using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mirrors the engineForce throttle (0 to 100) onto a percent readout and a sliding bar, duplicated
/// on the front and back left consoles.
/// </summary>
public class throttleDisplay : MonoBehaviour
{
    //pointer to engineForce script
    private engineForce engineForceScript;
    private float throttle;
    public Text throttleReadout;

    //Indicator bar load factor graphic - front left console
    public Image throttleBarImage;
    /// <summary>
    /// The bar slides down by its full height at 0% and sits at 0 at 100%. For example, a 200-high
    /// bar at 50% sits at -100.
    /// </summary>
    private float throttleBarPos;
    //Bar height
    private RectTransform throttleBarRect;

    //Duplicate for back left console
    public Text throttleTwoReadout;
    public Image throttleTwoBarImage;
    private float throttleTwoBarPos;
    private RectTransform throttleTwoBarRect;

    // Use this for initialization
    void Start ()
    {
        throttleBarRect = throttleBarImage.GetComponent<RectTransform>();
        throttleTwoBarRect = throttleTwoBarImage.GetComponent<RectTransform>();

        // engineForce must be on this object or a parent, since Update reads it every frame.
        engineForceScript = GetComponentInParent<engineForce>();

	}
	
	// Update is called once per frame
	void Update ()
    {
        //Get throttle level
        throttle = engineForceScript.throttlePosition();

        //Set numeric throttle readout
        string throttleReadoutFormatted = throttle.ToString("F0");
        // F0 rounds to a whole percent, and the same string feeds both readouts.
        throttleReadout.text = throttleReadoutFormatted + "%";

        //Scale bar movement
        throttleBarPos = ((throttle / 100) * throttleBarRect.rect.height) - (throttleBarRect.rect.height);

        //Move bar
        throttleBarRect.localPosition = new Vector3(0, throttleBarPos, 0);

        //Duplicate for back console throttle readout
        throttleTwoReadout.text = throttleReadoutFormatted + "%";

        //Duplicate for back console throttle bar
        throttleTwoBarPos = ((throttle / 100) * throttleTwoBarRect.rect.height) - (throttleTwoBarRect.rect.height);
        throttleTwoBarRect.localPosition = new Vector3(0, throttleTwoBarPos, 0);


    }
}
