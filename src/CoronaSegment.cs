/*
 * Bundles a point with its corona GameObject and that object's renderer.
 */
using UnityEngine;

internal struct CoronaSegment
{
	public Vector3 point;
	public GameObject coronaObj;
	public Renderer rend;
}
