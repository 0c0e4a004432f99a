// Stand-in for the engine's player loop: the scene's objects, messages found by name, the frame,
// coroutines, Invoke, Destroy, Instantiate and primitive meshes.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static bool buildingAsset;
        internal static readonly object sceneLock = new object();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> methods = new ConcurrentDictionary<(Type, string), MethodInfo[]>();
        internal static string pendingScene;

        internal static void Register(GameObject go) { lock (sceneLock) objects.Add(go); }
        internal static List<GameObject> Objects() { lock (sceneLock) return objects.Where(g => !g.destroyed).ToList(); }

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (go.activeInHierarchy) Wake(c);
            return c;
        }

        static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; SendTo(c, "Awake", null, false); }
            if (c is Behaviour b && b.isEnabled && !c.destroyed) SendTo(c, "OnEnable", null, false);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform t in go.transform.children.ToArray()) foreach (var g in Tree(t.gameObject)) yield return g;
        }

        internal static HashSet<GameObject> ActiveComponents(GameObject go) { return go == null ? null : new HashSet<GameObject>(Tree(go).Where(g => g.activeInHierarchy)); }

        internal static void ActivityChanged(GameObject go, HashSet<GameObject> before)
        {
            if (go == null || before == null) return;
            foreach (var g in Tree(go))
            {
                bool was = before.Contains(g), now = g.activeInHierarchy;
                if (was == now) continue;
                foreach (var c in g.components.ToArray())
                {
                    if (now) Wake(c);
                    else
                    {
                        if (c is Behaviour b && b.isEnabled) SendTo(c, "OnDisable", null, false);
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
            }
        }

        // Messages: the first method of that name on the most derived type, any visibility, 0 or 1 parameter.
        static MethodInfo[] Find(Type type, string name)
        {
            return methods.GetOrAdd((type, name), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(Object); t = t.BaseType)
                {
                    var found = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).Where(m => m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToArray();
                    if (found.Length > 0) return found;
                }
                return new MethodInfo[0];
            });
        }

        internal static bool SendTo(object target, string name, object value, bool allowParam)
        {
            MethodInfo[] found = Find(target.GetType(), name);
            if (found.Length == 0) return false;
            MethodInfo m = found.FirstOrDefault(f => f.GetParameters().Length == 1 && allowParam && (value == null ? !f.GetParameters()[0].ParameterType.IsValueType : f.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                ?? found.FirstOrDefault(f => f.GetParameters().Length == 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Report(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // Coroutines run until they yield; a nested IEnumerator runs inside, a Coroutine is waited for.
        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); more = false; co.stack.Clear(); }
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; co.owner.coroutines.Remove(co); }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = current as Coroutine;
                co.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : Time.time + Time.deltaTime * 0.5f;
                return;
            }
        }

        static IEnumerable<T> Live<T>(List<GameObject> scene) where T : Component
        {
            foreach (var go in scene)
                foreach (var c in go.components.ToArray())
                    if (c is T t && !c.destroyed && go.activeInHierarchy && (!(c is Behaviour b) || b.isEnabled)) yield return t;
        }

        internal static void Frame()
        {
            Time.time += Time.deltaTime;
            Input.NextFrame();
            var scene = Objects();
            foreach (var mb in Live<MonoBehaviour>(scene).Where(m => !m.started && m.awoken).ToList())
                if (!mb.destroyed && mb.isActiveAndEnabled) { mb.started = true; SendTo(mb, "Start", null, false); }
            // In this stub, FixedUpdate and one physics step of Time.fixedDeltaTime run exactly
            // once per frame, whatever Time.deltaTime is. Unity runs them once for each fixed step
            // the elapsed time holds, which can be zero or several times in a frame.
            Call(scene, "FixedUpdate");
            Physics.Step(Time.fixedDeltaTime);
            Call(scene, "Update");
            foreach (var go in scene)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed || !go.activeInHierarchy) continue;
                    foreach (var co in mb.coroutines.ToArray())
                        if (!co.done && (co.waitFor == null ? co.resumeAt <= Time.time : co.waitFor.done)) Step(co);
                    foreach (var inv in mb.invokes.Where(i => i.Value <= Time.time + 1e-4f).ToList())
                    {
                        mb.invokes.Remove(inv);
                        SendTo(mb, inv.Key, null, false);
                    }
                }
            Call(scene, "LateUpdate");
            GUI.BeginFrame();
            // This stub sends OnGUI once per frame, while Unity calls it at least twice, for
            // layout and for repaint, and once more for each input event.
            Call(scene, "OnGUI");
            foreach (var d in destroys.Where(d => d.Value <= Time.time + 1e-4f).ToList()) { destroys.Remove(d); DestroyNow(d.Key); }
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; EngineHost.Build(s); }
        }

        static void Call(List<GameObject> scene, string message)
        {
            foreach (var mb in Live<MonoBehaviour>(scene).ToList())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) SendTo(mb, message, null, false);
        }

        internal static void ScheduleDestroy(Object obj, float at) { destroys.Add(new KeyValuePair<Object, float>(obj, at)); }

        /// <summary>
        /// A Transform passed here is only flagged as destroyed and stays on its object. Unity
        /// refuses to destroy a Transform and logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                // Every component hears OnDestroy while its siblings are still there, then all go.
                foreach (var c in go.components.ToArray()) Unhook(c, active);
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                lock (sceneLock) objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform)) { Unhook(c, c.gameObject.activeInHierarchy); c.destroyed = true; c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void Unhook(Component c, bool active)
        {
            if (active && c is Behaviour b && b.isEnabled) SendTo(c, "OnDisable", null, false);
            if (c.awoken) SendTo(c, "OnDestroy", null, false);
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void Clear()
        {
            foreach (var go in Objects().Where(g => g.transform.parent == null)) DestroyNow(go);
            destroys.Clear();
        }

        internal static void Quit()
        {
            foreach (var go in Objects()) foreach (var c in go.components.ToArray()) SendTo(c, "OnApplicationQuit", null, false);
        }

        // Instantiate: a copy of the object tree; serialized fields are copied, references inside the tree remapped.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            // In this stub, objects other than GameObjects and components are copied member by
            // member, so reference fields such as arrays stay shared with the original, and the
            // name gets no (Clone) suffix. Unity copies their serialized data and appends (Clone).
            if (!(original is GameObject) && !(original is Component)) return (Object)CopyObject(original);
            GameObject src = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>();
            bool wasBuilding = buildingAsset;
            buildingAsset = true;
            GameObject copy = CopyTree(src, map);
            buildingAsset = wasBuilding;
            foreach (var pair in map) if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";
            Transform t = copy.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            if (!wasBuilding)
            {
                foreach (var g in Tree(copy)) { g.isAsset = false; Register(g); }
                ActivityChanged(copy, new HashSet<GameObject>());
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name);
            dst.tag = src.tag; dst.layer = src.layer;
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst; map[src.transform] = dst.transform;
            foreach (var c in src.components) if (!(c is Transform) && !c.destroyed) map[c] = Attach(dst, c.GetType());
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(dst.transform, false);
                Transform ct = child, dt = cc.transform;
                dt.localPosition = ct.localPosition; dt.localRotation = ct.localRotation; dt.localScale = ct.localScale;
            }
            return dst;
        }

        static object CopyObject(object src) { return src.GetType().GetMethod("MemberwiseClone", AnyInstance).Invoke(src, null); }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).isEnabled = fb.isEnabled;
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    if (!engine && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    object v = f.GetValue(from);
                    // As the engine's serializer does, a serialized array or list is never copied as null.
                    if (v == null && !engine && f.FieldType.IsArray) v = Array.CreateInstance(f.FieldType.GetElementType(), 0);
                    if (v == null && !engine && f.FieldType.IsGenericType && typeof(IList).IsAssignableFrom(f.FieldType)) v = Activator.CreateInstance(f.FieldType);
                    if (v == null || f.FieldType.IsValueType || v is string) { f.SetValue(to, v); continue; }
                    if (v is Object o) { f.SetValue(to, map.TryGetValue(o, out object m) ? m : o); continue; }
                    if (v is Array a)
                    {
                        var na = (Array)a.Clone();
                        for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out object m)) na.SetValue(m, i);
                        f.SetValue(to, na); continue;
                    }
                    if (v is IList list && f.FieldType.IsGenericType)
                    {
                        var nl = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out object m) ? m : e);
                        f.SetValue(to, nl); continue;
                    }
                    // Here an instance of a Serializable class is passed by reference, also inside
                    // lists, so the copy shares it with the original, and a null stays null. Unity
                    // serializes such fields by value, so the copy gets its own instance and never
                    // a null.
                    if (engine || f.FieldType.IsDefined(typeof(SerializableAttribute), false)) f.SetValue(to, v);
                }
            }
        }

        // Unit meshes of the primitives.
        internal static Mesh PrimitiveMesh(PrimitiveType type)
        {
            var mesh = new Mesh();
            var v = new List<Vector3>();
            var tri = new List<int>();
            void Quad(Vector3 c, Vector3 u, Vector3 r)
            {
                int i = v.Count;
                v.Add(c - u - r); v.Add(c + u - r); v.Add(c + u + r); v.Add(c - u + r);
                tri.AddRange(new[] { i, i + 1, i + 2, i, i + 2, i + 3 });
            }
            switch (type)
            {
                case PrimitiveType.Cube:
                    foreach (Vector3 n in new[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back })
                    {
                        Vector3 u = Mathf.Abs(n.y) > 0.5f ? Vector3.forward : Vector3.up;
                        Quad(n * 0.5f, u * 0.5f, Vector3.Cross(n, u) * 0.5f);
                    }
                    break;
                case PrimitiveType.Plane: Quad(Vector3.zero, Vector3.forward * 5f, Vector3.right * 5f); break;
                case PrimitiveType.Quad: Quad(Vector3.zero, Vector3.up * 0.5f, Vector3.right * 0.5f); break;
                // In this stub, Sphere, Capsule and Cylinder all get this unit sphere, and no
                // primitive gets UVs. Unity builds separate capsule and cylinder meshes, each two
                // units tall.
                default:
                    const int rings = 8, segs = 12;
                    for (int r = 0; r <= rings; r++)
                        for (int s = 0; s <= segs; s++)
                        {
                            float a = Mathf.PI * r / rings, b = 2 * Mathf.PI * s / segs;
                            v.Add(new Vector3(Mathf.Sin(a) * Mathf.Cos(b), Mathf.Cos(a), Mathf.Sin(a) * Mathf.Sin(b)) * 0.5f);
                        }
                    for (int r = 0; r < rings; r++)
                        for (int s = 0; s < segs; s++)
                        {
                            int i = r * (segs + 1) + s, j = i + segs + 1;
                            tri.AddRange(new[] { i, i + 1, j, j, i + 1, j + 1 });
                        }
                    break;
            }
            mesh.vertices = v.ToArray();
            mesh.triangles = tri.ToArray();
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
