/*
 * Smooths mesh vertex positions by averaging each vertex with the vertices it shares triangles
 * with. Smooth builds neighbour lists, can average uvs and colours too, and leaves vertices near
 * the mesh's bounding box unmoved. CheapSmooth averages positions only, in one pass over the
 * triangles. Both write the result back into the given mesh, and both return early when the mesh
 * has fewer than two vertices or triangle indices.
 */
using UnityEngine;
using System.Collections;

public class MeshSmoother {
	
	public float LockTolerance = 1f;
	public bool ConsiderOriginalPosition = true;
	public bool SmoothAllData = true;
	static Vector3[] newVerts;
	static byte[] count;
	public static void Smooth(Mesh mesh, float lockTolerance, bool considerOriginalPosition, bool smoothAllData){
		Vector3[] newVertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		if(newVertices.Length < 2 || triangles.Length < 2){
			return;
		}
		
    	// A mesh without uvs smooths as if they were all zero, and keeps none.
    	Vector2[] uvs = mesh.uv.Length == newVertices.Length ? mesh.uv : new Vector2[newVertices.Length];
		bool smoothColors = (mesh.colors != null && smoothAllData && mesh.colors.Length == newVertices.Length);
		Color[] colors = mesh.colors;
		
		//Build a list of vertex neighbors using the current triangle data.
		ArrayList[] neighbors = new ArrayList[newVertices.Length];
		for(int i = 0; i < newVertices.Length; i++){
			neighbors[i] = new ArrayList();
		}
		ArrayList tempArray;
		// Each triangle adds its other two corners to every corner's list, so an edge shared by
		// two triangles appears twice and weighs double in the average.
		for(int i = 0; i < triangles.Length; i=i+3){
			tempArray = neighbors[triangles[i]];
			tempArray.Add(triangles[i+1]);
			tempArray.Add(triangles[i+2]);
			neighbors[triangles[i]] = tempArray;
			
			tempArray = neighbors[triangles[i+1]];
			tempArray.Add(triangles[i]);
			tempArray.Add(triangles[i+2]);
			neighbors[triangles[i+1]] = tempArray;
			
			tempArray = neighbors[triangles[i+2]];
			tempArray.Add(triangles[i]);
			tempArray.Add(triangles[i+1]);
			neighbors[triangles[i+2]] = tempArray;
		}
		
		
		
		Vector3 lockMin = new Vector3(float.MaxValue, 
		                              float.MaxValue, 
		                              float.MaxValue);
		Vector3 lockMax = new Vector3(float.MinValue, 
		                              float.MinValue, 
		                              float.MinValue);
		
		
		//Calculate the new vertices:
		Vector3[] newVertArray = new Vector3[newVertices.Length];
		Vector2[] newUvArray = new Vector2[uvs.Length];
		Color[] newColorArray = new Color[colors.Length];
		for(int i = 0; i < newVertices.Length; i++){
			
			lockMin = Vector3.Min(lockMin, newVertices[i]);
			lockMax = Vector3.Max(lockMax, newVertices[i]);
			
			ArrayList list = neighbors[i];
			// Every corner of any triangle has at least two entries, so only vertices used by no
			// triangle skip the average and keep their data.
			if(list.Count > 1){
				Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
				// uv and colour start from the vertex's own value, so they are always divided by
				// count plus one; positions include the vertex itself only when
				// considerOriginalPosition is set.
				Vector2 uv = uvs[i];
				Color col = new Color(0,0,0,0);
				if(smoothColors){
					col = colors[i];
				}
				for(int j = 0; j < list.Count; j++){
					pos = pos + newVertices[(int)list[j]];
					uv = uv + uvs[(int)list[j]];
					if(smoothColors){
						col = col + colors[(int)list[j]];
					}
				}
				if(considerOriginalPosition){
					pos = pos + newVertices[i];
					newVertArray[i] = pos / (list.Count + 1);
				}else{
					newVertArray[i] = pos / list.Count;
				}
				newUvArray[i] = uv / (list.Count + 1);
				if(smoothColors){
					newColorArray[i]= col / (list.Count + 1);
				}
				
			}else{
				newVertArray[i] = newVertices[i];
				newUvArray[i] = uvs[i];
				if(smoothColors){
					newColorArray[i]= colors[i];
				}
			}
		}
		
		
		// Vertices within lockTolerance of any face of the bounding box get their original data
		// back; with a box from 0 to 10 and tolerance 1, only vertices from 1 to 9 on all three
		// axes stay smoothed.
		if(lockTolerance > 0.0f){
			lockMin = lockMin + (Vector3.one * lockTolerance);
			lockMax = lockMax - (Vector3.one * lockTolerance);
			
			for(int i = 0; i < newVertices.Length; i++){
				if((newVertices[i].x < lockMin.x || newVertices[i].x > lockMax.x) || 
				   (newVertices[i].y < lockMin.y || newVertices[i].y > lockMax.y) || 
				   (newVertices[i].z < lockMin.z || newVertices[i].z > lockMax.z)){
					
					newVertArray[i] = newVertices[i];
					newUvArray[i] = uvs[i];
					if(smoothColors){
						newColorArray[i]= colors[i];
					}
				}
				
			}
		}
		mesh.vertices = newVertArray;
		// Positions are always written. Uvs and colours are written only when smoothAllData is
		// set, and the mesh has them.
		if(smoothAllData){
			if(mesh.uv.Length == newUvArray.Length){
				mesh.uv = newUvArray;
			}
			if(smoothColors){
				mesh.colors= newColorArray;
			}
		}
	}
	public static void CheapSmooth(Mesh mesh)
	{
		Vector3[] verts = mesh.vertices;
		int[] triangles = mesh.triangles;
		if(verts.Length < 2 || triangles.Length < 2){
			return;
		}
		// The buffers are static fields, reallocated on every call.
		count = new byte[verts.Length];
		newVerts = new Vector3[verts.Length];
		for(int i = 0; i < triangles.Length; i+=3)
		{			
			
			newVerts[triangles [i + 0]] += verts [triangles [i + 1]];
			newVerts[triangles [i + 0]] += verts [triangles [i + 2]];
			
			newVerts[triangles [i + 1]] += verts [triangles [i + 0]];
			newVerts[triangles [i + 1]] += verts [triangles [i + 2]];
			
			newVerts[triangles [i + 2]] += verts [triangles [i + 0]];
			newVerts[triangles [i + 2]] += verts [triangles [i + 1]];

			// count rises by two per triangle, matching the two positions added to each corner.
			count[triangles [i + 2]] += 2;
			count[triangles [i + 1]] += 2;
			count[triangles [i + 0]] += 2;
			
		}
		
		for(int i = 0; i < verts.Length; i++)
		{
			
			newVerts[i] += verts[i];
			// Dividing by count plus one folds in the vertex itself; a vertex in no triangle has
			// count 0 and keeps its position.
			newVerts[i] /= count[i] + 1;
			
		}
		mesh.vertices = newVerts;
	}
}
