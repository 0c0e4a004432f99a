// Stand-in for the engine's AnimationCurve and Keyframe: a curve through keys given in time order.
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Flat tangents at every key: between two keys the value eases out of one and into the next.
        // Before the first key and after the last the curve holds their values.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time >= b.time) continue;
                float s = (time - a.time) / (b.time - a.time);
                return a.value + (b.value - a.value) * s * s * (3f - 2f * s);
            }
            return keys[keys.Length - 1].value;
        }
    }
}
