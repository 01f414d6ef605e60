// Stand-in for the game engine's SceneManager. The engine's scenes are not written; the build holds two:
// the one the player starts in (build index 0), which the host builds, and BlankAssetScene (build index
// 1), the empty scene that clears a project. Loading either (by index or name) makes it the active scene
// and, at the end of the frame, destroys every root object not kept by DontDestroyOnLoad and raises
// sceneLoaded, so the host can build the first scene again; any other scene is not in the build, and
// loading it logs an error and changes nothing, as the engine does for a scene missing from the build.
using System;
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
        static readonly Scene[] scenes = { new Scene { name = "", buildIndex = 0 }, new Scene { name = "BlankAssetScene", buildIndex = 1 } };
        static Scene active = scenes[0];
        static Scene? pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) => Load(Array.FindIndex(scenes, s => s.buildIndex == sceneBuildIndex), sceneBuildIndex.ToString());
        public static void LoadScene(string sceneName) => Load(Array.FindIndex(scenes, s => s.name == sceneName), sceneName);

        static void Load(int index, string what)
        {
            if (index >= 0) pending = scenes[index];
            else Debug.LogError("LoadScene(" + what + "): no such scene in this build.");
        }

        internal static void FinishLoad()
        {
            if (pending == null) return;
            active = pending.Value;
            pending = null;
            foreach (var go in EngineLoop.GameObjects.Where(g => g.transform.parent == null && !g.dontDestroyOnLoad).ToArray())
                Object.DestroyImmediate(go);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
