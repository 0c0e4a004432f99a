// Stand-in for the engine's Input: what the host holds this frame (keys by name, mouse buttons, axes, mouse position).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> now = new HashSet<string>(), last = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        internal static void NextFrame() { last = now; now = new HashSet<string>(held); }
        // A key let go counts as up at once, so holding it again before the next frame is a new press.
        internal static void Release(string key) { held.Remove(key); now.Remove(key); }

        public static bool GetKey(string name) { return now.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyDown(string name) { name = name.ToLowerInvariant(); return now.Contains(name) && !last.Contains(name); }
        public static bool GetMouseButton(int button) { return GetKey("mouse" + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown("mouse" + button); }
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
    }

    public static class Time
    {
        public static float deltaTime { get { return 1f / 60f; } }
        public static float fixedDeltaTime { get { return 1f / 60f; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get { return time; } }
    }
}
