/*
 * Binds a slider in a popup menu row to the slider value stored in that row's item data,
 * converting between the slider's 0 to 1 position and the item's sliderMin to sliderMax range.
 * User changes go through UpdateSettings, which writes the mapped value back into the item and
 * raises a popup item change event. UpdateSlider moves the slider and then reloads the displayed
 * value from the item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyPopupMenuItemSlider : GUIHierarchySlider {
  public GUIHierarchyPopupMenuItem popupMenuItem;

  public virtual void SetItem(GUIHierarchyPopupMenuItem _item) {
    popupMenuItem = _item;
  }

  public override void Awake() {
    base.Awake();

    // Set in Awake so the flag is in place before Start and initialization run.
    useRTLDirection = true;
  }

	public override void Start () {
    base.Start();
  }

  public override void Update () {
    base.Update();
  }

  public override void UpdateSlider (float normalizedValue) {
    PopupMenuItemStruct itemStruct = popupMenuItem.popupMenuTextItemData.popupMenuItemStruct;
    SetSliderValue(normalizedValue);
    // sliderValue is read back from the stored item value, not from normalizedValue, so the
    // display always matches the item data.
    sliderValue = itemStruct.sliderValue;
  }

  /// <summary>
  /// The argument is not read. The value is recomputed from the slider position and stored in the
  /// item before the change event is raised.
  /// </summary>
  public override void UpdateSettings (float _transformedValue) {
    UpdateTransformedValue();
    popupMenuItem.popupMenuTextItemData.popupMenuItemStruct.sliderValue = transformedValue;
    sliderValue = transformedValue;
    kService.events.DoPopupMenuItemChange(popupMenuItem.popupMenuTextItemData.popupMenuItemStruct, sliderValue);
  }

  public override void UpdateTransformedValue () {
    if (slider && popupMenuItem) {
      PopupMenuItemStruct itemStruct = popupMenuItem.popupMenuTextItemData.popupMenuItemStruct;
      // Linear mapping: with min 0 and max 10, a slider at 0.3 gives 3.
      transformedValue = itemStruct.sliderMin + (itemStruct.sliderMax - itemStruct.sliderMin) * GetSliderValue();
    }
  }

  public override void UpdateNormalizedValue () {
    if (slider && popupMenuItem) {
      PopupMenuItemStruct itemStruct = popupMenuItem.popupMenuTextItemData.popupMenuItemStruct;
      // Inverse of UpdateTransformedValue: a stored 3 in the range 0 to 10 gives 0.3. This needs
      // sliderMax to differ from sliderMin.
      normalizedValue = (GetSettingsValue() - itemStruct.sliderMin) / (itemStruct.sliderMax - itemStruct.sliderMin);
    }
  }

  public override float GetSettingsValue () {
    return popupMenuItem.popupMenuTextItemData.popupMenuItemStruct.sliderValue;
  }

	public override bool InitializationRequirementsMet () {
    return !initialized;
  }

  public override bool ReadyToInitialize () {
    return InitializationAllowed() && InitializationRequirementsMet();
  }

  public override void Initialize () {
    base.Initialize();
	}

  public override void InitializeHierarchy () {
    base.InitializeHierarchy();
  }

  public override void UpdateSprite () {
    base.UpdateSprite();
  }

  public override void SetManager () {
    base.SetManager();
  }

  public override void SetupAutoLayout () {
    base.SetupAutoLayout();
  }

  public override void UpdateAutoLayout () {
    base.UpdateAutoLayout();
  }

  public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType) {
    base.ForceUpdateAutoLayout(changeType);
  }

  public override void UpdateLayoutOrientation () {
    base.UpdateLayoutOrientation();
  }

  public override void OnMove() {
		RenderSharp.Debug.Log ("OnMove");
	}
}
