// Stands in for the space-graphics kit's planet terrain: a sphere of Radius around its object's position.
using UnityEngine;

public class SgtTerrain : MonoBehaviour
{
    public float Radius = 1.0f;     // World units.

    // The surface point straight below (or above) a world point.
    public Vector3 GetSurfacePositionWorld(Vector3 point)
    {
        Vector3 centre = transform.position;
        Vector3 direction = point - centre;
        if (direction.sqrMagnitude == 0.0f)
        {
            direction = Vector3.up;
        }
        return centre + direction.normalized * Radius;
    }
}
