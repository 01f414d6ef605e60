// Stand-in for the engine's standard-assets image effects that the scenes put on cameras (vignetting,
// bloom and lens flares, tilt shift, colour correction by lookup texture, sun shafts): each keeps the
// settings that are set on it and draws nothing.
using UnityEngine;

public enum TweakMode34 { Basic, Complex }

public enum HDRBloomMode { Auto, On, Off }

public enum BloomScreenBlendMode { Screen, Add }

public enum LensflareStyle34 { Ghosting, Anamorphic, Combined }

public class Vignetting : PostEffectsBase
{
    public float intensity;
}

public class TiltShift : PostEffectsBase
{
    public float focalPoint;
    public float smoothness;
}

public class SunShafts : PostEffectsBase
{
}

public class BloomAndLensFlares : PostEffectsBase
{
    public TweakMode34 tweakMode;
    public BloomScreenBlendMode screenBlendMode;
    public HDRBloomMode hdr;
    public float sepBlurSpread;
    public float useSrcAlphaAsMask;
    public float bloomIntensity;
    public float bloomThreshhold;
    public int bloomBlurIterations;
    public bool lensflares;
    public int hollywoodFlareBlurIterations;
    public LensflareStyle34 lensflareMode;
    public float hollyStretchWidth;
    public float lensflareIntensity;
    public float lensflareThreshhold;
}

// The lookup texture is a strip of N slices of N x N texels (N*N wide, N high). Convert checks that
// layout and keeps the lookup; a texture of another shape is refused and nothing is kept.
public class ColorCorrectionLut : PostEffectsBase
{
    public Texture2D converted3DLut;

    public void Convert(Texture2D temp2DTex, string path)
    {
        if (temp2DTex == null)
        {
            Debug.LogError("ColorCorrectionLut: no lookup texture to convert (" + path + ").");
            return;
        }
        int dim = temp2DTex.height;
        if (temp2DTex.width != dim * dim)
        {
            Debug.LogError("ColorCorrectionLut: the lookup texture " + path + " is " + temp2DTex.width + "x" + dim + "; it must be " + (dim * dim) + "x" + dim + ".");
            converted3DLut = null;
            return;
        }
        var lut = new Texture2D(temp2DTex.width, dim);
        lut.SetPixels(temp2DTex.GetPixels());
        lut.Apply();
        converted3DLut = lut;
    }
}
