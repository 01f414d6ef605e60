/*
 * Builds a quiz window that shows pictures with text labels in one of two layouts, chosen by
 * whether the images array has entries. With images, InitializeHierarchy makes one wrapped image
 * per texture and one label per string inside a vertical listWrapper. With no images, it shows the
 * single image texture and stacks the labels over it in labelWrapper, separated by fixed-height
 * spacers. The created elements are kept in the public arrays so SetImages and SetLabels can later
 * swap textures and texts in place without rebuilding. ReadyToInitialize allows setup only once
 * content exists, and Awake turns off the question-list button.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyWindowQuizAlakzatokKirakasa : GUIHierarchyWindowQuiz 
{
    /// <summary>
    /// Textures for list mode; a non-empty array selects list mode in InitializeHierarchy. Entries
    /// only take effect where a matching element exists in imageElements.
    /// </summary>
    public Texture2D[] images = new Texture2D[0];
    public string[] labels = new string[0];

    /// <summary>
    /// Filled in creation order, so index i pairs with labels[i] and images[i]; SetImages and
    /// SetLabels rely on that pairing.
    /// </summary>
    public GUIHierarchyLabel[] labelElements = new GUIHierarchyLabel[0];
    public GUIHierarchyImage[] imageElements = new GUIHierarchyImage[0];
    public GUIHierarchyElement[] imageWrappers = new GUIHierarchyElement[0];

    /// <summary>
    /// Spacer elements of single-image mode, one per label, each added to labelWrapper just before
    /// its label.
    /// </summary>
    public GUIHierarchyElement[] labelSpaces = new GUIHierarchyElement[0];

    /// <summary>
    /// Texture for single-image mode, used only when images is empty; ReadyToInitialize then
    /// requires it to be non-null, which SetImage relies on because it reads its type and size.
    /// </summary>
    public Texture2D image;
    
    public GUIHierarchyElement listWrapper;
    public GUIHierarchyElement singleImageWrapper;
    public GUIHierarchyImage singleImage;
    public GUIHierarchyElement labelWrapper;
    public GUIHierarchyElement labelSpace;

    public override void Awake()
    {
        base.Awake();
        useShowQuestionsButton = false;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// True only until initialization has run, so the window is set up once.
    /// </summary>
    public override bool InitializationRequirementsMet()
    {
        return !initialized;
    }

    public override bool ReadyToInitialize()
    {
        // Needs at least one label and either a list of images or a single image; for example, two
        // labels with no images and image null keeps waiting.
        return (InitializationAllowed() && InitializationRequirementsMet() && (images.Length > 0 || image != null) && labels.Length > 0);
    }

    public override void Initialize()
    {
        base.Initialize();

        // listWrapper is registered with the hierarchy after the base initialization has run.
        AddHierarchyElement(listWrapper);
    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
    }

    public override void Show()
    {
        base.Show();

        // The question label is re-enabled after the base show, on every show.
        if (questionLabel != null) {
            questionLabel.SetActive(true);
        }
    }

    //WINDOW
    public override void InitializeHierarchy()
    {
        var _i = 0;

        // Set before the base call so that call already sees the window as its width reference.
        widthReference = GUIHierarchyWindowSizeReference.Window;
        base.InitializeHierarchy();

        // An already assigned wrapper is reused; only its layout settings are reapplied below.
        if (listWrapper == null) {
            listWrapper = manager.CreateGUIHierarchyElement("listWrapper", quizWrapper.transform);
        }

        listWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        listWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        listWrapper.layoutGroupSettings.childAlignmentMirror = true;
        listWrapper.SetVerticalLayoutGroup(listWrapper.layoutGroupSettings);

        GUIHierarchyImage newImage = null;
        GUIHierarchyElement newImageWrapper = null;

        // List mode: each texture gets its own horizontal wrapper, with 10 top and 5 bottom
        // padding, holding one image sized to the texture.
        if (images.Length > 0) {
            for (_i = 0; _i < images.Length; _i++) {

                // Names use the current count of imageElements, so with empty arrays they run
                // imageWrapper_0, imageWrapper_1 and so on.
                newImageWrapper = manager.CreateGUIHierarchyElement("imageWrapper_" + imageElements.Length, listWrapper.transform);

                newImageWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                newImageWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 5);
                newImageWrapper.layoutGroupSettings.paddingMirror = true;
                newImageWrapper.SetHorizontalLayoutGroup(newImageWrapper.layoutGroupSettings);

                newImage = manager.CreateGUIHierarchyImage("image_" + imageElements.Length, newImageWrapper.transform, "");

                // The runtime type picks between manager.SetupImage and SetRawImage; the same test
                // recurs in SetImages and SetImage.
                if (images[_i].GetType() != typeof(RenderTexture)) {
                    manager.SetupImage(newImage, images[_i]);
                } else {
                    newImage.SetRawImage(images[_i]);
                }
                
                newImage.image.enabled = true;

                newImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

                // Preferred size equals the texture's pixel size, so a 256x128 texture asks for
                // 256 by 128.
                newImage.layoutElementSettings.preferredWidth = images[_i].width;
                newImage.layoutElementSettings.preferredHeight = images[_i].height;

                newImage.SetLayoutElement(newImage.layoutElementSettings);
                
                //NEED index * 2 ... THEN 1 -> 2 & 2 -> 4 & 3 -> 6  etc...
                newImage.SetSiblingIndex(_i * 2);

                imageElements = ArrayExtensions.Add(imageElements, newImage);
                imageWrappers = ArrayExtensions.Add(imageWrappers, newImageWrapper);

                // Both the image and its wrapper are registered with the window hierarchy.
                AddHierarchyElement(newImage);
                AddHierarchyElement(newImageWrapper);
                
            }
        } else {

            // Single-image mode: this wrapper sits directly under quizWrapper, not under
            // listWrapper, with 20 bottom padding and centered children.
            if (singleImageWrapper == null) {
                singleImageWrapper = manager.CreateGUIHierarchyElement("singleImageWrapper", quizWrapper.transform);
            }

            singleImageWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            singleImageWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 20);
            singleImageWrapper.layoutGroupSettings.paddingMirror = true;
            singleImageWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
            singleImageWrapper.layoutGroupSettings.childAlignmentMirror = true;
            singleImageWrapper.SetVerticalLayoutGroup(singleImageWrapper.layoutGroupSettings);

            if (singleImage == null) {
                singleImage = manager.CreateGUIHierarchyImage("singleImage", singleImageWrapper.transform, "???");
            }

            singleImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

            // Placeholder 140x310 size; SetImage at the end of this method replaces it with the
            // texture's own pixel size.
            singleImage.layoutElementSettings.preferredWidth = 140.0f;

            singleImage.layoutElementSettings.preferredHeight = 310.0f;

            singleImage.SetLayoutElement(singleImage.layoutElementSettings);

            if (labelWrapper == null)
            {
                labelWrapper = manager.CreateGUIHierarchyElement("labelWrapper", singleImageWrapper.transform);
            }

            labelWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

            labelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            labelWrapper.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
            labelWrapper.layoutGroupSettings.childAlignmentMirror = true;
            labelWrapper.SetVerticalLayoutGroup(labelWrapper.layoutGroupSettings);

            labelWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            // ignoreLayout takes labelWrapper out of singleImageWrapper's vertical layout, so the
            // labels lie over the image instead of pushing it aside; its position comes from
            // CreateRectTransformData with a centered anchor.
            labelWrapper.layoutElementSettings.ignoreLayout = true;
            labelWrapper.SetLayoutElement(labelWrapper.layoutElementSettings);
        }

        GUIHierarchyLabel newLabel = null;

        // In list mode, labels go into listWrapper with odd sibling indexes (label 0 gets 1, label
        // 1 gets 3). Each label's width is capped at the scroll rect width minus
        // questionWrapperPadding.
        if (images.Length > 0) {
            for (_i = 0; _i < labels.Length; _i++) {
                newLabel = manager.CreateGUIHierarchyLabel("label_" + labelElements.Length, listWrapper.transform, "label");

                newLabel.label.SetText(labels[_i]);

                newLabel.SetSiblingIndex(_i * 2 + 1);

                newLabel.SetMaxWidth(windowScrollRect.rectTransform.rect.width - questionWrapperPadding);
                
                labelElements = ArrayExtensions.Add(labelElements, newLabel);

                AddHierarchyElement(newLabel);
            }
        } else
        {
            // Minimum heights of the spacers before labels 0, 1 and 2. In the UpperCenter column,
            // the first label sits 100 units below the top and the second 85 below the first.
            int[] _space = new int[]{
                100, 85, 80
            };

            for (_i = 0; _i < labels.Length; _i++) {
                labelSpace = manager.CreateGUIHierarchyElement("labelSpace_" + _i, labelWrapper.transform);
                labelSpace.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

                labelSpace.layoutElementSettings.minHeight = _space[_i];
                labelSpace.SetLayoutElement(labelSpace.layoutElementSettings);

                labelSpaces = ArrayExtensions.Add(labelSpaces, labelSpace);

            // These labels are created without their text; SetLabels at the end of this method
            // fills them.
            newLabel = manager.CreateGUIHierarchyLabel("label_" + _i, labelWrapper.transform, "label");

                labelElements = ArrayExtensions.Add(labelElements, newLabel);

                AddHierarchyElement(newLabel);
            }
        }

        // Passes the textures and texts through the setters so the elements just created get their
        // final content and sizes.
        if (images.Length > 0) {
            SetImages(images);
        } else {
            SetImage(image);
        }

        if( labels.Length > 0) {
            SetLabels(labels);
        }
    }


    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetQuestion(string s)
    {
        // Answers and the correct index are cleared on every call, even when the text is
        // unchanged; only a new text starts a content change.
        newAnswers = new string[0];
        newCorrectAnswer = -1;

        if (newQuestion != s) {
            newQuestion = s;
            StartContentChange();
        }
    }

    public override void RandomizeButtons()
    {
        int _i = 0;

        // Keeps buttons in their given order: three buttons give buttonIndexes [0, 1, 2].
        buttonIndexes = new int[0];

        for (_i = 0; _i < buttons.Length; _i++)
        {
            buttonIndexes = ArrayExtensions.Add(buttonIndexes, _i);
        }
    }

    /// <summary>
    /// Stores the array, then updates only the indexes present on both sides: three textures with
    /// two elements update indexes 0 and 1. No elements are created, and while listWrapper is null
    /// only the field changes.
    /// </summary>
    public virtual void SetImages(Texture2D[] _images) {
        var _i = 0;

        images = _images;

        if (listWrapper != null) {
            if (imageElements.Length > 0 && images.Length > 0) {

                for (_i = 0; _i < images.Length && _i < imageElements.Length; _i ++) {

                    if (images[_i].GetType() != typeof(RenderTexture)) {
                        manager.SetupImage(imageElements[_i], images[_i]);
                    } else {
                        imageElements[_i].SetRawImage(images[_i]);
                    }

                    imageElements[_i].image.enabled = true;

                    imageElements[_i].layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

                    imageElements[_i].layoutElementSettings.preferredWidth = images[_i].width;
                    imageElements[_i].layoutElementSettings.preferredHeight = images[_i].height;

                    imageElements[_i].SetLayoutElement(imageElements[_i].layoutElementSettings);
                }
            }
        }
    }

    /// <summary>
    /// Stores the texture and, when singleImage exists, shows it at its pixel size. The texture
    /// must be non-null here because its type and size are read.
    /// </summary>
    public virtual void SetImage(Texture2D _image) {
        image = _image;

        if (singleImage != null) {

            if (image.GetType() != typeof(RenderTexture)) {
                manager.SetupImage(singleImage, image);
            } else {
                singleImage.SetRawImage(image);
            }

            singleImage.image.enabled = true;

            singleImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

            singleImage.layoutElementSettings.preferredWidth = image.width;
            singleImage.layoutElementSettings.preferredHeight = image.height;

            singleImage.SetLayoutElement(singleImage.layoutElementSettings);
        }
    }

    /// <summary>
    /// Replaces label texts by index, up to the shorter of labels and labelElements; no labels are
    /// created or removed.
    /// </summary>
    public virtual void SetLabels(string[] _labels) {
        var _i = 0;

        labels = _labels;

        if (listWrapper != null) {
            if (labelElements.Length > 0 && labels.Length > 0) {

                for (_i = 0; _i < labels.Length && _i < labelElements.Length; _i++) {

                    labelElements[_i].label.SetText(labels[_i]);
                }
            }
        }
    }
    
    /// <summary>
    /// Stores the manager before the parameterless override runs base.SetManager, so the base code
    /// sees the new manager.
    /// </summary>
    public override void SetManager(GUIHierarchyManager _manager)
    {
        manager = _manager;
        SetManager();
    }

    public override void SetManager()
    {
        base.SetManager();
    }
    
    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }
    
    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();
    }
    
    public override void LateUpdateAutoLayout()
    {
        base.LateUpdateAutoLayout();
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    public override void StartContentChange()
    {
        base.StartContentChange();
    }

    public override void DoContentChange()
    {
        base.DoContentChange();
    }

    public override void EndContentChange()
    {
        base.EndContentChange();
    }
}
