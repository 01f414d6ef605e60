/*
 * Shows images in groups read from the language XML and cross-fades from one image to the next.
 * GetXMLData and AddImageGroupData build imageGroupData. Every Update, UpdateImages asks the
 * ImageLoader for textures that are not loaded yet. Each GUI pass, Content runs ContentImage,
 * which advances the fade and lays out the image rects, then ContentStepButtons, which places
 * buttons under those rects. Content then resizes the window to the size both of them computed.
 * Index changes are mirrored to an optional GUIHierarchyWindowImages.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
[RequireComponent(typeof(ImageLoader))]
public class WindowImages : kWindow
{
    public static string version = "1.0.5";
    //! UnityEngine.Texture for internal images. It will be displayed if the actual image is not set.
    public Texture[] internalImages = new Texture[0];
    /// <summary>
    /// Recomputed in ContentImage whenever skin-based scale is off, so this starting value is only
    /// used until the first image is drawn.
    /// </summary>
    protected float imageHeightPercent = 0.8f;
    protected float imageWidthPercent = 0.9f;
    /// <summary>
    /// Outer index is the group, inner imageData index is the image; imageGroupIndex and imageIndex
    /// point into it.
    /// </summary>
    protected WindowImageGroupStruct[] imageGroupData = new WindowImageGroupStruct[0];
    protected int imageBorder = 5;
    /// <summary>
    /// The orig* fields keep the unscaled sizes so that OnSkinChanged can rescale from them rather
    /// than from values already multiplied by an earlier skin size.
    /// </summary>
    protected int origImageBorder;
    protected int buttonWidth = 80;
    protected int origButtonWidth;
    protected int buttonHeight = 25;
    protected int origButtonHeight;
    /// <summary>
    /// Attribute names read from each XML image node: the file path, the title and the
    /// multi-language flag ("1" turns it on).
    /// </summary>
    protected string ATTR_FILE_PATH = "nolang_file";
    protected string ATTR_TITLE = "cim";
    protected string ATTR_MULTILANG = "nolang_multilang";

    // fading
    protected WindowImagesFadingState imageFadingState;
    /// <summary>
    /// The image the fade is moving towards; imageIndex only takes this value when the fade ends.
    /// </summary>
    protected int desiredImageIndex;
    /// <summary>
    /// Group and image index of the picture that fades out; ContentImage and ContentStepButtons
    /// draw or size it from these.
    /// </summary>
    protected int lastImageIndex, lastImageGroupIndex;
    /// <summary>
    /// Fade progress gained per second, so one fade takes about 1.4 s (alpha drops below 0.01 once
    /// fadePosition passes 0.99, and 0.99 / 0.7 ≈ 1.41).
    /// </summary>
    protected float fadeSpeed = 0.7f;
    /// <summary>
    /// imageRect frames the outgoing image and desiredImageRect the incoming one; the step buttons
    /// sit below the taller of the two.
    /// </summary>
    protected Rect desiredImageRect, imageRect;
    /// <summary>
    /// Opacity of the outgoing image; the incoming image is drawn with 1 - alpha.
    /// </summary>
    protected float alpha = 1;
    protected ImageLoader imageLoader;
    /// <summary>
    /// Runs from 0 towards 1 during a fade and is reset to 0 when the fade completes.
    /// </summary>
    protected float fadePosition;

    /// <summary>
    /// Set by ContentImage when the current group has more than one image; ContentStepButtons draws
    /// nothing while it is false.
    /// </summary>
    protected bool imageStepButton;

    /// <summary>
    /// Window content size built up during each GUI pass and handed to ResizeToContentSize at the
    /// end of Content.
    /// </summary>
    protected float contentSizeHeight, contentSizeWidth;

    public int xmlChildIndex;
    public int imageGroupIndex;
    public int imageIndex;

    //! Float for the Image Scale. Using the ImageScale Variable you can Scale the Images accordingly.
    public float imageScale;

    //! Bool for the skin based scale.
    protected bool skinBasedScale;

    protected bool imageUpdateFinished;

    protected GUIHierarchyWindowImages guiHierarchyWindowImages;

    /// <summary>
    /// Last indices sent to the hierarchy; Update compares against these so it only forwards
    /// changes.
    /// </summary>
    protected float oldImageGroupIndex = 0;
    protected float oldImageIndex = 0;

    private int tempiX, tempiY;



    public override void Awake()
    {
        base.Awake();

        // Originals are saved before scaling so that later skin changes do not compound; for
        // example, with skinSize 1.5 a width of 80 becomes 120.
        origImageBorder = imageBorder;
        origButtonWidth = buttonWidth;
        origButtonHeight = buttonHeight;

        imageBorder = Mathf.FloorToInt(imageBorder * kGlobals.skinSize);
        buttonWidth = Mathf.FloorToInt(buttonWidth * kGlobals.skinSize);
        buttonHeight = Mathf.FloorToInt(buttonHeight * kGlobals.skinSize);

        // get the reference to the imageLoader
        imageLoader = GetComponent<ImageLoader>();
        if (imageLoader)
        {
            // disable the skinSizeBasedRenderTextures, as we take the size change into account
            imageLoader.SetSkinSizeBasedRenderTextures(false);
        }
    }


    public override void Show()
    {
        base.Show();
    }


    public override void Hide()
    {
        base.Hide();
    }

    

    /// <summary>
    /// Fills the groups from XML, then makes a first attempt to load their textures.
    /// </summary>
    public virtual void OnReady()
    {
        GetXMLData();
        UpdateImages();
    }

    public override void Update()
    {
        base.Update();

        // Called every frame so textures the loader did not have yet are picked up as soon as they
        // become available.
        UpdateImages();

        // Indices can change through public fields, the Set* methods or the end of a fade; this
        // forwards only the changed value to the hierarchy.
        if (imageGroupIndex != oldImageGroupIndex)
        {
            if (guiHierarchyWindowImages != null)
            {
                guiHierarchyWindowImages.SetImageGroupIndex(imageGroupIndex);
            }
            oldImageGroupIndex = imageGroupIndex;
        }

        if (imageIndex != oldImageIndex)
        {
            if (guiHierarchyWindowImages != null)
            {
                guiHierarchyWindowImages.SetImageIndex(imageIndex);
            }
            oldImageIndex = imageIndex;
        }
    }


    public virtual string GetLanguagePath()
    {
        return "languages/" + kGlobals.languageId + "/";
    }


    /// <summary>
    /// Finds an image by path and returns (group, image); (-1, -1) means not found. A match is
    /// either the stored path or the stored path with the language folder in front: with languageId
    /// "de", the path "languages/de/a.png" matches an entry stored as "a.png". The first match in
    /// group order wins.
    /// </summary>
    public virtual Vector2 GetImageIndexByFilePath(string _filePath)
    {
        int i = 0, j = 0;

        Vector2 error = new Vector2(-1, -1);

        for (i = 0; i < imageGroupData.Length; i++)
        {
            for (j = 0; j < imageGroupData[i].imageData.Length; j++)
            {
                if (imageGroupData[i].imageData[j].filePath == _filePath || GetLanguagePath() + imageGroupData[i].imageData[j].filePath == _filePath)
                {
                    return new Vector2(i, j);
                }
            }
        }

        return error;
    }


    /// <summary>
    /// Linear search by texture name; returns -1 when no internal image has that name.
    /// </summary>
    public virtual int FindInternalImageIndex(string name)
    {
        int i = 0;

        for (i = 0; i < internalImages.Length; i++)
        {
            if (internalImages[i].name == name)
            {
                return i;
            }
        }

        return -1;
    }


    /// <summary>
    /// Only multi-language entries are set back to None, so UpdateImages fetches them again for the
    /// new language; entries that do not depend on language keep their textures.
    /// </summary>
    public virtual void ReloadImages()
    {
        int i = 0, j = 0;

        imageUpdateFinished = false;

        for (i = 0; i < imageGroupData.Length; i++)
        {
            for (j = 0; j < imageGroupData[i].imageData.Length; j++)
            {
                if (imageGroupData[i].imageData[j].multiLanguage)
                {
                    imageGroupData[i].imageData[j].loadingState = WindowImageLoadingState.None;
                }
            }
        }
    }


    /// <summary>
    /// Requests a texture for each entry still in None. An entry becomes Done only once a texture
    /// arrives, so an entry that gets none is asked again on the next call.
    /// </summary>
    public virtual void UpdateImages()
    {
        int i = 0, j = 0;
        // k records that some entry has no texture while its state is Error, Done or None; n stays
        // true only while no entry has a texture.
        bool k = false, n = true;

        for (i = 0; i < imageGroupData.Length; i++)
        {
            for (j = 0; j < imageGroupData[i].imageData.Length; j++)
            {
                if (imageGroupData[i].imageData[j].loadingState == WindowImageLoadingState.None && imageLoader != null)
                {
                    imageGroupData[i].imageData[j].image = imageLoader.GetImage(imageGroupData[i].imageData[j].filePath, imageGroupData[i].imageData[j].multiLanguage);
                    if (imageGroupData[i].imageData[j].image != null)
                    {
                        if (guiHierarchyWindowImages != null)
                        {
                            guiHierarchyWindowImages.RefreshImage(i, j);
                        }
                        imageGroupData[i].imageData[j].loadingState = WindowImageLoadingState.Done;
                    }
                }

                if (imageGroupData[i].imageData[j].image == null)
                {
                    if (imageGroupData[i].imageData[j].loadingState == WindowImageLoadingState.Error || imageGroupData[i].imageData[j].loadingState == WindowImageLoadingState.Done || imageGroupData[i].imageData[j].loadingState == WindowImageLoadingState.None)
                    {
                        k = true;
                    }
                }
                if (imageGroupData[i].imageData[j].image != null)
                {
                    n = false;
                }
            }
        }
        // if no images are set and there are not images with texture filePath only -> finished!
        if ((k == false && n == false) || n == true)
        {
            imageUpdateFinished = true;
        }
    }


    /// <summary>
    /// Reads the XML child at xmlChildIndex. If that child's first child has children of its own,
    /// each child is a group; otherwise the child itself is one group of images. An empty or null
    /// child adds nothing.
    /// </summary>
    public virtual void GetXMLData()
    {
        if (kData.language.dataXML.children.Length > xmlChildIndex)
        {
            if (kData.language.dataXML.children[xmlChildIndex] != null && kData.language.dataXML.children[xmlChildIndex].children.Length != 0)
            {
                if (kData.language.dataXML.children[xmlChildIndex].children[0].children.Length != 0)
                {
                    int i = 0;
                    for (i = 0; i < kData.language.dataXML.children[xmlChildIndex].children.Length; i++)
                    {
                        AddImageGroupData(kData.language.dataXML.children[xmlChildIndex].children[i]);
                    }
                }
                else
                {
                    AddImageGroupData(kData.language.dataXML.children[xmlChildIndex]);
                }
            }
        }
        else
        {
            Debug.LogWarning(GetType().Name + " - k.data.language.dataXML.children.Length <= xmlChildIndex");
        }

    }


    /// <summary>
    /// Groups the image nodes of one XML node. A path that already exists is not added again: its
    /// existing entry gets the new title, rawTitle and multi-language flag. This is how a language
    /// change relabels images without duplicating them.
    /// </summary>
    public virtual void AddImageGroupData(XMLNode node)
    {
        int i = 0;
        WindowImageGroupStruct imageGroup = new WindowImageGroupStruct();

        for (i = 0; i < node.children.Length; i++)
        {
            if (node.children[i].HasAttribute(ATTR_FILE_PATH))
            {
                Vector2 search = GetImageIndexByFilePath(node.children[i].attributes[ATTR_FILE_PATH]);
                string path = node.children[i].attributes[ATTR_FILE_PATH];
                string title = "";
                bool multiLanguage = false;

                if (node.children[i].HasAttribute(ATTR_MULTILANG) && node.children[i].attributes[ATTR_MULTILANG] == "1")
                {
                    multiLanguage = true;
                }

                // An empty title on the image node falls back to the parent node's title. rawTitle
                // keeps the text before any right-to-left conversion.
                if (node.children[i].HasAttribute(ATTR_TITLE) && node.children[i].attributes[ATTR_TITLE] != "")
                {
                    title = node.children[i].attributes[ATTR_TITLE];
                    rawTitle = title;
                }
                else if (node.HasAttribute(ATTR_TITLE))
                {
                    title = node.attributes[ATTR_TITLE];
                    rawTitle = title;
                }

                if (k.data.IsRightToLeft())
                {
                    title = kConverter.TextToRTL(title);
                }

                if (search != new Vector2(-1, -1))
                {
                    // The (group, image) search result comes back as float components and is
                    // turned back into array indices here.
                    tempiX = Mathf.FloorToInt(search.x);
                    tempiY = Mathf.FloorToInt(search.y);

                    imageGroupData[tempiX].imageData[tempiY].title = title;
                    imageGroupData[tempiX].imageData[tempiY].rawTitle = rawTitle;
                    imageGroupData[tempiX].imageData[tempiY].multiLanguage = multiLanguage;


                    // The hierarchy is only refreshed for the group being shown.
                    if (guiHierarchyWindowImages != null && imageGroupIndex == tempiX)
                    {
                        guiHierarchyWindowImages.UpdateGroup(tempiX, imageGroupData[tempiX]);
                    }
                }
                else
                {
                    WindowImageStruct imageStruct = (new WindowImageStruct(title, rawTitle, path));
                    imageStruct.multiLanguage = multiLanguage;
                    imageGroup.AddImage(imageStruct);
                }
            }
        }

        // Only groups with at least one new image are appended, so a re-read that only updates
        // existing entries leaves the group count unchanged.
        if (imageGroup.imageData.Length != 0)
        {
            imageGroupData = imageGroupData.Concat(new WindowImageGroupStruct[] { imageGroup }).ToArray();
            if (guiHierarchyWindowImages != null)
            {
                guiHierarchyWindowImages.AddGroup(imageGroup);
            }
        }
    }


    /// <summary>
    /// Switching group always restarts at image 0 and sets no fade, so the new group appears at
    /// once. With no argument, only the current group index is sent to the hierarchy.
    /// </summary>
    public virtual void SetImageGroupIndex(params object[] _params)
    {
        if (_params.Length > 0)
        {
            imageGroupIndex = Convert.ToInt32(_params[0]);
            lastImageGroupIndex = Convert.ToInt32(_params[0]);
            desiredImageIndex = 0;
            imageIndex = 0;
            lastImageIndex = 0;
        }

        if (guiHierarchyWindowImages != null)
        {
            guiHierarchyWindowImages.SetImageGroupIndex(imageGroupIndex);
        }
    }


    public virtual void SetImageIndex(params object[] _params)
    {
        if (_params.Length > 0)
        {
            int newIndex = Convert.ToInt32(_params[0]);
            // An out-of-range index is ignored; the hierarchy is still sent the index that stays
            // in effect.
            if (newIndex < imageGroupData[imageGroupIndex].imageData.Length && newIndex >= 0)
            {
                desiredImageIndex = newIndex;
                imageIndex = newIndex;
                lastImageIndex = newIndex;
            }
        }

        if (guiHierarchyWindowImages != null)
        {
            guiHierarchyWindowImages.SetImageIndex(imageIndex);
        }
    }


    /// <summary>
    /// Sets group and image together with no fade and no bounds check.
    /// </summary>
    public virtual void SetIndex(params object[] _params)
    {
        if (_params.Length > 0)
        {
            int group = Convert.ToInt32(_params[0]);
            int index = Convert.ToInt32(_params[1]);
            imageGroupIndex = group;
            lastImageGroupIndex = group;
            desiredImageIndex = index;
            imageIndex = index;
            lastImageIndex = index;
        }
    }


    public virtual void SetSkinBasedScale(bool _state)
    {
        skinBasedScale = _state;
    }

    /// <summary>
    /// Reports true only when the flag is set and the service draws with OnGUI.
    /// </summary>
    public virtual bool GetSkinBasedScale()
    {
        return (skinBasedScale && k.service.UsingOnGUI());
    }

    /// <summary>
    /// Draws the previous and next buttons under the images and records a click as a fade to the
    /// neighbouring image.
    /// </summary>
    protected virtual void ContentStepButtons(Rect rect, bool isRTL, Event eventReference)
    {
        Rect buttonLeftRect = new Rect();
        Rect buttonRightRect = new Rect();

        if (imageStepButton)
        {
            string buttonLeftString = "«";
            string buttonRightString = "»";
            string buttonTempString = "";

            // In right-to-left mode the "«" button sits on the left and moves forward. Otherwise
            // the positions and the symbols swap, so the right-hand button shows "»" and moves
            // forward while the left-hand one shows "«" and moves back.
            if (k.data.IsRightToLeft())
            {
                buttonLeftRect = new Rect(imageBorder, imageRect.y + Mathf.Max(imageRect.height, desiredImageRect.height) + imageBorder, buttonWidth, buttonHeight);
                buttonRightRect = new Rect(contentRect.width - imageBorder - buttonWidth, imageRect.y + Mathf.Max(imageRect.height, desiredImageRect.height) + imageBorder, buttonWidth, buttonHeight);
            }
            else
            {
                buttonRightRect = new Rect(imageBorder, imageRect.y + Mathf.Max(imageRect.height, desiredImageRect.height) + imageBorder, buttonWidth, buttonHeight);
                buttonLeftRect = new Rect(contentRect.width - imageBorder - buttonWidth, imageRect.y + Mathf.Max(imageRect.height, desiredImageRect.height) + imageBorder, buttonWidth, buttonHeight);
                buttonTempString = buttonRightString;
                buttonRightString = buttonLeftString;
                buttonLeftString = buttonTempString;
            }

            int clicked = 0;

            // The forward button appears only while the shown image is not the last one. It stays
            // fully opaque unless the fade is heading to the last image, in which case it fades
            // out along with alpha.
            if (imageIndex < imageGroupData[imageGroupIndex].imageData.Length - 1)
            {
                if (desiredImageIndex < imageGroupData[imageGroupIndex].imageData.Length - 1)
                {
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, currentAlpha * 1);
                }
                else
                {
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, currentAlpha * alpha);
                }

                // A click counts only while the button is more than 75% opaque, so a button that
                // is fading out cannot start another step.
                if (GUI.Button(buttonLeftRect, buttonLeftString) && GUI.color.a > 0.75f)
                {
                    clicked++;
                }
            }

            if (imageIndex > 0)
            {
                if (desiredImageIndex > 0)
                {
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, currentAlpha * 1);
                }
                else
                {
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, currentAlpha * alpha);
                }

                if (GUI.Button(buttonRightRect, buttonRightString) && GUI.color.a > 0.75f)
                {
                    clicked--;
                }
            }

            // Forward and back pressed in the same pass cancel each other. Otherwise the fade
            // starts from the current image towards its neighbour.
            if (clicked != 0)
            {
                imageFadingState = WindowImagesFadingState.Fading;
                desiredImageIndex = imageIndex + clicked;
                lastImageIndex = imageIndex;
            }

            // The window is kept wide enough for two buttons with borders between and around them:
            // with width 80 and border 5 that is 175.
            if (contentSizeWidth < 2 * buttonWidth + 3 * imageBorder)
            {
                contentSizeWidth = 2 * buttonWidth + 3 * imageBorder;
            }
        }
    }


    public virtual Vector2 GetTitleSize()
    {
        return new Vector2(minimumHeaderWidth, 0);
    }


    /// <summary>
    /// Advances the cross-fade, then computes the rects and content size, then draws the outgoing
    /// and incoming images.
    /// </summary>
    protected virtual void ContentImage(Rect rect, bool isRTL, Event eventReference)
    {
        if (imageFadingState == WindowImagesFadingState.Fading)
        {
            // alpha is computed before fadePosition advances, so it follows progress by one frame.
            alpha = Mathf.Lerp(1, 0, fadePosition);
            fadePosition = fadePosition + Time.deltaTime * fadeSpeed;
        }

        // When the fade has almost ended, the target becomes the shown image and the fade state
        // resets for the next step.
        if (alpha < 0.01f && imageFadingState == WindowImagesFadingState.Fading)
        {
            imageIndex = desiredImageIndex;
            lastImageGroupIndex = imageGroupIndex;
            alpha = 1;
            fadePosition = 0;
            imageFadingState = WindowImagesFadingState.None;
        }

        if (imageGroupIndex < imageGroupData.Length && imageGroupIndex >= 0)
        {
            if (imageIndex >= 0 && imageIndex < imageGroupData[imageGroupIndex].imageData.Length)
            {
                Texture image = null;

                // An entry with an internal image index uses the internal texture for this check
                // instead of a loaded one.
                if (imageGroupData[imageGroupIndex].imageData[imageIndex].internalImageIndex > -1)
                {
                    image = internalImages[imageGroupData[imageGroupIndex].imageData[imageIndex].internalImageIndex];
                }
                else
                {
                    image = imageGroupData[imageGroupIndex].imageData[imageIndex].image;
                }

                if (image)
                {
                    title = imageGroupData[imageGroupIndex].imageData[imageIndex].title;
                    rawTitle = imageGroupData[imageGroupIndex].imageData[imageIndex].rawTitle;

                    imageStepButton = imageGroupData[imageGroupIndex].imageData.Length > 1 ? true : false;

                    // Space kept under the image for the step buttons, only when they are shown.
                    int bottomHeight = imageStepButton ? imageBorder + buttonHeight : 0;

                    int imageWidth = 0, imageHeight = 0;
                    float desiredImageStartPos = 0.0f;
                    float lastImageStartPos = 0.0f;

                    // With skin-based scale the image keeps its pixel size times imageScale. The
                    // other branch fits the image to the screen.
                    if (skinBasedScale)
                    {
                        imageWidth = Mathf.FloorToInt(image.width * imageScale);
                        imageHeight = Mathf.FloorToInt(image.height * imageScale);
                    }
                    else
                    {
                        imageHeightPercent = Mathf.FloorToInt(Mathf.Clamp(((image.height * (imageScale > 0 ? imageScale : 1)) / 610), 0.03f, 0.97f));

                        // The height never goes below the image's own height times imageScale, or
                        // its plain height when imageScale is not positive.
                        imageHeight = Mathf.FloorToInt(Mathf.Clamp(Mathf.Round(Screen.height * imageHeightPercent), imageScale > 0 ? image.height * imageScale : image.height, Mathf.Infinity));

                        // If the header, borders and button row leave less screen height than the
                        // image needs, the height is cut to the space that is left.
                        if (kScreen.rect.height - (bottomHeight + imageBorder * 2 + headerRect.height) < imageHeight)
                        {
                            imageHeight = Mathf.FloorToInt(Mathf.Clamp(imageHeight, 0, kScreen.rect.bottom - kScreen.rect.top - (bottomHeight + imageBorder * 2 + headerRect.height)));
                        }

                        // Width follows from height by the aspect ratio: an 800x600 image at
                        // height 300 gets width 400.
                        imageWidth = (imageHeight * image.width) / image.height;

                        // If the image is still wider than the screen, the width is set to the
                        // space left and the height is recomputed from it, again keeping the
                        // aspect ratio.
                        if ((imageWidth + imageBorder * 2) + GetCurrentContentStyle().padding.horizontal > kScreen.rect.width)
                        {
                            imageWidth = Mathf.FloorToInt(Mathf.Max((float)(kScreen.rect.right - imageBorder * 2 - GetCurrentContentStyle().padding.horizontal), (float)minimumHeaderWidth - imageBorder * 2));
                            imageHeight = (imageWidth * image.height) / image.width;
                        }
                    }

                    if (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image)
                    {
                        // Start x that centres the incoming image: with contentSizeWidth 500,
                        // border 5 and width 400 it is (500 - 10 - 400) / 2 = 45, so the rect
                        // starts at x = 50.
                        desiredImageStartPos = (contentSizeWidth - imageBorder * 2 - Mathf.Round(imageHeight * (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image.width * 1.0f) / (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image.height * 1.0f))) / 2;
                        // The last image's loaded texture is used when present, otherwise the
                        // texture currently shown.
                        Texture lastImage = imageGroupData[lastImageGroupIndex].imageData[lastImageIndex].image;
                        if (!lastImage) lastImage = image;
                        lastImageStartPos = (contentSizeWidth - imageBorder * 2 - Mathf.Round(imageHeight * (lastImage.width * 1.0f) / (lastImage.height * 1.0f))) / 2;

                        // The content is as wide as the widest of the header, the fitted image and
                        // the incoming image at this height.
                        contentSizeWidth = Mathf.Max( minimumHeaderWidth , imageWidth + imageBorder * 2, Mathf.Round(imageHeight * (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image.width * 1.0f) / (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image.height * 1.0f)) + 2 * imageBorder);

                        contentSizeHeight = imageHeight + imageBorder * 2 + bottomHeight;

                        // During a fade each image keeps its own aspect ratio at the shared
                        // height. Outside a fade both rects use the fitted width.
                        if (imageFadingState == WindowImagesFadingState.Fading)
                        {
                            imageRect = new Rect(imageBorder + lastImageStartPos, imageBorder, Mathf.Round(imageHeight * (lastImage.width * 1.0f) / (lastImage.height * 1.0f)), imageHeight);
                            desiredImageRect = new Rect(imageBorder + desiredImageStartPos, imageBorder, Mathf.Round(imageHeight * (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image.width * 1.0f) / (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image.height * 1.0f)), imageHeight);
                        }
                        else
                        {
                            imageRect = new Rect(imageBorder + lastImageStartPos, imageBorder, imageWidth, imageHeight);
                            desiredImageRect = new Rect(imageBorder + desiredImageStartPos, imageBorder, imageWidth, imageHeight);
                        }
                    }

                    // The outgoing image is drawn first at alpha, and the incoming one on top at 1
                    // - alpha, which produces the cross-fade.
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, currentAlpha * alpha);

                    if (imageFadingState == WindowImagesFadingState.Fading)
                    {
                        if (imageGroupData[lastImageGroupIndex].imageData[lastImageIndex].image)
                        {
                            GUI.DrawTexture(imageRect, imageGroupData[lastImageGroupIndex].imageData[lastImageIndex].image);
                        }
                        else
                        {
                            GUI.DrawTexture(imageRect, internalImages[imageGroupData[lastImageGroupIndex].imageData[lastImageIndex].internalImageIndex]);
                        }
                        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, currentAlpha * (1 - alpha));
                        if (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image)
                        {
                            GUI.DrawTexture(desiredImageRect, imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image);
                        }
                        else if (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].internalImageIndex > -1)
                        {
                            GUI.DrawTexture(desiredImageRect, internalImages[imageGroupData[imageGroupIndex].imageData[desiredImageIndex].internalImageIndex]);
                        }
                    }
                    else
                    {
                        if (imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image)
                        {
                            GUI.DrawTexture(desiredImageRect, imageGroupData[imageGroupIndex].imageData[desiredImageIndex].image);
                        }
                        else
                        {
                            GUI.DrawTexture(desiredImageRect, internalImages[imageGroupData[imageGroupIndex].imageData[desiredImageIndex].internalImageIndex]);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Order matters: ContentImage sets imageRect, imageStepButton and contentSizeWidth, which the
    /// buttons read and may widen before the window is resized.
    /// </summary>
    public override void Content(Rect rect, bool isRTL, Event eventReference)
    {
        ContentImage(rect, isRTL, eventReference);

        ContentStepButtons(rect, isRTL, eventReference);

        ResizeToContentSize(Mathf.FloorToInt(contentSizeWidth), Mathf.FloorToInt(contentSizeHeight));
    }


    public override void OnDisable()
    {
        base.OnDisable();
        // Resets the fade so that re-enabling the window shows a still image instead of resuming
        // halfway.
        alpha = 1;
        imageFadingState = WindowImagesFadingState.None;
    }


    public virtual void OnEnable()
    {
        // Makes the current group the source of the next fade.
        lastImageGroupIndex = imageGroupIndex;
    }


    public override void OnLanguageChanged(params object[] _params)
    {
        // Re-reading the XML updates titles for known paths. ReloadImages then marks
        // multi-language entries for reloading, which Update carries out on the next frame.
        GetXMLData();
        ReloadImages();

        base.OnLanguageChanged(_params);

        if (guiHierarchyWindowImages != null)
        {
            guiHierarchyWindowImages.UpdateLabels();
        }
    }


    public virtual void OnSkinChanged(params object[] _params)
    {
        // Rescales from the saved originals, so switching skins several times does not multiply
        // the sizes.
        imageBorder = Mathf.FloorToInt(origImageBorder * kGlobals.skinSize);
        buttonWidth = Mathf.FloorToInt(origButtonWidth * kGlobals.skinSize);
        buttonHeight = Mathf.FloorToInt(origButtonHeight * kGlobals.skinSize);
    }


    public virtual void SetGUIHierarchyWindowImages(GUIHierarchyWindowImages _guiHierarchyWindowImages)
    {
        guiHierarchyWindowImages = _guiHierarchyWindowImages;
    }


    public override Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowImages);
    }
}
