// Stand-in for the community script TextureScale: it resizes a texture in place, each new texel
// sampled bilinearly from the old picture at the new texel's centre.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        var scaled = new Color[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++)
        {
            float v = (y + 0.5f) / newHeight;
            for (int x = 0; x < newWidth; x++)
            {
                float u = (x + 0.5f) / newWidth;
                scaled[y * newWidth + x] = tex.GetPixelBilinear(u, v);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(scaled);
        tex.Apply();
    }
}
