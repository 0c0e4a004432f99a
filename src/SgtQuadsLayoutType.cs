/*
 * Quad layout choice: a regular grid or a custom arrangement.
 */
using UnityEngine;

public enum SgtQuadsLayoutType
{
	Grid,
	Custom,
}
