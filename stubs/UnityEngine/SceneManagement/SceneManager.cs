// Stand-in for UnityEngine.SceneManagement (engine not available here): a scene is a builder the host registered; loading keeps DontDestroyOnLoad objects.
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineLoop.LoadSceneAsync(sceneName); }

        public static void LoadScene(string sceneName) { EngineLoop.LoadSceneNow(sceneName); }
    }
}
