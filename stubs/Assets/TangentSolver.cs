// Stands in for the tangent solver script: per-vertex tangents from a mesh's triangles, uvs and normals.
using UnityEngine;

public class TangentSolver
{
    // Sums each triangle's uv-space directions into its corners, then makes each tangent
    // orthonormal to the vertex normal; w is -1 where the uvs are mirrored. Vertices without a
    // uv direction (or a mesh without uvs) get any direction perpendicular to the normal.
    public static void Solve(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] uv = mesh.uv;
        int[] triangles = mesh.triangles;
        int count = vertices.Length;
        Vector3[] tan1 = new Vector3[count];
        Vector3[] tan2 = new Vector3[count];

        if (uv != null && uv.Length == count)
        {
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 e1 = vertices[b] - vertices[a];
                Vector3 e2 = vertices[c] - vertices[a];
                float s1 = uv[b].x - uv[a].x, s2 = uv[c].x - uv[a].x;
                float t1 = uv[b].y - uv[a].y, t2 = uv[c].y - uv[a].y;
                float det = s1 * t2 - s2 * t1;
                if (Mathf.Abs(det) < 1e-12f)
                {
                    continue;
                }
                float r = 1.0f / det;
                Vector3 sdir = (e1 * t2 - e2 * t1) * r;
                Vector3 tdir = (e2 * s1 - e1 * s2) * r;
                tan1[a] += sdir; tan1[b] += sdir; tan1[c] += sdir;
                tan2[a] += tdir; tan2[b] += tdir; tan2[c] += tdir;
            }
        }

        Vector4[] tangents = new Vector4[count];
        for (int i = 0; i < count; i++)
        {
            Vector3 n = normals != null && normals.Length == count ? normals[i] : Vector3.zero;
            Vector3 t = tan1[i] - n * Vector3.Dot(n, tan1[i]);
            if (t.sqrMagnitude < 1e-12f)
            {
                t = Vector3.Cross(n, Mathf.Abs(n.x) < 0.9f ? Vector3.right : Vector3.up);
                if (t.sqrMagnitude < 1e-12f)
                {
                    t = Vector3.right;
                }
            }
            t.Normalize();
            float w = Vector3.Dot(Vector3.Cross(n, t), tan2[i]) < 0.0f ? -1.0f : 1.0f;
            tangents[i] = new Vector4(t.x, t.y, t.z, w);
        }
        mesh.tangents = tangents;
    }
}
