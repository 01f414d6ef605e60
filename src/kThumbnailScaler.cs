/*
 * Downscales a button's thumbnail texture incrementally. The constructor sizes a result texture
 * and the sampling steps. Each Update call then fills up to ten rows of destination pixels with a
 * weighted 3x3 average taken from the source, so the work spreads across calls. When the last
 * pixel is written, Apply uploads the result, swaps it into the button's thumbnail and sets done,
 * after which Update writes nothing more. The holder is expected to keep calling Update until done
 * is true.
 */
using UnityEngine;

/// @class kThumbnailScaler
/// Scales thumbnails for button wheel.

[System.Serializable]
public class AsyncThumbnailScaleData
{
    [HideInInspector]
    public string name;
    public ControlButtonStruct controlButtonStruct;
    public int targetWidth;
    public int targetHeight;
    public Texture2D result;
    public bool done;

    /// <summary>
    /// Destination pixels in row-major order, sized targetWidth * targetHeight from the result's
    /// top mip level; px indexes the next one to fill.
    /// </summary>
    private Color[] rpixels;
    private float incX;
    private float incY;
    /// <summary>
    /// Offsets of one source texel in UV space, used to reach the 3x3 neighbours; they are zero
    /// when no downscaling is needed.
    /// </summary>
    private float thresX;
    private float thresY;
    private Color32[] tempC;
    private int px = 0;
    private int segmentSize;
    private Color p0, p1, p2, p3, p4, p5, p6, p7, p8;
    private float r, g, b, a;
    private Texture2D source;

    /// <summary>
    /// Initialize runs last so that targetWidth and targetHeight are already set when the result
    /// texture is created.
    /// </summary>
    public AsyncThumbnailScaleData(ControlButtonStruct _controlButtonStruct, int _targetWidth, int _targetHeight)
    {
        name = _controlButtonStruct.id;
        controlButtonStruct = _controlButtonStruct;
        // Pixels processed per Update call, which is ten destination rows; a 64-wide target gives
        // 640 pixels per call.
        segmentSize = _targetWidth * 10;
        targetWidth = _targetWidth;
        targetHeight = _targetHeight;
        Initialize();
    }

    public virtual void Initialize()
    {
        bool fastDownScale = false;
        Texture2D source = controlButtonStruct.thumbnail;
        result = new Texture2D(targetWidth, targetHeight, source.format, true);

        rpixels = result.GetPixels(0);
        // UV step per destination pixel; for a 64-pixel-wide target, column 2 maps to u = 2/64 =
        // 0.03125.
        incX = (1.0f / targetWidth) * 1f;
        incY = (1.0f / targetHeight) * 1f;
        thresX = (1.0f / source.width) * 1f;
        thresY = (1.0f / source.height) * 1f;

        // When the target is at least as large as the source in either dimension, all nine samples
        // fall on one point, so the average reduces to a single bilinear sample.
        if ((targetWidth >= source.width) || (targetHeight >= source.height))
        {
            thresX = 0;
            thresY = 0;
        }
        else
        {
            if ((targetWidth < (source.width / 8)) && (targetHeight < (source.height / 8)))
            {
                if (fastDownScale)
                {
                    tempC = source.GetPixels32(3);
                    source.Resize((source.width / 8), (source.height / 8), source.format, true);
                }
                else
                {
                    tempC = source.GetPixels32(0);
                }
                source.SetPixels32(tempC, 0);
            }
            else
            {
                if ((targetWidth < (source.width / 4)) && (targetHeight < (source.height / 4)))
                {
                    if (fastDownScale)
                    {
                        tempC = source.GetPixels32(2);
                        source.Resize((source.width / 4), (source.height / 4), source.format, true);
                    }
                    else
                    {
                        tempC = source.GetPixels32(0);
                    }
                    source.SetPixels32(tempC, 0);
                }
                else
                {
                    if ((targetWidth < (source.width / 2)) && (targetHeight < (source.height / 2)))
                    {
                        if (fastDownScale)
                        {
                            tempC = source.GetPixels32(1);
                            source.Resize((source.width / 2), (source.height / 2), source.format, true);
                        }
                        else
                        {
                            tempC = source.GetPixels32(0);
                        }
                        source.SetPixels32(tempC, 0);
                    }
                }
            }
        }
    }

    public virtual void Update()
    {
        int x = 0;

        source = controlButtonStruct.thumbnail;

        // The loop keeps iterating after done is set but skips every pass; the return below leaves
        // as soon as the last pixel is written.
        for (x = 0; x < segmentSize; x++)
        {
            if (!done)
            {
                // The column is px % targetWidth and the row is px / targetWidth, so px 130 with
                // width 64 is column 2, row 2. The nine samples form a 3x3 grid centred there, one
                // source texel apart.
                p0 = (source.GetPixelBilinear((incX * ((px % targetWidth)) - thresX), incY * Mathf.Floor((float)(px / targetWidth)) - thresY));
                p1 = (source.GetPixelBilinear((incX * ((px % targetWidth)) - 0f), incY * Mathf.Floor((float)(px / targetWidth)) - thresY));
                p2 = (source.GetPixelBilinear((incX * ((px % targetWidth)) + thresX), incY * Mathf.Floor((float)(px / targetWidth)) - thresY));

                p3 = (source.GetPixelBilinear((incX * ((px % targetWidth)) - thresX), incY * Mathf.Floor((float)(px / targetWidth)) + 0f));
                p4 = (source.GetPixelBilinear((incX * ((px % targetWidth)) + 0f), incY * Mathf.Floor((float)(px / targetWidth)) + 0f));
                p5 = (source.GetPixelBilinear((incX * ((px % targetWidth)) + thresX), incY * Mathf.Floor((float)(px / targetWidth)) + 0f));

                p6 = (source.GetPixelBilinear((incX * ((px % targetWidth)) - thresX), incY * Mathf.Floor((float)(px / targetWidth)) + thresY));
                p7 = (source.GetPixelBilinear((incX * ((px % targetWidth)) + 0f), incY * Mathf.Floor((float)(px / targetWidth)) + thresY));
                p8 = (source.GetPixelBilinear((incX * ((px % targetWidth)) + thresX), incY * Mathf.Floor((float)(px / targetWidth)) + thresY));

                // The edge neighbours p1, p3, p5 and p7 are added twice, and the centre and the
                // corners once, giving weights 1 + 4*2 + 4 = 13, so dividing by 13 keeps the
                // result normalised.
                r = (p0.r + p1.r + p2.r + p3.r + p4.r + p5.r + p6.r + p7.r + p8.r + p1.r + p3.r + p5.r + p7.r) / 13f;
                g = (p0.g + p1.g + p2.g + p3.g + p4.g + p5.g + p6.g + p7.g + p8.g + p1.g + p3.g + p5.g + p7.g) / 13f;
                b = (p0.b + p1.b + p2.b + p3.b + p4.b + p5.b + p6.b + p7.b + p8.b + p1.b + p3.b + p5.b + p7.b) / 13f;
                a = (p0.a + p1.a + p2.a + p3.a + p4.a + p5.a + p6.a + p7.a + p8.a + p1.a + p3.a + p5.a + p7.a) / 13f;

                rpixels[px] = new Color(r, g, b, a);

                px++;
                if (px >= rpixels.Length)
                {
                    Apply();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Marks the inspector name, uploads the filled pixels, and replaces the button's thumbnail
    /// with the scaled texture, which the holder can rely on once done is true.
    /// </summary>
    public virtual void Apply()
    {
        name += " - Done!";

        result.SetPixels(rpixels, 0);
        result.Apply();
        controlButtonStruct.thumbnail = result;
        done = true;
    }
}
