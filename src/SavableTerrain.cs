using UnityEngine;

public abstract class SavableTerrain : MonoBehaviour {
    public abstract void Save();

	public static Vector3 GetVector3 ( string rString )
	{
		// Expects "(x,y,z)". The first and last characters are dropped, then the text is split on
		// commas.
		string[] temp = rString.Substring(1, rString.Length-2).Split(',');
		float x = float.Parse(temp[0]);
		float y = float.Parse(temp[1]);
		float z = float.Parse(temp[2]);
		Vector3 rValue = new Vector3(x, y, z); 
		return rValue;
	}
}
