// Stand-in for the game engine's prefab assets. The scenes' prefabs are not written; a prefab that a job
// needs is a blank placeholder file "<path>.prefab" in the Resources folder, holding the object tree that
// the code looks up in it, as JSON: {"name": "...", "components": [...], "children": [...]}. A component
// is its type name, or {"type": "TypeName", "fields": {"field": "path"}} where each field is set, as the
// prefab's inspector sets it, to the object at that path below the prefab's root ("" is the root), or
// to that object's component of the field's type; a renderer's entry may name its blank placeholder
// materials: {"type": "MeshRenderer", "materials": ["name", ...]} (missing art). An object's
// "scale": [x, y, z] is its local scale (default 1, 1, 1).
// Resources.Load answers it as an asset: a GameObject that is not in the scene (no messages, not found
// by the Find look-ups) until Instantiate clones it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Prefab
    {
        static readonly Dictionary<string, GameObject> Loaded = new Dictionary<string, GameObject>();

        internal static GameObject Load(string file)
        {
            if (Loaded.TryGetValue(file, out var asset) && Object.IsAlive(asset)) return asset;
            using var doc = JsonDocument.Parse(System.IO.File.ReadAllText(file));
            var references = new List<(Component, string, string)>();
            asset = Build(doc.RootElement, null, references);
            foreach (var (component, field, path) in references)
            {
                var f = component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                var target = path.Length == 0 ? asset.transform : asset.transform.Find(path);
                f.SetValue(component, f.FieldType == typeof(GameObject) ? (object)target.gameObject : target.GetComponent(f.FieldType));
            }
            TakeOutOfScene(asset);
            return Loaded[file] = asset;
        }

        static GameObject Build(JsonElement e, Transform parent, List<(Component, string, string)> references)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", typeof(Transform), false);
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("scale", out var sc)) go.transform.localScale = new Vector3(sc[0].GetSingle(), sc[1].GetSingle(), sc[2].GetSingle());
            if (e.TryGetProperty("components", out var cs))
                foreach (var c in cs.EnumerateArray())
                {
                    if (c.ValueKind == JsonValueKind.String) { Deserialized(go.AddComponentSilently(FindType(c.GetString()))); continue; }
                    var component = go.AddComponentSilently(FindType(c.GetProperty("type").GetString()));
                    Deserialized(component);
                    if (c.TryGetProperty("materials", out var materials))
                        ((Renderer)component).sharedMaterials = materials.EnumerateArray().Select(m => new Material((Shader)null) { name = m.GetString() }).ToArray();
                    if (c.TryGetProperty("fields", out var fields))
                        foreach (var f in fields.EnumerateObject()) references.Add((component, f.Name, f.Value.GetString()));
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go.transform, references);
            return go;
        }

        // As the engine's serializer leaves them: a serialized field (public or [SerializeField]) of a
        // [Serializable] class type of the scripts holds an instance, and a serialized array, list or
        // string is empty, never null.
        static void Deserialized(Component component)
        {
            foreach (var f in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                Type t = f.FieldType;
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsNotSerialized || f.IsInitOnly || f.IsLiteral || f.GetValue(component) != null) continue;
                if (t == typeof(string)) f.SetValue(component, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(component, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(component, Activator.CreateInstance(t));
            }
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
