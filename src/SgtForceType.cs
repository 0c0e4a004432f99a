/*
 * Selects between Rigidbody.AddForce and AddForceAtPosition style force application.
 */
using UnityEngine;

public enum SgtForceType
{
	AddForce,
	AddForceAtPosition,
}
