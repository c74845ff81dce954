// Stand-in for the Unity engine: SceneManagement, loading scenes through builders the host registers with Engine.
namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene load treats the scene already loaded.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>Loads scenes over the next frames (see Engine.Step).</summary>
    public class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.QueueSceneLoad(sceneName, mode == LoadSceneMode.Additive);
        }
    }
}
