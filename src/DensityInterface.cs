/*
 * Abstract component whose subclasses supply a density value for any world position.
 */
using UnityEngine;

public abstract class DensityInterface : MonoBehaviour {

	public abstract float GetDensityValueDelegate (Vector3 location);

}
