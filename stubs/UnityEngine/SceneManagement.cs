// Stand-in for the engine's SceneManagement: the scene the host built, and LoadScene asking the host to build it again.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public string path { get { return "Assets/" + name + ".unity"; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.SceneName }; }
        public static Scene GetSceneAt(int index) { return GetActiveScene(); }
        // As in the engine, the scene is loaded at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = System.IO.Path.GetFileNameWithoutExtension(sceneName);
        }
    }
}
