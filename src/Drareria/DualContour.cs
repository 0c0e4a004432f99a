using System.Collections.Generic;
using UnityEngine;

namespace Drareria
{
    /// <summary>
    /// Dual contouring: one vertex in each cell that the surface crosses, a quad across each crossed grid edge.
    /// </summary>
    public class DualContour : MarchingCubes
    {
        static DualContour _singleton;
        public static new DualContour Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new DualContour();
                }
                return _singleton;
            }
        }

        public static new bool March(float[] map, Triplet dim, ref Mesh mesh, int gutter, bool ambientOcclusion, float threshold, bool tangents)
        {
            return new DualContour().MarchInto(map, dim, ref mesh, gutter, ambientOcclusion, threshold, tangents);
        }

        public static new void MarchThreaded(float[] map, Triplet dim, Mesh mesh, MarchCallback callback, int gutter, bool ambientOcclusion, float threshold, bool updateCollider, bool tangents)
        {
            new DualContour().MarchThreadedInto(map, dim, mesh, callback, gutter, ambientOcclusion, threshold, updateCollider, tangents);
        }

        /// <summary>
        /// Edges starting inside the gutter are meshed, so neighbouring blocks share the cells on
        /// their border: those cells, half in the gutter, hold vertices too.
        /// </summary>
        protected override void Polygonise()
        {
            int g = GutterSize;
            int[] cellVertex = new int[map.Length];
            for (int x = g - 1; x < dim.x - g; x++)
            {
                for (int y = g - 1; y < dim.y - g; y++)
                {
                    for (int z = g - 1; z < dim.z - g; z++)
                    {
                        cellVertex[Index(x, y, z)] = PlaceVertex(x, y, z);
                    }
                }
            }

            for (int x = g; x < dim.x - g; x++)
            {
                for (int y = g; y < dim.y - g; y++)
                {
                    for (int z = g; z < dim.z - g; z++)
                    {
                        bool solid = Density(x, y, z) > threshold;
                        for (int axis = 0; axis < 3; axis++)
                        {
                            int[] p = { x, y, z };
                            p[axis]++;
                            if (solid == Density(p[0], p[1], p[2]) > threshold)
                            {
                                continue;
                            }
                            // The four cells around the edge, in turn round it.
                            int u = (axis + 1) % 3, v = (axis + 2) % 3;
                            int[] q = { x, y, z };
                            int a = cellVertex[Index(q[0], q[1], q[2])];
                            q[u]--;
                            int b = cellVertex[Index(q[0], q[1], q[2])];
                            q[v]--;
                            int c = cellVertex[Index(q[0], q[1], q[2])];
                            q[u]++;
                            int d = cellVertex[Index(q[0], q[1], q[2])];
                            if (solid)
                            {
                                triangles.AddRange(new int[] { a, b, c, a, c, d });
                            }
                            else
                            {
                                triangles.AddRange(new int[] { a, c, b, a, d, c });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the cell's vertex from where the surface crosses its edges: the point that best
        /// fits the crossings' planes (sharp features), kept in the cell and pulled toward the
        /// crossings' mean by Smoothness. Only the cell's own corners are read, so a cell shared
        /// by two blocks gets the same vertex in both.
        /// </summary>
        int PlaceVertex(int x, int y, int z)
        {
            float[] d = new float[8];
            int mask = 0;
            for (int c = 0; c < 8; c++)
            {
                d[c] = Density(x + (c & 1), y + (c >> 1 & 1), z + (c >> 2 & 1));
                if (d[c] > threshold)
                {
                    mask |= 1 << c;
                }
            }
            if (mask == 0 || mask == 255)
            {
                return -1;
            }

            List<Vector3> points = new List<Vector3>();
            List<Vector3> planes = new List<Vector3>();
            Vector3 mean = Vector3.zero, normal = Vector3.zero;
            for (int e = 0; e < 12; e++)
            {
                int axis = e >> 2;
                int a = (e & 1) << (axis + 1) % 3 | (e >> 1 & 1) << (axis + 2) % 3, b = a | 1 << axis;
                if ((mask >> a & 1) == (mask >> b & 1))
                {
                    continue;
                }
                Vector3 p = Vector3.Lerp(Corner(a), Corner(b), (threshold - d[a]) / (d[b] - d[a]));
                Vector3 n = -CellGradient(d, p).normalized;
                points.Add(p);
                planes.Add(n);
                mean += p;
                normal += n;
            }
            mean /= points.Count;

            // Least squares over the planes, with a little weight on the mean for the directions
            // that they leave free: solves (sum n n^T + w I) o = sum n (n . (p - mean)) by Cramer.
            Vector3 c0 = new Vector3(0.05f, 0, 0), c1 = new Vector3(0, 0.05f, 0), c2 = new Vector3(0, 0, 0.05f), r = Vector3.zero;
            for (int i = 0; i < points.Count; i++)
            {
                Vector3 n = planes[i];
                c0 += n * n.x;
                c1 += n * n.y;
                c2 += n * n.z;
                r += n * Vector3.Dot(n, points[i] - mean);
            }
            float det = Vector3.Dot(c0, Vector3.Cross(c1, c2));
            Vector3 sharp = mean + new Vector3(Vector3.Dot(r, Vector3.Cross(c1, c2)), Vector3.Dot(c0, Vector3.Cross(r, c2)), Vector3.Dot(c0, Vector3.Cross(c1, r))) / det;
            sharp = new Vector3(Mathf.Clamp01(sharp.x), Mathf.Clamp01(sharp.y), Mathf.Clamp01(sharp.z));

            vertices.Add(new Vector3(x, y, z) + Vector3.Lerp(sharp, mean, Smoothness));
            normals.Add(normal.normalized);
            return vertices.Count - 1;
        }

        static Vector3 Corner(int c)
        {
            return new Vector3(c & 1, c >> 1 & 1, c >> 2 & 1);
        }

        // The gradient of the cell's trilinear density at a point f inside it.
        static Vector3 CellGradient(float[] d, Vector3 f)
        {
            float[] g = new float[3];
            for (int c = 0; c < 8; c++)
            {
                for (int k = 0; k < 3; k++)
                {
                    float w = d[c];
                    for (int j = 0; j < 3; j++)
                    {
                        bool high = (c >> j & 1) == 1;
                        w *= j == k ? (high ? 1 : -1) : (high ? f[j] : 1 - f[j]);
                    }
                    g[k] += w;
                }
            }
            return new Vector3(g[0], g[1], g[2]);
        }
    }
}
