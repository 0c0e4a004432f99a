/*
 * Holds one cubic terrain cell as a grid of density samples, turns it into a mesh with the
 * DualContour mesher, and lets brushes reshape and paint it. Go sets up everything the other
 * members use. It creates the neighbor list, fills the grid from a world-space height field, adds
 * the mesh and collider components and builds the first mesh. DoSculpt edits densities and colors
 * under a brush and marks the cell dirty. UpdateMesh rebuilds only when the cell is dirty and
 * refreshes the collider on a jittered timer, and Update finishes a collider refresh that the
 * timer put off. Sculpt passes one brush stroke on to every listed neighbor by message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Drareria
{
    public class DCBlock : MonoBehaviour
    {
        /// <summary>
        /// These are the blocks that also receive each stroke given to Sculpt. AddNeighbor fills
        /// the list and ignores null and duplicate entries.
        /// </summary>
        [HideInInspector]
        public List<GameObject> neighbors;

        public float ColliderUpdateRate = 0.3f; //The rate at which the collider updates. This should not be changed at runtime, or will cause weird behavior.

        /// <summary>
        /// This starts true, so the first UpdateMesh call builds a mesh. DoSculpt sets it again
        /// whenever a sample changed, and UpdateMesh clears it after rebuilding.
        /// </summary>
        private bool DIRTY = true; //Is it dirty, and needs to do calculations.
        MeshFilter myMF; //It's mesh filter component.
        float ColliderUpdateTimer; //Internal collider update timer.
        bool colliderPending; //A mesh was built while the timer held the collider back.

        public bool GenerateTangents; //Should it bother generating tangents.
        public bool UseDualContour;

        /// <summary>
        /// This is a flat array of size³ samples, indexed x*size*size + y*size + z. The colors and
        /// normalMap fields hold the same grid as nested arrays.
        /// </summary>
        private float[] densityMap;
        private Color[][][] colors;
        private Vector3[][][] normalMap;
        private string fileName;
        private Triplet dimensions;

        public DCBlock()
        {

        }

        /// <summary>
        /// Adds the new neighbor.
        /// </summary>
        /// <param name="newNeighbor">New neighbor.</param>
        public void AddNeighbor(GameObject newNeighbor)
        {
            if (newNeighbor != null)
            {
                if (!neighbors.Contains(newNeighbor))
                {
                    neighbors.Add(newNeighbor);
                }
            }
        }

        /// <summary>
        /// Initialises the Terrain Block.
        /// </summary>
        /// <returns>The go.</returns>
        public IEnumerator Go(int size, Material[] Materials)
        {
            // The capacity of 27 fits a 3×3×3 group of cells.
            neighbors = new List<GameObject>(27);

            // The grid must be filled before UpdateMesh marches it at the end of Go.
            BuildDensityMap(size);

            myMF = gameObject.GetComponent<MeshFilter>();
            if (!myMF) myMF = gameObject.AddComponent<MeshFilter>();
            if (!gameObject.GetComponent<MeshCollider>())
                gameObject.AddComponent<MeshCollider>();
			
			// This yields for at least one frame before materials are assigned and the first mesh
			// is built, so a caller that yields on Go continues only after that build.
			yield return new WaitForSeconds(0.001f);
            GetComponent<Renderer>().materials = Materials;

			UpdateMesh(true);
        }

        /// <summary>
        /// Builds the density map.
        /// </summary>
        private void BuildDensityMap(int size)
        {
            // All three sides equal size. DCWorld passes cellSize + 6, so with 16 the grid has 22
            // samples per side, 10648 in all.
            dimensions = new Triplet(size, size, size);

            //Initialise our own density map.
            densityMap = new float[size * size * size];
            colors = new Color[size][][];
            normalMap = new Vector3[size][][];
            //Fill in the density map with our initial state.
            for (int i = 0; i < size; i++)
            {
                colors[i] = new Color[size][];
                normalMap[i] = new Vector3[size][];
                for (int ii = 0; ii < size; ii++)
                {
                    colors[i][ii] = new Color[size];
                    normalMap[i][ii] = new Vector3[size];
                    for (int iii = 0; iii < size; iii++)
                    {
                        // Samples lie at integer local coordinates and are taken into world space,
                        // so neighboring blocks sample one continuous field.
                        Vector3 worldPoint = transform.TransformPoint(new Vector3(i, ii, iii));
                        // The zero level sits at world height sin(x/4) + cos(z/4), and the value
                        // grows by one per unit downward, clamped to [-2, 2]. At world (0, 0, 0)
                        // the value is 0 + 1 = 1, while at (0, 5, 0) it is -4, clamped to -2.
                        densityMap[(i * size * size) + (ii * size) + iii] = Mathf.Clamp(-worldPoint.y + Mathf.Sin(worldPoint.x * 0.25f) + Mathf.Cos(worldPoint.z * 0.25f), -2f, 2f);
                        colors[i][ii][iii] = new Color(1f, 1f, 1f, 1f);
                        normalMap[i][ii][iii] = Vector3.up;
                    }
                }
            }
        }

        private void UpdateMesh(bool updateCollider = true)
        {
            // When the block is not dirty this does nothing, so repeated calls after a rebuild,
            // such as the trailing ones in Sculpt, cost nothing.
            if (DIRTY)
            {
                Mesh mesh = myMF.mesh;

                // March rebuilds the mesh in place through ref. Its return value decides below
                // whether the collider may take this mesh.
                bool colliderUpdateable = DualContour.March(densityMap, dimensions, ref mesh, 3, true, 0f, false);
                // Vertex colors are looked up from the vertex positions March just wrote, so this
                // call must come after March.
                SetColorsForMesh();

                if (GenerateTangents) TangentSolver.Solve(mesh);

                GetComponent<MeshFilter>().mesh = mesh;

                // The collider is refreshed only when the caller asks for it and the timer has run
                // out. Otherwise the refresh is marked pending for Update.
                if (updateCollider && ColliderUpdateTimer <= 0.0f)
                {
                    // Clearing first makes the collider rebuild even though the same Mesh object
                    // is assigned again. If March returned false, the collider stays empty.
                    GetComponent<MeshCollider>().sharedMesh = null;

                    if (colliderUpdateable)
                    {
                        GetComponent<MeshCollider>().sharedMesh = mesh;
                    }

                    // The random jitter spreads out the refreshes of many blocks. With the 0.3
                    // default, the next refresh waits between 0.3 and 0.6 seconds.
                    ColliderUpdateTimer = ColliderUpdateRate + Random.value * ColliderUpdateRate;
                    colliderPending = false;
                }
                else if (updateCollider)
                {
                    // Update gives the collider this mesh once the timer runs out.
                    colliderPending = true;
                }

                DIRTY = false;

            }
        }

        private void Update()
        {
            // The timer keeps counting below zero, so the next UpdateMesh that asks for a collider
            // refreshes it at once.
            ColliderUpdateTimer -= Time.deltaTime;
            if (colliderPending && ColliderUpdateTimer <= 0.0f)
            {
                // This forces a full mesh rebuild, not just a collider swap, because UpdateMesh
                // returns early when the block is not dirty.
                DIRTY = true;
                UpdateMesh(true);
            }
        }

        /// <summary>
        /// Sculpt based on the user's parameters.
        /// </summary>
        /// <param name="sp">Sculpting Parameters</param>
        private void Sculpt(SculptParameters sp)
        {
            // This block is edited first. Each neighbor then runs its own DoSculpt with the same
            // world-space brush, making its own bounds test and local mapping.
            DoSculpt(sp);
            for (int ii = 0; ii < neighbors.Count; ii++)
            {
                // SendMessage reaches the private DoSculpt and UpdateMesh by name. DoSculpt
                // already rebuilds, so the UpdateMesh message only matters if that block is still
                // dirty.
                neighbors[ii].SendMessage("DoSculpt", sp);
                neighbors[ii].SendMessage("UpdateMesh", true);
            }
			UpdateMesh(true);
            
        }
        private void DoSculpt(SculptParameters sp)//This is where the actual sculption takes place.
        {
            // This is a coarse early-out. The block is skipped when the brush sphere, widened by 8
            // units, misses a box that starts at the block's position and extends along lossyScale
            // times the sample count.
            if (!BoxIntersectsSphere(transform.position,
                transform.position + transform.lossyScale * densityMap.Length, sp.point, sp.radius + 8f))
                return;


            float halfRadius = sp.radius * 0.5f;
            // Samples sit at integer local coordinates, so the brush center is moved into local
            // space to bound the loops.
            Vector3 localPoint = transform.InverseTransformPoint(sp.point);
            // The loop bounds reach 4 beyond the brush half-size on each side and are clamped to
            // the grid. For localPoint.x = 10 and radius 4, x runs from 4 to 15.
            int minx = Mathf.FloorToInt(Mathf.Max(0, localPoint.x - halfRadius - 4));
            int miny = Mathf.FloorToInt(Mathf.Max(0, localPoint.y - halfRadius - 4));
            int minz = Mathf.FloorToInt(Mathf.Max(0, localPoint.z - halfRadius - 4));
            int maxx = Mathf.CeilToInt(Mathf.Min(dimensions.x, localPoint.x + halfRadius + 4));
            int maxy = Mathf.CeilToInt(Mathf.Min(dimensions.y, localPoint.y + halfRadius + 4));
            int maxz = Mathf.CeilToInt(Mathf.Min(dimensions.z, localPoint.z + halfRadius + 4));

            // The cube brush is aligned to the camera, with its sides following the camera's right
            // and up axes around the mouse ray.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Vector3 right = Camera.main.transform.right;
            Vector3 up = Camera.main.transform.up;

            // This sums the absolute brush weights. If it stays zero, no sample was affected and
            // the block is not flagged for a rebuild.
            float totalWeight = 0f;
            for (int x = minx; x < maxx; x++)
            {
                for (int y = miny; y < maxy; y++)
                {
                    for (int z = minz; z < maxz; z++)
                    {
                        // The layout matches BuildDensityMap. With 22 samples per side, (1, 2, 3)
                        // maps to 1*484 + 2*22 + 3 = 531.
                        int index = x * dimensions.y * dimensions.z + y * dimensions.z + z;
                        float density = 0f;
                        float sampleDensity = densityMap[index];
                        Vector3 point = new Vector3(x, y, z);

                        switch (sp.shape)
                        {				
                            case SculptBrushShapes.Cube:
                                Vector3 linePos = ray.origin + ray.direction * Vector3.Dot(ray.direction, transform.TransformPoint(point) - ray.origin);
                                // The cross product's parts along the camera's right and up axes
                                // give the sample's sideways offset from the mouse ray. xDist and
                                // yDist are how far that lies inside half the brush size, and zDist
                                // is the same along the ray from sp.point. Negative means outside.
                                Vector3 worldProject = Vector3.Cross(ray.direction, (transform.TransformPoint(point) - ray.origin));
                                float worldProjX = Vector3.Dot(right, worldProject);
                                Vector3 projPointX = right * worldProjX;

                                float xDist = halfRadius - projPointX.magnitude;

                                float worldProjY = Vector3.Dot(up, worldProject);
                                Vector3 projPointY = up * worldProjY;

                                float yDist = halfRadius - projPointY.magnitude;

                                Vector3 mousePoint = sp.point - linePos;
                                float zDist = halfRadius - mousePoint.magnitude;
                                bool inside = xDist >= 0 && yDist >= 0 && zDist >= 0;

                                bool nearby = xDist >= -2 && yDist >= -2 && zDist >= -2;
                                if (inside)
                                {
                                    // Inside the box, the weight is the smallest margin, signed by
                                    // power. The sample is pulled toward minus half of it, so a
                                    // positive power drives densities negative.
                                    density = Mathf.Min(Mathf.Min(Mathf.Abs(xDist), Mathf.Abs(yDist)), Mathf.Abs(zDist));
                                    density *= sp.power > 0 ? 1 : -1;

                                    if (inside || Mathf.Abs(sampleDensity) > Mathf.Abs(density))
                                    {
                                        sampleDensity = Mathf.Lerp(sampleDensity, -density * 0.5f, Mathf.Abs(sp.power));
                                    }
                                }
                                else if (nearby && sampleDensity * sp.power >= 0)
                                {
                                    // Signed distance outside the box. With one margin negative it
                                    // is that margin, otherwise the length of the negative ones.
                                    // yDist=-1 and zDist=-1 give -1.41.
                                    if (xDist >= 0)
                                    {
                                        if (yDist >= 0 && zDist < 0)
                                        {
                                            density = zDist;
                                        }
                                        else if (zDist >= 0 && yDist < 0)
                                        {
                                            density = yDist;
                                        }
                                        else density = -Mathf.Sqrt(zDist * zDist + yDist * yDist);
                                    }
                                    else if (yDist >= 0)
                                    {
                                        if (zDist >= 0)
                                        {
                                            density = xDist;
                                        }
                                        else
                                        {
                                            density = -Mathf.Sqrt(xDist * xDist + zDist * zDist);
                                        }
                                    }
                                    else if (zDist >= 0)
                                    {
                                        density = -Mathf.Sqrt(xDist * xDist + yDist * yDist);
                                    }
                                    else
                                    {
                                        density = -new Vector3(zDist, yDist, xDist).magnitude;
                                    }

                                    // Samples in the 2-unit shell around the box have already been
                                    // limited to those whose sign matches power's. Here they are
                                    // blended only when the outside distance is smaller than their
                                    // current magnitude.
                                    if (-density < Mathf.Abs(sampleDensity))
                                    {
                                        density *= sp.power < 0 ? 1 : -1;
                                        sampleDensity = Mathf.Lerp(sampleDensity, density * 0.5f, Mathf.Abs(sp.power));
                                    }
                                }
                                else
                                {
                                    density = 0;
                                }
                                break;
                            case SculptBrushShapes.Sphere:
                                Vector3 diff = point - localPoint;
                                // Reaches 1.5 times the brush radius. With radius 4 (halfRadius 2),
                                // d=2 gives 1, d=4 gives 0, and d=5 gives -0.71 after halving.
                                if (diff.magnitude < halfRadius * 3)
                                {
                                    density = Mathf.Sin(Mathf.PI * 0.5f * diff.magnitude / halfRadius) * halfRadius;
                                    density *= 0.5f;
                                    if (density >= 0)
                                    {
                                        // Within the inner band the sine is non-negative, and the
                                        // sample is blended toward it with the sign opposite to
                                        // power's.
                                        sampleDensity = Mathf.Lerp(sampleDensity, density * (sp.power > 0 ? -1 : 1), Mathf.Abs(sp.power));
                                    }
                                    else if (density < 0 && sampleDensity * sp.power >= 0 && Mathf.Abs(density) < Mathf.Abs(sampleDensity))
                                    {
                                        // In the outer ring, only samples already on power's side
                                        // and stronger than the ring value are softened. The
                                        // weight is then made positive so it still counts toward
                                        // totalWeight and paint.
                                        sampleDensity = Mathf.Lerp(sampleDensity, density * (sp.power > 0 ? -1 : 1), Mathf.Abs(sp.power));
                                        density = Mathf.Abs(density);
                                    }
                                }
                                break;
                        }
                        totalWeight += Mathf.Abs(density);

                        // The lower bound runs from -0.00001 at smoothness 0 to -1 at smoothness
                        // 1, and the upper bound is 1. With smoothness 0.5, a sample can fall to
                        // about -0.5.
                        sampleDensity = Mathf.Clamp(sampleDensity, Mathf.Lerp(-0.00001f, -1f, sp.smoothness), 1f);

                        densityMap[index] = sampleDensity;
                        // The paint strength is five times the weight, so paint applies fully from
                        // a weight of 0.2 upward.
                        colors[x][y][z] = Color.Lerp(colors[x][y][z], sp.texturePaint, Mathf.Abs(density) * 5f);
                    }
                }
            }

            if (totalWeight != 0.0f)
            {
                DIRTY = true;
                // A stroke whose total weight exceeds 10 clears the collider timer, so the rebuild
                // that follows refreshes the collider at once.
                if (Mathf.Abs(totalWeight) > 10f)
                {
                    ColliderUpdateTimer = -1f;
                }
            }

            UpdateMesh(true);
        }


        /// <summary>
        /// Determines whether any part of the Box intersects the Sphere from the specified Bmin, Bmax, C and r.
        /// </summary>
        /// <returns><c>true</c> if the box intersects the sphere; otherwise, <c>false</c>.</returns>
        /// <param name="Bmin">Box Minimum</param>
        /// <param name="Bmax">Box Maximum</param>
        /// <param name="C">The sphere center.</param>
        /// <param name="r">The sphere radius.</param>
        private static bool BoxIntersectsSphere(Vector3 Bmin, Vector3 Bmax, Vector3 C, float r)
        {
            // This sums the squared gap between the sphere center and the box on each axis where
            // the center lies outside the box. For box (0,0,0) to (10,10,10) and center (13,5,14),
            // the sum is 9 + 16 = 25, so a radius of 5 just touches.
            float dmin = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (C[i] < Bmin[i])
                    dmin += ((C[i] - Bmin[i]) * (C[i] - Bmin[i]));
                else if (C[i] > Bmax[i])
                    dmin += ((C[i] - Bmax[i]) * (C[i] - Bmax[i]));
            }
            return dmin <= r * r;
        }


        /// <summary>
        /// Sets the colors of the mesh.
        /// </summary>
        private void SetColorsForMesh()
        {
            Mesh mesh = myMF.mesh;
            // The existing colors are kept when their count matches the vertex count, so their
            // alpha survives. A fresh array starts all-zero, alpha included.
            Vector3[] mPoints = mesh.vertices;
            Color[] mCol = mesh.colors;
            if (mCol.Length != mPoints.Length)
                mCol = new Color[mPoints.Length];

            for (int i = 0; i < mCol.Length; i++)
            {
                Vector3 vertex = mPoints[i];
                // Vertices whose x is NaN are colored black and skip the grid lookup.
                if (float.IsNaN(vertex.x))
                    mCol[i] = Color.black;
                else
                {
                    // Each vertex takes the color of its nearest sample, clamped to the grid.
                    // colors.Length bounds all three axes because the grid is a cube.
                    int cx = (int)Mathf.Min(colors.Length - 1, Mathf.Max(0f, Mathf.Round(vertex.x)));
                    int cy = (int)Mathf.Min(colors.Length - 1, Mathf.Max(0f, Mathf.Round(vertex.y)));
                    int cz = (int)Mathf.Min(colors.Length - 1, Mathf.Max(0f, Mathf.Round(vertex.z)));
                    float a = mCol[i].a;
                    mCol[i] = colors[cx][cy][cz];
                    mCol[i].a = a;
                }
            }
            mesh.colors = mCol;
        }
    }
}
