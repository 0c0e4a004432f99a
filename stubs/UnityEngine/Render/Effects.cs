// Stand-in for the engine's Light, ParticleSystem, AudioSource and AudioClip: they hold their values; nothing is lit, emitted or heard.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10f;
        public float startSize = 1f;
        public float startSpeed = 5f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;
        public bool loop;

        /// <summary>True from Play until Stop.</summary>
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>A blank placeholder sound of a given length in seconds.</summary>
    public sealed class AudioClip : Object
    {
        public float length;
    }
}
