/*
 * Builds a cubic density field from a height gradient plus octaves of random noise, then meshes it
 * in cubes of block_size with the shared MarchingCubes instance. Start runs as a coroutine: it
 * keeps the player's CharacterController off, fills a fixed 64-cubed noise grid, waits for
 * GenerateDensity, then for each block copies an overlapping slice of densityMap, marches it,
 * waits for ambient occlusion and gives the mesh to a new Plane's filter and collider. The
 * controller is turned back on only after every block has its collider.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Drareria;

public class TerrainDensityGenerator : MonoBehaviour {
	MarchingCubes myCubes;

	public Material myMaterial;
	public float surfaceThreshold;	
	
	public float[] noiseStrengths;
	public float LowestOctaveFrequency;
	
	public int size = 64;
	public int block_size = 32;

	float[][][] densityMap;
	float[][][] noise;

	public GameObject PlayerController;
	
	// Use this for initialization
	IEnumerator Start () {
		PlayerController.GetComponent<CharacterController>().enabled = false;
		densityMap = new float[size][][];
		for( int i = 0; i < size; i++) {
			densityMap[i] = new float[size][];	
			for( int j = 0; j < size; j++) {
				densityMap[i][j] = new float[size];	
			}
		}
		// Noise stays 64 on each axis whatever size is; each value lies between -1 and 1.
		noise = new float[64][][];
		for( int i = 0; i < 64; i++) {
			noise[i] = new float[64][];	
			for( int j = 0; j < 64; j++) {
				noise[i][j] = new float[64];			
				for( int k = 0; k < 64; k++) {
					noise[i][j][k] = 2 *UnityEngine.Random.value - 1;
				}
			}
		}
		yield return StartCoroutine(GenerateDensity());
		myCubes = MarchingCubes.Singleton;
		
		float startTime = Time.realtimeSinceStartup;
		for( int i = 0; i < size; i+=block_size) {
			for( int j = 0; j < size; j+=block_size) {
				for( int k = 0; k < size; k+=block_size) {
					GameObject child = GameObject.CreatePrimitive(PrimitiveType.Plane);
					child.transform.parent = this.transform;
					child.transform.localPosition = new Vector3(i * this.transform.localScale.x, j * this.transform.localScale.y, k * this.transform.localScale.z);
					child.transform.localScale = this.transform.localScale;
					
					// The slice reaches 8 cells past the block, clipped at the map's edge: with
					// size 64 and block_size 32, the block at 0 gets 40 cells per axis, the block
					// at 32 only 32.
					myCubes.SetDensityMap(GetSubArray(densityMap, block_size + 8, i, j, k));
					myCubes.GutterSize = 4;
					
					myCubes.March(surfaceThreshold);
					yield return StartCoroutine(myCubes.GenerateAmbientOcculsion(1024));
					
					Mesh mesh = new Mesh();
			        myCubes.UpdateMesh( mesh );
					TangentSolver.Solve(mesh);
					
					child.GetComponent<MeshFilter>().mesh = mesh;
					child.GetComponent<MeshRenderer>().material = myMaterial;
					
					child.GetComponent<MeshCollider>().sharedMesh = null;
					child.GetComponent<MeshCollider>().sharedMesh = mesh;
				}
			}
		}
		Debug.Log("Time to march cubes: " + (Time.realtimeSinceStartup - startTime));
		PlayerController.GetComponent<CharacterController>().enabled = true;
	}
	
	/// <summary>
	/// Copies a box of at most inSize per axis from the offset; lengths come from data[0] and
	/// data[0][0], so every row must be at least as long as those.
	/// </summary>
	public static float[][][] GetSubArray(float[][][] data, int inSize, int offsetX, int offsetY, int offsetZ)
	{
		int width = Mathf.Min(data.Length - offsetX, inSize);
		int height = Mathf.Min(data[0].Length - offsetY, inSize);
		int depth = Mathf.Min(data[0][0].Length - offsetZ, inSize);
		
		float[][][] ret = new float[width][][];
		for (int x = 0; x < width; x++)
		{
			ret[x] = new float[height][];
			for (int y = 0; y < height; y++)
			{
				ret[x][y] = new float[depth];
				for (int z = 0; z < depth; z++)
				{
					ret[x][y][z] = data[x + offsetX][y + offsetY][z + offsetZ];
				}
			}
		}
		
		return ret;
	}
	
	IEnumerator GenerateDensity() {
		float startTime = Time.realtimeSinceStartup;
		// Base density is halfSize - y, positive below mid-height: with size 64, y = 10 gives 22
		// before noise.
		int halfSize = densityMap[0].Length/2;
		
		// With an empty array the error is logged, and the ground stays flat.
		if(noiseStrengths.Length < 1)
		{
			Debug.LogError("Can't generate terrain without Noise Strength & Frequency input!!");
		}
		
		float[] frequencies = new float[Mathf.Max(noiseStrengths.Length, 1)];
		frequencies[0] = LowestOctaveFrequency;
		for(int i = 1; i < frequencies.Length; i++)
		{
			// Each octave roughly doubles the frequency with up to 5% jitter, e.g. 0.1, then about
			// 0.2, then about 0.4.
			frequencies[i] = LowestOctaveFrequency * Mathf.Pow(2, i) * UnityEngine.Random.Range (0.95f, 1.05f);
		}
		
		for( int x = 0; x < densityMap.Length; x++) {
			for( int y = 0; y < densityMap[x].Length; y++) {
				for( int z = 0; z < densityMap[x][y].Length; z++) {
					float density = -y + halfSize;
					Vector3 pos = new Vector3(x,y,z);
					for(int i = 0; i < noiseStrengths.Length; i++)
					{
						density += TrilinearSample.Sample(ref noise, pos * frequencies[i]) * noiseStrengths[i];
					}

					densityMap[x][y][z] = density;
				}
			}
			// Yields after each x slice so generation spreads over frames.
			yield return new WaitForSeconds(0.0001f);
		}
		Debug.Log("Time to apply noise: " + (Time.realtimeSinceStartup - startTime));
	}
}
