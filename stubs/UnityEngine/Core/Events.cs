// Stand-in for the game engine's events (UnityEngine.Events): the UnityAction delegates used by
// SceneManager.sceneLoaded, and UnityEvent with its persistent listeners, the calls that a scene or
// prefab wires in the inspector (a target object or component, one of its methods, and the argument
// where the method takes one; see Prefab.cs). Invoke calls each on its target while the target is alive.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        internal sealed class PersistentCall { internal Object target; internal MethodInfo method; internal object argument; }
        internal readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void Invoke()
        {
            foreach (var c in persistentCalls.ToArray())
                if (c.target) c.method.Invoke(c.target, BindingFlags.DoNotWrapExceptions, null, c.method.GetParameters().Length == 0 ? null : new[] { c.argument }, null);
        }

        // A copy whose targets (and object arguments) are mapped, as Instantiate maps the references inside a clone.
        internal UnityEvent Copy(Func<object, object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var c in persistentCalls) copy.persistentCalls.Add(new PersistentCall { target = (Object)map(c.target), method = c.method, argument = map(c.argument) });
            return copy;
        }
    }
}
