// Stand-in for the game engine's SceneManager. The engine's scenes are not written: the host builds
// the one scene the player starts in (build index 0). Loading that scene again (by index or name)
// destroys, at the end of the frame, every root object not kept by DontDestroyOnLoad and raises
// sceneLoaded, so the host can build it again; any other scene is not in the build, and loading it
// logs an error and changes nothing, as the engine does for a scene missing from the build.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Scene active = new Scene { name = "", buildIndex = 0 };
        static bool reloadPending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) => Load(sceneBuildIndex == active.buildIndex, sceneBuildIndex.ToString());
        public static void LoadScene(string sceneName) => Load(sceneName == active.name, sceneName);

        static void Load(bool isActive, string what)
        {
            if (isActive) reloadPending = true;
            else Debug.LogError("LoadScene(" + what + "): no such scene in this build.");
        }

        internal static void FinishLoad()
        {
            if (!reloadPending) return;
            reloadPending = false;
            foreach (var go in EngineLoop.GameObjects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                Object.DestroyImmediate(go);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
