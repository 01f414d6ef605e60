/*
 * Builds a Unity UI Slider with its child hierarchy (background, fill area, fill, handle slide
 * area wrapper, handle slide area, handle) and keeps the slider value in step with a settings
 * value supplied by overridable hooks. InitializeHierarchy finds or adds the Slider component,
 * creates any missing children through the manager, lays them out and wires fill and handle into
 * the slider, then marks the slider initialized. Initialize registers the children and pushes the
 * current value to the slider. After that, each Update refreshes the derived values and compares
 * them to decide whether the slider or the settings side needs updating. Right-to-left mode can
 * mirror the stored value, and registered objects receive an OnSliderChange message when settings
 * are updated.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[Serializable]
public class GUIHierarchySlider : GUIHierarchyGraphic
{
	/// <summary>
	/// A positive x gives a preferred width in InitializeHierarchy, and zero or less makes the
	/// width flexible; y only picks preferred versus flexible height, since the preferred height
	/// itself comes from image data.
	/// </summary>
	public Vector2 size = new Vector2(85, 16);
	public float handleWidth = 10;
	/// <summary>
	/// Written to the slider through SetSliderValue in InitializeHierarchy, and compared in Update
	/// against transformedValue and GetSettingsValue.
	/// </summary>
	public float sliderValue = 0.5f;

	public string sliderId = "GUI Tool Bar Slider";
	public string sliderThumbId = "GUI Tool Bar Slider Thumb";

	/// <summary>
	/// When true and the manager is in RTL mode, the value stored on the slider is mirrored as 1
	/// minus the logical value.
	/// </summary>
	public bool useRTLDirection = false;

	/// <summary>
	/// When false, Update skips all syncing between slider and settings.
	/// </summary>
	public bool updateSliderValues = true;

	/// <summary>
	/// Starts empty and grows by one entry per SetSliderChangeCallbackObject call; duplicates are
	/// kept, so the same object can be messaged more than once.
	/// </summary>
	protected GameObject[] sliderChangeCallbackObjects = new GameObject[]{};

	public Slider slider;

	public GUIHierarchyImage background;
	public GUIHierarchyElement sliderPadding;
	public GUIHierarchyElement fillArea;
	public GUIHierarchyImage fill;
	public GUIHierarchyElement handleSlideAreaWrapper;
	public GUIHierarchyElement handleSlideArea;
	public GUIHierarchyImage handle;

	/// <summary>
	/// Both values are filled by UpdateTransformedValue and UpdateNormalizedValue overrides; the
	/// base hooks leave them at 0.
	/// </summary>
	public float transformedValue = 0;
	public float normalizedValue = 0;

	/// <summary>
	/// RTL state last seen, so GetSliderValue can detect a switch and mirror the slider once.
	/// </summary>
	protected bool wasRTL = false;
	/// <summary>
	/// Set only at the end of InitializeHierarchy, so Update does no syncing against a half-built
	/// hierarchy.
	/// </summary>
	protected bool sliderInitialized = false;

	/// <summary>
	/// Cached lazily in UpdateAutoLayout from the handle slide area's GameObject.
	/// </summary>
	protected LayoutElement handleSlideAreaLayoutElement;

    public override void Awake()
    {
		base.Awake ();
    }

	public override void Start ()
	{
		base.Start ();
	}

	public override void Update ()
	{
		base.Update ();

		if(updateSliderValues)
		{
			// Both derived values are refreshed before the comparisons below so they reflect this
			// frame.
			UpdateTransformedValue();
			UpdateNormalizedValue();

			if(sliderInitialized)
			{
				// If sliderValue matches transformedValue but not the setting, the setting is
				// newer, so normalizedValue is pushed to the slider; if sliderValue matches only
				// the setting, transformedValue is written to settings; if it matches neither, the
				// slider is re-synced from its own normalizedValue. When all three match, nothing
				// happens. Example: sliderValue 0.5, transformedValue 0.5, setting 0.8 takes the
				// first branch.
				if(sliderValue == transformedValue && sliderValue != GetSettingsValue())
				{
					UpdateSlider(normalizedValue);
				}
				else if(sliderValue != transformedValue && sliderValue == GetSettingsValue())
				{
					UpdateSettings(transformedValue);
				}
				else if(sliderValue != transformedValue && sliderValue != GetSettingsValue())
				{
					UpdateSlider(slider.normalizedValue);
				}
			}
		}
	}

	/// <summary>
	/// Recomputes normalizedValue first so the slider receives a current value.
	/// </summary>
	public virtual void UpdateSlider()
	{
		UpdateNormalizedValue();
		UpdateSlider(normalizedValue);
	}

	/// <summary>
	/// Empty hook; the parameter hides the normalizedValue field of the same name.
	/// </summary>
	public virtual void UpdateSlider(float normalizedValue)
	{

	}

	/// <summary>
	/// The base only logs the three values and notifies listeners; it writes no setting itself.
	/// </summary>
	public virtual void UpdateSettings(float transformedValue)
	{
		Debug.Log(this.gameObject.name + " - UpdateSettings sliderValue - " + sliderValue + " transformedValue - " + transformedValue + " GetSettingsValue() - " + GetSettingsValue());

		OnSliderChange();
	}

	public virtual void OnSliderChange()
	{
		int i;
		if (sliderChangeCallbackObjects.Length > 0)
		{
			for (i = 0; i < sliderChangeCallbackObjects.Length; i++)
			{
				// Each object gets a two-element array holding this slider and null;
				// DontRequireReceiver lets objects without an OnSliderChange method be skipped
				// silently.
				sliderChangeCallbackObjects[i].SendMessage("OnSliderChange", new GUIHierarchySlider[]{this, null}, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public virtual void SetSliderChangeCallbackObject(GameObject _sliderChangeCallbackObject)
	{
		// Concat plus ToArray builds a new array on every call.
		sliderChangeCallbackObjects = sliderChangeCallbackObjects.Concat(new GameObject[]{_sliderChangeCallbackObject}).ToArray();
	}

	public virtual void UpdateTransformedValue()
	{

	}

	public virtual void UpdateNormalizedValue()
	{

	}

	public virtual float GetSettingsValue()
	{
		return 0;
	}

	public override bool InitializationRequirementsMet()
	{
		// True only while the inherited initialized flag is still false.
		return !initialized;
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		// The children are registered after the base setup; the three images are also registered
		// as graphics.
		base.Initialize();

		AddHierarchyElement(sliderPadding);
		AddHierarchyElement(background);
		AddHierarchyElement(fillArea);
		AddHierarchyElement(fill);
		AddHierarchyElement(handleSlideAreaWrapper);
		AddHierarchyElement(handleSlideArea);
		AddHierarchyElement(handle);

		AddHierarchyGraphic(background);
		AddHierarchyGraphic(fill);
		AddHierarchyGraphic(handle);

		// Records the current direction so a later switch is noticed by GetSliderValue.
		wasRTL = manager.isRTL;

		UpdateSlider();
	}

	public virtual void SetSliderValue(float _sliderValue)
	{
		if(useRTLDirection && manager.isRTL)
		{
			// Example: a logical 0.3 in RTL mode is stored as 0.7.
			slider.value = 1 - _sliderValue;
		}
		else
		{
			slider.value = _sliderValue;
		}
	}

	/// <summary>
	/// The flip only happens when this method is called. Example: logical 0.3 was stored as 0.7 in
	/// RTL mode; after a switch to LTR, the value is flipped back to 0.3 and 0.3 is returned.
	/// </summary>
	public virtual float GetSliderValue()
	{
		if(manager.isRTL != wasRTL)
		{
			if(useRTLDirection)
			{
				slider.value = 1 - slider.value;
			}

			wasRTL = manager.isRTL;
		}

		if(useRTLDirection && manager.isRTL)
		{
			return 1 - slider.value;
		}
		else
		{
			return slider.value;
		}
	}

	/// <summary>
	/// Each child is created only if its field is null, but its layout is reapplied on every call.
	/// </summary>
	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		if(slider == null)
		{
			// An existing Slider component is reused before a new one is added.
			slider = gameObject.GetComponent<Slider>();

			if(slider == null)
			{
				slider = gameObject.AddComponent<Slider>();
			}
		}

		SetSliderValue(sliderValue);

		if(background == null)
		{
			background = manager.CreateGUIHierarchyImage("background", transform, sliderId);
		}

		background.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		if(fillArea == null)
		{
			fillArea = manager.CreateGUIHierarchyElement("fillArea", transform);
		}

		// The fill area stretches across the slider with a 5 unit inset on each side; the
		// sizeDelta of -10 equals the two insets combined.
		fillArea.rectTransform.anchoredPosition = new Vector2(0, 0);
		fillArea.rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
		fillArea.rectTransform.anchorMin = new Vector2(0, 0);
		fillArea.rectTransform.anchorMax = new Vector2(1, 1);
		fillArea.rectTransform.offsetMin = new Vector2(5, 0);
		fillArea.rectTransform.offsetMax = new Vector2(-5, 0);
		fillArea.rectTransform.pivot = new Vector2(0.5f, 0.5f);
		fillArea.rectTransform.sizeDelta = new Vector2(-10, 0);
		fillArea.rectTransform.localEulerAngles = Vector3.zero;
		fillArea.rectTransform.localScale = Vector3.one;

		if(fill == null)
		{
			fill = manager.CreateGUIHierarchyImage("fill", fillArea.transform, sliderId);
		}

		fill.rectTransform.anchoredPosition = new Vector2(0, 0);
		fill.rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
		fill.rectTransform.anchorMin = new Vector2(0, 0);
		fill.rectTransform.anchorMax = new Vector2(1, 1);
		// The fill extends 5 units past each side of the fill area, making it 10 wider and
		// cancelling the inset, so the fill lines up with the slider edges.
		fill.rectTransform.offsetMin = new Vector2(-5, 0);
		fill.rectTransform.offsetMax = new Vector2(5, 0);
		fill.rectTransform.pivot = new Vector2(0.5f, 0.5f);
		fill.rectTransform.sizeDelta = new Vector2(10, 0);
		fill.rectTransform.localEulerAngles = Vector3.zero;
		fill.rectTransform.localScale = Vector3.one;

		if(handleSlideAreaWrapper == null)
		{
			handleSlideAreaWrapper = manager.CreateGUIHierarchyElement("handleSlideAreaWrapper", transform);
		}

		// The wrapper stretches to the slider's full rect.
		handleSlideAreaWrapper.rectTransform.anchoredPosition = new Vector2(0, 0);
		handleSlideAreaWrapper.rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
		handleSlideAreaWrapper.rectTransform.anchorMin = new Vector2(0, 0);
		handleSlideAreaWrapper.rectTransform.anchorMax = new Vector2(1, 1);
		handleSlideAreaWrapper.rectTransform.pivot = new Vector2(0.5f, 0.5f);
		handleSlideAreaWrapper.rectTransform.sizeDelta = new Vector2(0, 0);
		handleSlideAreaWrapper.rectTransform.localEulerAngles = Vector3.zero;
		handleSlideAreaWrapper.rectTransform.localScale = Vector3.one;

		if(handleSlideArea == null)
		{
			handleSlideArea = manager.CreateGUIHierarchyElement("handleSlideArea", handleSlideAreaWrapper.transform);
		}

		// Flexible in both axes so the wrapper's horizontal layout group expands the slide area to
		// fill it.
		handleSlideArea.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		handleSlideArea.layoutElementSettings.flexibleWidth = 1;
		handleSlideArea.layoutElementSettings.flexibleHeight = 1;
		handleSlideArea.SetLayoutElement(handleSlideArea.layoutElementSettings);

		if(handle == null)
		{
			handle = manager.CreateGUIHierarchyImage("handle", handleSlideArea.transform, sliderThumbId);
		}

		handle.SetDynamicRectTransform(true);
		// The handle is anchored middle-left, and its width is taken from its image data.
		handle.rectTransformData = new GUIHierarchyElementRectTransformData(TextAnchor.MiddleLeft, TextAnchor.MiddleCenter, new Vector2(handle.imageData.GetWidth(), 0));
		handle.SetRectTransform();
		handle.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		handle.layoutElementSettings.minWidth = handle.imageData.GetWidth();
		handle.layoutElementSettings.minHeight = handle.imageData.GetHeight();
		handle.SetLayoutElement(handle.layoutElementSettings);
		handle.contentSizeFitter = handle.gameObject.AddComponent<ContentSizeFitter>();
		handle.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
		// Horizontal MinSize makes the handle width follow the minWidth set from its image.
		handle.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;

		// The Unity Slider then drives the fill rect and the handle position from its value.
		slider.fillRect = fill.rectTransform;
		slider.handleRect = handle.rectTransform;

		handleSlideAreaWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		handleSlideAreaWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		handleSlideAreaWrapper.layoutGroupSettings.childAlignmentMirror = true;
		// The padding is half the handle width on each side, floored, so the handle centre can
		// travel right up to the slider edges. Example: a handle 15 wide gives 7 on each side.
		handleSlideAreaWrapper.layoutGroupSettings.padding = new RectOffset(Mathf.FloorToInt(handle.layoutElementSettings.minWidth * 0.5f), Mathf.FloorToInt(handle.layoutElementSettings.minWidth * 0.5f), 0, 0);
		handleSlideAreaWrapper.layoutGroupSettings.paddingMirror = true;
		handleSlideAreaWrapper.layoutGroupSettings.childForceExpandWidth = true;
		handleSlideAreaWrapper.layoutGroupSettings.childForceExpandHeight = true;
		handleSlideAreaWrapper.SetHorizontalLayoutGroup(handleSlideAreaWrapper.layoutGroupSettings);

		// Example: size (85,16) gives preferredWidth 85 and a preferredHeight from the "GUI Tool
		// Bar Slider" image, not 16.
		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		if(size.x > 0)
		{
			layoutElementSettings.preferredWidth = size.x;
		}
		else
		{
			layoutElementSettings.flexibleWidth = 1;
		}
		if(size.y > 0)
		{
			layoutElementSettings.preferredHeight = manager.GetImageData("GUI Tool Bar Slider").GetHeight();
		}
		else
		{
			layoutElementSettings.flexibleHeight = 1;
		}
		SetLayoutElement(layoutElementSettings);

		sliderInitialized = true;
	}

	public virtual GUIHierarchyElement GetSliderPaddingElement()
	{
		// Created lazily under the slider's current parent, with the slider then reparented into
		// it; later calls return the same element. The slider's own layoutGroupSettings field is
		// overwritten to hold the wrapper's 4 unit side padding.
		if(sliderPadding == null)
		{
			sliderPadding = manager.CreateGUIHierarchyElement("sliderPadding", transform.parent);
			SetParent((RectTransform)sliderPadding.transform);

			layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			layoutGroupSettings.padding = new RectOffset(4, 4, 0, 0);
			layoutGroupSettings.paddingMirror = true;
			layoutGroupSettings.childForceExpandWidth = true;
			sliderPadding.SetHorizontalLayoutGroup(layoutGroupSettings);
		}

		return sliderPadding;
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite ();
	}

	public override void SetManager()
	{
		base.SetManager ();
	}

	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout ();
	}

	/// <summary>
	/// Reapplies the handle padding and minimum sizes from the current handle image, keeping them
	/// consistent with the values set during initialization.
	/// </summary>
	public override void UpdateAutoLayout()
	{
		base.UpdateAutoLayout ();

		if(handleSlideAreaWrapper != null)
		{
			if(handleSlideAreaWrapper.layoutGroupSettings != null)
			{
				handleSlideAreaWrapper.layoutGroupSettings.padding = new RectOffset(Mathf.FloorToInt(handle.imageData.GetWidth() * 0.5f), Mathf.FloorToInt(handle.imageData.GetWidth() * 0.5f), 0, 0);
				handleSlideAreaWrapper.SetHorizontalLayoutGroup(handleSlideAreaWrapper.layoutGroupSettings);
			}
		}

		if(handle != null)
		{
			if(handle.layoutElementSettings != null)
			{
				handle.layoutElementSettings.minWidth = handle.imageData.GetWidth();
				handle.layoutElementSettings.minHeight = handle.imageData.GetHeight();
				handle.SetLayoutElement(handle.layoutElementSettings);
			}
		}

		if(handleSlideArea != null)
		{
			if(handleSlideAreaLayoutElement == null)
			{
				handleSlideAreaLayoutElement = handleSlideArea.GetComponent<LayoutElement>();
			}

			if(handleSlideAreaLayoutElement != null)
			{
				// Disabling and then re-enabling the LayoutElement marks its layout dirty, so
				// Unity rebuilds the slide area.
				handleSlideAreaLayoutElement.enabled = false;
				handleSlideAreaLayoutElement.enabled = true;
			}
		}
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation ();
	}

	public virtual void OnMove ()
	{
		// Only logs; no movement handling is done here.
		Debug.Log("OnMove");
	}
}
