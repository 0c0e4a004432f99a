// Stand-in for the engine's Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider and CharacterController: world bounds and ray tests of each shape.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or its nearest parent.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>This collider alone against the ray (the host's use key aims with it).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            float best = maxDistance;
            bool hit = Ray(ray.origin, ray.direction, ref best, out Vector3 normal);
            hitInfo = hit ? new RaycastHit { point = ray.origin + ray.direction * best, normal = normal, distance = best, collider = this } : new RaycastHit();
            return hit;
        }

        /// <summary>World-space bounds; for the round shapes those of the capsule from Segment.</summary>
        public virtual Bounds bounds
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b, out float r);
                Vector3 s = b - a;
                return new Bounds((a + b) * 0.5f, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) + Vector3.one * (2f * r));
            }
        }

        /// <summary>False while there is no shape to test (a MeshCollider without a mesh).</summary>
        internal virtual bool Solid { get { return true; } }

        /// <summary>The world segment and radius of a round shape (a sphere when a == b).</summary>
        internal virtual void Segment(out Vector3 a, out Vector3 b, out float r) { a = b = transform.position; r = 0f; }

        /// <summary>Shortens best to the distance of a nearer hit by the unit ray o + t*d, with the hit's world normal.</summary>
        internal virtual bool Ray(Vector3 o, Vector3 d, ref float best, out Vector3 normal)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            return Physics.RayCapsule(o, d, a, b, r, ref best, out normal);
        }

        /// <summary>The world capsule of a local one along axis dir (0 x, 1 y, 2 z).</summary>
        internal void Capsule(Vector3 center, float radius, float height, int dir, out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale, axis = Vector3.zero;
            axis[dir] = 1f;
            r = radius * Mathf.Max(Mathf.Abs(s[(dir + 1) % 3]), Mathf.Abs(s[(dir + 2) % 3]));
            Vector3 half = transform.rotation * axis * Mathf.Max(0f, height * Mathf.Abs(s[dir]) * 0.5f - r);
            a = transform.TransformPoint(center) - half;
            b = a + half * 2f;
        }

        /// <summary>World bounds of the 8 corners of a local box.</summary>
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            Quaternion q = transform.rotation;
            Bounds b = new Bounds(p + q * Vector3.Scale(s, center - size * 0.5f), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = Vector3.Scale(size, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f));
                b.Encapsulate(p + q * Vector3.Scale(s, center + corner));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return WorldBox(center, size); } }

        /// <summary>The ray in the box's local space, where its t is unchanged.</summary>
        internal override bool Ray(Vector3 o, Vector3 d, ref float best, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo;
            if (!Physics.Slab(center - size * 0.5f, center + size * 0.5f, lo, ld, best, out float t, out int axis) || axis < 0) return false;
            Vector3 n = Vector3.zero;
            n[axis] = ld[axis] > 0f ? -1f : 1f;
            normal = transform.TransformDirection(n);
            best = t;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            a = b = transform.TransformPoint(center);
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override void Segment(out Vector3 a, out Vector3 b, out float r) { Capsule(center, radius, height, direction, out a, out b, out r); }
    }

    /// <summary>Rays hit the mesh's triangles (from either side); overlaps use the mesh's bounds.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool Solid { get { return sharedMesh != null; } }

        public override Bounds bounds { get { return WorldBox(sharedMesh.bounds.center, sharedMesh.bounds.size); } }

        internal override bool Ray(Vector3 o, Vector3 d, ref float best, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 lo = transform.InverseTransformPoint(o), ld = transform.InverseTransformPoint(o + d) - lo;
            Vector3[] v = sharedMesh.vertices;
            int[] tris = sharedMesh.triangles;
            int hit = -1;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                // Möller-Trumbore in local space.
                Vector3 p0 = v[tris[i]], e1 = v[tris[i + 1]] - p0, e2 = v[tris[i + 2]] - p0, p = Vector3.Cross(ld, e2);
                float det = Vector3.Dot(e1, p);
                if (det == 0f) continue;
                Vector3 s = lo - p0, q = Vector3.Cross(s, e1);
                float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ld, q) / det, t = Vector3.Dot(e2, q) / det;
                if (u >= 0f && w >= 0f && u + w <= 1f && t >= 0f && t < best) { best = t; hit = i; }
            }
            if (hit < 0) return false;
            Vector3 a = transform.TransformPoint(v[tris[hit]]);
            normal = Vector3.Cross(transform.TransformPoint(v[tris[hit + 1]]) - a, transform.TransformPoint(v[tris[hit + 2]]) - a).normalized;
            return true;
        }
    }

    /// <summary>An upright capsule; it counts as a moving collider for the enter messages.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        internal override void Segment(out Vector3 a, out Vector3 b, out float r) { Capsule(center, radius, height, 1, out a, out b, out r); }
    }
}
