/*
 * Adds a brush color palette to a quiz window, plus a brush marker that moves onto whichever color
 * button is clicked. InitializeCustomWindow finds a WindowKockaKifestese component on the custom
 * window and links it back to this window. InitializeHierarchy then reads that component's
 * brushColors and textures to build a vertical wrapper with two horizontal rows of fixed-size
 * color buttons. The marker image starts over the first button. OnButtonClick turns the clicked
 * button into its index and forwards that index to the component's ClickButton. Most remaining
 * overrides only call the base.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class GUIHierarchyWindowKockaKifestese : GUIHierarchyWindowQuiz
{
    /// <summary>
    /// Grows by one in AddColorButton for each brush color, so position i here matches
    /// brushColors[i] and the index OnButtonClick passes to ClickButton.
    /// </summary>
    public GUIHierarchyButton[] colorButtons = new GUIHierarchyButton[0];

    /// <summary>
    /// Marker image that InitializeHierarchy first places on the first color button's icon and
    /// OnButtonClick reparents onto the clicked button's icon.
    /// </summary>
    public GUIHierarchyImage brushImage;
    public GUIHierarchyElement colorButtonWrapper;
    public GUIHierarchyElement colorButtonRow1;
    public GUIHierarchyElement colorButtonRow2;

    /// <summary>
    /// Found on the custom window in InitializeCustomWindow; InitializeHierarchy and AddColorButton
    /// read its brushColors, brushTexture and borderTexture, so it must be set before the hierarchy
    /// is built.
    /// </summary>
    public WindowKockaKifestese windowKockaKifestese;
    
    protected float imageScale;

    public override void Awake()
    {
        base.Awake();
        // Assigned after base.Awake, so whatever value the base sets is overwritten.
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

    public override bool InitializationRequirementsMet()
    {
        // True only until the window has been initialized, so initialization runs once.
        return !initialized;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        base.Initialize();
        // The color buttons, their padding holders and borders are registered in AddColorButton;
        // only the shared containers and the brush marker are registered here.
        AddHierarchyElement(colorButtonWrapper);
        AddHierarchyElement(colorButtonRow1);
        AddHierarchyElement(colorButtonRow2);
        AddHierarchyElement(brushImage);
    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
        if(customWindow != null)
        {
            // The back link lets the component reach this window; if the custom window has no
            // component of that type, nothing is linked.
            windowKockaKifestese = customWindow.gameObject.GetComponent<WindowKockaKifestese>();
            if (windowKockaKifestese != null)
            {
                windowKockaKifestese.SetGUIHierarchyWindowKockaKifestese(this);
            }
        }
    }

    public override void InitializeHierarchy()
    {
        int i = 0;
        // Set before base.InitializeHierarchy runs, so the base builds with widths taken from the
        // window.
        widthReference = GUIHierarchyWindowSizeReference.Window;
        base.InitializeHierarchy();
        // Each container is created only when not already assigned, but its layout settings are
        // rebuilt every time.
        if (colorButtonWrapper == null)
        {
            colorButtonWrapper = manager.CreateGUIHierarchyElement("colorButtonWrapper", quizWrapper.transform);
        }
        colorButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        colorButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        colorButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
        colorButtonWrapper.SetVerticalLayoutGroup(colorButtonWrapper.layoutGroupSettings);

        if (colorButtonRow1 == null)
        {
            colorButtonRow1 = manager.CreateGUIHierarchyElement("colorButtonRow1", colorButtonWrapper.transform);
        }
        colorButtonRow1.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        colorButtonRow1.SetHorizontalLayoutGroup(colorButtonRow1.layoutGroupSettings);
        colorButtonRow1.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        colorButtonRow1.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
        colorButtonRow1.layoutGroupSettings.paddingMirror = true;
        colorButtonRow1.SetHorizontalLayoutGroup(colorButtonRow1.layoutGroupSettings);

        if (colorButtonRow2 == null)
        {
            colorButtonRow2 = manager.CreateGUIHierarchyElement("colorButtonRow2", colorButtonWrapper.transform);
        }
        colorButtonRow2.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        colorButtonRow2.SetHorizontalLayoutGroup(colorButtonRow2.layoutGroupSettings);
        colorButtonRow2.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        colorButtonRow2.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
        colorButtonRow2.layoutGroupSettings.paddingMirror = true;
        colorButtonRow2.SetHorizontalLayoutGroup(colorButtonRow2.layoutGroupSettings);

        // The first half of the colors goes to the first row. With 5 colors the limit is 2.5, so
        // indices 0, 1, 2 land in row 1 and 3, 4 in row 2; with 4 colors the split is 0, 1 and 2,
        // 3.
        for (i = 0; i < windowKockaKifestese.brushColors.Length; i++)
        {
            AddColorButton(i, i < windowKockaKifestese.brushColors.Length*0.5f ? colorButtonRow1 : colorButtonRow2);
        }

        if(brushImage == null)
        {
            // Needs at least one brush color, since the marker starts as a child of the first
            // button's icon.
            brushImage = manager.CreateGUIHierarchyImage("brushImage", colorButtons[0].icon.transform, "???");
        }

        // Centered on its parent icon, so it stays over whichever button it is moved to.
        brushImage.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        brushImage.Initialize();
        brushImage.image.sprite = manager.CreateSprite(windowKockaKifestese.brushTexture);
    }

    /// <summary>
    /// Builds one palette entry: a padded holder inside the given row, a 22 by 22 button whose icon
    /// shows the color texture, and a border image centered on that icon.
    /// </summary>
    public virtual void AddColorButton(int index, GUIHierarchyElement parent)
    {
        GUIHierarchyElement colorButtonPadding = null;
        GUIHierarchyButton colorButton = null;
        GUIHierarchyImage buttonBorder = null;

        if (colorButtonPadding == null)
        {
            colorButtonPadding = manager.CreateGUIHierarchyElement("colorButtonPadding_"+index, parent.transform);
        }
        colorButtonPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        colorButtonPadding.layoutGroupSettings.padding = new RectOffset(10, 10, 2, 2);
        colorButtonPadding.layoutGroupSettings.paddingMirror = true;
        colorButtonPadding.SetHorizontalLayoutGroup(colorButtonPadding.layoutGroupSettings);

        if (colorButton == null)
        {
            colorButton = manager.CreateGUIHierarchyButton("colorButton_" + index, colorButtonPadding.transform, "???", "???");
        }

        colorButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // Min and preferred sizes are equal, so the layout keeps the button at 22 by 22.
        colorButton.layoutElementSettings.minWidth = 22;
        colorButton.layoutElementSettings.minHeight = 22;
        colorButton.layoutElementSettings.preferredWidth = 22;
        colorButton.layoutElementSettings.preferredHeight = 22;
        colorButton.SetLayoutElement(colorButton.layoutElementSettings);

        // Clicks are reported to this window's game object, where OnButtonClick matches the button
        // against colorButtons.
        colorButton.SetClickCallbackObject(this.gameObject);
        colorButton.Initialize();
        colorButton.icon.image.sprite = manager.CreateSprite(windowKockaKifestese.brushColors[index].texture);
        colorButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        colorButton.icon.layoutElementSettings.minWidth = 22;
        colorButton.icon.layoutElementSettings.minHeight = 22;
        colorButton.icon.layoutElementSettings.preferredWidth = 22;
        colorButton.icon.layoutElementSettings.preferredHeight = 22;
        colorButton.icon.SetLayoutElement(colorButton.icon.layoutElementSettings);

        if(buttonBorder == null)
        {
            buttonBorder = manager.CreateGUIHierarchyImage("buttonBorder", colorButton.icon.transform, "???");
        }
        buttonBorder.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        buttonBorder.image.sprite = manager.CreateSprite(windowKockaKifestese.borderTexture);


        AddHierarchyElement(colorButtonPadding);
        AddHierarchyElement(colorButton);
        AddHierarchyElement(buttonBorder);
        // Appended in call order, so the array position equals the index argument when buttons are
        // added from 0 upward.
        colorButtons = colorButtons.Concat(new GUIHierarchyButton[] { colorButton }).ToArray();
    }

    /// <summary>
    /// Expects the pointer data at _params[0] and the clicked button at _params[1]; a button not in
    /// colorButtons changes nothing.
    /// </summary>
    public override void OnButtonClick(object[] _params)
    {
        int i = 0;
        base.OnButtonClick(_params);

        PointerEventData _pointerEventData = (PointerEventData)_params[0];
        GUIHierarchyButton _button = (GUIHierarchyButton)_params[1];

        for(i = 0; i < colorButtons.Length; i++)
        {
            if(_button == colorButtons[i])
            {
                // The marker moves before ClickButton runs, and the layout is refreshed afterward,
                // so the marker ends up over the chosen color's icon.
                brushImage.SetParent(colorButtons[i].icon.rectTransform);
                windowKockaKifestese.ClickButton(i);
                brushImage.UpdateAutoLayout();
            }
        }

    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // Manager is stored before the base SetManager runs so the base can use manager.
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
        base.ForceUpdateAutoLayout( changeType);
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
