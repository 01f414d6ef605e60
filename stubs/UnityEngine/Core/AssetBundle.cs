// Stand-in for the game engine's AssetBundle and its load requests. The stand-in cannot read the
// engine's bundle format; it reads a project bundle written in its own object-tree format, the JSON of
// its placeholder prefabs (Prefab.cs): the bundle's one asset is that tree's root object, kept out of
// the scene until Instantiate clones it. mainAsset, and LoadAsset and LoadAssetAsync for the root's
// name, answer it; for any other name, and for bytes in any other form (the engine's own format), they
// answer null, as the engine does for an asset the bundle does not have.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        GameObject root;

        internal static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null || binary.Length == 0) return null;
            var bundle = new AssetBundle();
            try
            {
                using var doc = JsonDocument.Parse(binary);
                if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("name", out _)) bundle.root = Prefab.Build(doc.RootElement);
            }
            catch (JsonException) { }
            return bundle;
        }
        // Done at once; the request is finished when it is returned.
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            var r = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
            r.Finish();
            return r;
        }
        public Object mainAsset => root;
        public Object LoadAsset(string name, Type type) => root != null && root.name == name && type.IsAssignableFrom(typeof(GameObject)) ? root : null;
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { asset = LoadAsset(name, type) };
            r.Finish();
            return r;
        }
        // unloadAllLoadedObjects: the bundle's asset goes too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && root != null) DestroyImmediate(root);
            destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
