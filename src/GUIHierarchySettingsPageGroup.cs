/*
 * Builds one titled group on the settings page: a vertical column holding a wrapper, a title
 * separator, one row per setting and a closing separator line. InitializeHierarchy reads
 * settingsGroupStruct.settings in order. It creates a GUIHierarchySettingsPageButton for each
 * Toggle setting and a GUIHierarchySettingsPageSlider for each Slider setting, passing each one
 * the group and setting data and appending it to the buttons or sliders array. Initialize
 * registers these children with the hierarchy and subscribes to skin size changes. Each skin size
 * change recomputes the separator height from the new size.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class GUIHierarchySettingsPageGroup : GUIHierarchyElement
{
    // elements

    public GUIHierarchySettingsPageButton[] buttons = new GUIHierarchySettingsPageButton[] { };
    /// <summary>
    /// Both arrays start empty and grow in InitializeHierarchy; settings of any other type produce
    /// no child.
    /// </summary>
    public GUIHierarchySettingsPageSlider[] sliders = new GUIHierarchySettingsPageSlider[] { };

    public GUIHierarchyLabel title;
    public GUIHierarchyElement settingsWrapper;
    public GUIHierarchyElement titleSeparator;
    public GUIHierarchyElement endSeparatorPadding;
    public GUIHierarchyImage endSeparator;

    // data
    public SettingsGroupStruct settingsGroupStruct;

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
    }

    public override bool InitializationRequirementsMet()
    {
        return initialized == false;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() == true && InitializationRequirementsMet() == true;
    }

    public override void Initialize()
    {
        base.Initialize();

        AddHierarchyElement(title);
        AddHierarchyElement(settingsWrapper);
        AddHierarchyElement(titleSeparator);
        AddHierarchyElement(endSeparatorPadding);
        AddHierarchyElement(endSeparator);


        // Registers whatever sliders and buttons the arrays hold at this point, sliders before
        // buttons.
        for (int i = 0; i < sliders.Length; i++) {
            AddHierarchyElement(sliders[i]);
        }

        for (int i = 0; i < buttons.Length; i++) {
            AddHierarchyElement(buttons[i]);
        }

        // Subscribes to future skin size changes and immediately applies the manager's current
        // desired size, so the separator starts with a computed height.
        manager.SetSkinSizeChangeCallbackObject(this);
        OnSkinSizeChange(manager.desiredSkinSize);
    }

    public override void InitializeHierarchy()
    {
        int l = 0;

        base.InitializeHierarchy();


        // The group's own layoutGroupSettings field is reused below for settingsWrapper and
        // endSeparatorPadding, so after this method it holds the endSeparatorPadding settings.
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childForceExpandWidth = true;
        SetVerticalLayoutGroup(layoutGroupSettings);

        // A vertical preferred-size fit makes the group as tall as its content.
        contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;


        // Each child is created only if it is not already assigned, but its layout settings are
        // reapplied either way.
        if (!settingsWrapper)
        {
            settingsWrapper = manager.CreateGUIHierarchyElement("settingsWrapper", transform);
        }
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childForceExpandWidth = true;
        settingsWrapper.SetVerticalLayoutGroup(layoutGroupSettings);
        settingsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

        contentSizeFitter = settingsWrapper.gameObject.AddComponent<ContentSizeFitter>();
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;


        if (!titleSeparator)
        {
            // Parented under settingsWrapper before any setting rows are created, so it sits first
            // in the column with a preferred height of 5.
            titleSeparator = manager.CreateGUIHierarchyElement("titleSeparator", settingsWrapper.rectTransform);
        }
        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        layoutElementSettings.preferredHeight = 5;
        titleSeparator.SetLayoutElement(layoutElementSettings);

        // Rows are created in the order of settingsGroupStruct.settings and named "setting_" plus
        // the id, so an id "Volume" gives "setting_Volume". Concat allocates a new array for every
        // added row.
        for (l = 0; l < settingsGroupStruct.settings.Length; l++)
        {
            if (settingsGroupStruct.settings[l].type == SettingType.Toggle) {
                buttons = buttons.Concat(new GUIHierarchySettingsPageButton[] {
                    CreateSettingButton(settingsGroupStruct.settings[l], "setting_" + settingsGroupStruct.settings[l].id, settingsWrapper.rectTransform),
                }).ToArray();
            }

            if (settingsGroupStruct.settings[l].type == SettingType.Slider) {
                sliders = sliders.Concat(new GUIHierarchySettingsPageSlider[] {
                    CreateSettingSlider(settingsGroupStruct.settings[l], "setting_" + settingsGroupStruct.settings[l].id, settingsWrapper.rectTransform),
                }).ToArray();
            }
        }

        if (!endSeparatorPadding)
        {
            endSeparatorPadding = manager.CreateGUIHierarchyElement("endSeparatorPadding", settingsWrapper.rectTransform);
        }
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Padding is 6 px on the right, top and bottom and none on the left, which sets the
        // separator line apart from the rows above it.
        layoutGroupSettings.padding = new RectOffset(0, 6, 6, 6);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childForceExpandWidth = true;
        endSeparatorPadding.SetHorizontalLayoutGroup(layoutGroupSettings);

        if (!endSeparator)
        {
            endSeparator = manager.CreateGUIHierarchyImage("endSeparator", endSeparatorPadding.rectTransform, "GUI Settings Group Separator");
        }
        // The 1-unit preferred height is only a starting value; OnSkinSizeChange replaces it.
        endSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        endSeparator.layoutElementSettings.preferredHeight = 1;
        endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);

        // On skin change event will cause rect transforms to be calculated
        OnSkinSizeChange(kGlobals.skinSize);
    }

    public virtual GUIHierarchySettingsPageSlider CreateSettingSlider(SettingStruct settingStruct, string name, Transform parent)
    {
        // The slider component is added to a fresh UI element and gets no manager until SetManager
        // below. Its data fields are assigned first.
        GUIHierarchySettingsPageSlider result = manager.CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchySettingsPageSlider>();

        // The width is a fixed 86. The height and handle width come from the thumb sprite's
        // dimensions, so the track matches the thumb.
        result.size = new Vector2(86, manager.GetImageData("GUI Tool Bar Slider Thumb").GetHeight());
        result.handleWidth = manager.GetImageData("GUI Tool Bar Slider Thumb").GetWidth();

        result.settingsGroupStruct = settingsGroupStruct;
        result.settingStruct = settingStruct;

        result.SetManager(manager);

        GUIHierarchyElement sliderWrapper = result.GetSliderPaddingElement();

        // The padding element may be absent. When present, it gets 10 px left and 16 px right
        // padding and stretches its child across the width.
        if (sliderWrapper)
        {
            sliderWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            sliderWrapper.layoutGroupSettings.padding = new RectOffset(10, 16, 0, 0);
            sliderWrapper.layoutGroupSettings.paddingMirror = true;
            sliderWrapper.layoutGroupSettings.childForceExpandWidth = true;
            sliderWrapper.SetHorizontalLayoutGroup(sliderWrapper.layoutGroupSettings);
        }

        return result;
    }

    public virtual GUIHierarchySettingsPageButton CreateSettingButton(SettingStruct settingStruct, string name, Transform parent)
    {
        // The group and setting data are assigned before the button is set up.
        GUIHierarchySettingsPageButton result = manager.CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchySettingsPageButton>();

        result.settingsGroupStruct = settingsGroupStruct;
        result.settingStruct = settingStruct;

        // Show "Narrated" indicator if language has audio
        string labelImage = "GUI Settings Toggle Icon";

        string flagLabelPrefix = "Languages_";
        // For language settings, the toggle sprite switches to the " Narrated" variant when the
        // audio listener has narration for that language. For example, "Languages_fr" gives langId
        // "fr" and, if narrated, the sprite "GUI Settings Toggle Icon Narrated".
        int flagLabelPrefixIndex = settingStruct.id.IndexOf(flagLabelPrefix);
        if (flagLabelPrefixIndex > -1)
        {
            string langId = settingStruct.id.Replace("Languages_", "");

            if (k.audioListener.HasNarration(langId))
            {
                labelImage += " Narrated";
            }
        }

        result = (GUIHierarchySettingsPageButton) manager.SetupGUIHierarchyButton(result, "", labelImage);

        // The label is created directly under the button; the button's InitializeHierarchy later
        // moves it into labelWrapper.
        result.label = manager.CreateGUIHierarchyLabel("label", result.rectTransform, "Settings Toggle Label");
        result.label.label = settingStruct.label;

        // Language labels are pinned to the language id taken from the setting, with
        // updateFontData set.
        if (settingStruct.id.IndexOf("Languages_") > -1) {

            result.label.SetFixedLanguageId(settingStruct.id.Replace("Languages_", ""));
            result.label.updateFontData = true;
        }

        // Row layout: a 14 px left indent and children aligned middle-left, with mirror flags set
        // on both padding and alignment.
        result.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        result.layoutGroupSettings.padding = new RectOffset(14, 0, 0, 0);
        result.layoutGroupSettings.paddingMirror = true;
        result.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        result.layoutGroupSettings.childAlignmentMirror = true;
        result.SetHorizontalLayoutGroup(result.layoutGroupSettings);

        result.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // Rows are at least 26 units tall, and the toggle icon prefers 25 x 25, the same size the
        // button gives its flag icon.
        result.layoutElementSettings.minHeight = 26;
        result.SetLayoutElement(result.layoutElementSettings);

        result.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        result.icon.layoutElementSettings.preferredWidth = 25;
        result.icon.layoutElementSettings.preferredHeight = 25;
        result.icon.SetLayoutElement(result.icon.layoutElementSettings);

        return result;
    }

    // COMPONENT FUNCTIONS //

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // Stores the manager before the parameterless overload runs, so the base setup sees it.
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
        // Skipped until endSeparator exists. Example: skinSize 1.5 floors to 1, giving a preferred
        // height of 1 / 1.5 ≈ 0.667 with forcePixelValue set; at skinSize 2 the result is exactly
        // 1.
        if (endSeparator != null) {
            float floorWidth = Mathf.Floor(skinSize);

            endSeparator.layoutElementSettings.preferredHeight = floorWidth/skinSize;
            endSeparator.layoutElementSettings.forcePixelValue = true;
            endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);
        }
    }
}
