/*
 * Binds a slider to one numeric SettingStruct, converting between the slider's normalized 0-1
 * position and the setting's range from sliderMin to sliderMax. UpdateTransformedValue and
 * UpdateNormalizedValue do the two conversions. UpdateSettings writes the converted value back
 * into the setting and raises k.events.DoSettingChange, and Initialize seeds sliderValue from the
 * stored setting. The owning group assigns both structs before calling SetManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class GUIHierarchySettingsPageSlider : GUIHierarchySlider
{
    // data
    public SettingsGroupStruct settingsGroupStruct;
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
    }

    public override void UpdateSlider(float normalizedValue)
    {
        // Moves the slider, then resets sliderValue to the stored setting value rather than to the
        // normalized input.
        SetSliderValue(normalizedValue);

        sliderValue = settingStruct.sliderValue;
    }

    // SETTINGS CHANGE //

    public override void UpdateSettings(float _transformedValue)
    {
        // Writes the transformedValue field into the setting, mirrors it in sliderValue, then
        // reports the stored value through DoSettingChange.
        settingStruct.sliderValue = transformedValue;

        sliderValue = transformedValue;

        k.events.DoSettingChange(settingsGroupStruct, settingStruct, settingStruct.sliderValue);
    }

    // VALUES //

    public override void UpdateTransformedValue()
    {
        if (settingStruct != null && slider != null) {
            // A linear map from slider position to setting range: with min 0 and max 200, position
            // 0.25 gives 50.
            transformedValue = settingStruct.sliderMin + ((settingStruct.sliderMax - settingStruct.sliderMin) * GetSliderValue());
        }
    }

    public override void UpdateNormalizedValue()
    {
        if (settingStruct != null && slider != null) {
            // The inverse map: a value of 50 in the range 0-200 gives 0.25.
            normalizedValue = (settingStruct.sliderValue - settingStruct.sliderMin) / (settingStruct.sliderMax - settingStruct.sliderMin);
        }
    }

    public override float GetSettingsValue()
    {
        if (settingStruct != null && slider != null)
        {
            return settingStruct.sliderValue;
        }
        // Returns 0 while either the setting or the slider is missing.
        return 0;
    }

    // COMPONENT FUNCTIONS /

    public override bool InitializationRequirementsMet()
    {
        return initialized == false;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() == true && InitializationRequirementsMet() == true;
    }

    public override void Initialize() {
        base.Initialize();

        if (settingStruct != null) {
            // Starts from the stored setting value so the slider shows the current setting.
            sliderValue = settingStruct.sliderValue;
        }
    }

    public override void InitializeHierarchy() {
        base.InitializeHierarchy();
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

    public override void OnMove()
    {
        Debug.Log("OnMove");
    }
}
