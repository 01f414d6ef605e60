// Stand-in for the game engine's Object: the base of everything the engine owns. Keeps the engine's
// null semantics (a destroyed object compares == null and converts to false), instance ids, names,
// Destroy (at the end of the frame, see EngineLoop) / DestroyImmediate, Instantiate (clones a
// GameObject hierarchy with its components and remaps references that point inside it) and the
// FindObjectOfType(s) look-ups over the live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        string objName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.go != null ? c.go.name : objName;
            set { if (this is Component c && c.go != null) c.go.name = value; else objName = value ?? ""; }
        }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override string ToString() => IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";

        internal static bool IsAlive(Object o) => (object)o != null && !o.destroyed;
        public static implicit operator bool(Object o) => IsAlive(o);
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null || a.destroyed || b.destroyed) return !IsAlive(a) && !IsAlive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // ---- destruction ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (IsAlive(obj)) EngineLoop.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) obj.DestroyNow(); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }
        // Component and GameObject override this to take themselves out of the world.
        internal virtual void DestroyNow() { destroyed = true; EngineLoop.ScriptableObjects.Remove(this); }

        // ---- look-ups ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Find(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();
        // The engine answers with an array of the asked type, so callers may cast it to T[].
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Find(type, false).ToList();
            var array = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(array);
            return array;
        }
        // Active objects only, unless includeInactive (Resources.FindObjectsOfTypeAll).
        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return EngineLoop.GameObjects.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy)).ToList();
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                return EngineLoop.GameObjects.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy))
                    .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
            return EngineLoop.ScriptableObjects.Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToList();
        }

        // ---- cloning ----
        public static Object Instantiate(Object original) => Clone(original, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

        // A GameObject (or a component's GameObject) is cloned with its children as a new root object
        // at the original's world pose (or the one given); other objects are copied field by field.
        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++lastId;
                copy.objName = original.objName + "(Clone)";
                foreach (var f in AllFields(copy.GetType(), typeof(Object))) f.SetValue(copy, CopyCollection(f.GetValue(copy)));
                if (copy is ScriptableObject) EngineLoop.ScriptableObjects.Add(copy);
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component sc) CopyComponent(sc, (Component)pair.Value, map);
            root.transform.position = position ?? srcGo.transform.position;
            root.transform.rotation = rotation ?? srcGo.transform.rotation;
            GameObject.RefreshTree(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType(), false);
            go.tagValue = src.tagValue; go.layer = src.layer; go.activeSelfValue = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed) map[c] = go.AddComponentSilently(c.GetType());
            foreach (Transform child in src.transform)
                CloneTree(child.gameObject, map).transform.SetParentSilently(go.transform, false);
            return go;
        }

        // Engine components copy all their state; project scripts copy what the engine serializes:
        // public or [SerializeField] fields that are not [NonSerialized]. References into the cloned
        // hierarchy are remapped; serializable class instances, arrays and lists are copied.
        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledValue = sb.enabledValue;
            if (src is Transform) { foreach (var f in AllFields(src.GetType(), typeof(Transform))) f.SetValue(dst, Remap(f.GetValue(src), map, -1)); return; }
            foreach (var f in AllFields(src.GetType(), typeof(MonoBehaviour)))
            {
                bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                if (!engine && !IsSerialized(f)) continue;
                f.SetValue(dst, Remap(f.GetValue(src), map, engine ? -1 : 0));
            }
        }

        static IEnumerable<FieldInfo> AllFields(Type t, Type stop)
        {
            var stops = new[] { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), stop };
            for (; t != null && !stops.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsSerialized(FieldInfo f) =>
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && CanSerialize(f.FieldType);

        static bool CanSerialize(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
            || t.IsArray && t.GetArrayRank() == 1 && CanSerialize(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && CanSerialize(t.GetGenericArguments()[0])
            || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);

        // depth < 0: an engine component's own state (references remapped, arrays and lists copied);
        // depth >= 0: a project field as the engine serializes it, nested class copies up to 10 deep.
        static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Events.UnityEvent e: return e.Copy(o => Remap(o, map, depth));
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(Remap(e, map, depth));
                    return list;
            }
            if (depth < 0) return CopyCollection(v);
            var type = v.GetType();
            if (depth > 10 || type.IsPrimitive || type.IsEnum || type.Assembly == typeof(Object).Assembly || !CanSerialize(type)) return v;
            var copy = type.IsValueType ? v : CreateSerialized(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(copy, Remap(f.GetValue(v), map, depth + 1));
            return copy;
        }

        // A new instance of a serialized class or struct, as the engine's serializer makes it: by its
        // parameterless constructor, or without a constructor where it has none.
        internal static object CreateSerialized(Type type) =>
            type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        // A copy of an array, List or Dictionary (the elements themselves are shared).
        static object CopyCollection(object v) => v switch
        {
            Array a => a.Clone(),
            _ when v != null && v.GetType().IsGenericType && (v.GetType().GetGenericTypeDefinition() == typeof(List<>)
                || v.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>)) => Activator.CreateInstance(v.GetType(), v),
            _ => v,
        };
    }
}
