/*
 * Builds a unit cube mesh in Awake by filling the MeshFilter's mesh with 8 shared corners, 12
 * triangles and one uv per corner, then recomputes normals, bounds and tangents.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Cube : MonoBehaviour
{
	void Awake()
    {
		Mesh mesh = GetComponent<MeshFilter>().mesh;

		// Custom uv's for a reusable cube mesh with 8 shared verts.
		Vector3[] vertices = new Vector3[8];
		// Each corner carries a single uv, so the same uv is used by all three faces that meet
		// there.
		Vector2[] uvs = new Vector2[8];

        // Enter unit cube in local space coordinates.
        vertices[00] = new Vector3(-1.0f, -1.0f, -1.0f); uvs[00] = new  Vector2(0, 1);
        vertices[01] = new Vector3(-1.0f, 01.0f, -1.0f); uvs[01] = new  Vector2(0, 0);
        vertices[02] = new Vector3(01.0f, 01.0f, -1.0f); uvs[02] = new  Vector2(1, 0);
        vertices[03] = new Vector3(01.0f, -1.0f, -1.0f); uvs[03] = new  Vector2(1, 1);

        vertices[04] = new Vector3(-1.0f, -1.0f, 1.0f); uvs[04] = new   Vector2(1, 1);
        vertices[05] = new Vector3(-1.0f, 01.0f, 1.0f); uvs[05] = new   Vector2(0, 1);
        vertices[06] = new Vector3(01.0f, 01.0f, 1.0f); uvs[06] = new   Vector2(0, 0);
        vertices[07] = new Vector3 (01.0f, -1.0f, 1.0f); uvs[07] = new  Vector2(1, 0);

		// Scale to half.
		for (int i=0; i <vertices.Length; i++) { vertices[i] *= 0.5f; }
		
		// Corners span ±1 here and the halving above makes them ±0.5, giving an edge length of 1
		// centred on the origin.
		int[] triangles = {0,  1,  2,  0,  2,  3, // Front.
			               1,  5,  6,  1,  6,  2, // Top.
			               0,  4,  5,  0,  5,  1, // Left.
			               2,  6,  7,  2,  7,  3, // Right.
			               6,  5,  4,  6,  4,  7, // Back.
			               0,  7,  4,  0,  3,  7 };// Bottom.

		mesh.vertices = vertices;
		// Vertices go in first, because Unity rejects triangle indices that point past the current
		// vertex array.
		mesh.triangles = triangles;
		mesh.uv = uvs;
		// Each corner is shared by three faces, so its recalculated normal is a blend of those
		// faces rather than a flat face normal.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

        TangentSolver.Solve(mesh);
	}
}
