/*
 * Scatters grass over upward-facing collider geometry in a square grid of cells around the player,
 * and keeps only the cells near the player alive. Each frame, Update animates the global wind
 * shader values and starts CheckGridSquares. That coroutine works only when the player enters a
 * new cell: it culls far cells, then reserves a null entry for every missing cell within
 * plantingRadius and sweeps it. SweepSquare gathers mesh triangles from sphere casts or from the
 * terrain, scatters points by footprint area, and hands position and normal pairs to
 * BuildMeshForVerts. BuildMeshForVerts builds a quad mesh and stores its GameObject under the cell
 * key. gridSquares is shared with work run through Loom, so every access to it takes its lock.
 */
using System;
using System.Collections;
using UnityEngine;
using Drareria;
using System.Collections.Generic;


[RequireComponent(typeof(MeshRenderer))]
public class DrareriaGrass : MonoBehaviour {

	public Transform player;
	public float PlantingDensity = 1f;
	public float GrassHeightVariation = 1f;
	public float PlantingDistance = 20f;
	public float PlantingBlockSize = 16f;
	/// <summary>
	/// Cells kept on each side of the player's cell, from PlantingDistance over PlantingBlockSize;
	/// the defaults 20 and 16 round 1.25 to 1, which gives a 3 by 3 block.
	/// </summary>
	private int plantingRadius;
	private float inverseBlockSize,halfBlockSize;
	public Vector4 Wind = new Vector4 (0.85f, 0.075f, 0.4f, 0.5f);
	public float WindFrequency = 0.75f;
	public float WaveSizeForGrassshader = 10f;
	public float DetailDistanceForGrassShader = 80f;
	private DrareriaTerrain myTerrain;
	/// <summary>
	/// Maps cell keys to grass objects; a null value marks a cell that is reserved but not yet
	/// built.
	/// </summary>
	private Dictionary<Triplet,GameObject> gridSquares = new Dictionary<Triplet,GameObject>();
	/// <summary>
	/// Starts at int.MinValue, so the first CheckGridSquares pass never matches it and always
	/// plants.
	/// </summary>
	private Triplet prevPosition = new Triplet(int.MinValue, int.MinValue,int.MinValue);
	/// <summary>
	/// Set while a CheckGridSquares coroutine is working, so the ones Update starts every frame in
	/// the meantime exit at once.
	/// </summary>
	private bool checkingGridSquares = false;
	// Use this for initialization
	void Start () {
		if (player == null)
				player = Camera.main.transform;
		
		// Clamping to at least 1 keeps the inverse finite and the radius bounded.
		PlantingBlockSize = Mathf.Max (PlantingBlockSize,1f);
		inverseBlockSize = 1f/PlantingBlockSize;
		halfBlockSize = PlantingBlockSize*0.5f;
		plantingRadius = Mathf.RoundToInt (PlantingDistance*inverseBlockSize);
		// The terrain is looked up only when no DrareriaOctree exists. Otherwise myTerrain stays
		// null and squares are found by sphere casts.
		if(!FindObjectOfType(typeof(DrareriaOctree)))
			myTerrain = FindObjectOfType(typeof(DrareriaTerrain)) as DrareriaTerrain;


		Shader.SetGlobalVector ("_Wind", Wind);
		float speed = (Wind.x + Wind.z) * 0.5f;
		// The w component is the detail distance plus 10, squared, so 80 gives 90 squared, 8100.
		Shader.SetGlobalVector ("_rmWaveAndDistance", 
		                        new Vector4 (Time.time*(WindFrequency*0.05f), 
		             0.5f/WaveSizeForGrassshader,
		             speed, 
		             (DetailDistanceForGrassShader+10)*(DetailDistanceForGrassShader+10)));
	}

	/// <summary>
	/// verts alternates a plant position with its surface normal, as SweepSquare builds it. The
	/// arrays are filled under Loom.RunAsync, and the GameObject and Mesh are made only inside
	/// QueueOnMainThread.
	/// </summary>
	private void BuildMeshForVerts(List<Vector3> verts,Triplet id)
	{
		if(verts == null)
			return;
		if(verts.Count < 3)
			return;
		Loom.RunAsync (delegate() {
			System.Random rand = new System.Random();
			List<Vector3> quadVerts = new List<Vector3>(verts.Count*2);
			List<Vector3> norms = new List<Vector3>(verts.Count*2);
			List<int> tris = new List<int>(verts.Count*3);
			List<Vector2> uvs = new List<Vector2>(verts.Count*2);
			List<Vector2> uv2 = new List<Vector2>(verts.Count*2);
			// Each plant adds four vertices, so the loop stops at 65000 at most, within what a
			// 16-bit index buffer can address.
			for(int i = 0; i < verts.Count && quadVerts.Count < 64998; i += 2)
			{
				Vector3 v = verts[i];
				Vector3 up = verts[i+1];
				int first = quadVerts.Count;
				// All four corners share the plant's position and normal; only their uvs tell them
				// apart, with uv marking the corner and uv2.y its height.
				for(int q = 0; q < 4; q++)
				{
					quadVerts.Add(v);
					norms.Add(up);
				}
				// Two triangles, corners 0-2-1 and 0-3-2, cover the quad.
				tris.Add(first);
				tris.Add(first+2);
				tris.Add(first+1);
				tris.Add(first);
				tris.Add(first+3);
				tris.Add(first+2);
				uvs.Add(Vector2.zero);
				uvs.Add(new Vector2(1,0));
				uvs.Add(Vector2.one);
				uvs.Add(new Vector2(0,1));
				uv2.Add(Vector2.zero);
				uv2.Add(new Vector2(1,0));
				// Top corners get a height factor of 1 plus up to half the variation either way,
				// drawn separately per corner; GrassHeightVariation 1 gives 0.5 to 1.5.
				uv2.Add(new Vector2(1,(float)(rand.NextDouble()-0.5)*GrassHeightVariation+1));
				uv2.Add(new Vector2(0,(float)(rand.NextDouble()-0.5)*GrassHeightVariation+1));
			}
			Color[] colors = new Color[quadVerts.Count];
			for(int i = 0; i < colors.Length; i++)
				colors[i] = Color.white;
			Loom.QueueOnMainThread (delegate() {
				GameObject go = new GameObject();
				go.transform.parent = transform;
				MeshFilter mf = go.AddComponent<MeshFilter>();
				MeshRenderer mr = go.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
				// Materials come from this object's own renderer, which RequireComponent
				// guarantees.
				mr.materials = GetComponent<Renderer>().materials;
				Mesh m = new Mesh();
				m.vertices = quadVerts.ToArray();
				m.triangles = tris.ToArray();
				m.uv = uvs.ToArray();
				m.uv2 = uv2.ToArray();
				m.normals = norms.ToArray();
				m.colors  = colors;
				TangentSolver.Solve(m);
				mf.sharedMesh = m;
				// Remove before Add replaces the null placeholder reserved in CheckGridSquares,
				// because Add throws on an existing key. Grass from an earlier sweep of the same
				// square goes, mesh and all.
				lock(gridSquares)
				{
					GameObject old;
					if(gridSquares.TryGetValue(id,out old) && old != null)
					{
						Destroy(old.GetComponent<MeshFilter>().sharedMesh);
						Destroy(old);
					}
					gridSquares.Remove(id);
					gridSquares.Add(id,go);
				}
			});
		});
	}
	
	// Update is called once per frame
	void Update () {
		AnimateWind ();
		// A new coroutine starts every frame; the checkingGridSquares flag lets only one do work
		// at a time.
		StartCoroutine(CheckGridSquares());
	}

	private void AnimateWind()
	{
		Vector4 wind = Wind;
		float original = Wind.w;
		// The factor is (1.25 plus a product of two sines) halved, so it lies between 0.125 and
		// 1.125, and the default x of 0.85 swings from about 0.11 to 0.96. Different slow
		// frequencies keep x and z out of step.
		wind.x *= (1.25f+Mathf.Sin(Time.time*WindFrequency)*Mathf.Sin (Time.time*0.375f))*0.5f;
		wind.z *= (1.25f+Mathf.Sin(Time.time*WindFrequency)*Mathf.Sin (Time.time*0.193f))*0.5f;
		wind.w = original;
		Shader.SetGlobalVector ("_Wind", wind);
		float speed = (wind.x + wind.z) * 0.5f;
		Shader.SetGlobalVector ("_rmWaveAndDistance", 
		                        new Vector4 (Time.time*(WindFrequency*0.05f), 
		             0.5f/WaveSizeForGrassshader,
		             speed, 
		             (DetailDistanceForGrassShader+10)*(DetailDistanceForGrassShader+10)));
	}

	private IEnumerator CheckGridSquares()
	{
		if(checkingGridSquares)
			yield break;
		checkingGridSquares = true;
		try
		{
			// The cell key comes from the position scaled by the inverse block size; the sweep
			// below runs only once the player crosses into a different cell.
			Triplet center = new Triplet(player.position*inverseBlockSize);
			if(!center.Equals(prevPosition))
			{
				prevPosition = center;
				float playerY = player.position.y;
				// Cells are keyed on x and z only, so y is zeroed before culling and before the
				// loop.
				center.y = 0;
				// Let's cull from memory the ones we no longer need.
				CullSquares(center);
				for(int i = center.x-plantingRadius; i < center.x+plantingRadius+1;i++)
				{
					for(int j = center.z-plantingRadius; j < center.z+plantingRadius+1;j++)
					{
						Triplet test = new Triplet(i,0,j);
						bool exists = true;
						// Reserving a null entry under the lock stops a later pass from sweeping
						// the same cell again while its grass is still being built.
						lock(gridSquares)
						{
							exists = gridSquares.ContainsKey(test);
							if(!exists)
								gridSquares.Add(test,null);
						}
						if(!exists)
						{
							// Cell i,j is swept around world point i*PlantingBlockSize,
							// j*PlantingBlockSize at the player's height. The short wait spreads
							// the sweeps over frames, one new cell per yield.
							SweepSquare(test,i*PlantingBlockSize,playerY,j*PlantingBlockSize,myTerrain!=null);
							yield return new WaitForSeconds(0.00001f);
						}
					}
				}
			}
		}
		finally
		{
			// Clearing the flag in finally resets it on every exit from the iterator, including
			// the pass where the player has not changed cell.
			checkingGridSquares = false;
		}
	}

	private void CullSquares(Triplet center)
	{
		List<Triplet> toRemove = new List<Triplet>();
		// Cells are dropped when their squared offset from the centre exceeds twice the radius
		// squared; radius 1 gives a limit of 2.
		float maxSqrDistance = plantingRadius*plantingRadius*2f;
		lock(gridSquares)
		{
			// Keys are gathered first and removed in a second pass, because removing entries while
			// enumerating Keys would throw.
			foreach(Triplet trip in gridSquares.Keys)
			{
				if((trip-center).sqrMagnitude > maxSqrDistance)
				{
					toRemove.Add(trip);
				}
			}
		}
		lock(gridSquares)
		{
			foreach(Triplet trip in toRemove)
			{
				GameObject go;
				if(gridSquares.TryGetValue(trip,out go))
				{
					gridSquares.Remove(trip);
					// because the objects we are manipulating need to be processed on the main thread
					// we queue up the destroy methods, at least the low priority ones...
					Loom.RunLowPriority (delegate() {
						if(go!=null)
						{
							// The mesh made in BuildMeshForVerts does not go with its GameObject.
							Destroy(go.GetComponent<MeshFilter>().sharedMesh);
							Destroy(go);
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Finds colliders near the cell, keeps the upward-facing triangles whose centroid lies inside
	/// it, and scatters plants over them. When nothing usable is found, the reservation is removed
	/// so the cell is tried again on a later pass.
	/// </summary>
	private void SweepSquare(Triplet id,float x,float y, float z, bool haveTerrain)
	{
		Collider[] cols = null;
		if(haveTerrain == false)
		{
			RaycastHit[] hits = new RaycastHit[0];
			// The cast starts PlantingDistance above the player's height and travels twice that
			// distance down, so with defaults it searches from 20 above to 20 below with a 16 unit
			// radius.
			hits = Physics.SphereCastAll(new Vector3(x,y+PlantingDistance,z),PlantingBlockSize,Vector3.down,PlantingDistance*2);
			cols = new Collider[hits.Length];
			for(int i = 0; i < hits.Length; i++)
				cols[i] = hits[i].collider;
		}
		else
		{
			// The terrain query box is centred on the cell at player height; with defaults it is
			// 16 by 56 by 16, its height being the block size plus twice PlantingDistance.
			cols = myTerrain.FindBlocksInArea(new Bounds(new Vector3(x,y,z),Vector3.one*PlantingBlockSize+Vector3.up*PlantingDistance*2));
		}
		if(cols.Length > 0)
		{
			Mesh meshTest = null;
			int[] triangles = null;
			Vector3[] vertices = null;
			Vector3[] normals = null;
			Matrix4x4 MyMatrix = Matrix4x4.identity;
			Quaternion MyRot = Quaternion.identity;
			List<Vector3> geometry = new List<Vector3>();
			for(int i =0; i < cols.Length; i++)
			{
				Collider col = cols[i];
				// Only MeshColliders that have a mesh contribute triangles; other collider types
				// are ignored.
				if(col.GetType() == typeof(MeshCollider))
				{
					meshTest = ((MeshCollider)col).sharedMesh;
					if(meshTest != null)
					{
						triangles = meshTest.triangles;
						vertices = meshTest.vertices;
						normals = meshTest.normals;
						MyMatrix = col.transform.localToWorldMatrix;
						MyRot = col.transform.rotation;
						// The cell's XZ footprint as a Rect, with the Rect's y standing for world
						// z.
						Rect bounds = new Rect(x-halfBlockSize,z-halfBlockSize,PlantingBlockSize,PlantingBlockSize);
						// geometry grows in groups of four: three world-space corners and then the
						// triangle's normal.
						geometry.AddRange (CullTriangles (bounds,ref triangles,ref normals,ref vertices,MyMatrix,MyRot));
					}
				}
			}
			if(geometry.Count > 0)
			{
				Loom.RunAsync (delegate() 
				{ 
					List<Vector3> newPlants = new List<Vector3>(geometry.Count/4);
					float totalSample = 0;
					float runningTotal = 0;
					System.Random r = new System.Random();
					for(int i = 0; i < geometry.Count; i += 4)
					{
						// Plants are placed until the summed random steps reach the running total
						// of area times density. Each step averages 0.5, so about two plants fall
						// per unit, and the leftover carries into the next triangle; a triangle
						// worth 3 gets about six.
						runningTotal += CalculateArea(geometry.GetRange(i,3).ToArray ())*PlantingDensity;
						while(totalSample < runningTotal)
						{
							totalSample += (float)r.NextDouble();
							// Each plant is stored as a point followed by the normal, the pairs
							// BuildMeshForVerts reads.
							newPlants.Add(PlantOnTriangle(geometry[i+0],geometry[i+1],geometry[i+2],ref r));
							newPlants.Add(geometry[i+3]);
						}
					}
					if(newPlants.Count > 0)
					{
						Loom.QueueOnMainThread(delegate()
						{ 
							BuildMeshForVerts(newPlants,id);
						});
					}
					
				});
				return;
			}
		}
		lock(gridSquares)
		{
			gridSquares.Remove(id);
		}
	}


	/// <summary>
	/// Returns the area of the points' XZ bounding rectangle, not of the triangle: corners (0,0),
	/// (2,0), (0,2) give 4. Empty input returns 0, and so does a zero extent on either axis.
	/// </summary>
	private float CalculateArea(Vector3[] verts)
	{
		if(verts.Length == 0)
			return 0;
		Rect bounds = new Rect(verts[0].x,verts[0].z,0,0);
		foreach(Vector3 vert in verts)
		{
			bounds.xMin = Mathf.Min(vert.x,bounds.xMin);
			bounds.xMax = Mathf.Max(vert.x,bounds.xMax);
			bounds.yMin = Mathf.Min(vert.z,bounds.yMin);
			bounds.yMax = Mathf.Max(vert.z,bounds.yMax);
		}
		if(bounds.height > 0 && bounds.height > 0)
			return bounds.height * bounds.width;
		return 0;
	}

	/// <summary>
	/// Keeps each triangle whose averaged normal, turned into world space by rotation only, has a
	/// dot with up above 0.75 (within about 41 degrees of vertical) and whose world centroid lies
	/// strictly inside area. The ref arrays are only read.
	/// </summary>
	private List<Vector3> CullTriangles(Rect area, ref int[] tris, ref Vector3[] normals, ref Vector3[] verts, Matrix4x4 TransformPoint, Quaternion TransformDir)
	{
		List<Vector3> points = new List<Vector3>(verts.Length);
		for (int j = 0; j < tris.Length; j += 3) {
			Vector3 normal = Vector3.zero;
			Vector3 centroid = Vector3.zero;
			for(int i = j; i< j+3;i++)
			{
				// 0.334 approximates a third; when the corner normals disagree, the average is
				// shorter than one and fails the slope test sooner.
				normal += normals[tris[i]]*0.334f;
				centroid += verts[tris[i]]/3f;
			}
			centroid = TransformPoint.MultiplyPoint3x4(centroid);
			normal = TransformDir*normal;

			if(Vector3.Dot(normal,Vector3.up) > 0.75f && centroid.x > area.xMin && centroid.x < area.xMax 
			   && centroid.z > area.yMin && centroid.z < area.yMax)
			{
				points.Add(TransformPoint.MultiplyPoint3x4(verts[tris[j]]));
				points.Add(TransformPoint.MultiplyPoint3x4(verts[tris[j+1]]));
				points.Add(TransformPoint.MultiplyPoint3x4(verts[tris[j+2]]));
				points.Add(normal);
			}
		}
		return points;
	}

	/// <summary>
	/// Same filter as the other overload, but it reads the arrays and the transform from the given
	/// mesh and Transform.
	/// </summary>
	private List<Vector3> CullTriangles(Mesh ground,Transform trans, Rect area)
	{
		int[] tris = ground.triangles;
		Vector3[] normals = ground.normals;
		Vector3[] verts = ground.vertices;
		Matrix4x4 TransformPoint = trans.localToWorldMatrix;
		Quaternion TransformDir = trans.rotation;
		List<Vector3> points = new List<Vector3>(verts.Length);
		for (int j = 0; j < tris.Length; j += 3) {
			Vector3 normal = Vector3.zero;
			Vector3 centroid = Vector3.zero;
			for(int i = j; i< j+3;i++)
			{
				normal += normals[tris[i]]*0.334f;
				centroid += verts[tris[i]]/3f;
			}
			centroid = TransformPoint.MultiplyPoint3x4(centroid);
			normal = TransformDir*normal;
			
			if(Vector3.Dot(normal,Vector3.up) > 0.75f && centroid.x > area.xMin && centroid.x < area.xMax 
			   && centroid.z > area.yMin && centroid.z < area.yMax)
			{
				points.Add(TransformPoint.MultiplyPoint3x4(verts[tris[j]]));
				points.Add(TransformPoint.MultiplyPoint3x4(verts[tris[j+1]]));
				points.Add(TransformPoint.MultiplyPoint3x4(verts[tris[j+2]]));
				points.Add(normal);
			}
		}
		return points;
	}
													   
	/// <summary>
	/// Picks a uniform random point in the triangle. alpha and beta give a point in the
	/// parallelogram spanned by ab and ac, and sums of 1 or more are folded back into the triangle;
	/// for example, 0.7 and 0.6 become 0.3 and 0.4.
	/// </summary>
	private Vector3 PlantOnTriangle(Vector3 a, Vector3 b, Vector3 c, ref System.Random rand)
	{
		float alpha = (float)rand.NextDouble();
		float beta = (float)rand.NextDouble();
		if(alpha + beta >= 1)
		{
			alpha = 1-alpha;
			beta = 1-beta;
		}
		return a+(b-a)*alpha+(c-a)*beta;
	}
}
