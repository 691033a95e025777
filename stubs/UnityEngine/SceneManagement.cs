// Plain stand-in for Unity's engine: UnityEngine.SceneManagement (reloading the one scene EngineHost.LoadScene was given).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public static class SceneManager
    {
        /// <summary>At the end of the current frame the scene's objects are destroyed and its build runs again.</summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => EngineHost.reloadRequested = true;
    }
}
