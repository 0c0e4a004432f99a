/*
 * Render queue presets whose values equal Unity's built-in queue numbers.
 */
using UnityEngine;

public enum SgtRenderQueue
{
	Background  = 1000,
	Geometry    = 2000,
	AlphaTest   = 2450,
	Transparent = 3000,
	Overlay     = 4000,
}
