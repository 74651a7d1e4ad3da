// Stand-in for Unity's scene management (UnityEngine.SceneManagement): loads go through the
// stand-in frame loop and take effect at the next frame. Not Unity.
namespace UnityEngine.SceneManagement
{
    /// <summary>A scene of the build list.</summary>
    public record struct Scene(int buildIndex, string name);

    /// <summary>Loads scenes by build index or name.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => Player.ActiveScene;

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);

        public static void LoadScene(string sceneName) => LoadSceneAsync(Player.IndexOf(sceneName));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) =>
            Player.PendingLoad = new AsyncOperation { SceneIndex = sceneBuildIndex };
    }
}
