/*
 * Turns a greyscale height texture into density: the height under a position's x and z, scaled to
 * HighestHeight, minus its y. Start caches the pixels and the pixels-per-unit ratio from
 * SizeofMap. Without a cache the density is −y, a flat floor at zero.
 */
using UnityEngine;
using Drareria;

[ExecuteInEditMode]
public class Heightmap : DensityInterface
{
	public Texture2D HeightMap;
	[SerializeField]
	[HideInInspector]
	private Color[] mapData;
	[SerializeField]
	[HideInInspector]
	private Vector2 mapScale;
	[SerializeField]
	[HideInInspector]
	private Vector2 mapDim = Vector2.zero;
	public float HighestHeight = 64f;
	public Vector2 SizeofMap = Vector2.one * 512f;


	void Start ()
	{
		if (HeightMap != null) {
			mapData = HeightMap.GetPixels ();
			mapDim = new Vector2 (HeightMap.height, HeightMap.width);
			// A 1024-pixel axis over a SizeofMap of 512 gives 2 pixels per world unit.
			mapScale = new Vector2 (mapDim.x / SizeofMap.x, mapDim.y / SizeofMap.y);
		} else {
			mapData = null;
		}
	}

	public override float GetDensityValueDelegate (Vector3 location)
	{
		if (mapData != null) {
			// PingPong mirrors positions back and forth over the map, so the terrain repeats,
			// mirrored, beyond its edges.
			float x = Mathf.PingPong (location.x * mapScale.x, mapDim.x);
			float y = Mathf.PingPong (location.z * mapScale.y, mapDim.y);

			return (GetElementBilinear (mapData, mapDim, x, y).grayscale * HighestHeight) - location.y;
		} else {
			return -location.y;
		}
	}

	/// <summary>
	/// Same blend as in DrareriaDensity, but it reads source[x*sourceDim.y + y], so x is the outer
	/// index with sourceDim.y as its stride.
	/// </summary>
	public static UnityEngine.Color GetElementBilinear (UnityEngine.Color[] source, UnityEngine.Vector2 sourceDim, float x, float y)
	{
		if (sourceDim == UnityEngine.Vector2.zero) {
			return UnityEngine.Color.black;
		}
		
		
		int x_low = Mathf.FloorToInt (Mathf.Clamp (x, 0, (int)sourceDim.x - 1));
		int x_high = System.Math.Min (x_low + 1, (int)sourceDim.x - 1);
		float xWeight = x - x_low;
		
		int y_low = Mathf.FloorToInt (Mathf.Clamp (y, 0, (int)sourceDim.y - 1));
		int y_high = System.Math.Min (y_low + 1, (int)sourceDim.y - 1);
		float yWeight = y - y_low;
		
		UnityEngine.Color left_low, right_low, left_high, right_high;
		left_low = source [x_low * (int)sourceDim.y + y_low];
		right_low = source [x_high * (int)sourceDim.y + y_low];
		left_high = source [x_low * (int)sourceDim.y + y_high];
		right_high = source [x_high * (int)sourceDim.y + y_high];
		
		
		
		float leftMix = 1 - xWeight;
		float lowMix = 1 - yWeight;
		return ((left_low * leftMix + right_low * xWeight) * lowMix + (left_high * leftMix + right_high * xWeight) * yWeight);

	}





}
