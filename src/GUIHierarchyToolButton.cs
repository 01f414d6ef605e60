/*
 * Keeps a toolbar icon in step with its ToolButtonStruct on every frame. It mirrors the struct's
 * state and visibility, attaches the button to a page of layoutDefault chosen by the struct's id,
 * and keeps an optional slider and the struct's sliderValue in sync in both directions. The
 * slider's own sliderValue field holds the last agreed value, which is how Update tells a slider
 * move from a setting change.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyToolButton : GUIHierarchyIcon
{
    /// <summary>
    /// Supplies the id, state, visibility flags, the slider range sliderMin..sliderMax and the
    /// current sliderValue; most members here do nothing while it is null.
    /// </summary>
    public ToolButtonStruct toolButtonStruct;
    /// <summary>
    /// Optional. transformedValue and normalizedValue are recomputed each frame, while sliderValue
    /// changes only when the two sides are synced.
    /// </summary>
    public GUIHierarchySlider slider;
    protected bool pageControlSet;
    protected GUIHierarchyToolBar toolBar;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }


    /// <summary>
    /// The four named ids return before pageControlSet is set, so for them the call repeats on each
    /// Update. Any other id sets the flag once, and a null struct does nothing.
    /// </summary>
    public virtual void SetPageControl()
    {
        if (toolButtonStruct != null)
        {
            switch (toolButtonStruct.id)
            {
                case "Settings":
                    layoutDefault.settingsPage.SetControl(this);
                    return;
                case "Help":
                    layoutDefault.helpPage.SetControl(this);
                    return;
                case "Related":
                    layoutDefault.relatedPage.SetControl(this);
                    return;
                case "Info":
                    layoutDefault.infoPage.SetControl(this);
                    return;
            }

            pageControlSet = true;
        }
    }

    public override void Update()
    {
        base.Update();

        if (!pageControlSet)
        {
            SetPageControl();
        }

        if (toolButtonStruct != null)
        {
            SetActiveState(toolButtonStruct.GetState());
        }


        // If only the slider moved, the setting takes the slider's value; if only the setting
        // changed, the slider follows; if both differ, the setting wins. Example, range 0..10,
        // agreed value 4: dragging to 0.7 gives transformedValue 7, the setting is still 4, so
        // UpdateSettings(7) runs.
        if (toolButtonStruct != null && slider != null && slider.slider != null)
        {
            UpdateTransformedValue();
            UpdateNormalizedValue();
            
            if (slider.sliderValue != slider.transformedValue && slider.sliderValue == GetSettingsValue())
            {
                UpdateSettings(slider.transformedValue);
            }
            else if (slider.sliderValue == slider.transformedValue && slider.sliderValue != GetSettingsValue())
            {
                UpdateSlider(slider.normalizedValue);
            }
            else if (slider.sliderValue != slider.transformedValue || slider.sliderValue != GetSettingsValue())
            {
                if (slider.sliderValue != slider.transformedValue && slider.sliderValue != GetSettingsValue())
                {
                    RenderSharp.Debug.Log(" =!= ");
                    UpdateSlider(slider.normalizedValue);
                }

            }
        }

        // The button is shown only when the struct is both visible and enabled, and SetActive runs
        // only when that result changes.
        if (visible != (toolButtonStruct.visible && toolButtonStruct.enabled))
        {
            visible = toolButtonStruct.visible && toolButtonStruct.enabled;
            gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Recording the setting as the agreed value after moving the slider makes the next Update find
    /// all three values equal.
    /// </summary>
    public virtual void UpdateSlider(float normalizedValue)
    {
        if (toolButtonStruct != null && slider != null && slider.slider != null)
        {
            slider.SetSliderValue(normalizedValue);
            slider.sliderValue = toolButtonStruct.sliderValue;
        }

    }

    /// <summary>
    /// Stores the slider's mapped value in the struct, records it as agreed and raises the change
    /// event with it.
    /// </summary>
    public virtual void UpdateSettings(float transformedValue)
    {
        if (toolButtonStruct != null && slider != null && slider.slider != null)
        {
            toolButtonStruct.sliderValue = transformedValue;
            slider.sliderValue = transformedValue;
            k.events.DoToolButtonChange(toolButtonStruct, toolButtonStruct.sliderValue);
        }
    }

    public virtual void UpdateTransformedValue()
    {
        if (toolButtonStruct != null && slider != null && slider.slider != null)
        {
            // Range 0..10 at slider position 0.25 gives 2.5.
            slider.transformedValue = toolButtonStruct.sliderMin + (toolButtonStruct.sliderMax - toolButtonStruct.sliderMin) * slider.GetSliderValue();
        }
    }

    public virtual void UpdateNormalizedValue()
    {
        if (toolButtonStruct != null && slider != null && slider.slider != null)
        {
            // Inverse of the mapping above: setting 5 in range 0..10 gives 0.5.
            slider.normalizedValue = (toolButtonStruct.sliderValue - toolButtonStruct.sliderMin) / (toolButtonStruct.sliderMax - toolButtonStruct.sliderMin);
        }
    }

    public virtual float GetSettingsValue()
    {
        if (toolButtonStruct != null)
        {
            return toolButtonStruct.sliderValue;
        }
        return 0;
    }


    public override void Initialize()
    {
        base.Initialize();


        if (slider)
        {
            // With a visual border present, the border is listed ahead of the slider in the rect
            // transform order.
            AddHierarchyElement(slider);
            if (iconVisualBorder)
            {
                GUIHierarchyElementRectTransformOrder rto = new GUIHierarchyElementRectTransformOrder();
                rto.AddElement(iconVisualBorder);
                rto.AddElement(slider);
                AddRectTransformOrder(rto);
            }
        }



    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        if (icon)
        {
            GUIHierarchyElementLayoutElementSettings settings = new GUIHierarchyElementLayoutElementSettings();
            settings.preferredWidth = icon.imageData.GetWidth();
            settings.preferredHeight = icon.imageData.GetHeight();
            icon.SetLayoutElement(settings);
        }
    }


    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public virtual void SetToolBar(GUIHierarchyToolBar _toolBar)
    {
        toolBar = _toolBar;
    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    public override void BeforeUpdateAutoLayout()
    {
    }

    public override void UpdateAutoLayout()
    {
        // An override of the empty BeforeUpdateAutoLayout hook runs ahead of the base layout pass.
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
        kService.events.DoToolButtonClick(toolButtonStruct);
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        
        kService.events.DoToolButtonClick(toolButtonStruct);

        // Resetting the slider to the setting and recording it as agreed leaves the next Update
        // nothing to sync.
        if (slider)
        {
            // The settings value is normalized here, the same as UpdateSlider uses.
            slider.SetSliderValue((toolButtonStruct.sliderValue - toolButtonStruct.sliderMin) / (toolButtonStruct.sliderMax - toolButtonStruct.sliderMin));
            slider.sliderValue = toolButtonStruct.sliderValue;
        }
    }


}
