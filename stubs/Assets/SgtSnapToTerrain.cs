// Stands in for the space-graphics kit's snap-to-terrain script: while enabled it keeps its object on Terrain's surface.
using UnityEngine;

public class SgtSnapToTerrain : MonoBehaviour
{
    public SgtTerrain Terrain;

    void LateUpdate()
    {
        if (Terrain != null)
        {
            transform.position = Terrain.GetSurfacePositionWorld(transform.position);
        }
    }
}
