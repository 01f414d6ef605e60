// Stand-in for the game engine's GameObject: a named node that holds components (always a Transform
// first), tag, layer and the active flag. AddComponent adds what the type's RequireComponent names,
// gives a MeshCollider the mesh of the object's MeshFilter, and calls Awake and OnEnable when the
// object is active in the hierarchy; SetActive sends OnEnable/OnDisable down the hierarchy; Find and
// the SendMessage family work over the live objects (EngineLoop keeps the list). No scene sets tags
// here, so every object's tag stays "Untagged".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroyOnLoad;
        internal string tagValue = "Untagged";
        Transform transformValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), false) { }
        public GameObject(string name, params Type[] components) : this(name, components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform), false)
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponentSilently(t);
            RefreshTree(this);
        }
        // Builds the object with no messages sent (Instantiate sends them once the whole clone is built).
        internal GameObject(string name, Type transformType, bool _)
        {
            this.name = name;
            EngineLoop.GameObjects.Add(this);
            AddComponentSilently(transformType);
        }

        public Transform transform => transformValue;
        public GameObject gameObject => this;
        /// <summary>
        /// The layer is stored with no range check, unlike the engine, which logs an error for a
        /// layer outside 0 to 31 and keeps the old one.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => tagValue == tag;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transformValue.parentValue == null || transformValue.parentValue.go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            activeSelfValue = value;
            RefreshTree(this);
        }

        // Sends Awake/OnEnable/OnDisable where a script's "active and enabled" state has changed,
        // parents before children; a script stops its coroutines when its object goes inactive.
        internal static void RefreshTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (c is Behaviour b) b.Refresh();
            foreach (var child in go.transformValue.children.ToArray()) RefreshTree(child.go);
        }

        // ---- components ----
        internal Component AddComponentSilently(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (transformValue != null && type.IsInstanceOfType(transformValue)) return transformValue;
                var t = (Transform)Activator.CreateInstance(type, true);
                t.go = this;
                if (transformValue != null) { t.TakeOver(transformValue); components[components.IndexOf(transformValue)] = t; transformValue.destroyed = true; }
                else components.Insert(0, t);
                transformValue = t;
                return t;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.required.IsAbstract && GetComponent(r.required) == null) AddComponentSilently(r.required);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.Behaviours.Add(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            var c = AddComponentSilently(componentType);
            if (c is MeshCollider mc && mc.sharedMesh == null) mc.sharedMesh = GetComponent<MeshFilter>()?.sharedMesh;
            foreach (var b in components.OfType<Behaviour>().ToArray()) b.Refresh();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => InChildren(type, includeInactive).ToArray();
        internal T GetComponentInParent<T>() => (T)(object)InParent(typeof(T)).FirstOrDefault();

        // Depth first, this object first; inactive objects (and their children) only with includeInactive.
        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (var child in transformValue.children.ToArray())
                foreach (var c in child.go.InChildren(type, includeInactive)) yield return c;
        }
        IEnumerable<Component> InParent(Type type)
        {
            for (var t = transformValue; t != null; t = t.parentValue)
                if (t.go.activeInHierarchy)
                    foreach (var c in t.go.GetComponents(type)) yield return c;
        }

        // ---- look-ups ----
        // A name, or a path "a/b/c" from a root ("/a/b" pins a to the root), among active objects.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (!name.Contains('/'))
                return EngineLoop.GameObjects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in EngineLoop.GameObjects.ToArray())
            {
                if (g.destroyed || g.name != parts[0] || rooted && g.transformValue.parentValue != null || !g.activeInHierarchy) continue;
                var t = g.transformValue.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.CreatePrimitive(type);
            go.AddComponent<MeshRenderer>();
            // Capsule and Cylinder get a MeshCollider in this stub, unlike the engine, which gives
            // both a CapsuleCollider; Plane and Quad get a MeshCollider in both.
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                default: go.AddComponent<MeshCollider>(); break;
            }
            return go;
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Deliver(this, new[] { this }, methodName, value, options);
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) =>
            Deliver(this, InChildren(typeof(Transform), false).Select(t => t.gameObject), methodName, parameter, options);

        // Every script (enabled or not) of the active objects that declares the method (any
        // visibility) gets the call; with RequireReceiver an error is logged when none does.
        static void Deliver(GameObject self, IEnumerable<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var g in targets.ToArray())
                if (g.activeInHierarchy) foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && EngineLoop.SendMessageTo(mb, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("No script of " + self.name + " has a method " + methodName + " for SendMessage.");
        }

        // ---- destruction ----
        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transformValue.children.ToArray()) child.go.DestroyNow();
            foreach (var c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            transformValue.DetachFromParent();
            destroyed = true;
            transformValue.destroyed = true;
            EngineLoop.GameObjects.Remove(this);
        }
    }
}
