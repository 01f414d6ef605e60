// Stand-in for the game engine's prefab assets, and the object tree of a project bundle (AssetBundle.cs).
// The scenes' prefabs are not written; a prefab that a job needs is a blank placeholder file "<path>.prefab"
// in the Resources folder, holding the object tree that the code looks up in it, as JSON:
// {"name": "...", "components": [...], "children": [...]}. A component is its type name, or
// {"type": "TypeName", "fields": {"field": value}} where each serialized field (of an engine component, its
// property) is set as the prefab's inspector sets it; the field's type decides how its value reads: a
// GameObject or component field takes the path of an object below the prefab's root ("" is the root), the
// object or its component of the field's type; a TextAsset takes its text; a Material, GUISkin or Font the
// name of a blank placeholder of that kind (missing art), a GUISkin also the skin as an object of its fields
// ({"name": "Skin LTR", "customStyles": [{"name": "Popup Menu Item", "fixedHeight": 30, "padding": {"top": 5}}]});
// a Texture2D [width, height] (or [width, height, "name"], named as its asset), a blank placeholder of that size, a Sprite
// likewise, a blank sprite over the whole of such a texture, a RenderTexture (a camera's "targetTexture") [width, height],
// one of that size; a UnityEvent (a Button's "onClick") its persistent
// listeners, as the inspector wires them: [{"target": path, "component": "TypeName" (left out for the GameObject
// itself), "method": "Name", "argument": value (where the method takes one, read as a field of the parameter's
// type)}]; any other field a plain value: a number, string,
// boolean, an enum's name, a serializable class or struct as an object of its fields (a Vector3 {"x": 0, "y": 1,
// "z": 0}, a Color {"r": 1, "g": 0, "b": 0, "a": 1}, an AnimationClip {"name": "open", "length": 2}, its "curves" as
// SetCurve sets them, [{"path": "", "type": "Transform", "property": "localPosition.x", "keys": [{"time": 0, "value": 0,
// "inTangent": 0, "outTangent": 1}, ...]}] (without "length" it lasts to its last key); a class without
// a parameterless constructor is made without calling one), or an array or list of any of these (a renderer's blank
// placeholder materials: {"type": "MeshRenderer", "fields": {"sharedMaterials": ["name", ...]}}; an Animation's
// default clip and its clips, each with its state from the start: {"type": "Animation", "fields": {"clip": {...},
// "clips": [{...}, ...]}}). "enabled": false beside a component's "type" makes it start disabled. An object's
// position and rotation are its Transform's fields ({"type": "Transform", "fields": {"localPosition": {"x": 0,
// "y": 1, "z": -10}, "localEulerAngles": {"x": 90, "y": 0, "z": 0}}}), its "scale": [x, y, z] its local scale
// (default 1, 1, 1), "layer": n its layer; "active": false makes it inactive. A field left out is as the engine's
// serializer leaves it: an array, list or string empty, a serializable class of the scripts an instance, and so inside it.
// Resources.Load answers it as an asset: a GameObject that is not in the scene (no messages, not found
// by the Find look-ups) until Instantiate clones it. The host (the first scene's part) also saves an object
// that it has built in the scene as such an asset (Save).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]

namespace UnityEngine
{
    internal static class Prefab
    {
        static readonly Dictionary<string, GameObject> Loaded = new Dictionary<string, GameObject>();

        internal static GameObject Load(string file)
        {
            if (Loaded.TryGetValue(file, out var asset) && Object.IsAlive(asset)) return asset;
            using var doc = JsonDocument.Parse(System.IO.File.ReadAllText(file));
            return Loaded[file] = Build(doc.RootElement);
        }

        // The object tree as an asset out of the scene.
        internal static GameObject Build(JsonElement root)
        {
            var references = new List<(string, Type, Action<object>)>();
            var asset = Build(root, null, references);
            foreach (var (path, type, set) in references)
            {
                var target = path.Length == 0 ? asset.transform : asset.transform.Find(path)
                    ?? throw new ArgumentException("Prefab " + asset.name + ": no object at " + path);
                set(type == typeof(GameObject) ? (object)target.gameObject : target.GetComponent(type));
            }
            TakeOutOfScene(asset);
            return asset;
        }

        static GameObject Build(JsonElement e, Transform parent, List<(string, Type, Action<object>)> references)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", typeof(Transform), false);
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("scale", out var sc)) go.transform.localScale = new Vector3(sc[0].GetSingle(), sc[1].GetSingle(), sc[2].GetSingle());
            if (e.TryGetProperty("active", out var active)) go.activeSelfValue = active.GetBoolean();
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("components", out var cs))
                foreach (var c in cs.EnumerateArray())
                {
                    if (c.ValueKind == JsonValueKind.String) { Deserialized(go.AddComponentSilently(FindType(c.GetString()))); continue; }
                    var component = go.AddComponentSilently(FindType(c.GetProperty("type").GetString()));
                    Deserialized(component);
                    if (c.TryGetProperty("enabled", out var enabled)) ((Behaviour)component).enabledValue = enabled.GetBoolean();
                    if (c.TryGetProperty("fields", out var fields))
                        foreach (var f in fields.EnumerateObject())
                        {
                            var (type, setField) = FindField(component.GetType(), f.Name);
                            Read(f.Value, type, v => setField(component, v), references);
                        }
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go.transform, references);
            return go;
        }

        // Hands set the value that v gives a field of type t; a reference is set once the whole tree is built.
        static void Read(JsonElement v, Type t, Action<object> set, List<(string, Type, Action<object>)> references)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) references.Add((v.GetString(), t, set));
            else if (t == typeof(TextAsset)) set(new TextAsset(v.GetString()));
            else if (t == typeof(Material)) set(new Material((Shader)null) { name = v.GetString() });
            else if (t == typeof(GUISkin) && v.ValueKind == JsonValueKind.String) set(new GUISkin { name = v.GetString() });
            else if (t == typeof(Texture2D) || t == typeof(Texture)) set(new Texture2D(v[0].GetInt32(), v[1].GetInt32()) { name = v.GetArrayLength() > 2 ? v[2].GetString() : "" });
            else if (t == typeof(Sprite)) Read(v, typeof(Texture2D), o => set(Sprite.Create((Texture2D)o, new Rect(0f, 0f, ((Texture2D)o).width, ((Texture2D)o).height), new Vector2(0.5f, 0.5f))), references);
            else if (t == typeof(RenderTexture)) set(new RenderTexture(v[0].GetInt32(), v[1].GetInt32(), 0));
            else if (t == typeof(Font)) set(new Font { name = v.GetString() });
            else if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.EnumerateArray().ToArray();
                var list = t.IsArray ? (System.Collections.IList)Array.CreateInstance(element, items.Length) : (System.Collections.IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++)
                {
                    int index = i;
                    if (!t.IsArray) list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                    Read(items[i], element, o => list[index] = o, references);
                }
                set(list);
            }
            else if (typeof(Events.UnityEvent).IsAssignableFrom(t))
            {
                var e = (Events.UnityEvent)Activator.CreateInstance(t);
                foreach (var l in v.EnumerateArray())
                {
                    Type target = l.TryGetProperty("component", out var c) ? FindType(c.GetString()) : typeof(GameObject);
                    bool argument = l.TryGetProperty("argument", out var a);
                    var call = new Events.UnityEvent.PersistentCall { method = target.GetMethods().Single(m => m.Name == l.GetProperty("method").GetString() && m.GetParameters().Length == (argument ? 1 : 0)) };
                    e.persistentCalls.Add(call);
                    references.Add((l.GetProperty("target").GetString(), target, o => call.target = (Object)o));
                    if (argument) Read(a, call.method.GetParameters()[0].ParameterType, o => call.argument = o, references);
                }
                set(e);
            }
            else if (t.IsEnum) set(v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt32()) : Enum.Parse(t, v.GetString()));
            else if (v.ValueKind == JsonValueKind.Object && t != typeof(string))
            {
                var o = Object.CreateSerialized(t);
                foreach (var f in v.EnumerateObject())
                {
                    // a clip's curves, each set as SetCurve sets it: {"path", "type", "property", "keys"}
                    if (o is AnimationClip clip && f.Name == "curves")
                    {
                        foreach (var c in f.Value.EnumerateArray())
                            Read(c.GetProperty("keys"), typeof(Keyframe[]), keys => clip.SetCurve(c.TryGetProperty("path", out var path) ? path.GetString() : "",
                                FindType(c.GetProperty("type").GetString()), c.GetProperty("property").GetString(), new AnimationCurve((Keyframe[])keys)), references);
                        continue;
                    }
                    var (type, setField) = FindField(t, f.Name);
                    Read(f.Value, type, x => setField(o, x), references);
                }
                set(o);
            }
            else set(v.Deserialize(t));
        }

        // A field, or an engine component's property (its serialized state stands behind properties here).
        static (Type, Action<object, object>) FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) is var f && f != null) return (f.FieldType, f.SetValue);
            if (type.Assembly == typeof(Object).Assembly && type.GetProperty(name) is var p && p != null && p.CanWrite) return (p.PropertyType, p.SetValue);
            throw new ArgumentException("Prefab field not found: " + type.Name + "." + name);
        }

        // As the engine's serializer leaves them: a serialized field (public or [SerializeField]) of a
        // [Serializable] class type of the scripts holds an instance, and a serialized array, list or
        // string is empty, never null; so in the scripts' classes that it holds, down to its depth limit (10).
        static void Deserialized(object component, int depth = 0)
        {
            foreach (var f in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                Type t = f.FieldType;
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
                if (f.GetValue(component) != null) { }
                else if (t == typeof(string)) f.SetValue(component, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(component, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(component, Activator.CreateInstance(t));
                if (depth < 10 && t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && t.Assembly != typeof(Object).Assembly && !(t.Namespace ?? "").StartsWith("System") && f.GetValue(component) is object held)
                    Deserialized(held, depth + 1);
            }
        }

        // An object built in the scene made an asset, as the editor saves a prefab: its scripts are disabled,
        // then it leaves the scene, active as it was.
        internal static GameObject Save(GameObject go)
        {
            bool active = go.activeSelf;
            go.SetActive(false);
            TakeOutOfScene(go);
            go.activeSelfValue = active;
            return go;
        }

        static void TakeOutOfScene(GameObject go)
        {
            EngineLoop.GameObjects.Remove(go);
            foreach (var c in go.components) if (c is MonoBehaviour mb) EngineLoop.Behaviours.Remove(mb);
            foreach (Transform child in go.transform) TakeOutOfScene(child.gameObject);
        }

        static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null)
            ?? throw new ArgumentException("Prefab component type not found: " + name);
    }
}
