// Stand-in for the game engine's UnityAction delegates (UnityEngine.Events), used by
// SceneManager.sceneLoaded.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
