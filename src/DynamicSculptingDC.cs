/*
 * Builds a standalone sculptable block from nested density, normal and color grids, meshed by a
 * shared MarchingCubes or DualContour instance. Start allocates the grids, paints them green,
 * fills a solid central box and builds the first mesh. Sculpt edits samples under a brush and then
 * calls UpdateMesh, which marches the whole grid, colors the vertices from it and refreshes the
 * collider when its timer allows. The OnGUI buttons reset the shape or swap the mesher, and each
 * is followed by a rebuild.
 */
using UnityEngine;
using System.Linq;
using Drareria;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider))]
public class DynamicSculptingDC : MonoBehaviour
{
	MarchingCubes myCubes; //Our marching cubes instance

	/// <summary>
	/// These are the grid dimensions in samples. Sculpt keeps its edits at least 3 samples away
	/// from every face.
	/// </summary>
	public Triplet size = new Triplet(20, 20, 20); //The size of our block, before generating gutters and such.

	public float surfaceThreshold = 0.1f; //The shrink wrapping threshold for generating our mesh.

	public float ColliderUpdateRate = 0.1f; //The rate at which our mesh collider gets updated.

	//The mesh density, normal, and color maps
	float[][][] densityMap;
	Vector3[][][] densityNormals;

	Color[][][] colors;

	float ColliderUpdateTimer; //Our internal timer for knowing when to update the mesh collider.

	MeshFilter myMF; //Our mesh filter.

	// Use this for initialization
	void Start()
	{
		densityMap = new float[size.x][][];
		densityNormals = new Vector3[size.x][][];

		colors = new Color[size.x][][];

		//Initialize our different maps
		for (int i = 0; i < size.x; i++)
		{
			densityMap[i] = new float[size.y][];
			densityNormals[i] = new Vector3[size.y][];

			colors[i] = new Color[size.y][];

			for (int ii = 0; ii < size.y; ii++)
			{
				densityMap[i][ii] = new float[size.z];
				densityNormals[i][ii] = new Vector3[size.z];
				colors[i][ii] = new Color[size.z];

				for (int iii = 0; iii < size.z; iii++)
				{
					colors[i][ii][iii] = Color.green;
				}
			}
		}

		myMF = GetComponent<MeshFilter>();

		GenerateDensity(); //Generate our density map.

		myCubes = MarchingCubes.Singleton;
		// The shared instance is given a gutter of 2 before the first march.
		myCubes.GutterSize = 2;
		UpdateMesh(); //Update our mesh.
	}

	//At runtime, updates our marching cubes (dual contour) instance, and generates a new mesh based on our current density map.
	void UpdateMesh()
	{

		// The whole grid is handed over and marched at surfaceThreshold on every call.
		myCubes.SetDensityMap(densityMap);
		myCubes.March(surfaceThreshold);

		Mesh mesh = myMF.mesh;

		myCubes.UpdateMesh(mesh);

		// This comes after the instance writes the mesh, because vertex colors are looked up from
		// the new vertex positions.
		SetColorsForMesh();
		TangentSolver.Solve(mesh);

		//Update our mesh collider if the timer is done.
		if (ColliderUpdateTimer <= 0.0f)
		{
			// The collider is cleared before reassigning so it rebuilds from the same Mesh object.
			// The timer is then reset without jitter.
			GetComponent<MeshCollider>().sharedMesh = null;
			GetComponent<MeshCollider>().sharedMesh = mesh;
			ColliderUpdateTimer = ColliderUpdateRate;
		}


		//Update our mesh.
		GetComponent<MeshFilter>().mesh = mesh;

	}


	/// <summary>
	/// Generates the density map.
	/// </summary>
	void GenerateDensity()
	{
		float densityCap = 1;

		float densityValue;
		Vector3 center = new Vector3(densityMap.Length * 0.5f, densityMap[0].Length * 0.5f, densityMap[0][0].Length * 0.5f);

		for (int ix = 0; ix < densityMap.Length; ix++)
		{
			for (int iy = 0; iy < densityMap[ix].Length; iy++)
			{
				for (int iz = 0; iz < densityMap[ix][iy].Length; iz++)
				{
					//HYBRID BEHAVIOR
					float xDist = Mathf.Abs(ix - center.x) / center.x;
					float yDist = Mathf.Abs(iy - center.y) / center.y;
					float zDist = Mathf.Abs(iz - center.z) / center.z;
					// A sample's largest per-axis distance from the center, as a fraction of the
					// half-size, decides its sign: below 0.5 gives 1, otherwise -1. For size 20
					// the center is 10, so index 14 gives 1 - 0.8 = 0.2 and is solid, while index
					// 15 gives 0 and is not, leaving indices 6 to 14 solid.
					densityValue = Mathf.Max(xDist, Mathf.Max(yDist, zDist)) * densityCap * 2;

					densityValue =  (1 - densityValue);
					densityMap[ix][iy][iz] = densityValue > 0 ? 1 : -1;
				}
			}
		}
	}


	// Update is called once per frame
	void Update()
	{
		// The timer counts down past zero, so the next UpdateMesh refreshes the collider.
		ColliderUpdateTimer -= Time.deltaTime; //Update our collider timer.
	}


	void Sculpt(SculptParameters sp)
	{
		Vector3 localPoint = transform.InverseTransformPoint(sp.point);
		float halfRadius = sp.radius * 0.5f;
		// The bounds truncate to int and keep 3 samples clear at each face. For size 20, the loops
		// reach at most indices 3 to 16.
		int minx = (int)Mathf.Max(3.0f, localPoint.x - halfRadius - 4);
		int miny = (int)Mathf.Max(3.0f, localPoint.y - halfRadius - 4);
		int minz = (int)Mathf.Max(3.0f, localPoint.z - halfRadius - 4);
		int maxx = (int)(Mathf.Min(densityMap.Length - 3, localPoint.x + halfRadius + 4));
		int maxy = (int)(Mathf.Min(densityMap[0].Length - 3, localPoint.y + halfRadius + 4));
		int maxz = (int)(Mathf.Min(densityMap[0][0].Length - 3, localPoint.z + halfRadius + 4));

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		Vector3 right = Camera.main.transform.right;
		Vector3 up = Camera.main.transform.up;

		for (int x = minx; x < maxx; x++)
		{
			for (int y = miny; y < maxy; y++)
			{
				for (int z = minz; z < maxz; z++)
				{
					float density = 0f;
					float sampleDensity = densityMap[x][y][z];
					Vector3 p = new Vector3(x, y, z);

					switch (sp.shape)
					{
						case SculptBrushShapes.Cube:
							Vector3 linePos = ray.origin + ray.direction * Vector3.Dot(ray.direction, transform.TransformPoint(p) - ray.origin);
							Vector3 worldProject = Vector3.Cross(ray.direction, (transform.TransformPoint(p) - ray.origin));
							float worldProjX = Vector3.Dot(right, worldProject);
							Vector3 projPointX = right * worldProjX;

							float xDist = halfRadius - projPointX.magnitude;

							float worldProjY = Vector3.Dot(up, worldProject);
							Vector3 projPointY = up * worldProjY;

							float yDist = halfRadius - projPointY.magnitude;

							// The box here is one unit deep along the ray, while its width and
							// height use half the radius.
							float zDist = 1 - (sp.point - linePos).magnitude;
							if (xDist > 0 && yDist > 0 && zDist > 0)
							{
								// Inside the box, the weight is the smaller sideways margin times
								// halfRadius. The sample is pulled toward its negation at rate
								// |power|.
								density = Mathf.Min(xDist, yDist) * halfRadius;
								density *= sp.power > 0 ? 1 : -1;
								sampleDensity = Mathf.Lerp(sampleDensity, -density, Mathf.Abs(sp.power));
							}
							else if (Mathf.Abs(zDist) < 2 && sampleDensity * sp.power > 0)
							{
								// Outside the box but within 2 units along the ray, samples whose
								// sign matches power's are blended on a one-unit border around the
								// box sides.
								if ((Mathf.Abs(xDist) <= 1 && yDist >= -1 || Mathf.Abs(yDist) <= 1 && xDist >= -1))
								{
									density = Mathf.Min(Mathf.Abs(xDist), Mathf.Abs(yDist)) * (sp.power < 0 ? -1 : 1);
									sampleDensity = Mathf.Lerp(sampleDensity, density, Mathf.Abs(sp.power));
								}
							}
							else
								density = 0;
							break;
						case SculptBrushShapes.Sphere:
							Vector3 diff = p - localPoint;
							if (diff.magnitude < halfRadius * 3)
							{
								density = Mathf.Sin(Mathf.PI * 0.5f * diff.magnitude / halfRadius) * halfRadius;
								density *= 0.5f;
								if (density >= 0)
								{
									sampleDensity = Mathf.Lerp(sampleDensity, density * (sp.power > 0 ? -1 : 1), Mathf.Abs(sp.power));
								}
								else if (density < 0 && sampleDensity * sp.power >= 0 && Mathf.Abs(density) < Mathf.Abs(sampleDensity))
								{
									sampleDensity = Mathf.Lerp(sampleDensity, density * (sp.power > 0 ? -1 : 1), Mathf.Abs(sp.power));
									density = Mathf.Abs(density);
								}
							}
							else
							{
								density = 0f;
							}
							break;
					}

					// Samples are clamped from -0.00001 up to 1 at smoothness 0, and from -1 up to
					// 1 at smoothness 1.
					sampleDensity = Mathf.Clamp(sampleDensity, Mathf.Lerp(-0.00001f, -1f, sp.smoothness), 1f);

					densityMap[x][y][z] = sampleDensity;
					colors[x][y][z] = Color.Lerp(colors[x][y][z], sp.texturePaint, Mathf.Abs(density) * 5f);
				}
			}
		}

		UpdateMesh();
	}


	void SetColorsForMesh()
	{
		Mesh mesh = myMF.mesh;
		Vector3[] mPoints = mesh.vertices;
		Color[] mCol = mesh.colors;
		if (mCol.Length != mPoints.Length)
			mCol = new Color[mPoints.Length];

		for (int i = 0; i < mCol.Length; i++)
		{
			Vector3 vertex = mPoints[i];
			if (float.IsNaN(vertex.x))
				mCol[i] = Color.black;
			else
			{
				int cx = (int)Mathf.Min(colors.Length - 1, Mathf.Max(0f, Mathf.Round(vertex.x)));
				int cy = (int)Mathf.Min(colors[0].Length - 1, Mathf.Max(0f, Mathf.Round(vertex.y)));
				int cz = (int)Mathf.Min(colors[0][0].Length - 1, Mathf.Max(0f, Mathf.Round(vertex.z)));
				mCol[i] = colors[cx][cy][cz];
				// Here alpha is set to 1, and each axis is clamped to its own grid length.
				mCol[i].a = 1f;
			}
		}
		mesh.colors = mCol;
	}

	void OnGUI()
	{
		if (GUI.Button(new Rect(8f, Screen.height - 60, 128f, 24f), "Reset"))
		{
			GenerateDensity();
			UpdateMesh();
		}
		// myCubes can hold a DualContour instance, so the button's label and target follow the
		// type of the current instance.
		if (myCubes is DualContour)
		{
			if (GUI.Button(new Rect(8f, Screen.height - 32, 128f, 24f), "Switch to MC"))
			{
				myCubes = MarchingCubes.Singleton;
				UpdateMesh();
			}
		}
		else
		{
			if (GUI.Button(new Rect(8f, Screen.height - 32, 128f, 24f), "Switch to DC"))
			{
				myCubes = DualContour.Singleton;
				UpdateMesh();
			}
		}
	}
	public static float DistanceToLine(Ray ray, Vector3 point)
	{
		// The cross product's length is the point's perpendicular distance from the ray's line,
		// because a Unity Ray keeps a unit direction.
		return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
	}
}
