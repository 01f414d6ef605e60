/*
 * Shows an externally loaded texture scaled to the screen inside a panel window and sizes the
 * window to a cropped part of that texture. Update looks up the texture by imageId in the sibling
 * ExternalTextureManager on every frame and pushes it to the hierarchy window once one is set.
 * Content draws the texture shifted by imageOffsetRect and resizes the window to match. Disabling
 * this window switches the quiz window's button state off.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(ExternalTextureManager))]
public class WindowMapFecskefalva : kPanelWindow
{
    public Rect imageOffsetRect;
    public float imageScale = 1;
    public Texture2D image;

    public ExternalTextureManager externalTextureManager;

    public WindowQuizFecskefalva windowQuizFecskefalva;

    public string imageId = "terkep";
    private float originalImageScale = 1;

    protected GUIHierarchyWindowMapFecskefalva guiHierarchyWindowMapFecskefalva;

    public override void Awake ()
    {
        originalImageScale = imageScale;
        base.Awake();

        externalTextureManager = gameObject.GetComponent<ExternalTextureManager>();
        windowQuizFecskefalva = FindObjectOfType<WindowQuizFecskefalva>();
        // Overrides any imageId set in the inspector, so later lookups use this value.
        imageId = "terkep_crop";
    }

    public virtual void OnReady ()
    {
    }

    public override void Update ()
    {
        int i = 0;
        base.Update();

        if (imageId != "" && externalTextureManager)
        {
            for (i = 0; i < externalTextureManager.rendererData.Length; i++)
            {
                // The first renderer entry whose name matches is used; with no match the previous
                // image is kept.
                if (externalTextureManager.rendererData[i].textureName == imageId)
                {
                    image = externalTextureManager.rendererData[i].texture as Texture2D;

                    if (guiHierarchyWindowMapFecskefalva)
                    {
                        guiHierarchyWindowMapFecskefalva.texture = image;
                        guiHierarchyWindowMapFecskefalva.SetImage();
                    }

                    break;
                }
            }
        }
    }

    public override void Content (Rect rect, bool isRTL, Event eventReference)
    {
        base.Content(rect, isRTL, eventReference);

        if (image)
        {
            float finalImageScale = 1;

            float currentWidth = Screen.width;
            float currentHeight = Screen.height;

            // The threshold equals 980 divided by 610, so the relatively smaller screen side sets
            // the scale. A 1920x1080 screen (1.78) scales by 1080/610 ≈ 1.77, and a 1024x768
            // screen (1.33) scales by 1024/980 ≈ 1.04.
            if ((currentWidth / currentHeight) >= 1.6065573770491803688524590163934f)
            {
                finalImageScale = currentHeight / 610;
            }
            else
            {
                finalImageScale = currentWidth / 980;
            }

            GUI.DrawTexture(
                new Rect(
                    (0 - imageOffsetRect.x) * imageScale * finalImageScale,
                    (0 - imageOffsetRect.y) * imageScale * finalImageScale,
                    (image.width - imageOffsetRect.x) * imageScale * finalImageScale,
                    (image.height - imageOffsetRect.y) * imageScale * finalImageScale
                ),
                image
            );
            // Window size is the offset rect's width and height minus its x and y, under the same
            // scales. For example, x 100, width 600, imageScale 1 and a screen scale of 1.5 give
            // floor(500 × 1.5) = 750.
            ResizeToContentSize(
                Mathf.FloorToInt((imageOffsetRect.width - imageOffsetRect.x) * imageScale * finalImageScale),
                Mathf.FloorToInt((imageOffsetRect.height - imageOffsetRect.y) * imageScale * finalImageScale)
            );
        }
    }

    public override void OnDisable ()
    {
        base.OnDisable();

        if (windowQuizFecskefalva)
        {
            windowQuizFecskefalva.SetButtonState(false);
        }
    }

    public override void OnLanguageChanged (object[] _params)
    {
    }

    public override void SetGUIHierarchyWindow (GUIHierarchyWindow _guiHierarchyWindow)
    {
        base.SetGUIHierarchyWindow(_guiHierarchyWindow);

        // The explicit cast throws if the hierarchy window is of another type. The current image,
        // possibly null, is handed over at once.
        guiHierarchyWindowMapFecskefalva = (GUIHierarchyWindowMapFecskefalva)_guiHierarchyWindow;

        guiHierarchyWindowMapFecskefalva.texture = image;
        guiHierarchyWindowMapFecskefalva.SetImage();
    }

    public override System.Type GetGUIHierarchyWindowType ()
    {
        return typeof(GUIHierarchyWindowMapFecskefalva);
    }

}
