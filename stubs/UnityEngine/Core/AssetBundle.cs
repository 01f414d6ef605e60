// Stand-in for the game engine's AssetBundle and its load requests. The stand-in cannot read the
// engine's bundle format, so it cannot hold engine scenes, prefabs or other
// assets: mainAsset, LoadAsset and LoadAssetAsync answer null, as the engine does for an asset the
// bundle does not have.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static AssetBundle LoadFromMemory(byte[] binary) => binary == null || binary.Length == 0 ? null : new AssetBundle();
        // Done at once; the request is finished when it is returned.
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            var r = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary) };
            r.Finish();
            return r;
        }
        public Object mainAsset => null;
        public Object LoadAsset(string name, Type type) => null;
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { asset = LoadAsset(name, type) };
            r.Finish();
            return r;
        }
        // unloadAllLoadedObjects: the stand-in loaded none.
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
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
