using UnityEngine;

/// <summary>
/// Drareria Touch Bindings
/// 
/// The sculpt input: while a mouse button is held, a ray from the main camera through the mouse
/// position; a hit on an object tagged "Sculptable" is sent Sculpt with the brush below. The left
/// button digs (positive power), the right button builds (negative power).
/// </summary>
public class DrareriaTouchBindings : MonoBehaviour
{
    public float power = 1.0f;
    public float radius = 2.0f;
    [Range(0.0f, 1.0f)]
    public float smoothness = 0.5f;
    public Color texturePaint = Color.white;
    public SculptBrushShapes shape = SculptBrushShapes.Sphere;
    public SculptMode mode = SculptMode.Sculpt;
    public float maxDistance = 1000.0f;

    void Update()
    {
        bool dig = Input.GetMouseButton(0);
        if ((!dig && !Input.GetMouseButton(1)) || Camera.main == null)
        {
            return;
        }

        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, maxDistance) && hit.collider.gameObject.tag == "Sculptable")
        {
            SculptParameters sp = new SculptParameters();
            sp.point = hit.point;
            sp.power = dig ? power : -power;
            sp.radius = radius;
            sp.smoothness = smoothness;
            sp.texturePaint = texturePaint;
            sp.shape = shape;
            sp.mode = mode;
            sp.timeStamp = Time.time;
            sp.hitObject = hit.collider.gameObject;
            hit.collider.gameObject.SendMessage("Sculpt", sp, SendMessageOptions.DontRequireReceiver);
        }
    }
}
