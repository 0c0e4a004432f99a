// Drives a scene of the example as a player would: builds it, holds keys, runs frames.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    // Builds the scene with the example's own code, with a fixed seed and the log kept quiet.
    public static void Start(string scene, string density = "drareria", int seed = 1)
    {
        Random.seed = seed;
        EngineHost.Echo = false;
        EngineHost.Log.Clear();
        EngineHost.Exceptions.Clear();
        Scenes.Density = density;
        EngineHost.SceneBuilder = Scenes.Build;
        EngineHost.Build(scene);
    }

    public static void Frames(int count) { EngineHost.Frames(count); }

    // Holds the keys (joined by +) for a number of frames, then lets go.
    public static void Press(string keys, int frames = 1)
    {
        string[] held = keys.Split('+');
        EngineHost.Hold(held);
        EngineHost.Frames(frames);
        EngineHost.Release(held);
    }

    // The FPS player steps up to the object and presses the use key.
    public static void Use(string name)
    {
        Scenes.Use(Find(name));
        EngineHost.Frame();
        EngineHost.Release("f");
    }

    public static GameObject Find(string name) { return Scenes.Find(name); }
    public static T Get<T>(string name) { return Find(name).GetComponent<T>(); }
}
