// Stand-in for the game engine's Component and Behaviour: a part of one GameObject, with the
// GameObject's look-ups and messages forwarded to it; a Behaviour has the enabled flag (OnEnable /
// OnDisable go to scripts when it changes while the object is active).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => go.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform && !go.destroyed) { Debug.LogError("A Transform is not destroyed on its own; destroy its GameObject (" + name + ")."); return; }
            if (this is MonoBehaviour mb) mb.Shutdown();
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set { if (enabledValue == value) return; enabledValue = value; Refresh(); }
        }
        public bool isActiveAndEnabled => enabledValue && go != null && go.activeInHierarchy;
        // MonoBehaviour sends its Awake/OnEnable/OnDisable here; engine behaviours have none.
        internal virtual void Refresh() { }
    }
}
