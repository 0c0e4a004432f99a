using UnityEngine;
using System.Globalization;

public abstract class SavableTerrain : MonoBehaviour {
    public abstract void Save();

	public static Vector3 GetVector3 ( string rString )
	{
		// Expects "(x,y,z)". The first and last characters are dropped, then the text is split on
		// commas, and each number read with a point for decimals, whatever the system's culture.
		string[] parts = rString.Substring(1, rString.Length-2).Split(',');
		float x = float.Parse(parts[0], CultureInfo.InvariantCulture);
		float y = float.Parse(parts[1], CultureInfo.InvariantCulture);
		float z = float.Parse(parts[2], CultureInfo.InvariantCulture);
		return new Vector3(x, y, z);
	}
}
