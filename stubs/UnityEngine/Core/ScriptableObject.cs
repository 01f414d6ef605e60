// Stand-in for the game engine's ScriptableObject: a data object outside any GameObject. Live ones are
// kept (so FindObjectsOfType finds them) until destroyed.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineLoop.ScriptableObjects.Add(o);
            return o;
        }
    }
}
