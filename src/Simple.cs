/*
 * Density is −y everywhere: a flat plane at zero, positive below.
 */
using UnityEngine;
using Drareria;

[ExecuteInEditMode]
public class Simple : DensityInterface
{
	
	void Start ()
	{
	}

	public override float GetDensityValueDelegate (Vector3 location)
	{
		return -location.y;
	}

}
