// Stand-in for the game engine's Resources and TextAsset: Load reads the folder named by the
// environment variable PLAYER_RESOURCES_PATH (default ./PlayerData/Resources). A path names a file
// without its extension; a text or .bytes file loads as a TextAsset, a .png/.jpg file as a
// Texture2D, a .prefab placeholder as a prefab asset (see Prefab.cs), a .mat placeholder file (its
// content is not read) as a blank material of that name (missing art). Skins and fonts are engine
// assets that are not written, so for them (and for any path with no file) Load answers null, as the
// engine does for a missing asset.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { this.data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".bytes", ".json", ".xml", ".html", ".htm", ".csv", ".yaml", ".fnt" };
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly System.Collections.Generic.Dictionary<string, Material> Materials = new System.Collections.Generic.Dictionary<string, Material>();
        static string Root => Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYER_RESOURCES_PATH") is string v && v.Length > 0 ? v : Path.Combine("PlayerData", "Resources"));

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            foreach (var file in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name))
            {
                var ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".prefab" && systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                    return Prefab.Load(file);
                if (ext == ".mat" && systemTypeInstance.IsAssignableFrom(typeof(Material)))
                    return Materials.TryGetValue(file, out var m) && Object.IsAlive(m) ? m : Materials[file] = new Material((Shader)null) { name = name };
                if (TextExtensions.Contains(ext) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(name, File.ReadAllBytes(file));
                if (ImageExtensions.Contains(ext) && systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
                {
                    var tex = new Texture2D(2, 2) { name = name };
                    if (tex.LoadImage(File.ReadAllBytes(file))) return tex;
                }
            }
            return null;
        }

        // Done at once; the request is finished when it is returned.
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Load(path, type) };
            r.Finish();
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            GC.Collect();
            op.Finish();
            return op;
        }

        // Also inactive objects.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Find(typeof(T), true).Cast<T>().ToArray();
    }
}
