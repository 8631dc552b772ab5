// Stand-in for Unity's scene management (UnityEngine.SceneManagement): LoadScene asks the host to load a scene between frames.
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        internal static string activeScene = "";
        internal static string pendingScene;

        // As in the engine, the scene is loaded at the end of the frame; a scene the host
        // does not know is an error that leaves the current scene running.
        public static void LoadScene(string sceneName)
        {
            if (!Host.Scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeScene);
        }
    }

    public partial struct Scene
    {
        readonly string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name
        {
            get { return sceneName ?? ""; }
        }
    }
}
