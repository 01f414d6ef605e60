// Stand-in for the game engine's Camera: keeps its settings and does the real projection maths
// (perspective/orthographic, viewport rect, Screen size from the engine core); it draws nothing.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        // the player settings' path is forward rendering
        public RenderingPath actualRenderingPath => renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath;
        Shader m_ReplacementShader;
        string m_ReplacementTag;
        public void SetReplacementShader(Shader shader, string replacementTag) { m_ReplacementShader = shader; m_ReplacementTag = replacementTag; }
        public DepthTextureMode depthTextureMode { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        public bool allowHDR { get; set; }
        public bool hdr { get => allowHDR; set => allowHDR = value; }

        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        public Rect rect
        {
            get => m_Rect;
            set => m_Rect = Rect.MinMaxRect(Mathf.Clamp01(value.xMin), Mathf.Clamp01(value.yMin), Mathf.Clamp01(value.xMax), Mathf.Clamp01(value.yMax));
        }
        float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public Rect pixelRect
        {
            get => new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight);
            set => rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
        }
        public int pixelWidth => (int)Math.Round(pixelRect.width);
        public int pixelHeight => (int)Math.Round(pixelRect.height);

        // the aspect follows the viewport's pixel size (it is never fixed here, so resetting it changes nothing)
        float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        public void ResetAspect() { }

        Matrix4x4? m_Projection, m_WorldToCamera;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float h = orthographicSize, w = h * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
            }
            set => m_Projection = value;
        }
        public void ResetProjectionMatrix() { m_Projection = null; }
        // view space looks down -Z, as the engine's does
        public Matrix4x4 worldToCameraMatrix
        {
            get => m_WorldToCamera ?? Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            set => m_WorldToCamera = value;
        }
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(p);
            Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            float w = c.w != 0f ? c.w : 1E-06f;
            return new Vector3(c.x / w * 0.5f + 0.5f, c.y / w * 0.5f + 0.5f, -v.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (s.x - r.x) / r.width : 0f, r.height != 0f ? (s.y - r.y) / r.height : 0f, s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        // the world points where a viewport point's line of sight crosses the near and far planes
        void Unproject(Vector3 viewport, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            float nx = viewport.x * 2f - 1f, ny = viewport.y * 2f - 1f;
            near = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
            far = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Unproject(v, out Vector3 near, out Vector3 far);
            Matrix4x4 view = worldToCameraMatrix;
            float dn = -view.MultiplyPoint3x4(near).z, df = -view.MultiplyPoint3x4(far).z;
            return df != dn ? Vector3.LerpUnclamped(near, far, (v.z - dn) / (df - dn)) : near;
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Ray ViewportPointToRay(Vector3 v)
        {
            Unproject(v, out Vector3 near, out Vector3 far);
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; depth = other.depth;
            cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture; renderingPath = other.renderingPath; depthTextureMode = other.depthTextureMode;
            transparencySortMode = other.transparencySortMode; allowHDR = other.allowHDR;
            m_Rect = other.m_Rect; m_ReplacementShader = other.m_ReplacementShader; m_ReplacementTag = other.m_ReplacementTag;
            m_Projection = other.m_Projection; m_WorldToCamera = other.m_WorldToCamera;
            // Position and rotation are copied but the layer is not, while Unity's CopyFrom also
            // gives this camera the other camera's layer.
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }

        // nothing is drawn
        public void Render() { }
        /// <summary>
        /// This reports success for any cube texture, whatever the face mask, but writes no face
        /// into it, while Unity renders the chosen faces into the cubemap.
        /// </summary>
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask) => cubemap != null && cubemap.dimension == UnityEngine.Rendering.TextureDimension.Cube;

        // the camera being rendered: none, since nothing renders
        public static Camera current => null;
    }
}
