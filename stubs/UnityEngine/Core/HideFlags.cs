// Stand-in for the game engine's HideFlags (how the editor shows and saves an object); kept on Object.
namespace UnityEngine
{
    [System.Flags]
    public enum HideFlags { None = 0, HideInInspector = 2, HideAndDontSave = 61 }
}
