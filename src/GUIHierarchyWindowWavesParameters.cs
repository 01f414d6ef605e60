/*
 * Builds and runs a control panel for a wave window: a play/pause button, four labelled sliders,
 * and a column of frequency-choice buttons. InitializeHierarchy creates any element not already
 * assigned and nests it under controlWrapper. Initialize then registers every element with the
 * base window and reads the starting slider values. Update does nothing until
 * InitializeCustomWindow has cast customWindow into windowWavesParameters. After that, each frame
 * it copies the paused state, slider visibility and values, and the selected frequency from the
 * window onto the controls. OnButtonClick writes the paused state and selected frequency back to
 * the window's control.
 */
using EasyAR;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// The serialized arrays may be filled in advance; the creation methods reuse any entry that is
/// already present and only build what is null or missing.
/// </summary>
internal class GUIHierarchyWindowWavesParameters :
	GUIHierarchyWindow
{
	/// <summary>
	/// Each entry is found by its id string. CreateSlider appends by building a new array, so the
	/// array reference changes whenever a slider is added.
	/// </summary>
	public GUIHierarchyWindowWavesParametersSliderData[] sliderDatas = new GUIHierarchyWindowWavesParametersSliderData[0];
	public GUIHierarchyElement controlWrapper;
	public GUIHierarchyElement playButtonWrapper;
	public GUIHierarchyButton buttonPlay;
	public GUIHierarchyElement frequencyButtonWrapper;
	/// <summary>
	/// A button's position in this array is the value OnButtonClick writes to
	/// audioFrequencySampleIndex, and UpdateButtons highlights by the same position.
	/// </summary>
	public GUIHierarchyButton[] frequencyButtons = new GUIHierarchyButton[0];
	/// <summary>
	/// CreateButtons adds a button only for label indices past the current button count, so a
	/// shorter label array never removes buttons.
	/// </summary>
	public GUITextData[] buttonLabels = new GUITextData[0];

	/// <summary>
	/// Assigned only in InitializeCustomWindow, by a cast that throws InvalidCastException if
	/// customWindow is another type.
	/// </summary>
	private WindowWavesParameters windowWavesParameters;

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

		if (windowWavesParameters != null)
		{
			if (buttonPlay != null && buttonPlay.icon != null)
			{
				// The icon shows Play while paused and Pause while running. The id check means the
				// image is reloaded once per state change rather than every frame.
				if (windowWavesParameters.control.paused == true)
				{
					if (buttonPlay.icon.id != "GUI Player Button Play")
					{
						buttonPlay.icon.id = "GUI Player Button Play";
						buttonPlay.icon.imageData = null;
						buttonPlay.icon.UpdateImageData();
					}
				}
				else
				{
					if (buttonPlay.icon.id != "GUI Player Button Pause")
					{
						buttonPlay.icon.id = "GUI Player Button Pause";
						buttonPlay.icon.imageData = null;
						buttonPlay.icon.UpdateImageData();
					}
				}
			}

			// Neither call checks windowWavesParameters for null, so both rely on the guard around
			// this block.
			UpdateSliderDatas();
			UpdateButtons();

			if (playButtonWrapper != null && windowWavesParameters.contentSetup != null)
			{
				// contentSetup is indexed by contentIndex with no bounds check. The wrapper is
				// toggled only when its state differs, which avoids a SetActive call every frame.
				if (windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].playButtonVisible == true)
				{
					if (playButtonWrapper.gameObject.activeSelf == false)
					{
						playButtonWrapper.gameObject.SetActive(true);
					}
				}
				else
				{
					if (playButtonWrapper.gameObject.activeSelf == true)
					{
						playButtonWrapper.gameObject.SetActive(false);
					}
				}
			}

			bool propagationSpeedVisible = windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].propagationSpeedVisible;
			bool frequencyVisible = windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].frequencyVisible;
			bool amplitudeVisible = windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].amplitudeVisible;
			bool waveLengthVisible = windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].waveLengthVisible;
		}
	}

	/// <summary>
	/// Pushes the window's current values into every slider entry. Initialize calls it last, after
	/// all elements are registered.
	/// </summary>
	public virtual void ReadValues()
	{
		for (int i = 0; i < sliderDatas.Length; i ++)
		{
			sliderDatas[i].ReadValues(windowWavesParameters, true);
		}
	}

	/// <summary>
	/// The selected button gets visibility 1 and every other button 0.5. For example, with four
	/// buttons and index 2, button 2 is at 1 and buttons 0, 1 and 3 are at 0.5. An index outside
	/// the array leaves all buttons at 0.5.
	/// </summary>
	public virtual void UpdateButtons()
	{
		for (int i = 0; i < frequencyButtons.Length; i ++)
		{
			if (windowWavesParameters.control.audioFrequencySampleIndex == i)
			{
				frequencyButtons[i].visibility = 1f;
			}
			else
			{
				frequencyButtons[i].visibility = 0.5f;
			}
		}
	}

	/// <summary>
	/// Per slider, it refreshes visibility and value, then hides the left/right label row only when
	/// both texts equal the empty string. A null text counts as non-empty and keeps the row shown.
	/// </summary>
	public virtual void UpdateSliderDatas()
	{
		for (int i = 0; i < sliderDatas.Length; i ++)
		{
			sliderDatas[i].UpdateVisibility(windowWavesParameters);
			sliderDatas[i].UpdateSliderValue(windowWavesParameters);

			if (sliderDatas[i].labelLeftGUITextData.GetText() == "" && sliderDatas[i].labelRightGUITextData.GetText() == "")
			{
				if (sliderDatas[i].leftRightLabelWrapper.gameObject.activeSelf == true)
				{
					sliderDatas[i].leftRightLabelWrapper.SetActive(false);
				}
			}
			else
			{
				if (sliderDatas[i].leftRightLabelWrapper.gameObject.activeSelf == false)
				{
					sliderDatas[i].leftRightLabelWrapper.SetActive(true);
				}
			}
		}

		if (frequencyButtonWrapper != null)
		{
			// The frequency buttons appear only when the current content setup shows both the
			// frequency and the waveLength sliders.
			if (windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].frequencyVisible == true && windowWavesParameters.contentSetup[windowWavesParameters.contentIndex].waveLengthVisible == true)
			{
				if (frequencyButtonWrapper.gameObject.activeSelf == false)
				{
					frequencyButtonWrapper.gameObject.SetActive(true);
				}
			}
			else
			{
				if (frequencyButtonWrapper.gameObject.activeSelf == true)
				{
					frequencyButtonWrapper.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Returns true only while the base flag initialized is false, so ReadyToInitialize turns false
	/// once initialization has run.
	/// </summary>
	public virtual bool InitializationRequirementsMet()
	{
		return !initialized;
	}

	public virtual bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	/// <summary>
	/// Registration follows the hierarchy order: the wrappers and play button first, then each
	/// slider's eight parts plus its slider, then the frequency buttons.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		AddHierarchyElement(controlWrapper);
		AddHierarchyElement(playButtonWrapper);
		AddHierarchyElement(buttonPlay);

		for (int i = 0; i < sliderDatas.Length; i ++)
		{
			AddHierarchyElement(sliderDatas[i].sliderWrapper);
			AddHierarchyElement(sliderDatas[i].labelWrapper);
			AddHierarchyElement(sliderDatas[i].label);
			AddHierarchyElement(sliderDatas[i].leftRightLabelWrapper);
			AddHierarchyElement(sliderDatas[i].leftRightLabelWrapperLeft);
			AddHierarchyElement(sliderDatas[i].labelLeft);
			AddHierarchyElement(sliderDatas[i].leftRightLabelWrapperRight);
			AddHierarchyElement(sliderDatas[i].labelRight);

			AddHierarchyElement(sliderDatas[i].slider);
		}

		AddHierarchyElement(frequencyButtonWrapper);

		for (int i = 0; i < frequencyButtons.Length; i ++)
		{
			AddHierarchyElement(frequencyButtons[i]);
		}

		ReadValues();
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
		windowWavesParameters = (WindowWavesParameters)customWindow;
	}

	/// <summary>
	/// Each element is reused if it is already assigned and created otherwise. Its layout settings
	/// are reapplied in both cases.
	/// </summary>
	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		if (controlWrapper == null)
		{
			controlWrapper = manager.CreateGUIHierarchyElement("controlWrapper", contentWrapper.transform);
		}

		controlWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		controlWrapper.layoutGroupSettings.childForceExpandWidth = true;
		controlWrapper.SetVerticalLayoutGroup(controlWrapper.layoutGroupSettings);

		// With vertical PreferredSize the wrapper's height follows its children, while its width
		// is left to the parent layout.
		controlWrapper.contentSizeFitter = controlWrapper.gameObject.AddComponent<ContentSizeFitter>();
		controlWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		controlWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		if (playButtonWrapper == null)
		{
			playButtonWrapper = manager.CreateGUIHierarchyElement("playButtonWrapper", controlWrapper.transform);
		}

		playButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		playButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		playButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
		playButtonWrapper.layoutGroupSettings.childForceExpandWidth = true;
		playButtonWrapper.SetHorizontalLayoutGroup(playButtonWrapper.layoutGroupSettings);

		playButtonWrapper.contentSizeFitter = playButtonWrapper.gameObject.AddComponent<ContentSizeFitter>();
		playButtonWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		playButtonWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		if (buttonPlay == null)
		{
			// Created with the Play icon id, which Update later swaps for Pause while the control
			// is running.
			buttonPlay = manager.CreateGUIHierarchyButton("buttonPlay", playButtonWrapper.transform, "GUI Button", "GUI Player Button Play");
		}

		buttonPlay.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		buttonPlay.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		buttonPlay.layoutGroupSettings.childAlignmentMirror = true;
		buttonPlay.SetHorizontalLayoutGroup(buttonPlay.layoutGroupSettings);
		// iconPadding and icon are configured only after this Initialize call.
		buttonPlay.Initialize();

		buttonPlay.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		buttonPlay.iconPadding.SetHorizontalLayoutGroup(buttonPlay.iconPadding.layoutGroupSettings);

		buttonPlay.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		buttonPlay.icon.layoutElementSettings.preferredWidth = 36;
		buttonPlay.icon.layoutElementSettings.preferredHeight = 36;
		buttonPlay.icon.SetLayoutElement(buttonPlay.icon.layoutElementSettings);

		// Clicks from this button are reported to this window's gameObject. There, OnButtonClick
		// compares the sender against buttonPlay.
		buttonPlay.SetClickCallbackObject(gameObject);

		// Creation order under controlWrapper sets the vertical order of the sliders. These ids
		// are the keys that SetSliderLabel matches against.
		CreateSlider("propagationSpeed");
		CreateSlider("frequency");
		CreateSlider("waveLength");
		CreateSlider("amplitude");

		// The wrapper is created after the sliders, so it sits below them in controlWrapper's
		// vertical layout.
		if (frequencyButtonWrapper == null)
		{
			frequencyButtonWrapper = manager.CreateGUIHierarchyElement("frequencyButtonWrapper", controlWrapper.transform);
		}

		frequencyButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		frequencyButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		frequencyButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
		frequencyButtonWrapper.layoutGroupSettings.spacing = 2;
		frequencyButtonWrapper.SetVerticalLayoutGroup(frequencyButtonWrapper.layoutGroupSettings);

		frequencyButtonWrapper.contentSizeFitter = frequencyButtonWrapper.gameObject.AddComponent<ContentSizeFitter>();
		frequencyButtonWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		frequencyButtonWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		CreateButtons();
	}

	/// <summary>
	/// It is a no-op when there are no labels, when there are already enough buttons, or when
	/// frequencyButtonWrapper is null. For example, with 2 buttons and 4 labels it creates
	/// frequencyButton2 and frequencyButton3 only.
	/// </summary>
	void CreateButtons()
	{
		if (buttonLabels.Length > 0 && frequencyButtons.Length < buttonLabels.Length)
		{
			if (frequencyButtonWrapper != null)
			{
				for (int i = 0; i < buttonLabels.Length; i ++)
				{
					if (frequencyButtons.Length <= i)
					{
						GUIHierarchyButton button = manager.CreateGUIHierarchyButton("frequencyButton" + i, frequencyButtonWrapper.transform, "GUI Button", "");
						button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						// The button is initialized with buttonPlay's layout settings, so
						// buttonPlay must already exist. It is then given its own settings: 4 px
						// of vertical padding and left-aligned children.
						button.SetHorizontalLayoutGroup(buttonPlay.layoutGroupSettings);
						button.Initialize();

						button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
						button.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 4);
						button.layoutGroupSettings.paddingMirror = true;
						button.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
						button.layoutGroupSettings.childAlignmentMirror = true;
						button.layoutGroupSettings.childForceExpandWidth = true;
						button.SetHorizontalLayoutGroup(button.layoutGroupSettings);
						button.SetClickCallbackObject(gameObject);

						// Each new label takes the label data at its own index and is registered
						// as a graphic of its button.
						button.label = manager.CreateGUIHierarchyLabel("frequencyButtonLabel" + i, button.transform, "Battle Title Label");
						button.label.Initialize();
						button.label.label = buttonLabels[i];
						button.AddHierarchyGraphic(button.label);

						frequencyButtons = frequencyButtons.Concat(new GUIHierarchyButton[] { button }).ToArray();
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces the label data on both the entry and its label element. The main label is always
	/// replaced, even with null; left and right are replaced only when non-null. It stops at the
	/// first matching entry whose label exists.
	/// </summary>
	public virtual void SetSliderLabel(string id, GUITextData _label, GUITextData _labelLeft, GUITextData _labelRight)
	{
		for (int i = 0; i < sliderDatas.Length; i ++)
		{
			if (id == sliderDatas[i].id)
			{
				if (sliderDatas[i].label != null)
				{
					sliderDatas[i].labelGUITextData = _label;
					sliderDatas[i].label.label = _label;

					if (_labelLeft != null)
					{
						sliderDatas[i].labelLeftGUITextData = _labelLeft;
						sliderDatas[i].labelLeft.label = _labelLeft;
					}

					if (_labelRight != null)
					{
						sliderDatas[i].labelRightGUITextData = _labelRight;
						sliderDatas[i].labelRight.label = _labelRight;
					}

					break;
				}
			}
		}
	}

	/// <summary>
	/// Stores the labels, creates any missing buttons, then relabels up to the shorter of the two
	/// arrays. For example, with 3 buttons and 2 labels, buttons 0 and 1 are relabelled and button
	/// 2 keeps its old label.
	/// </summary>
	public virtual void SetButtonLabels(GUITextData[] _labels)
	{
		buttonLabels = _labels;

		CreateButtons();

		for (int i = 0; i < buttonLabels.Length && i < frequencyButtons.Length; i ++)
		{
			frequencyButtons[i].label.label = buttonLabels[i];
		}
	}

	/// <summary>
	/// Null or empty text is ignored. The text is set inside the existing GUITextData object, so
	/// labelGUITextData changes too whenever the label still holds that same object.
	/// </summary>
	public virtual void SetSliderLabel(string id, string text)
	{
		if (text != null && text != "")
		{
			for (int i = 0; i < sliderDatas.Length; i ++)
			{
				if (id == sliderDatas[i].id)
				{
					if (sliderDatas[i].label != null)
					{
						sliderDatas[i].label.label.SetText(text);

						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Looks up the entry by id or appends a new one, then fills in any missing part. sliderWrapper
	/// holds the labelWrapper with its label, the left/right row, and the slider, in that order.
	/// Returns the entry.
	/// </summary>
	public GUIHierarchyWindowWavesParametersSliderData CreateSlider(string id)
	{
		GUIHierarchyWindowWavesParametersSliderData sliderData = null;

		for (int i = 0; i < sliderDatas.Length; i ++)
		{
			if (sliderDatas[i].id == id)
			{
				sliderData = sliderDatas[i];
				break;
			}
		}

		if (sliderData == null)
		{
			sliderData = new GUIHierarchyWindowWavesParametersSliderData();
			sliderData.id = id;

			sliderDatas = sliderDatas.Concat(new GUIHierarchyWindowWavesParametersSliderData[] { sliderData }).ToArray();
		}

		if (sliderData.sliderWrapper == null)
		{
			sliderData.sliderWrapper = manager.CreateGUIHierarchyElement(sliderData.id + "SliderWrapper", controlWrapper.transform);
		}

		sliderData.sliderWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		sliderData.sliderWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 8, 8);
		sliderData.sliderWrapper.layoutGroupSettings.paddingMirror = true;
		sliderData.sliderWrapper.layoutGroupSettings.childForceExpandWidth = true;
		sliderData.sliderWrapper.layoutGroupSettings.childForceExpandHeight = true;
		sliderData.sliderWrapper.SetVerticalLayoutGroup(sliderData.sliderWrapper.layoutGroupSettings);

		sliderData.sliderWrapper.contentSizeFitter = sliderData.sliderWrapper.gameObject.AddComponent<ContentSizeFitter>();
		sliderData.sliderWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		sliderData.sliderWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		if (sliderData.labelWrapper == null)
		{
			sliderData.labelWrapper = manager.CreateGUIHierarchyElement(sliderData.id + "LabelWrapper", sliderData.sliderWrapper.transform);
		}

		sliderData.labelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		sliderData.labelWrapper.layoutGroupSettings.childForceExpandWidth = true;
		sliderData.labelWrapper.layoutGroupSettings.childForceExpandHeight = true;
		sliderData.labelWrapper.SetVerticalLayoutGroup(sliderData.labelWrapper.layoutGroupSettings);

		sliderData.labelWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		sliderData.labelWrapper.layoutElementSettings.minHeight = 20;
		sliderData.labelWrapper.SetLayoutElement(sliderData.labelWrapper.layoutElementSettings);

		if (sliderData.label == null)
		{
			sliderData.label = manager.CreateGUIHierarchyLabel(sliderData.id + "Label", sliderData.labelWrapper.transform, "label");
			sliderData.label.Initialize();
			// Label data is assigned only when the label is newly created; a label that already
			// exists keeps its current data.
			sliderData.label.label = sliderData.labelGUITextData;
		}

		if (sliderData.leftRightLabelWrapper == null)
		{
			sliderData.leftRightLabelWrapper = manager.CreateGUIHierarchyElement(sliderData.id + "LeftRightLabelWrapper", sliderData.sliderWrapper.transform);
		}

		sliderData.leftRightLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		sliderData.leftRightLabelWrapper.SetHorizontalLayoutGroup(sliderData.leftRightLabelWrapper.layoutGroupSettings);

		sliderData.leftRightLabelWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		sliderData.leftRightLabelWrapper.layoutElementSettings.minHeight = 20;
		sliderData.leftRightLabelWrapper.SetLayoutElement(sliderData.leftRightLabelWrapper.layoutElementSettings);

		if (sliderData.leftRightLabelWrapperLeft == null)
		{
			sliderData.leftRightLabelWrapperLeft = manager.CreateGUIHierarchyElement(sliderData.id + "LeftRightLabelWrapperLeft", sliderData.leftRightLabelWrapper.transform);
		}

		sliderData.leftRightLabelWrapperLeft.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2());
		sliderData.leftRightLabelWrapperLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		sliderData.leftRightLabelWrapperLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
		sliderData.leftRightLabelWrapperLeft.layoutGroupSettings.childAlignmentMirror = true;
		sliderData.leftRightLabelWrapperLeft.SetHorizontalLayoutGroup(sliderData.leftRightLabelWrapperLeft.layoutGroupSettings);

		sliderData.leftRightLabelWrapperLeft.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// ignoreLayout makes the parent's horizontal layout group skip this wrapper, leaving its
		// placement to the CreateRectTransformData call above. The right wrapper is handled the
		// same way.
		sliderData.leftRightLabelWrapperLeft.layoutElementSettings.ignoreLayout = true;
		sliderData.leftRightLabelWrapperLeft.SetLayoutElement(sliderData.leftRightLabelWrapperLeft.layoutElementSettings);

		sliderData.leftRightLabelWrapperLeft.contentSizeFitter = sliderData.leftRightLabelWrapperLeft.gameObject.AddComponent<ContentSizeFitter>();
		sliderData.leftRightLabelWrapperLeft.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		sliderData.leftRightLabelWrapperLeft.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		if (sliderData.labelLeft == null)
		{
			sliderData.labelLeft = manager.CreateGUIHierarchyLabel(sliderData.id + "LabelLeft", sliderData.leftRightLabelWrapperLeft.transform, "label");
			sliderData.labelLeft.Initialize();
			sliderData.labelLeft.label = sliderData.labelLeftGUITextData;
		}

		sliderData.labelLeft.CreateRectTransformData(TextAnchor.UpperLeft, new Vector2());

		if (sliderData.leftRightLabelWrapperRight == null)
		{
			sliderData.leftRightLabelWrapperRight = manager.CreateGUIHierarchyElement(sliderData.id + "LeftRightLabelWrapperRight", sliderData.leftRightLabelWrapper.transform);
		}

		sliderData.leftRightLabelWrapperRight.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2());
		sliderData.leftRightLabelWrapperRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		sliderData.leftRightLabelWrapperRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
		sliderData.leftRightLabelWrapperRight.layoutGroupSettings.childAlignmentMirror = true;
		sliderData.leftRightLabelWrapperRight.SetHorizontalLayoutGroup(sliderData.leftRightLabelWrapperRight.layoutGroupSettings);

		sliderData.leftRightLabelWrapperRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		sliderData.leftRightLabelWrapperRight.layoutElementSettings.ignoreLayout = true;
		sliderData.leftRightLabelWrapperRight.SetLayoutElement(sliderData.leftRightLabelWrapperRight.layoutElementSettings);

		sliderData.leftRightLabelWrapperRight.contentSizeFitter = sliderData.leftRightLabelWrapperRight.gameObject.AddComponent<ContentSizeFitter>();
		sliderData.leftRightLabelWrapperRight.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		sliderData.leftRightLabelWrapperRight.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		if (sliderData.labelRight == null)
		{
			sliderData.labelRight = manager.CreateGUIHierarchyLabel(sliderData.id + "LabelRight", sliderData.leftRightLabelWrapperRight.transform, "label");
			sliderData.labelRight.Initialize();
			sliderData.labelRight.label = sliderData.labelRightGUITextData;
		}

		if (sliderData.slider == null)
		{
			sliderData.slider = manager.CreateGUIHierarchySlider(sliderData.id + "Slider", sliderData.sliderWrapper.transform, new Vector2(150, 25), 10);
		}

		sliderData.slider.sliderId = "GUI Horizontal ScrollBar";

		sliderData.slider.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		sliderData.slider.layoutElementSettings.preferredWidth = 171.7f;
		sliderData.slider.layoutElementSettings.preferredHeight = 20;
		sliderData.slider.SetLayoutElement(sliderData.slider.layoutElementSettings);

		// Initialize runs after sliderId and the layout element are set.
		sliderData.slider.Initialize();

		return sliderData;
	}

	/// <summary>
	/// The overrides from here through EndContentChange only forward to the base class.
	/// </summary>
	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	/// <summary>
	/// Stores the manager, then runs the base setup through the parameterless overload.
	/// </summary>
	public virtual void SetManager(GUIHierarchyManager _manager)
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

	/// <summary>
	/// _params[0] must be a PointerEventData and _params[1] the clicked button, or the casts throw.
	/// The Play button toggles paused, and a frequency button writes its own index. The next Update
	/// then shows the change.
	/// </summary>
	public virtual void OnButtonClick(object[] _params)
	{
		UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[0];

		GUIHierarchyButton guiHierarchyButton = (GUIHierarchyButton)_params[1];

		if (guiHierarchyButton == buttonPlay)
		{
			windowWavesParameters.control.paused = !windowWavesParameters.control.paused;
		}

		for (int i = 0; i < frequencyButtons.Length; i ++)
		{
			if (guiHierarchyButton == frequencyButtons[i])
			{
				windowWavesParameters.control.audioFrequencySampleIndex = i;
			}
		}
	}
}
