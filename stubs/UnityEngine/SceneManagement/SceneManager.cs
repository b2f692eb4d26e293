// Stand-in for UnityEngine.SceneManagement (engine not available here): a scene is a builder the host registered; loading keeps DontDestroyOnLoad objects.
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;

        public string name { get { return m_Name; } }

        public bool isLoaded { get { return m_Name != null; } }
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineLoop.LoadSceneAsync(sceneName); }

        public static void LoadScene(string sceneName) { EngineLoop.LoadSceneNow(sceneName); }

        public static Scene GetActiveScene() { return new Scene { m_Name = EngineLoop.ActiveScene }; }
    }
}
