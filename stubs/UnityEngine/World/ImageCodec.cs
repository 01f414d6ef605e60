// Part of the game engine stand-in: the image file work behind Texture2D.LoadImage/EncodeToPNG/EncodeToJPG
// (PNG read and write, JPEG size read and baseline write), written on System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class ImageCodec
    {
        static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        static int BE32(byte[] d, int o) => d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3];
        static int BE16(byte[] d, int o) => d[o] << 8 | d[o + 1];

        public static bool TryReadSize(byte[] d, out int w, out int h, out bool png)
        {
            w = h = 0; png = false;
            if (d == null || d.Length < 24) return false;
            png = true;
            for (int i = 0; i < 8; i++) if (d[i] != PngSignature[i]) png = false;
            if (png) { w = BE32(d, 16); h = BE32(d, 20); return w > 0 && h > 0; }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            int p = 2;
            while (p + 3 < d.Length)
            {
                if (d[p] != 0xFF) return false;
                byte m = d[p + 1];
                if (m == 0xFF) { p++; continue; }
                if (m == 0x01 || m >= 0xD0 && m <= 0xD9) { p += 2; continue; }
                int len = BE16(d, p + 2);
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    if (p + 8 >= d.Length) return false;
                    h = BE16(d, p + 5); w = BE16(d, p + 7);
                    return w > 0 && h > 0;
                }
                p += 2 + len;
            }
            return false;
        }

        // pixels bottom row first, as textures keep them; null where the PNG kind isn't read (interlaced)
        public static Color32[] DecodePng(byte[] d)
        {
            int w = BE32(d, 16), h = BE32(d, 20), depth = d[24], type = d[25], interlace = d[28];
            // Unity's LoadImage decodes interlaced PNGs as well; here they give no pixels.
            if (interlace != 0) return null;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= d.Length;)
            {
                int len = BE32(d, p);
                string t = System.Text.Encoding.ASCII.GetString(d, p + 4, 4);
                if (t == "PLTE") palette = d.AsSpan(p + 8, len).ToArray();
                else if (t == "tRNS") trns = d.AsSpan(p + 8, len).ToArray();
                else if (t == "IDAT") idat.Write(d, p + 8, len);
                else if (t == "IEND") break;
                p += 12 + len;
            }
            int channels = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : 4;
            int bitsPerPixel = channels * depth, bpp = Math.Max(1, bitsPerPixel / 8), stride = (w * bitsPerPixel + 7) / 8;
            byte[] raw;
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) { var o = new MemoryStream(); z.CopyTo(o); raw = o.ToArray(); }
            var img = new byte[stride * h];
            var prev = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                int f = raw[y * (stride + 1)], src = y * (stride + 1) + 1, dst = y * stride;
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= bpp ? img[dst + x - bpp] : 0, b = prev[x], c = x >= bpp ? prev[x - bpp] : 0, v = raw[src + x];
                    switch (f)
                    {
                        case 1: v += a; break;
                        case 2: v += b; break;
                        case 3: v += (a + b) >> 1; break;
                        case 4: { int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c); v += pa <= pb && pa <= pc ? a : pb <= pc ? b : c; break; }
                    }
                    img[dst + x] = (byte)v;
                }
                Array.Copy(img, dst, prev, 0, stride);
            }
            int Sample(int row, int index)
            {
                // sample number index of a row, scaled to 0..255
                if (depth == 8) return img[row * stride + index];
                if (depth == 16) return img[row * stride + index * 2];
                int bit = index * depth, v = (img[row * stride + bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
                return type == 3 ? v : v * 255 / ((1 << depth) - 1);
            }
            int Raw16(int row, int index) => depth == 16 ? BE16(img, row * stride + index * 2) : -1;
            var px = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c;
                    switch (type)
                    {
                        case 0:
                            {
                                byte g = (byte)Sample(y, x);
                                bool clear = trns != null && trns.Length >= 2 && (depth == 16 ? Raw16(y, x) : Sample(y, x) * ((1 << depth) - 1) / 255) == BE16(trns, 0);
                                c = new Color32(g, g, g, clear ? (byte)0 : (byte)255); break;
                            }
                        case 2: c = new Color32((byte)Sample(y, x * 3), (byte)Sample(y, x * 3 + 1), (byte)Sample(y, x * 3 + 2), 255); break;
                        case 3:
                            {
                                int i = Sample(y, x);
                                c = palette != null && i * 3 + 2 < palette.Length ? new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], trns != null && i < trns.Length ? trns[i] : (byte)255) : new Color32(0, 0, 0, 255);
                                break;
                            }
                        case 4: { byte g = (byte)Sample(y, x * 2); c = new Color32(g, g, g, (byte)Sample(y, x * 2 + 1)); break; }
                        default: c = new Color32((byte)Sample(y, x * 4), (byte)Sample(y, x * 4 + 1), (byte)Sample(y, x * 4 + 2), (byte)Sample(y, x * 4 + 3)); break;
                    }
                    px[(h - 1 - y) * w + x] = c;
                }
            return px;
        }

        static uint[] s_Crc;
        static uint Crc(byte[] b, int o, int n)
        {
            if (s_Crc == null)
            {
                s_Crc = new uint[256];
                for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; s_Crc[i] = c; }
            }
            uint r = 0xFFFFFFFFu;
            for (int i = 0; i < n; i++) r = s_Crc[(r ^ b[o + i]) & 0xFF] ^ (r >> 8);
            return r ^ 0xFFFFFFFFu;
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[data.Length + 4];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, buf, 0);
            Array.Copy(data, 0, buf, 4, data.Length);
            void U32(uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
            U32((uint)data.Length); s.Write(buf, 0, buf.Length); U32(Crc(buf, 0, buf.Length));
        }

        public static byte[] EncodePng(Color32[] px, int w, int h, bool alpha)
        {
            var s = new MemoryStream();
            s.Write(PngSignature, 0, 8);
            var ihdr = new byte[13];
            ihdr[0] = (byte)(w >> 24); ihdr[1] = (byte)(w >> 16); ihdr[2] = (byte)(w >> 8); ihdr[3] = (byte)w;
            ihdr[4] = (byte)(h >> 24); ihdr[5] = (byte)(h >> 16); ihdr[6] = (byte)(h >> 8); ihdr[7] = (byte)h;
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(s, "IHDR", ihdr);
            int ch = alpha ? 4 : 3;
            var raw = new byte[(w * ch + 1) * h];
            for (int y = 0, p = 0; y < h; y++)
            {
                raw[p++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[(h - 1 - y) * w + x];
                    raw[p++] = c.r; raw[p++] = c.g; raw[p++] = c.b;
                    if (alpha) raw[p++] = c.a;
                }
            }
            var zs = new MemoryStream();
            using (var z = new ZLibStream(zs, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            Chunk(s, "IDAT", zs.ToArray());
            Chunk(s, "IEND", new byte[0]);
            return s.ToArray();
        }

        // baseline JPEG, 4:4:4, one canonical Huffman table of fixed-length codes for the DC and one for the AC symbols
        static readonly byte[] LumaQ = {
            16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
        static readonly byte[] ChromaQ = {
            17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

        public static byte[] EncodeJpg(Color32[] px, int w, int h, int quality)
        {
            quality = Math.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - 2 * quality;
            int[] zig = new int[64];
            for (int s = 0, k = 0; s < 15; s++)
            {
                int lo = Math.Max(0, s - 7), hi = Math.Min(s, 7);
                if (s % 2 == 0) for (int r = hi; r >= lo; r--) zig[k++] = r * 8 + s - r;
                else for (int r = lo; r <= hi; r++) zig[k++] = r * 8 + s - r;
            }
            var q = new int[2][];
            for (int t = 0; t < 2; t++) { q[t] = new int[64]; for (int i = 0; i < 64; i++) q[t][i] = Math.Clamp(((t == 0 ? LumaQ : ChromaQ)[i] * scale + 50) / 100, 1, 255); }
            var acSymbols = new byte[162]; acSymbols[0] = 0x00; acSymbols[1] = 0xF0;
            for (int run = 0, n = 2; run < 16; run++) for (int size = 1; size <= 10; size++) acSymbols[n++] = (byte)(run << 4 | size);
            var acCode = new int[256];
            for (int i = 0; i < acSymbols.Length; i++) acCode[acSymbols[i]] = i;

            var o = new MemoryStream();
            void B(int v) => o.WriteByte((byte)v);
            void W(int v) { B(v >> 8); B(v & 0xFF); }
            W(0xFFD8);
            W(0xFFE0); W(16); foreach (char c in "JFIF") B(c); B(0); B(1); B(1); B(0); W(1); W(1); B(0); B(0);
            W(0xFFDB); W(2 + 2 * 65);
            for (int t = 0; t < 2; t++) { B(t); for (int k = 0; k < 64; k++) B(q[t][zig[k]]); }
            W(0xFFC0); W(17); B(8); W(h); W(w); B(3);
            for (int c = 0; c < 3; c++) { B(c + 1); B(0x11); B(c == 0 ? 0 : 1); }
            W(0xFFC4); W(2 + 17 + 12 + 17 + 162);
            B(0x00); for (int i = 1; i <= 16; i++) B(i == 4 ? 12 : 0); for (int i = 0; i < 12; i++) B(i);
            B(0x10); for (int i = 1; i <= 16; i++) B(i == 8 ? 162 : 0); o.Write(acSymbols, 0, acSymbols.Length);
            W(0xFFDA); W(12); B(3); for (int c = 0; c < 3; c++) { B(c + 1); B(0x00); } B(0); B(63); B(0);

            int bitBuf = 0, bitCount = 0;
            void Bits(int value, int count)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    bitBuf = bitBuf << 1 | (value >> i & 1);
                    if (++bitCount == 8) { B(bitBuf); if (bitBuf == 0xFF) B(0); bitBuf = 0; bitCount = 0; }
                }
            }
            int Category(int v) { v = Math.Abs(v); int n = 0; while (v > 0) { n++; v >>= 1; } return n; }
            void Value(int v, int size) { if (size > 0) Bits(v < 0 ? v - 1 + (1 << size) : v, size); }

            var cos = new double[8, 8];
            for (int x = 0; x < 8; x++) for (int u = 0; u < 8; u++) cos[x, u] = Math.Cos((2 * x + 1) * u * Math.PI / 16);
            var block = new double[3][]; for (int c = 0; c < 3; c++) block[c] = new double[64];
            var tmp = new double[64];
            var lastDc = new int[3];
            for (int by = 0; by < h; by += 8)
                for (int bx = 0; bx < w; bx += 8)
                {
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++)
                        {
                            int iy = Math.Min(by + y, h - 1), ix = Math.Min(bx + x, w - 1);
                            Color32 c = px[(h - 1 - iy) * w + ix];
                            block[0][y * 8 + x] = 0.299 * c.r + 0.587 * c.g + 0.114 * c.b - 128;
                            block[1][y * 8 + x] = -0.168736 * c.r - 0.331264 * c.g + 0.5 * c.b;
                            block[2][y * 8 + x] = 0.5 * c.r - 0.418688 * c.g - 0.081312 * c.b;
                        }
                    for (int c = 0; c < 3; c++)
                    {
                        double[] f = block[c];
                        for (int y = 0; y < 8; y++)
                            for (int u = 0; u < 8; u++) { double s = 0; for (int x = 0; x < 8; x++) s += f[y * 8 + x] * cos[x, u]; tmp[y * 8 + u] = s * (u == 0 ? Math.Sqrt(0.5) : 1) / 2; }
                        var coef = new int[64];
                        for (int v = 0; v < 8; v++)
                            for (int u = 0; u < 8; u++)
                            {
                                double s = 0; for (int y = 0; y < 8; y++) s += tmp[y * 8 + u] * cos[y, v];
                                s *= (v == 0 ? Math.Sqrt(0.5) : 1) / 2;
                                int n = v * 8 + u;
                                coef[n] = (int)Math.Round(s / q[c == 0 ? 0 : 1][n]);
                            }
                        int diff = coef[0] - lastDc[c]; lastDc[c] = coef[0];
                        int cat = Category(diff); Bits(cat, 4); Value(diff, cat);
                        int zeros = 0;
                        for (int k = 1; k < 64; k++)
                        {
                            int a = Math.Clamp(coef[zig[k]], -1023, 1023);
                            if (a == 0) { zeros++; continue; }
                            while (zeros >= 16) { Bits(acCode[0xF0], 8); zeros -= 16; }
                            int size = Category(a);
                            Bits(acCode[zeros << 4 | size], 8); Value(a, size);
                            zeros = 0;
                        }
                        if (zeros > 0) Bits(acCode[0x00], 8);
                    }
                }
            if (bitCount > 0) Bits((1 << (8 - bitCount)) - 1, 8 - bitCount);
            W(0xFFD9);
            return o.ToArray();
        }
    }
}
