/*
 * Holds an image reference with scale settings and draws it through GUILayout. The image sits
 * inside a horizontal group and a vertical group, where flexible spaces push it to the style's
 * anchor after any right-to-left mirroring. A Texture2D is drawn as the background of an empty
 * label sized from its scaled width and aspect ratio. A RenderTexture is drawn as label content at
 * its native size. Each render stores the computed size and the padded rect on the instance for
 * later layout.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ImageRenderData : GUIElementRenderData
{
	public Texture image; //マテリアルかの判定が必要
	public string path; //入れてるパス
	public float scale = 1.0f; //入れられてるScale
    public bool multiLanguage; //マルチ言語対応か
    public Vector2 imageSize; //一時的に使用した画像のサイズ
    public Rect usedImageRect; //一時的に使用した画像のRect

    public ImageRenderData()
    {

    }
    public ImageRenderData(string path)
    {
        this.path = path;
        this.scale = 1.0f;
        this.multiLanguage = false;
    }
    public ImageRenderData(string path, float scale)
    {
        this.path = path;
        // A scale of zero or less falls back to 1, so the computed width cannot collapse to zero
        // or flip sign.
        this.scale = scale > 0 ? scale : 1.0f;
        this.multiLanguage = false;
    }
    public ImageRenderData(string path, bool multiLanguage)
    {
        this.path = path;
        this.scale = 1.0f;
        this.multiLanguage = multiLanguage;
    }
    public ImageRenderData(string path, float scale, bool multiLanguage)
    {
        this.path = path;
        this.scale = scale > 0 ? scale : 1.0f;
        this.multiLanguage = multiLanguage;
    }

    public virtual Rect Render(GUIStyle imageStyle, GUILayoutOption[] layoutOptions, bool isRTL)
    {
        return Render(imageStyle, layoutOptions, isRTL, Vector2.zero, 0);
    }

    public virtual Rect Render(GUIStyle imageStyle, GUILayoutOption[] layoutOptions, bool isRTL, Vector2 paddingSize)
    {
        return Render(imageStyle, layoutOptions, isRTL, paddingSize, 0);
    }

    public virtual Rect Render(GUIStyle imageStyle, GUILayoutOption[] layoutOptions, bool isRTL, Vector2 paddingSize, int maxImageWidth)
    {
        // This writes the mirrored anchor back into the passed style object itself, so any caller
        // that shares the style sees the change.
        imageStyle.alignment = ConvertGUIElementAlignment(imageStyle.alignment, isRTL);

        if (image)
        {
            var emptyBtnStyle = new GUIStyle();
            var imageIsMaterial = image is RenderTexture;
            if (!imageIsMaterial)
            {
                emptyBtnStyle.normal.background = image as Texture2D;
                // Width is the texture width times scale times the skin factor, capped by
                // maxImageWidth when that is positive, then floored; height keeps the aspect
                // ratio. For example, a 400x200 texture at scale 1 and skin factor 1 with a 250
                // cap gives 250x125.
                var width = Mathf.FloorToInt(maxImageWidth > 0 ? Mathf.Min(image.width * scale * kGlobals.skinSize, maxImageWidth) : image.width * scale * kGlobals.skinSize);
                imageSize = new Vector2(width, width * ((image.height * 1.0f) / (image.width * 1.0f)));
            }
            else
            {
                imageSize = new Vector2(image.width, image.height);
            }
            var emptyBtnLayoutOption = new GUILayoutOption[0];

            //create the button and set the exact needed size (buttonSize)
            GUILayout.BeginHorizontal(layoutOptions);
            // Space before the image pushes it right; for centered anchors, the matching space
            // after the image balances the group.
            if (CheckGUIElementAlignment(imageStyle.alignment, new GUIElementAlignment[] { GUIElementAlignment.Right, GUIElementAlignment.Center }))
            {
                GUILayout.FlexibleSpace();
            }

            GUILayout.BeginVertical();
            // Lower and middle anchors get space above the image, and upper and middle anchors get
            // space below it, so a middle anchor ends up vertically centred.
            if (CheckGUIElementAlignment(imageStyle.alignment, new GUIElementAlignment[] { GUIElementAlignment.Lower, GUIElementAlignment.Middle }))
            {
                GUILayout.FlexibleSpace();
            }

            if (!imageIsMaterial)
            {
                //create our image
                emptyBtnLayoutOption = (emptyBtnLayoutOption).Concat(new GUILayoutOption[] { GUILayout.Width(imageSize.x) }).ToArray();
                emptyBtnLayoutOption = (emptyBtnLayoutOption).Concat(new GUILayoutOption[] { GUILayout.Height(imageSize.y) }).ToArray();

                GUILayout.Label("", emptyBtnStyle, emptyBtnLayoutOption);
            }
            else
            {
                //create material image
                GUILayout.Label(image, emptyBtnStyle, emptyBtnLayoutOption);
            }
            if (CheckGUIElementAlignment(imageStyle.alignment, new GUIElementAlignment[] { GUIElementAlignment.Upper, GUIElementAlignment.Middle }))
            {
                GUILayout.FlexibleSpace();
            }
            GUILayout.EndVertical();

            if (CheckGUIElementAlignment(imageStyle.alignment, new GUIElementAlignment[] { GUIElementAlignment.Left, GUIElementAlignment.Center }))
            {
                GUILayout.FlexibleSpace();
            }
            GUILayout.EndHorizontal();
            // The returned rect is the image size plus padding, with the padding scaled by the
            // same skin factor. With no image set, an empty rect is returned and the stored fields
            // keep their old values.
            usedImageRect = new Rect(0, 0, imageSize.x + paddingSize.x * kGlobals.skinSize, imageSize.y + paddingSize.y * kGlobals.skinSize);
            return usedImageRect;
        }
        else
        {
            return new Rect(0, 0, 0, 0);
        }
    }

    public virtual Vector2 GetSize(string wrappedText, int width, GUIStyle style)
    {
        return new Vector2();
    }
}
