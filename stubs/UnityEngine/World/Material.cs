// Stand-in for the game engine's Material and Shader: a material keeps its shader and the values set on it
// (floats, colours, vectors, textures, texture offsets/scales) in dictionaries; shader globals are kept likewise.
// Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_ByName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

        Shader(string name) { this.name = name; }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        // shaders are known by name; the same name gives the same shader
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any name yields a shader here, while the engine's Shader.Find returns null for a
            // name it does not know.
            if (!s_ByName.TryGetValue(name, out var s)) s_ByName[name] = s = new Shader(name);
            return s;
        }

        public static void SetGlobalFloat(string name, float value) { s_Globals[name] = value; }
        public static void SetGlobalColor(string name, Color value) { s_Globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals[name] = value; }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_Globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals[name] = value; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); shader = source.shader; m_RenderQueue = source.m_RenderQueue; }

        public Shader shader { get; set; }
        int m_RenderQueue = -1;
        // -1 (unset) reads as the geometry queue a shader starts with
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }
        /// <summary>
        /// This stub always reports one pass; the engine reports the pass count of the material's
        /// shader.
        /// </summary>
        public int passCount => 1;
        public bool SetPass(int pass) => pass == 0;

        // a shader's main colour starts white
        public Color color { get => m_Colors.TryGetValue("_Color", out Color c) ? c : Color.white; set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        /// <summary>
        /// This is true only once a value has been set under name; the engine answers from the
        /// properties the shader declares, whether or not they were set.
        /// </summary>
        public bool HasProperty(string name) => m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Vectors.ContainsKey(name)
            || m_Textures.ContainsKey(name) || m_Offsets.ContainsKey(name) || m_Scales.ContainsKey(name);

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color v) ? v : m_Vectors.TryGetValue(name, out Vector4 w) ? (Color)w : new Color(0f, 0f, 0f, 0f);
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public Vector4 GetVector(string name) => m_Vectors.TryGetValue(name, out Vector4 v) ? v : m_Colors.TryGetValue(name, out Color c) ? (Vector4)c : new Vector4();
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture v) ? v : null;
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;

        public void CopyPropertiesFromMaterial(Material m)
        {
            Copy(m.m_Floats, m_Floats); Copy(m.m_Colors, m_Colors); Copy(m.m_Vectors, m_Vectors);
            Copy(m.m_Textures, m_Textures); Copy(m.m_Offsets, m_Offsets); Copy(m.m_Scales, m_Scales);
        }
        static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to) { to.Clear(); foreach (var kv in from) to[kv.Key] = kv.Value; }
    }
}
