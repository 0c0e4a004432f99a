/*
 * Channel choices: none, one RGBA channel, or the average, minimum or maximum of RGB.
 */
using UnityEngine;

public enum SgtNebulaSource
{
	None,
	Red,
	Green,
	Blue,
	Alpha,
	AverageRgb,
	MinRgb,
	MaxRgb,
}
