// Stand-in for the engine's Renderer, MeshRenderer, Material and Shader: they hold their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool ownCopies;
        public bool enabled = true;
        public bool receiveShadows = true;

        static Material[] Copy(Material[] a) { return a == null ? new Material[0] : (Material[])a.Clone(); }

        /// <summary>The first read of material(s) swaps the shared materials for this renderer's own copies.</summary>
        void MakeOwn()
        {
            if (ownCopies) return;
            // Each copy keeps the shared material's name unchanged, whereas Unity names a material
            // copied for a renderer with " (Instance)" added.
            for (int i = 0; i < mats.Length; i++) if (mats[i] != null) mats[i] = new Material(mats[i]);
            ownCopies = true;
        }

        public Material[] sharedMaterials { get { return Copy(mats); } set { mats = Copy(value); ownCopies = false; } }
        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; ownCopies = false; }
        }
        public Material[] materials { get { MakeOwn(); return Copy(mats); } set { mats = Copy(value); ownCopies = true; } }
        public Material material
        {
            get { MakeOwn(); return sharedMaterial; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; ownCopies = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            props = new Dictionary<string, object>(source.props);
        }

        T Get<T>(string key) { object v; return props.TryGetValue(key, out v) ? (T)v : default(T); }

        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInt(string name, int value) { props[name] = (float)value; }
        public int GetInt(string name) { return (int)Get<float>(name); }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetVector(string name, Vector4 value) { props[name] = value; }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Vector4> globals = new Dictionary<string, Vector4>();

        /// <summary>
        /// Always returns a new Shader carrying the given name, whereas Unity's Shader.Find gives
        /// null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
        public static Vector4 GetGlobalVector(string name) { Vector4 v; globals.TryGetValue(name, out v); return v; }
    }
}
