/*
 * Builds one line of a notation entry: a horizontal row with an icon inside imageWrapper followed
 * by a text label inside labelWrapper, both filled from rowData. InitializeHierarchy creates the
 * wrappers, image and label only when they are not already assigned. It then applies their layout
 * settings and fixes their order, with the image wrapper first. The icon itself is applied later
 * from Update: UpdateImage sizes the image to the window's iconSize, keeps the icon's aspect ratio
 * and assigns the texture.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowNotationContentRow : GUIHierarchyElement {

    public NotationWindowDataRow rowData;

    public GUIHierarchyElement imageWrapper;
    public GUIHierarchyImage image;

    public GUIHierarchyElement labelWrapper;
    public GUIHierarchyLabel label;

    public GUIHierarchyWindowNotation guiHierarchyWindowNotation;

    protected float imageAspectRatio;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
        // Runs every frame, but UpdateImage only does work while the image has no sprite and the
        // row has an icon.
        UpdateImage();
    }

    public override bool InitializationRequirementsMet()
    {
        return !initialized;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        base.Initialize();

        AddHierarchyElement(image);
        AddHierarchyElement(label);

        AddHierarchyElement(imageWrapper);
        AddHierarchyElement(labelWrapper);
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        //-------------------------------
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // RectOffset takes left, right, top and bottom, so each row gets 2 units above and below,
        // with children centred vertically on the left.
        layoutGroupSettings.padding = new RectOffset(0, 0, 2, 2);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        layoutGroupSettings.childAlignmentMirror = true;

        SetHorizontalLayoutGroup(layoutGroupSettings);
        //-------------------------------
        if (imageWrapper == null)
        {
            // Existing wrappers and graphics are reused and only missing ones are created, yet
            // their layout settings are replaced on every run.
            imageWrapper = manager.CreateGUIHierarchyElement("imageWrapper", transform);
        }

        imageWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // A right padding of 10 keeps a gap between the icon and the label.
        imageWrapper.layoutGroupSettings.padding = new RectOffset(0, 10, 0, 0);
        imageWrapper.layoutGroupSettings.paddingMirror = true;

        imageWrapper.SetHorizontalLayoutGroup(imageWrapper.layoutGroupSettings);
        //-------------------------------
        if (!image)
        {
            // Created with an empty third argument; the real icon is applied later by UpdateImage.
            image = manager.CreateGUIHierarchyImage("image", imageWrapper.rectTransform, "");
        }

        image.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

        image.SetLayoutElement(image.layoutElementSettings);

        //-------------------------------
        if (labelWrapper == null)
        {
            labelWrapper = manager.CreateGUIHierarchyElement("labelWrapper", transform);
        }

        labelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Forces the label's wrapper to stretch its child across the width it is given.
        labelWrapper.layoutGroupSettings.childForceExpandWidth = true;

        labelWrapper.SetHorizontalLayoutGroup(labelWrapper.layoutGroupSettings);
        //-------------------------------
        if (!label)
        {
            label = manager.CreateGUIHierarchyLabel("label", labelWrapper.transform, "label");
        }

        label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

        label.SetLayoutElement(image.layoutElementSettings);

        label.label = rowData.label;
        //-------------------------------

        GUIHierarchyElementRectTransformOrder _GUIHierarchyElementRectTransformOrder = new GUIHierarchyElementRectTransformOrder();

        // The order list holds imageWrapper and then labelWrapper, which places the icon before
        // the text.
        _GUIHierarchyElementRectTransformOrder.elements = _GUIHierarchyElementRectTransformOrder.elements.Concat(new GUIHierarchyElement[] { imageWrapper }).ToArray();

        _GUIHierarchyElementRectTransformOrder.elements = _GUIHierarchyElementRectTransformOrder.elements.Concat(new GUIHierarchyElement[] { labelWrapper }).ToArray();

        AddRectTransformOrder(_GUIHierarchyElementRectTransformOrder);
    }

    public virtual void UpdateImage()
    {
        // All four conditions must hold. A row without an icon is never sized, and a null image or
        // image.image skips the frame.
        if (image != null && image.image != null && image.image.sprite == null && rowData.icon != null)
        {
            float height = guiHierarchyWindowNotation.notationWindow.iconSize;
            // Height is fixed to the window's iconSize and width scales by the same factor: a
            // 48×32 icon with iconSize 16 gives a factor of 0.5 and a width of 24.
            float width = rowData.icon.width * (height / rowData.icon.height);

            // Starts from the image's base layout element and overrides only the preferred size.
            image.layoutElementSettings = image.GetBaseLayoutElement();
            image.layoutElementSettings.preferredWidth = width;
            image.layoutElementSettings.preferredHeight = height;

            image.SetLayoutElement(image.layoutElementSettings);

            // GetType is compared exactly, so only an object whose type is exactly RenderTexture
            // goes to SetRawImage; every other texture type, subclasses included, goes through
            // manager.SetupImage.
            if(rowData.icon.GetType() != typeof(RenderTexture))
            {
                manager.SetupImage(image, rowData.icon);
            }
            else
            {
                image.SetRawImage(rowData.icon);
            }

            image.DoUpdateSprite();

            // Adding 0f forces float division: for a 48×32 icon the ratio is 1.5, where integer
            // division would give 1.
            imageAspectRatio = (rowData.icon.width + 0f) / rowData.icon.height;

            // An odd or fractional width such as 35 or 24.5 gets one extra unit of left padding on
            // the wrapper. The new settings replace the earlier ones, so paddingMirror is no
            // longer set on them.
            if (width % 2 != 0)
            {
                imageWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                imageWrapper.layoutGroupSettings.padding = new RectOffset(1, 10, 0, 0);
                imageWrapper.SetHorizontalLayoutGroup(imageWrapper.layoutGroupSettings);
            }
        }
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // Stores the manager, then the parameterless overload defers to the base class.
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

    public virtual void SetGUIHierarchyWindowNotation(GUIHierarchyWindowNotation _guiHierarchyWindowNotation)
    {
        guiHierarchyWindowNotation = _guiHierarchyWindowNotation;
    }
}
