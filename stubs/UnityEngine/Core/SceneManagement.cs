// Stand-in for UnityEngine.SceneManagement (Unity engine): Scene and SceneManager. Holds only
// what src/ calls. There is one scene, whose roots are the stand-in's live root objects
// (DontDestroyOnLoad ones excluded).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects()
        {
            return StandIn.Engine.GetSceneRoots();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene();
        }
    }
}
