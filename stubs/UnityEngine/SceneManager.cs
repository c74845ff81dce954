// Stand-in for the Unity engine: SceneManagement, loading scenes through builders the host registers with Engine.
namespace UnityEngine.SceneManagement
{
    /// <summary>How a scene load treats the scene already loaded.</summary>
    public enum LoadSceneMode
    {
        Single = 0
    }

    /// <summary>Loads scenes over the next frames (see Engine.Step); the old scene is replaced.</summary>
    public class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.QueueSceneLoad(sceneName);
        }
    }
}
