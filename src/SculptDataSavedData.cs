/*
 * Holds one sculpt stroke: hit point, power, radius, smoothness, paint color, brush shape, mode,
 * time stamp and hit object.
 */
using UnityEngine;

public struct SculptParameters
{
    public Vector3 point;
    public float power;
    public float radius;
    public float smoothness;
    public Color texturePaint;
    public SculptBrushShapes shape;
    public SculptMode mode;
    public float timeStamp;
    public GameObject hitObject;
}

public enum SculptBrushShapes
{
    Sphere,
    Cube
}

public enum SculptMode
{
    Sculpt,
    Paint,
    Smooth
}
