// The host's side of the engine stand-in (the part the editor or player plays): build a scene, run frames,
// hold input, click GUI buttons, read what was logged and drawn, and quit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool Echo = true;
        public static string SceneName = "";
        public static Action<string> SceneBuilder;
        public static List<string> Drawn { get { return new List<string>(GUI.Drawn); } }

        public static string persistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; } }

        // Empties the scene, then builds the named one with SceneBuilder.
        public static void Build(string sceneName)
        {
            Engine.Clear();
            Input.held.Clear();
            Input.axes.Clear();
            SceneName = sceneName;
            if (SceneBuilder != null) SceneBuilder(sceneName);
        }

        public static void Frame() { Engine.Frame(); }
        public static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }

        // Objects made inside build are assets (prefabs): outside the scene until instantiated.
        public static T Asset<T>(Func<T> build)
        {
            bool was = Engine.buildingAsset;
            Engine.buildingAsset = true;
            try { return build(); } finally { Engine.buildingAsset = was; }
        }

        public static void Hold(params string[] keys) { foreach (string k in keys) Input.held.Add(k.ToLowerInvariant()); }
        public static void Release(params string[] keys) { foreach (string k in keys.Length == 0 ? new List<string>(Input.held).ToArray() : keys) Input.Release(k.ToLowerInvariant()); }
        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }
        public static void SetMousePosition(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }
        public static void Click(string text) { GUI.PendingClick = text; }
        public static void Quit() { Engine.Quit(); }
        // Any object of the scene by name, inactive ones included; index picks among several of that name.
        public static GameObject Find(string name, int index = 0) { return Engine.Objects().Where(g => g.name == name).ElementAtOrDefault(index); }
    }
}
