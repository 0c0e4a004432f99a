// Stand-in for the engine's Physics, RaycastHit and Collision: a plain step (bodies, then enter messages) and ray, sphere and overlap queries.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        /// <summary>Enabled colliders with a shape, on active objects.</summary>
        static List<Collider> Live()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.enabled && c.Solid) live.Add(c);
            return live;
        }

        /// <summary>Called by the frame once after FixedUpdate: moves the bodies, then sends the enter messages of new overlaps.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(dt);
            List<Collider> all = Live();
            Bounds[] box = new Bounds[all.Count];
            Rigidbody[] body = new Rigidbody[all.Count];
            for (int i = 0; i < all.Count; i++) { box[i] = all[i].bounds; body[i] = all[i].attachedRigidbody; }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            // Only pairs with a moving side (a Rigidbody or a CharacterController) are tested; each once.
            bool[] done = new bool[all.Count];
            for (int i = 0; i < all.Count; i++)
            {
                Collider a = all[i];
                if (body[i] == null && !(a is CharacterController)) continue;
                done[i] = true;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider b = all[j];
                    if (done[j] || b.gameObject == a.gameObject || (body[i] != null && body[j] == body[i]) || ignored.Contains((a, b)) || !Overlap(a, box[i], b, box[j])) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    Send(a, body[i], trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)b : new Collision(b));
                    Send(b, body[j], trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)a : new Collision(a));
                }
            }
            touching = now;
        }

        /// <summary>The message goes to the collider's object and, when elsewhere, to its Rigidbody's object.</summary>
        static void Send(Collider c, Rigidbody body, string message, object arg)
        {
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != c.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Spheres by distance, everything else by its world bounds.</summary>
        static bool Overlap(Collider a, Bounds ba, Collider b, Bounds bb)
        {
            if (!ba.Intersects(bb)) return false;
            if (a is SphereCollider) return b is SphereCollider ? Vector3.Distance(ba.center, bb.center) <= ba.extents.x + bb.extents.x : bb.SqrDistance(ba.center) <= ba.extents.x * ba.extents.x;
            return !(b is SphereCollider) || ba.SqrDistance(bb.center) <= bb.extents.x * bb.extents.x;
        }

        /// <summary>The nearest hit among live colliders, triggers included.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = new RaycastHit();
            Vector3 o = ray.origin, d = ray.direction;
            float best = maxDistance;
            foreach (Collider c in Live())
            {
                // The bounds, padded a little, are tested first: a terrain holds many meshes of many triangles.
                Bounds b = c.bounds;
                Vector3 pad = b.extents * 0.001f + Vector3.one * 0.001f;
                if (Slab(b.min - pad, b.max + pad, o, d, best, out _, out _) && c.Ray(o, d, ref best, out Vector3 normal))
                {
                    hitInfo = new RaycastHit { point = o + d * best, normal = normal, distance = best, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Every live collider whose bounds come within radius of the swept segment.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 d = direction.normalized, r = Vector3.one * radius;
            foreach (Collider c in Live())
            {
                Bounds b = c.bounds;
                if (!Slab(b.min - r, b.max + r, origin, d, maxDistance, out float t, out _)) continue;
                Vector3 at = origin + d * t, point = b.ClosestPoint(at);
                hits.Add(new RaycastHit { point = point, normal = (at - point).normalized, distance = t, collider = c });
            }
            return hits.ToArray();
        }

        /// <summary>Every live collider whose bounds come within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Live().FindAll(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        /// <summary>
        /// Where the ray o + t*d (0 &lt;= t &lt;= max) enters the box lo..hi: t and the axis of the entered face,
        /// or t = 0 and axis -1 when o lies inside.
        /// </summary>
        internal static bool Slab(Vector3 lo, Vector3 hi, Vector3 o, Vector3 d, float max, out float t, out int axis)
        {
            t = 0f; axis = -1;
            float exit = max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > t) { t = t1; axis = i; }
                if (t2 < exit) exit = t2;
                if (t > exit) return false;
            }
            return true;
        }

        /// <summary>
        /// Nearest entry (0 &lt;= t &lt; best) of the unit ray o + t*d into the capsule of radius r around the segment a-b
        /// (a sphere when a == b). A ray starting inside does not hit.
        /// </summary>
        internal static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, ref float best, out Vector3 normal)
        {
            Vector3 ab = b - a, ao = o - a;
            float t = best, len = ab.sqrMagnitude;
            normal = Vector3.zero;
            if ((ao - ab * (len > 0f ? Mathf.Clamp01(Vector3.Dot(ao, ab) / len) : 0f)).sqrMagnitude <= r * r) return false;
            RaySphere(o, d, a, r, ref t);
            RaySphere(o, d, b, r, ref t);
            float k = Vector3.Dot(ab, d), m = Vector3.Dot(ab, ao);
            float qa = len - k * k, qb = len * Vector3.Dot(ao, d) - m * k, qc = len * ao.sqrMagnitude - m * m - r * r * len, h = qb * qb - qa * qc;
            if (qa > 1e-6f * len && h >= 0f)
            {
                float s = (-qb - Mathf.Sqrt(h)) / qa, y = m + s * k;
                if (s >= 0f && s < t && y > 0f && y < len) t = s;
            }
            if (t >= best) return false;
            Vector3 p = o + d * t;
            normal = (p - (a + ab * (len > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len) : 0f))).normalized;
            best = t;
            return true;
        }

        static void RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float t)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), h = b * b - oc.sqrMagnitude + r * r;
            if (h < 0f) return;
            float s = -b - Mathf.Sqrt(h);
            if (s >= 0f && s < t) t = s;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }

        internal Collision(Collider other) { collider = other; }
    }
}
