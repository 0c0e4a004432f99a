// Stand-in for the engine's Random: one seeded generator shared by all threads (guarded by a lock).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static readonly object gate = new object();
        static int seedValue = Environment.TickCount;
        static System.Random generator = new System.Random(seedValue);

        // The same seed gives the same sequence.
        public static int seed
        {
            get { lock (gate) return seedValue; }
            set { lock (gate) { seedValue = value; generator = new System.Random(value); } }
        }

        public static float value { get { lock (gate) return (float)generator.NextDouble(); } }
        public static float Range(float min, float max) => min + (max - min) * value;
        // The maximum is excluded: Range(0, 2) gives 0 or 1.
        public static int Range(int min, int max) { if (max <= min) return min; lock (gate) return generator.Next(min, max); }

        public static Vector3 insideUnitSphere
        {
            get { Vector3 p; do p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (p.sqrMagnitude > 1f); return p; }
        }
        public static Vector3 onUnitSphere
        {
            get { Vector3 p; do p = insideUnitSphere; while (p.sqrMagnitude < 1e-4f); return p.normalized; }
        }
        public static Vector2 insideUnitCircle
        {
            get { Vector2 p; do p = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (p.sqrMagnitude > 1f); return p; }
        }
    }
}
