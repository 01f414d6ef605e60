/*
 * Builds and lays out one row of the Help page from a HelpContent entry. InitializeHierarchy reads
 * the entry's style and image id to decide which parts to create. A row can have an icon with an
 * optional wrapper, a styled label, and, for links, a button that holds both. It then sets the
 * row's horizontal alignment and padding. Label width is recomputed from the row width in
 * LateInitializeHierarchy and on each auto-layout update. If there is no label yet,
 * SetLabelMaxWidth sets a flag and Update retries every frame. A click on the link button calls
 * k.helpPage.OpenURL.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class GUIHierarchyHelpPageContent : GUIHierarchyElement
{
    public GUIHierarchyButton button;
    public GUIHierarchyLabel label;
    public GUIHierarchyImage icon;
    public GUIHierarchyElement iconWrapper;
    public HelpContent helpContent;

    /// <summary>
    /// Retry flag. It is set when SetLabelMaxWidth runs before a label exists, and cleared once a
    /// width has been applied.
    /// </summary>
    private bool setLabelMaxWidth = false;
    /// <summary>
    /// Size of the icon's image, read in InitializeHierarchy. A height of exactly 1 switches on the
    /// skin-size handling in Initialize and OnSkinSizeChange.
    /// </summary>
    private Vector2 imageSize = new Vector2();
    private GUIHierarchyHelpPage helpPage;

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

        if (setLabelMaxWidth)
        {
            SetLabelMaxWidth();
        }
    }

    public virtual void SetHelpPage(GUIHierarchyHelpPage _helpPage)
    {
        helpPage = _helpPage;
    }

    public override bool InitializationRequirementsMet()
    {
        return (!initialized);
    }

    public override bool ReadyToInitialize()
    {
        return (InitializationAllowed() && InitializationRequirementsMet());
    }

    public override void Initialize()
    {
        base.Initialize();

        // The row's parts are registered as child elements in a fixed order.
        AddHierarchyElement(button);
        AddHierarchyElement(label);
        AddHierarchyElement(icon);
        AddHierarchyElement(iconWrapper);

        // The graphics are added to the page's scroll panel, and the panel's visibility is
        // refreshed so the new graphics are included. This is skipped when no page was set.
        if (helpPage != null)
        {
            helpPage.scrollPanel.AddHierarchyGraphic(button);
            helpPage.scrollPanel.AddHierarchyGraphic(label);
            helpPage.scrollPanel.AddHierarchyGraphic(icon);
            helpPage.scrollPanel.UpdateVisibility();
        }

        // Rows whose image height is 1 register for skin-size callbacks and immediately apply the
        // manager's desired skin size.
        if (imageSize.y == 1)
        {
            manager.SetSkinSizeChangeCallbackObject(this);
            OnSkinSizeChange(manager.desiredSkinSize);
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        string imageId = "";

        // Separator and Link rows always use the separator image. Other rows prefix the entry's
        // image id, so id "Tip" becomes "GUI Help Tip". With an empty id there is no image.
        if (helpContent.style == "Separator" || helpContent.style == "Link")
        {
            imageId = "GUI Help Separator";
        }
        else if (helpContent.imageId != "")
        {
            imageId = "GUI Help " + helpContent.imageId;
        }

        // A wrapper is only made for rows that are not separators and have their own image id. A
        // Link row with no image id gets its icon directly under the row.
        if (helpContent.style != "Separator")
        {
            if (helpContent.imageId != "")
            {
                if (iconWrapper == null)
                {
                    iconWrapper = manager.CreateGUIHierarchyElement("iconWrapper", rectTransform);
                }
                iconWrapper.contentSizeFitter = iconWrapper.gameObject.AddComponent<ContentSizeFitter>();
                iconWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                iconWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
        }

        if (!icon)
        {
            if (imageId != "")
            {
                // An icon is created only when none exists and an image id was chosen. It goes
                // into the wrapper if there is one, otherwise into the row.
                icon = manager.CreateGUIHierarchyImage("icon", iconWrapper != null ? iconWrapper.rectTransform : rectTransform, imageId);
            }
        }
        if (icon != null)
        {
            // The icon's preferred layout size is set to the image's own size.
            imageSize = manager.imageDataManager.GetImageSize(icon.id);
            icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            icon.layoutElementSettings.preferredWidth = imageSize.x;
            icon.layoutElementSettings.preferredHeight = imageSize.y;
            icon.SetLayoutElement(icon.layoutElementSettings);
        }

        string styleId = "";
        // Only these five styles produce a label. Any other style, including "Separator", leaves
        // styleId empty, so the row has no label.
        switch(helpContent.style)
        {
            case "Label":
                styleId = "Help Label";
                break;
            case "Link":
                styleId = "Help Link";
                break;
            case "Title":
                styleId = "Help Title Label";
                break;
            case "Subtitle":
                styleId = "Help Subtitle Label";
                break;
            case "Label Center":
                styleId = "Help Label Center";
                break;
        }

        if (styleId != "")
        {
            label = manager.CreateGUIHierarchyLabel("label", rectTransform, styleId);
            // A max width of -1 is passed here; SetLabelMaxWidth replaces it with a width based on
            // the row once layout runs.
            label.SetMaxWidth(-1f);
            label.label = helpContent.label;
            if (icon != null)
            {
                if (styleId == "Help Link")
                {
                    // For a link, the nesting is button, then label, then icon. The button sends
                    // its clicks to this row's GameObject, where OnButtonClick handles them.
                    button = manager.CreateGUIHierarchyButton("link", rectTransform, "", "");
                    button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                    button.SetHorizontalLayoutGroup(button.layoutGroupSettings);
                    label.SetParent(button.rectTransform);
                    button.label = label;
                    button.SetClickCallbackObject(gameObject);
                    label.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                    label.layoutGroupSettings.childAlignment = TextAnchor.LowerCenter;
                    label.layoutGroupSettings.childAlignmentMirror = true;
                    label.layoutGroupSettings.childForceExpandWidth = true;
                    label.SetHorizontalLayoutGroup(label.layoutGroupSettings);
                    icon.SetParent(label.rectTransform);
                }
                else
                {
                    label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                    // The label gets the row width minus the image width and a 5-unit gap. For
                    // example, a 300-wide row with a 40-wide image gives 255.
                    label.layoutElementSettings.preferredWidth = rectTransform.rect.width - (imageSize.x + 5);
                    label.SetLayoutElement(label.layoutElementSettings);
                }
            }
        }

        if (iconWrapper != null)
        {
            iconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            if (styleId != "")
            {
                // The wrapper gets an 8-unit right gap, marked for mirroring, only when a label
                // sits beside it.
                iconWrapper.layoutGroupSettings.padding = new RectOffset(0, 8, 0, 0);
                iconWrapper.layoutGroupSettings.paddingMirror = true;
            }
            iconWrapper.SetHorizontalLayoutGroup(iconWrapper.layoutGroupSettings);
        }

        bool centerHorizontal = false;

        // The later checks can override centerHorizontal. Icon plus label plus wrapper are ordered
        // wrapper first and then label, and aligned upper-left. A "Title" or "Label Center" row
        // without an icon is centered, as is an icon with no label. A separator is always
        // centered.
        if (icon != null && label != null && iconWrapper != null)
        {
            GUIHierarchyElementRectTransformOrder uiElementRectTransformOrder = new GUIHierarchyElementRectTransformOrder();
            uiElementRectTransformOrder.elements = uiElementRectTransformOrder.elements.Concat(new GUIHierarchyElement[] { iconWrapper }).ToArray();
            uiElementRectTransformOrder.elements = uiElementRectTransformOrder.elements.Concat(new GUIHierarchyElement[] { label }).ToArray();
            AddRectTransformOrder(uiElementRectTransformOrder);
            centerHorizontal = false;
        }
        if (icon == null && label != null)
        {
            if (helpContent.style == "Title" || helpContent.style == "Label Center")
            {
                centerHorizontal = true;
            }
        }
        if (icon != null && label == null)
        {
            centerHorizontal = true;
        }
        if (helpContent.style == "Separator")
        {
            centerHorizontal = true;
        }

        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childForceExpandHeight = false;
        if (centerHorizontal)
        {
            layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        }
        else
        {
            layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
        }
        layoutGroupSettings.childAlignmentMirror = true;
        // Separators get 10 units of side padding and stretch their children to full width. Other
        // rows only get 5 units above and below.
        if (helpContent.style == "Separator")
        {
            layoutGroupSettings.padding = new RectOffset(10, 10, 5, 5);
            layoutGroupSettings.childForceExpandWidth = true;
        }
        else
        {
            layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
            layoutGroupSettings.childForceExpandWidth = false;
        }
        layoutGroupSettings.paddingMirror = true;
        SetHorizontalLayoutGroup(layoutGroupSettings);

        // Applies the global skin size here, while Initialize uses the manager's desired skin
        // size.
        OnSkinSizeChange(kGlobals.skinSize);
    }

    public override void LateInitializeHierarchy()
    {
        base.LateInitializeHierarchy();

        SetLabelMaxWidth();
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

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
        // The label width is recomputed on every auto-layout update so it follows changes to the
        // row width.
        SetLabelMaxWidth();
    }

    public override void LateUpdateAutoLayout()
    {
        base.LateUpdateAutoLayout();
    }

    public virtual void SetLabelMaxWidth()
    {
        if (label != null)
        {
            float paddingX = 0;
            if (iconWrapper != null)
            {
                if (iconWrapper.layoutGroupSettings != null)
                {
                    // The reserved width is the image width plus the wrapper's left and right
                    // padding. It stays 0 when there is no wrapper or the wrapper has no layout
                    // settings.
                    paddingX = imageSize.x + iconWrapper.layoutGroupSettings.padding.left + iconWrapper.layoutGroupSettings.padding.right;
                }
            }
            // A further 10 units are subtracted. For example, a row width of 300, an image width
            // of 40 and wrapper padding of 0 + 8 give 300 - (48 + 10) = 242.
            label.SetMaxWidth(rectTransform.rect.width - (paddingX + 10));
            label.label.SetRTLUpdated();
            setLabelMaxWidth = false;
        }
        else
        {
            // There is no label yet, so Update calls this again every frame until one exists.
            setLabelMaxWidth = true;
        }
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    public override void OnSkinSizeChange(float skinSize)
    {
        if (icon != null)
        {
            // Only images of height 1 are affected. The preferred height becomes floor(skinSize) /
            // skinSize, with pixel values forced; for example, a skin size of 1.5 gives 1 / 1.5,
            // about 0.667.
            if (imageSize.y == 1)
            {
                float newSkinSize = Mathf.Floor(skinSize);
                icon.layoutElementSettings.preferredHeight = newSkinSize / skinSize;
                icon.layoutElementSettings.forcePixelValue = true;
                icon.SetLayoutElement(icon.layoutElementSettings);
            }
        }
    }

    public virtual void OnButtonClick(object[] _params)
    {
        // Expects at least two parameters: the pointer event and the button that was clicked.
        PointerEventData eventData = (PointerEventData)_params[0];
        GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

        // Only this row's own link button opens the help URL. Clicks reported for other buttons
        // are ignored.
        if (this.button == button)
        {
            k.helpPage.OpenURL();
        }
    }
}
