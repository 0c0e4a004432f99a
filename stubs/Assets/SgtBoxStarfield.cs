// Stands in for the space-graphics kit's box starfield renderer: it holds the stars' colour and brightness.
using UnityEngine;

public class SgtBoxStarfield : MonoBehaviour
{
    public Color Color = Color.white;
    public float Brightness = 1.0f;
}
