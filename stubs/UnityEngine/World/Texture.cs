// Stand-in for the game engine's textures: Texture, Texture2D (keeps its size, format and pixels; PNG decode/encode,
// JPEG size and encode) and RenderTexture (keeps its settings; nothing is drawn into it).
using System;

namespace UnityEngine.Rendering
{
    public enum TextureDimension { Unknown = -1, None = 0, Any = 1, Tex2D = 2, Tex3D = 3, Cube = 4, Tex2DArray = 5, CubeArray = 6 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, DefaultHDR = 9 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public virtual TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        TextureFormat m_Format;
        bool m_MipChain;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            name = "";
            m_Width = width; m_Height = height; m_Format = textureFormat; m_MipChain = mipChain;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }

        public override int width { get => m_Width; set => throw new NotSupportedException("Texture2D.width can't be set; use Resize"); }
        public override int height { get => m_Height; set => throw new NotSupportedException("Texture2D.height can't be set; use Resize"); }
        public TextureFormat format => m_Format;
        public int mipmapCount { get { if (!m_MipChain) return 1; int n = 1, s = Math.Max(m_Width, m_Height); while (s > 1) { s >>= 1; n++; } return n; } }

        bool HasAlpha => m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565 && m_Format != TextureFormat.DXT1
            && m_Format != TextureFormat.ETC_RGB4 && m_Format != TextureFormat.R16 && m_Format != TextureFormat.RHalf
            && m_Format != TextureFormat.RGHalf && m_Format != TextureFormat.RFloat && m_Format != TextureFormat.RGFloat;
        // what the texture's format keeps of a colour
        Color Store(Color c)
        {
            if (m_Format == TextureFormat.Alpha8) c = new Color(1f, 1f, 1f, c.a);
            else if (!HasAlpha) c.a = 1f;
            if (m_Format < TextureFormat.RHalf || m_Format > TextureFormat.RGBAFloat) c = (Color32)c;
            return c;
        }

        int MipWidth(int mip) => Math.Max(1, m_Width >> mip);
        int MipHeight(int mip) => Math.Max(1, m_Height >> mip);
        // the pixels of a mip level: the base level halved with a box filter, level by level
        Color[] Level(int mip)
        {
            if (mip < 0 || mip >= mipmapCount) throw new ArgumentException("Invalid mip level " + mip);
            Color[] src = m_Pixels; int w = m_Width, h = m_Height;
            for (int l = 0; l < mip; l++)
            {
                int nw = Math.Max(1, w >> 1), nh = Math.Max(1, h >> 1);
                var dst = new Color[nw * nh];
                for (int y = 0; y < nh; y++)
                    for (int x = 0; x < nw; x++)
                    {
                        int x0 = Math.Min(x * 2, w - 1), x1 = Math.Min(x * 2 + 1, w - 1), y0 = Math.Min(y * 2, h - 1), y1 = Math.Min(y * 2 + 1, h - 1);
                        dst[y * nw + x] = (src[y0 * w + x0] + src[y0 * w + x1] + src[y1 * w + x0] + src[y1 * w + x1]) * 0.25f;
                    }
                src = dst; w = nw; h = nh;
            }
            return src;
        }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp) return Math.Clamp(v, 0, size - 1);
            int m = ((v % size) + size) % size;
            if (wrapMode == TextureWrapMode.Mirror && ((v < 0 ? -v - 1 : v) / size) % 2 == 1) m = size - 1 - m;
            return m;
        }
        public Color GetPixel(int x, int y) => m_Pixels.Length == 0 ? Color.clear : m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
        public Color GetPixelBilinear(float u, float v)
        {
            if (m_Pixels.Length == 0) return Color.clear;
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx), b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = Store(c); }

        public Color[] GetPixels() => GetPixels(0);
        public Color[] GetPixels(int miplevel) => (Color[])Level(miplevel).Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height) throw new ArgumentException("Texture2D.GetPixels: block is outside the texture");
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(m_Pixels, (y + j) * m_Width + x, r, j * blockWidth, blockWidth);
            return r;
        }
        public Color32[] GetPixels32() => GetPixels32(0);
        public Color32[] GetPixels32(int miplevel) => Array.ConvertAll(Level(miplevel), c => (Color32)c);

        // only the base level is kept; writes to other levels are not kept apart from it
        public void SetPixels(Color[] colors) => SetPixels(colors, 0);
        public void SetPixels(Color[] colors, int miplevel) { if (miplevel == 0) SetPixels(0, 0, m_Width, m_Height, colors, 0); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            if (miplevel != 0) return;
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Texture2D.SetPixels: array size is too small");
            if (x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height) throw new ArgumentException("Texture2D.SetPixels: block is outside the texture");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels(Array.ConvertAll(colors, c => (Color)c), miplevel);

        // pixels live on the CPU side only, so there is nothing to upload
        public void Apply() { }
        /// <summary>
        /// Mip levels in this stub are rebuilt from the base level on every read (see Level), so
        /// they always match the latest writes. In Unity they change only when Apply runs with
        /// updateMipmaps true.
        /// </summary>
        public void Apply(bool updateMipmaps) { }

        public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color[Math.Max(0, width * height)]; return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { m_Format = format; m_MipChain = hasMipMap; return Resize(width, height); }

        // reads from the active render target; nothing is ever drawn, so what is read is the cleared (transparent black) target
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(destX + i, destY + j, Color.clear);
        }

        public bool LoadImage(byte[] data)
        {
            if (!ImageCodec.TryReadSize(data, out int w, out int h, out bool png)) return false;
            m_Format = png ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Resize(w, h);
            // Only PNG pixels are decoded. A JPEG gets its size and the RGB24 format but keeps the
            // zeroed pixels that Resize left, whereas Unity decodes the JPEG image itself.
            Color32[] px = png ? ImageCodec.DecodePng(data) : null;
            if (px != null) for (int i = 0; i < px.Length; i++) m_Pixels[i] = Store(px[i]);
            return true;
        }
        public byte[] EncodeToPNG() => ImageCodec.EncodePng(GetPixels32(), m_Width, m_Height, HasAlpha);
        public byte[] EncodeToJPG() => ImageCodec.EncodeJpg(GetPixels32(), m_Width, m_Height, 75);
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            name = ""; m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool isPowerOfTwo { get; set; }
        public bool Create() => true;
        public void Release() { }

        public static RenderTexture active { get; set; }
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing. Unity instead keeps
        /// released temporaries in a pool and can hand one back, contents and all, to a later call
        /// with matching settings.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth) => new RenderTexture(width, height, depth);
        public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) => new RenderTexture(width, height, depth, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
