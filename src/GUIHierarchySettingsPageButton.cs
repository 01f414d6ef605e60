/*
 * Renders one toggle-style setting as a clickable button row. It keeps the row's active look in
 * sync with its SettingStruct and reports clicks through k.events.DoSettingClick. The owning group
 * creates the component, assigns settingsGroupStruct and settingStruct, and then the base button
 * setup runs. InitializeHierarchy arranges the icon, an optional flag icon and the label into one
 * horizontal row. For settings whose id contains "Languages_", a flag image named after the id
 * suffix is placed between the icon and the label. Update polls the setting's state every frame
 * rather than waiting for an event.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class GUIHierarchySettingsPageButton : GUIHierarchyButton, IPointerClickHandler
{
    // elements
    public GUIHierarchyElement labelWrapper;
    /// <summary>
    /// Created in InitializeHierarchy only for language settings, unless assigned beforehand;
    /// otherwise it stays null.
    /// </summary>
    public GUIHierarchyElement flagIconPadding;
    public GUIHierarchyImage flagIcon;

    // data
    public SettingsGroupStruct settingsGroupStruct;
    /// <summary>
    /// Must be assigned before InitializeHierarchy runs, because its id is read there without a
    /// null check.
    /// </summary>
    public SettingStruct settingStruct;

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

        // Polling every frame makes the button's active look follow the setting even when state is
        // changed somewhere else.
        if (settingStruct != null)
        {
            SetActiveState(settingStruct.state);
        }
    }

    public override bool InitializationRequirementsMet()
    {
        // Initialization is allowed only once; after initialized is set, ReadyToInitialize returns
        // false.
        return initialized == false;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() == true && InitializationRequirementsMet() == true;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Flag parts are registered only when both exist, which means language settings.
        // labelWrapper is added in the same branch, so non-language buttons do not register it
        // here.
        if (flagIconPadding != null && flagIcon != null)
        {
            AddHierarchyElement(flagIconPadding);
            AddHierarchyElement(flagIcon);

            AddHierarchyGraphic(flagIcon);

            AddHierarchyElement(labelWrapper);
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        // RectOffset takes (left, right, top, bottom), so the inherited icon padding gives 5 px
        // right of the icon and 1 px on top, with paddingMirror set.
        iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        iconPadding.layoutGroupSettings.padding = new RectOffset(0, 5, 1, 0);
        iconPadding.layoutGroupSettings.paddingMirror = true;
        iconPadding.SetHorizontalLayoutGroup(iconPadding.layoutGroupSettings);

        if (labelWrapper == null)
        {
            labelWrapper = manager.CreateGUIHierarchyElement("labelWrapper", transform);
        }

        labelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        labelWrapper.layoutGroupSettings.childForceExpandWidth = true;
        labelWrapper.SetHorizontalLayoutGroup(labelWrapper.layoutGroupSettings);

        // Moving the label into the wrapper lets childForceExpandWidth stretch it across the
        // remaining width of the row.
        label.transform.SetParent(labelWrapper.transform);

        // Assign flags to appropriate config buttons
        string flagLabelPrefix = "Languages_";
        // IndexOf matches the prefix anywhere in the id, and everything after it becomes the
        // suffix. For example, "Languages_EN" yields "EN" and the sprite name "Icon flag_en".
        int flagLabelPrefixIndex = settingStruct.id.IndexOf(flagLabelPrefix);

        if (flagLabelPrefixIndex > -1)
        {
            int flagSuffixPosition = flagLabelPrefixIndex + flagLabelPrefix.Length;
            string flagLabelSuffix = settingStruct.id.Substring(flagSuffixPosition);

            string flagIconName = "Icon flag_" + flagLabelSuffix.ToLower();

            if (flagIconPadding == null)
            {
                flagIconPadding = manager.CreateGUIHierarchyElement("flagIconPadding", transform);
            }

            flagIconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            flagIconPadding.layoutGroupSettings.padding = new RectOffset(1, 8, 1, 0);
            flagIconPadding.layoutGroupSettings.paddingMirror = true;
            flagIconPadding.SetHorizontalLayoutGroup(flagIconPadding.layoutGroupSettings);

            // This overwrites the inherited contentSizeFitter field, which afterwards refers to
            // the fitter on flagIconPadding.
            contentSizeFitter = flagIconPadding.gameObject.AddComponent<ContentSizeFitter>();
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

            if (flagIcon == null)
            {
                flagIcon = manager.CreateGUIHierarchyImage("flagIcon", flagIconPadding.transform, flagIconName);
            }

            // The inherited layoutElementSettings field is replaced the same way and now holds the
            // flag's 25 x 25 settings.
            layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            layoutElementSettings.minWidth = 25;
            layoutElementSettings.minHeight = 25;
            layoutElementSettings.preferredWidth = 25;
            layoutElementSettings.preferredHeight = 25;
            flagIcon.SetLayoutElement(layoutElementSettings);
        }

        // Builds the sibling order from left to right: the first present of iconVisualBorder,
        // iconPadding or icon, then flagIconPadding or else flagIcon, then labelWrapper. Unity's
        // bool conversion treats missing or destroyed objects as false. Example: a language button
        // with iconPadding but no iconVisualBorder yields [iconPadding, flagIconPadding,
        // labelWrapper].
        GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
        rectTransformOrder.elements = new GUIHierarchyElement[] { };

        if (iconVisualBorder)
        {
            rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {
                iconVisualBorder
            }).ToArray();
        }
        else if (iconPadding)
        {
            rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {
                iconPadding
            }).ToArray();
        }
        else if (icon)
        {
            rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {
                icon
            }).ToArray();
        }

        if (flagIconPadding)
        {
            rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {
                flagIconPadding
            }).ToArray();
        }
        else if (flagIcon)
        {
            rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {
                flagIcon
            }).ToArray();
        }
        rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {
            labelWrapper,
        }).ToArray();

        AddRectTransformOrder(rectTransformOrder);

        // Layout is refreshed only after the order is registered, so it is computed on the final
        // arrangement.
        UpdateAutoLayout();
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    public override void BeforeUpdateAutoLayout()
    {
        base.BeforeUpdateAutoLayout();

    }

    public override void UpdateAutoLayout()
    {
        // Runs the pre-layout hook before the base layout pass on every layout update.
        BeforeUpdateAutoLayout();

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

    public override void OnClick()
    {
        base.OnClick();

        // Forwards the click, with the stored group and setting, to the shared event dispatcher.
        k.events.DoSettingClick(settingsGroupStruct, settingStruct);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // Logs which pointer button was used, then raises the setting click only when both the
        // group and setting data are present.
        base.OnPointerClick(eventData);

        // SEE: https://docs.unity3d.com/Packages/com.unity.ugui@1.0/api/UnityEngine.EventSystems.PointerEventData.html
        if (eventData != null)
        {
            Debug.Log(name + " OnClick - " + eventData.button);
        }

        if (settingsGroupStruct != null && settingStruct != null)
        {
            k.events.DoSettingClick(settingsGroupStruct, settingStruct);
        }
    }
}
