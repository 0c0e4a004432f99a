using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Drareria
{
    /// <summary>
    /// Marching cubes: meshes a density grid, where a density above the threshold is solid, in grid units.
    /// </summary>
    public class MarchingCubes
    {
        public delegate void MarchCallback(ref Mesh mesh, bool updateCollider);

        // Length in cells of the skirts hung down a block's outer faces to hide seams; 0 hangs none.
        public static float USE_CURTAINS = 0;
        public static int AMBO_RAYS = 8;
        // Fast ambient occlusion reads the nearest sample along each ray instead of blending eight.
        public static bool FAST_AMBO = true;
        // Dual contour only: 0 keeps sharp features, 1 puts each vertex at the mean of its crossings.
        public static float Smoothness = 0;

        static MarchingCubes _singleton;
        public static MarchingCubes Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new MarchingCubes();
                }
                return _singleton;
            }
        }

        // Only the cells at least this far inside the grid are meshed.
        public int GutterSize = 1;

        protected float[] map;
        protected Triplet dim;
        protected float threshold;
        protected List<Vector3> vertices = new List<Vector3>();
        protected List<Vector3> normals = new List<Vector3>();
        protected List<int> triangles = new List<int>();
        Color[] colors;

        // Corner c of a cell sits at (c & 1, c >> 1 & 1, c >> 2 & 1). Edge e runs along axis e / 4
        // from the corner whose next axis is e & 1 and whose axis after that is e >> 1 & 1. Each
        // row holds loops of crossed edges: a count (negative: fan round the centre), then edges.
        static readonly int[][] triTable = BuildTriTable();

        public void SetDensityMap(float[][][] densityMap)
        {
            dim = new Triplet(densityMap.Length, densityMap[0].Length, densityMap[0][0].Length);
            map = new float[dim.x * dim.y * dim.z];
            for (int x = 0; x < dim.x; x++)
            {
                for (int y = 0; y < dim.y; y++)
                {
                    Array.Copy(densityMap[x][y], 0, map, (x * dim.y + y) * dim.z, dim.z);
                }
            }
        }

        public void March(float threshold)
        {
            this.threshold = threshold;
            vertices.Clear();
            normals.Clear();
            triangles.Clear();
            colors = null;
            Polygonise();
            if (USE_CURTAINS > 0)
            {
                HangCurtains();
            }
        }

        /// <summary>
        /// Returns whether the mesh has triangles.
        /// </summary>
        public static bool March(float[] map, Triplet dim, ref Mesh mesh, int gutter, bool ambientOcclusion, float threshold, bool tangents)
        {
            return new MarchingCubes().MarchInto(map, dim, ref mesh, gutter, ambientOcclusion, threshold, tangents);
        }

        /// <summary>
        /// Meshes on a worker thread, then fills the mesh and calls back on the main thread.
        /// </summary>
        public static void MarchThreaded(float[] map, Triplet dim, Mesh mesh, MarchCallback callback, int gutter, bool ambientOcclusion, float threshold, bool updateCollider, bool tangents)
        {
            new MarchingCubes().MarchThreadedInto(map, dim, mesh, callback, gutter, ambientOcclusion, threshold, updateCollider, tangents);
        }

        protected bool MarchInto(float[] map, Triplet dim, ref Mesh mesh, int gutter, bool ambientOcclusion, float threshold, bool tangents)
        {
            Build(map, dim, gutter, ambientOcclusion, threshold);
            if (mesh == null)
            {
                mesh = new Mesh();
            }
            Fill(mesh, tangents);
            return triangles.Count > 0;
        }

        protected void MarchThreadedInto(float[] map, Triplet dim, Mesh mesh, MarchCallback callback, int gutter, bool ambientOcclusion, float threshold, bool updateCollider, bool tangents)
        {
            Loom.RunAsync(() =>
            {
                Build(map, dim, gutter, ambientOcclusion, threshold);
                // The mesh API belongs to the main thread.
                Loom.QueueOnMainThread(() =>
                {
                    Fill(mesh, tangents);
                    callback(ref mesh, updateCollider);
                });
            });
        }

        void Build(float[] map, Triplet dim, int gutter, bool ambientOcclusion, float threshold)
        {
            this.map = map;
            this.dim = dim;
            GutterSize = gutter;
            March(threshold);
            if (ambientOcclusion)
            {
                IEnumerator ao = GenerateAmbientOcculsion(AMBO_RAYS);
                while (ao.MoveNext()) { }
            }
        }

        void Fill(Mesh mesh, bool tangents)
        {
            UpdateMesh(mesh);
            if (tangents)
            {
                TangentSolver.Solve(mesh);
            }
        }

        /// <summary>
        /// Writes the last march into the mesh: vertices, triangles, normals, colours and uvs.
        /// </summary>
        public void UpdateMesh(Mesh mesh)
        {
            Color[] cols = (colors != null && colors.Length == vertices.Count) ? colors : new Color[vertices.Count];
            Vector2[] uv = new Vector2[vertices.Count];
            for (int i = 0; i < uv.Length; i++)
            {
                uv[i] = new Vector2(vertices[i].x, vertices[i].z);
                if (cols != colors)
                {
                    cols[i] = Color.white;
                }
            }

            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.colors = cols;
            mesh.uv = uv;
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Shades each vertex by the share of rays, cast over its outer hemisphere for 8 cells, that
        /// meet solid: colour and alpha both carry the light left.
        /// </summary>
        public IEnumerator GenerateAmbientOcculsion(int rays)
        {
            Vector3[] dirs = new Vector3[rays];
            for (int r = 0; r < rays; r++)
            {
                // A golden-angle spiral spreads the rays evenly over the sphere.
                float h = 1 - (2 * r + 1) / (float)rays, ring = Mathf.Sqrt(1 - h * h), a = r * 2.3999632f;
                dirs[r] = new Vector3(Mathf.Cos(a) * ring, h, Mathf.Sin(a) * ring);
            }

            colors = new Color[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector3 n = normals[i];
                Vector3 start = vertices[i] + n;
                int blocked = 0;
                foreach (Vector3 dir in dirs)
                {
                    Vector3 d = Vector3.Dot(dir, n) < 0 ? -dir : dir;
                    for (int s = 0; s < 8; s++)
                    {
                        if (Sample(start + d * s) > threshold)
                        {
                            blocked++;
                            break;
                        }
                    }
                }

                float light = 1 - blocked / (float)rays;
                colors[i] = new Color(light, light, light, light);
                if (i % 1024 == 1023)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Each vertex, still in grid units, takes its nearest voxel's colour, darkened by the
        /// occlusion kept in the mesh's alpha. Coarser levels of detail are stretched onto the
        /// full, cubic colour grid.
        /// </summary>
        public static void ApplyColorsToMesh(ref Mesh mesh, ref Color[] colors, Triplet dim, bool ambientOcclusion)
        {
            Triplet size = colors.Length == dim.x * dim.y * dim.z ? dim : Triplet.one * Mathf.RoundToInt(Mathf.Pow(colors.Length, 1f / 3));
            Vector3 stretch = new Vector3((size.x - 1f) / (dim.x - 1), (size.y - 1f) / (dim.y - 1), (size.z - 1f) / (dim.z - 1));
            Vector3[] verts = mesh.vertices;
            Color[] shade = mesh.colors;
            Color[] result = new Color[verts.Length];
            for (int i = 0; i < verts.Length; i++)
            {
                Vector3 p = Vector3.Scale(verts[i], stretch);
                int x = Math.Clamp(Mathf.RoundToInt(p.x), 0, size.x - 1);
                int y = Math.Clamp(Mathf.RoundToInt(p.y), 0, size.y - 1);
                int z = Math.Clamp(Mathf.RoundToInt(p.z), 0, size.z - 1);
                Color c = colors[(x * size.y + y) * size.z + z];
                if (ambientOcclusion && shade.Length == verts.Length)
                {
                    float a = shade[i].a;
                    c = new Color(c.r * a, c.g * a, c.b * a, a);
                }
                result[i] = c;
            }
            mesh.colors = result;
        }

        /// <summary>
        /// Resamples a flat x-major grid to another size. The gutter lines stay aligned: the
        /// interior from gutter to size - gutter is stretched onto the source's, and the gutter
        /// keeps that spacing, clamped to the source.
        /// </summary>
        public static T[] Resample3DArrayWithGutter<T>(T[] source, Triplet from, Triplet to, int gutter) where T : System.Numerics.IFloatingPoint<T>
        {
            T[] result = new T[to.x * to.y * to.z];
            Func<int, int, int, float> at = (x, y, z) =>
                float.CreateTruncating(source[(Math.Clamp(x, 0, from.x - 1) * from.y + Math.Clamp(y, 0, from.y - 1)) * from.z + Math.Clamp(z, 0, from.z - 1)]);
            for (int x = 0; x < to.x; x++)
            {
                for (int y = 0; y < to.y; y++)
                {
                    for (int z = 0; z < to.z; z++)
                    {
                        Vector3 p = new Vector3(Remap(x, from.x, to.x, gutter), Remap(y, from.y, to.y, gutter), Remap(z, from.z, to.z, gutter));
                        result[(x * to.y + y) * to.z + z] = T.CreateTruncating(TrilinearSample.Blend(at, p));
                    }
                }
            }
            return result;
        }

        static float Remap(int i, int from, int to, int gutter)
        {
            return Mathf.Clamp(gutter + (i - gutter) * (from - 2f * gutter) / (to - 2f * gutter), 0, from - 1);
        }

        protected int Index(int x, int y, int z)
        {
            return (x * dim.y + y) * dim.z + z;
        }

        protected float Density(int x, int y, int z)
        {
            return map[(x * dim.y + y) * dim.z + z];
        }

        float Sample(Vector3 p)
        {
            if (FAST_AMBO)
            {
                return Density(Math.Clamp(Mathf.RoundToInt(p.x), 0, dim.x - 1), Math.Clamp(Mathf.RoundToInt(p.y), 0, dim.y - 1), Math.Clamp(Mathf.RoundToInt(p.z), 0, dim.z - 1));
            }
            return TrilinearSample.Blend((x, y, z) => Density(Math.Clamp(x, 0, dim.x - 1), Math.Clamp(y, 0, dim.y - 1), Math.Clamp(z, 0, dim.z - 1)), p);
        }

        protected virtual void Polygonise()
        {
            int g = GutterSize;
            int[] edgeVertex = new int[map.Length * 3];
            Array.Fill(edgeVertex, -1);
            for (int x = g; x < dim.x - g; x++)
            {
                for (int y = g; y < dim.y - g; y++)
                {
                    for (int z = g; z < dim.z - g; z++)
                    {
                        int mask = 0;
                        for (int c = 0; c < 8; c++)
                        {
                            if (Density(x + (c & 1), y + (c >> 1 & 1), z + (c >> 2 & 1)) > threshold)
                            {
                                mask |= 1 << c;
                            }
                        }
                        int[] row = triTable[mask];
                        for (int i = 0; i < row.Length; i += Math.Abs(row[i]) + 1)
                        {
                            int n = Math.Abs(row[i]);
                            int[] loop = new int[n];
                            for (int j = 0; j < n; j++)
                            {
                                loop[j] = EdgeVertex(edgeVertex, x, y, z, row[i + 1 + j]);
                            }
                            if (row[i] > 0)
                            {
                                for (int j = 1; j + 1 < n; j++)
                                {
                                    triangles.AddRange(new int[] { loop[0], loop[j], loop[j + 1] });
                                }
                                continue;
                            }
                            Vector3 centre = Vector3.zero, normal = Vector3.zero;
                            foreach (int v in loop)
                            {
                                centre += vertices[v];
                                normal += normals[v];
                            }
                            vertices.Add(centre / n);
                            normals.Add(normal.normalized);
                            for (int j = 0; j < n; j++)
                            {
                                triangles.AddRange(new int[] { vertices.Count - 1, loop[j], loop[(j + 1) % n] });
                            }
                        }
                    }
                }
            }
        }

        // One vertex per crossed grid edge, shared by the cells around it.
        int EdgeVertex(int[] edgeVertex, int x, int y, int z, int edge)
        {
            int axis = edge >> 2;
            int[] p = { x, y, z };
            p[(axis + 1) % 3] += edge & 1;
            p[(axis + 2) % 3] += edge >> 1 & 1;
            int key = Index(p[0], p[1], p[2]) * 3 + axis;
            if (edgeVertex[key] < 0)
            {
                int[] q = { p[0], p[1], p[2] };
                q[axis]++;
                float d0 = Density(p[0], p[1], p[2]);
                float t = (threshold - d0) / (Density(q[0], q[1], q[2]) - d0);
                edgeVertex[key] = vertices.Count;
                vertices.Add(Vector3.Lerp(new Vector3(p[0], p[1], p[2]), new Vector3(q[0], q[1], q[2]), t));
                // Normals point down the density gradient, from solid to empty.
                normals.Add(-Vector3.Lerp(Gradient(p[0], p[1], p[2]), Gradient(q[0], q[1], q[2]), t).normalized);
            }
            return edgeVertex[key];
        }

        Vector3 Gradient(int x, int y, int z)
        {
            return new Vector3(
                Density(Math.Min(x + 1, dim.x - 1), y, z) - Density(Math.Max(x - 1, 0), y, z),
                Density(x, Math.Min(y + 1, dim.y - 1), z) - Density(x, Math.Max(y - 1, 0), z),
                Density(x, y, Math.Min(z + 1, dim.z - 1)) - Density(x, y, Math.Max(z - 1, 0)));
        }

        /// <summary>
        /// Edges used by a single triangle lie on the meshed region's outer faces. From each one a
        /// skirt hangs away from the surface within the nearest face's plane.
        /// </summary>
        void HangCurtains()
        {
            Dictionary<long, int[]> open = new Dictionary<long, int[]>();
            for (int t = 0; t < triangles.Count; t += 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    int a = triangles[t + i], b = triangles[t + (i + 1) % 3];
                    long key = (long)Math.Min(a, b) * vertices.Count + Math.Max(a, b);
                    if (!open.Remove(key))
                    {
                        open.Add(key, new int[] { a, b });
                    }
                }
            }

            Dictionary<int, int> hung = new Dictionary<int, int>();
            foreach (int[] e in open.Values)
            {
                int a = Hang(e[0], hung), b = Hang(e[1], hung);
                // Runs the edge the other way round, as a neighbouring face does, so the winding carries on.
                triangles.AddRange(new int[] { e[1], e[0], a, e[1], a, b });
            }
        }

        int Hang(int v, Dictionary<int, int> hung)
        {
            int h;
            if (!hung.TryGetValue(v, out h))
            {
                Vector3 p = vertices[v];
                int[] size = { dim.x, dim.y, dim.z };
                int axis = 0;
                float nearest = float.MaxValue;
                for (int k = 0; k < 3; k++)
                {
                    float d = Mathf.Min(Mathf.Abs(p[k] - GutterSize), Mathf.Abs(p[k] - (size[k] - GutterSize)));
                    if (d < nearest)
                    {
                        nearest = d;
                        axis = k;
                    }
                }
                Vector3 across = axis == 0 ? Vector3.right : (axis == 1 ? Vector3.up : Vector3.forward);
                Vector3 down = -normals[v];
                down -= across * Vector3.Dot(down, across);

                h = vertices.Count;
                hung.Add(v, h);
                vertices.Add(p + down.normalized * USE_CURTAINS);
                normals.Add(normals[v]);
            }
            return h;
        }

        /// <summary>
        /// Builds the triangle table. Around each cube face, seen from outside, the surface enters
        /// the solid at one crossed edge and leaves it at the next, so the surface cuts off every
        /// run of solid corners and neighbouring cells agree on their shared face. Chaining these
        /// steps gives closed loops of edges, each fanned into triangles.
        /// </summary>
        static int[][] BuildTriTable()
        {
            int[][] table = new int[256][];
            int[] square = { 0, 1, 3, 2 };
            for (int mask = 0; mask < 256; mask++)
            {
                int[] next = new int[12];
                Array.Fill(next, -1);
                for (int f = 0; f < 6; f++)
                {
                    int k = f >> 1, u = (k + 1) % 3, v = (k + 2) % 3, entry = -1;
                    int[] ring = new int[4];
                    for (int i = 0; i < 4; i++)
                    {
                        int s = square[(f & 1) == 1 ? i : 3 - i];
                        ring[i] = (f & 1) << k | (s & 1) << u | (s >> 1) << v;
                    }
                    // Twice round, so that a leaving edge met before the first entry pairs too.
                    for (int i = 0; i < 8; i++)
                    {
                        int a = ring[i & 3], b = ring[(i + 1) & 3];
                        bool solidB = (mask >> b & 1) == 1;
                        if (solidB == ((mask >> a & 1) == 1))
                        {
                            continue;
                        }
                        int axis = (a ^ b) >> 1, low = a & b;
                        int edge = axis * 4 + (low >> (axis + 1) % 3 & 1) + 2 * (low >> (axis + 2) % 3 & 1);
                        if (solidB)
                        {
                            entry = edge;
                        }
                        else if (entry >= 0)
                        {
                            next[entry] = edge;
                        }
                    }
                }

                List<int> row = new List<int>();
                for (int e = 0; e < 12; e++)
                {
                    List<int> loop = new List<int>();
                    for (int c = e; next[c] >= 0; )
                    {
                        loop.Add(c);
                        int n = next[c];
                        next[c] = -1;
                        c = n;
                    }
                    if (loop.Count == 0)
                    {
                        continue;
                    }
                    // A loop that comes back to a face it already crossed (a face with four
                    // crossings) is fanned round its centre: a fan from a corner could lay a
                    // diagonal on that face, where the neighbouring cell may lay the same one.
                    bool centre = false;
                    for (int i = 0; i < loop.Count; i++)
                    {
                        for (int j = i + 2; j < loop.Count - (i == 0 ? 1 : 0); j++)
                        {
                            centre |= (Faces(loop[i]) & Faces(loop[j])) != 0;
                        }
                    }
                    row.Add(centre ? -loop.Count : loop.Count);
                    row.AddRange(loop);
                }
                table[mask] = row.ToArray();
            }
            return table;
        }

        // The two cube faces that an edge lies on, as bits 2 * axis + side.
        static int Faces(int edge)
        {
            int axis = edge >> 2;
            return 1 << ((axis + 1) % 3 * 2 + (edge & 1)) | 1 << ((axis + 2) % 3 * 2 + (edge >> 1 & 1));
        }
    }
}
