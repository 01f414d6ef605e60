/*
 * Runs a media player's control bar as a Unity UI panel: a play button, time labels, a seek slider
 * and a transparent click blocker. Each Update reads the slider; if the user moved it, the
 * position is turned back into a time and sent to the linked kPlayer, otherwise the current time
 * is pushed into the slider. The kPlayer is taken from the custom window's GameObject and fed back
 * time, length, label text and state through SetTime, SetTimeString and SetState. The bar fades
 * out after the player's uptime passes while playing with the pointer outside, and fades in on
 * pointer enter, clicks and slider changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Linq;

[Serializable]
public class GUIHierarchyWindowPlayer : GUIHierarchyWindow, IDragHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
	// Hierarchy
	public GUIHierarchyElement horizontalWrapper;

	/// <summary>
	/// Shown or hidden each Update to match player.showButton.
	/// </summary>
	public GUIHierarchyElement playButtonWrapper;
	public GUIHierarchyButton playButton;

	/// <summary>
	/// Shown or hidden each Update to match player.showLabel.
	/// </summary>
	public GUIHierarchyElement timeLabelWrapper;
	public GUIHierarchyLabel timeLabelLength;
	public GUIHierarchyLabel timeLabelSlash;
	public GUIHierarchyLabel timeLabelTime;

	public GUIHierarchyElement sliderWrapper;
	
	public GUIHierarchySlider slider;

	// A clickerblocked behind the player to hide it after not interacting with the player to have a more focused video
	public GUIHierarchyButton clickBlock;
	// Public variables
	public float time;
	/// <summary>
	/// startTime and length map time onto the slider as (time - startTime) / length; with length 0
	/// and time equal to startTime this is NaN, which UpdateSlider and UpdateSettings skip.
	/// </summary>
	public float startTime;
	public float endTime;
	public float length;

	/// <summary>
	/// Chooses the play button icon in SetState.
	/// </summary>
	public PlayerState playerState;

	public kPlayer player;

	// Private variables
	private float fadeTimer;
	/// <summary>
	/// A fade runs from sourceVisibility to targetVisibility over fadeLength seconds, ending at
	/// fadeEndTime; fadeEndTime 0 means no fade is running.
	/// </summary>
	private float sourceVisibility;
	private float targetVisibility;
	private float fadeEndTime;
	private float fadeInterpolation;
	/// <summary>
	/// Result of UpdateFade, used by UpdateVisibility as an upper bound on the window's visibility.
	/// </summary>
	private float playerVisibility;

	private Color tempColor;
	
	/// <summary>
	/// Last texts written, so labels are only rewritten when the text changes.
	/// </summary>
	private string lastTimeString;
	private string lastLengthString;

	/// <summary>
	/// Starts true so the hide countdown in UpdateFade can run before the pointer ever enters.
	/// </summary>
	private bool pointerOut = true;
	
	/// <summary>
	/// Fade duration in seconds.
	/// </summary>
	private float fadeLength = 0.125f;

	/// <summary>
	/// Counter read by Update: set to 1 while the pointer is inside and decremented each frame
	/// outside, so the player keeps reporting user input while it is 0 or more, e.g. 1 then 0,
	/// turning false on the third frame at -1.
	/// </summary>
	private int setUsingUserInput = -1;

	// Public methods
	public override void Awake() {
		// Fixed panel: no alignment adjustment, no scrolling, no close button.
		base.Awake();
		
		adjustWindowAlignment = false;
		
		scrollableContent = false;
		
		closable = false;

		windowType = WindowType.Panel;

	}
	
	public override void Start() {
		base.Start();

	}
	
	/// <summary>
	/// Moves the slider to a time without seeking; UpdateSlider also stores the value in
	/// sliderValue so the next Update's comparison sees no user change, as long as the slider
	/// reports back the value it was given.
	/// </summary>
	public void SetSliderTime(float _time) {
		time = _time;
		
		UpdateNormalizedValue();
		
		UpdateSlider(slider.normalizedValue);
	}

	/// <summary>
	/// sliderValue holds the last value written by this class; if the slider now reads differently
	/// the user dragged it. Example: startTime 0, length 60, time 15 gives 0.25; a drag to 0.5
	/// differs, so the player seeks to 0.5 * 60 + 0 = 30 seconds.
	/// </summary>
	public override void Update() {
		base.Update();
		
		if (slider != null && slider.slider != null) {
			UpdateTransformedValue();
			UpdateNormalizedValue(); // normalized value is used for updating the slider
			if (slider.sliderValue != slider.transformedValue) {
				UpdateSettings(slider.transformedValue); // transformed value is used for updating the settings
			}
			else {
				UpdateSlider(slider.normalizedValue);
			}
		}
		
		UpdateClickBlock();
		
		UpdateFade();
		
		// The counter is read before it is updated for this frame.
		if (setUsingUserInput < 0) {
			player.SetUsingUserInput(false);
		}
		else {
			player.SetUsingUserInput(true);
		}

		if (pointerOut) {
			setUsingUserInput--;
		}
		else {
			setUsingUserInput = 1;
		}

		// SetActive is only called when the wrapper's state differs from the player's flag.
		if (player != null) {
			if (playButtonWrapper != null) {
				if (!player.showButton && playButtonWrapper.gameObject.activeSelf) {
					playButtonWrapper.gameObject.SetActive(false);
				}
				if (player.showButton && !playButtonWrapper.gameObject.activeSelf) {
					playButtonWrapper.gameObject.SetActive(true);
				}
			}
			
			if (timeLabelWrapper != null) {
				if (!player.showLabel && timeLabelWrapper.gameObject.activeSelf) {
					timeLabelWrapper.gameObject.SetActive(false);
				}
				if (player.showLabel && !timeLabelWrapper.gameObject.activeSelf) {
					timeLabelWrapper.gameObject.SetActive(true);
				}
			}
		}
	}
	
	public virtual void UpdateSlider() {
		if (slider != null && slider.slider != null) {
			UpdateNormalizedValue();
			UpdateSlider(slider.normalizedValue);
		}
	}
	
	/// <summary>
	/// Writes both the visible position and sliderValue, keeping them equal so Update does not
	/// treat the move as a seek.
	/// </summary>
	public virtual void UpdateSlider(float normalizedValue) {
		if (slider != null && slider.slider != null && !Single.IsNaN(normalizedValue)) {
			slider.SetSliderValue(normalizedValue);
			slider.sliderValue = normalizedValue;
		}
	}
	
	/// <summary>
	/// Records the new value first so the next frame compares equal, then converts it back to
	/// seconds as value * length + startTime.
	/// </summary>
	public virtual void UpdateSettings(float transformedValue) {
		if (slider != null && slider.slider != null && !Single.IsNaN(transformedValue)) {
			slider.sliderValue = transformedValue;
			 player.SetTime(transformedValue * length + startTime);
		}
	}
	
	public virtual void UpdateTransformedValue() {
		if (slider != null && slider.slider != null) {
			slider.transformedValue = slider.GetSliderValue();
		}
	}

	/// <summary>
	/// Same mapping as GetSettingsValue, stored on the slider for UpdateSlider.
	/// </summary>
	public virtual void UpdateNormalizedValue() {
		if (slider != null && slider.slider != null) {
			slider.normalizedValue = (time - startTime) / length;
		}
	}

	public virtual float GetSettingsValue() {
		return (time - startTime) / length;
	}
	
	public override void Show() {
		base.Show();
	}

	public override void Hide() {
		base.Hide();
	}

	public override void UpdateSprite() {
		base.UpdateSprite();
	}
	
	public override bool InitializationRequirementsMet() {
		// Initialization happens once, and only after manager is available, because building the
		// hierarchy depends on it.
		return !initialized && manager != null;
	}
	
	/// <summary>
	/// Needs both the base permission check and this class's once-only, manager-present rule.
	/// </summary>
	public override bool ReadyToInitialize() {
		return InitializationAllowed() && InitializationRequirementsMet();
	}
	
	/// <summary>
	/// Registers every child element, then SetState so the button icon matches playerState from the
	/// start.
	/// </summary>
	public override void Initialize() {
		base.Initialize();

		AddHierarchyElement(horizontalWrapper);
		AddHierarchyElement(playButtonWrapper);
		AddHierarchyElement(playButton);
		AddHierarchyElement(timeLabelWrapper);
		AddHierarchyElement(timeLabelLength);
		AddHierarchyElement(timeLabelSlash);
		AddHierarchyElement(timeLabelTime);
		AddHierarchyElement(sliderWrapper);
		AddHierarchyElement(slider);
		AddHierarchyElement(clickBlock);

		SetState();
	}

	/// <summary>
	/// Links both ways: this window keeps the kPlayer found on the custom window, and the player is
	/// given this window to report back to.
	/// </summary>
	public override void InitializeCustomWindow() {
		base.InitializeCustomWindow();
		if (customWindow != null) {
			player = customWindow.gameObject.GetComponent<kPlayer>();
			if (player != null) {
				player.SetGUIHierarchyWindowPlayer(this);
			}
		}
	}

	public override void GetElementImageSettings() {
		base.GetElementImageSettings();
		
		headerImageId = "GUI Submenu Top";
		bodyImageId = "GUI Submenu Body";
		footerImageId = "GUI Submenu Bottom";
	}

	public override void SetupContentWrapperPadding() {
		contentWrapperPadding = new RectOffset(0, 0, 0, 0);
	}

	public override void SetupCoreLayoutGroupSettings() {
		headerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		headerLayoutGroupSettings.padding = new RectOffset(5, 5, 7, 2);
		headerLayoutGroupSettings.fixPadding = new RectOffset(0, 4, 0, 0);
		headerLayoutGroupSettings.paddingMirror = true;
		
		bodyLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		bodyLayoutGroupSettings.padding = new RectOffset(5, 5, 0, 0);
		bodyLayoutGroupSettings.fixPadding = new RectOffset(0, 4, 0, 0);
		bodyLayoutGroupSettings.paddingMirror = true;
		
		footerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		footerLayoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
		footerLayoutGroupSettings.fixPadding = new RectOffset(0, 4, 0, 4);
		footerLayoutGroupSettings.paddingMirror = true;
	}
	
	/// <summary>
	/// Width and height are set before base.InitializeHierarchy so the base layout uses them; the
	/// header is then squeezed to 6 pixels. Each child is created only when its reference is null,
	/// but its layout settings are applied every time.
	/// </summary>
	public override void InitializeHierarchy() {
		width = 400;
		height = 40;
		
		base.InitializeHierarchy();
		header.layoutElementSettings = header.GetBaseLayoutElement();
		header.layoutElementSettings.minHeight = 6;
		header.layoutElementSettings.preferredHeight = 6;
		header.SetLayoutElement(header.layoutElementSettings);

		// One horizontal row holding the button, label and slider groups, centred and stretching
		// to full width.
		if (horizontalWrapper == null) {
			horizontalWrapper = manager.CreateGUIHierarchyElement("horizontalWrapper", contentWrapper.rectTransform);
		}
		horizontalWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		horizontalWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		horizontalWrapper.layoutGroupSettings.childAlignmentMirror = true;
		horizontalWrapper.SetHorizontalLayoutGroup(horizontalWrapper.layoutGroupSettings);
		horizontalWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		horizontalWrapper.layoutElementSettings.flexibleWidth = 1;
		horizontalWrapper.SetLayoutElement(horizontalWrapper.layoutElementSettings);
		
		// START PLAY BUTTON
		if (playButtonWrapper == null) {
			playButtonWrapper = manager.CreateGUIHierarchyElement("playButtonWrapper", horizontalWrapper.rectTransform);
		}
		playButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		playButtonWrapper.layoutGroupSettings.padding = new RectOffset(4, 0, 0, 0);
		playButtonWrapper.layoutGroupSettings.paddingMirror = true;
		playButtonWrapper.SetHorizontalLayoutGroup(playButtonWrapper.layoutGroupSettings);
		// Shrinks the wrapper to the button's preferred size in both directions.
		playButtonWrapper.contentSizeFitter = playButtonWrapper.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
		playButtonWrapper.contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
		playButtonWrapper.contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;

		if (playButton == null) {
			playButton = manager.CreateGUIHierarchyButton("playButton", playButtonWrapper.transform, "", "GUI Player Button Play");
		}
		// Clicks on the play button arrive in this object's OnButtonClick.
		playButton.SetClickCallbackObject(gameObject);
		playButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		playButton.SetHorizontalLayoutGroup(playButton.layoutGroupSettings);
		playButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		playButton.icon.layoutElementSettings.preferredWidth = 24;
		playButton.icon.layoutElementSettings.preferredHeight = 24;
		playButton.icon.SetLayoutElement(playButton.icon.layoutElementSettings);
		
		// START TIME LABEL
		if (timeLabelWrapper == null) {
			timeLabelWrapper = manager.CreateGUIHierarchyElement("timeLabelWrapper", horizontalWrapper.rectTransform);
		}
		timeLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		timeLabelWrapper.layoutGroupSettings.padding = new RectOffset(5, 10, 0, 0);
		timeLabelWrapper.layoutGroupSettings.paddingMirror = true;
		timeLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		timeLabelWrapper.SetHorizontalLayoutGroup(timeLabelWrapper.layoutGroupSettings);
		timeLabelWrapper.contentSizeFitter = timeLabelWrapper.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
		timeLabelWrapper.contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
		timeLabelWrapper.contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
		// Default texts are set only on creation; the leading space on the length label matches
		// the space SetTimeString adds.
		if (timeLabelTime == null) {
			timeLabelTime = manager.CreateGUIHierarchyLabel("timeLabelTime", timeLabelWrapper.transform, "Player Label Time");
			timeLabelTime.label.SetText ("0:00");
		}
		if (timeLabelSlash == null) {
			timeLabelSlash = manager.CreateGUIHierarchyLabel("timeLabelSlash", timeLabelWrapper.transform, "Player Label Slash");
			timeLabelSlash.label.SetText (" /");
		}
		if (timeLabelLength == null) {
			timeLabelLength = manager.CreateGUIHierarchyLabel("timeLabelLength", timeLabelWrapper.transform, "Player Label Length");
			timeLabelLength.label.SetText (" 0:00");
		}

		// START SLIDER

		if (sliderWrapper == null) {
			// flexibleWidth 1 lets the slider group take the width left over by the button and
			// labels.
			sliderWrapper = manager.CreateGUIHierarchyElement("sliderWrapper", horizontalWrapper.rectTransform);
		}
		sliderWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		sliderWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		sliderWrapper.layoutGroupSettings.childAlignmentMirror = true;
		sliderWrapper.layoutGroupSettings.padding = new RectOffset(10, 10, 0, 0);
		sliderWrapper.layoutGroupSettings.paddingMirror = true;
		sliderWrapper.layoutGroupSettings.childForceExpandWidth = true;
		sliderWrapper.SetHorizontalLayoutGroup(sliderWrapper.layoutGroupSettings);

		if (slider == null) {
			// The track starts 200 wide and as tall as the thumb image, with the thumb's width
			// passed as the last argument.
			slider = manager.CreateGUIHierarchySlider("slider", sliderWrapper.transform, new Vector2(200, manager.GetImageData("GUI Tool Bar Slider Thumb").GetHeight()), manager.GetImageData("GUI Tool Bar Slider Thumb").GetWidth());
		}
		// Changes arrive in OnSliderChange, which fades the bar in.
		slider.SetSliderChangeCallbackObject(gameObject);
		slider.Initialize();
		sliderWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		sliderWrapper.layoutElementSettings.preferredHeight = 22;
		sliderWrapper.layoutElementSettings.flexibleWidth = 1;
		sliderWrapper.SetLayoutElement(sliderWrapper.layoutElementSettings);
		sliderWrapper.contentSizeFitter = sliderWrapper.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
		sliderWrapper.contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
		sliderWrapper.contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;

		// SET CLICK BLOCK

		if (clickBlock == null) {
			// Invisible button (alpha 0, visibility 0) placed in the layout container and excluded
			// from layout, so it sits over the bar without moving other elements; it is also
			// appended to graphicExceptions.
			clickBlock = manager.CreateGUIHierarchyButton("clickBlock", layoutContainer.transform, "GUI Player Button Play");
			tempColor = clickBlock.image.color;
			tempColor.a = 0;
			clickBlock.image.color = tempColor;
			clickBlock.visibility = 0;
		}
		clickBlock.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		clickBlock.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		clickBlock.layoutElementSettings.ignoreLayout = true;
		clickBlock.SetLayoutElement(clickBlock.layoutElementSettings);
		clickBlock.SetClickCallbackObject(gameObject);

		graphicExceptions = graphicExceptions.Concat(new GUIHierarchyGraphic[] {
			clickBlock,
		}).ToArray<GUIHierarchyGraphic>();
	}

	/// <summary>
	/// The blocker is active whenever the bar is not fully visible, so while faded a click lands on
	/// it, reaches OnButtonClick and fades the bar back in.
	/// </summary>
	public virtual void UpdateClickBlock() {
		if (clickBlock != null) {
			if (visibility >= 1) {
				if (clickBlock.gameObject.activeSelf) {
					clickBlock.gameObject.SetActive(false);
				}
			}
			else {
				if (!clickBlock.gameObject.activeSelf) {
					clickBlock.gameObject.SetActive(true);
				}
			}
		}
	}

	public override void SetManager() {
		base.SetManager();
	}

	public override void SetupAutoLayout() {
		base.SetupAutoLayout();
	}

	public override void UpdateAutoLayout() {
		base.UpdateAutoLayout();
	}

	/// <summary>
	/// Adjusts the slider's preferred width by the gap between target and actual width, e.g. width
	/// 400 with an actual 420 lowers it by 20.
	/// </summary>
	public override void LateUpdateAutoLayout() {
		base.LateUpdateAutoLayout();
		if (rectTransform.rect.width != width) {
			slider.layoutElement.preferredWidth += width - rectTransform.rect.width;
		}
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation() {
		base.UpdateLayoutOrientation();
	}

	public override void UpdateAnimationStates() {
		base.UpdateAnimationStates();
	}

	public override void StartContentChange() {
		base.StartContentChange();
	}

	public override void DoContentChange() {
		base.DoContentChange();
	}

	public override void EndContentChange() {
		base.EndContentChange();
	}

	public override void UpdateHeight() {
	}

	public virtual void HideAndDisable() {
	}

	public virtual void HideAndKeepEnabled() {
	}
	
	public virtual void ResetVisibility() {
	}

	public virtual void ResetPlayer() {
	}

	public virtual void Rewind() {
	}

	public virtual void ResetUptimeTimer() {
	}
	
	public virtual void SetTime(float _time) {
		time = _time;
	}

	public virtual void SetTime(float _time, float _length, float _startTime, float _endTime) {
		time = _time;
		length = _length;
		startTime = _startTime;
		endTime = _endTime;
	}

	/// <summary>
	/// Each label is only rewritten when its text differs from the last one sent.
	/// </summary>
	public virtual void SetTimeString(string timeString, string lengthString) {
		if (timeLabelTime != null && timeString != lastTimeString) {
			timeLabelTime.label.SetText(timeString);
			lastTimeString = timeString;
		}
		if (timeLabelLength != null && lengthString != lastLengthString) {
			timeLabelLength.label.SetText(" " + lengthString);
			lastLengthString = lengthString;
		}
	}
	
	/// <summary>
	/// States without a case leave the current icon unchanged.
	/// </summary>
	public virtual void SetState() {
		if (playButton != null) {
			switch (playerState) {
				case PlayerState.Downloading:
					playButton.icon.SetImageData(manager.GetImageData("GUI Player Button Download"));
					break;
				case PlayerState.Paused:
					playButton.icon.SetImageData(manager.GetImageData("GUI Player Button Play"));
					break;
				case PlayerState.Playing:
					playButton.icon.SetImageData(manager.GetImageData("GUI Player Button Pause"));
					break;
			}
		}
	}

	public virtual void SetState(PlayerState _state) {
		playerState = _state;
		SetState();
	}
	
	public virtual void SetLength(float _length) {
	}

	public virtual void DoButtonClick() {
	}

	public virtual void OnSliderChange(object[] _params) {
		GUIHierarchySlider s = (GUIHierarchySlider)_params[0];
		FadeIn();
	}

	/// <summary>
	/// Outside the Opening animation the fade value caps visibility; while opening, the hide
	/// countdown is held at 0 so it starts once the window is open. Below half visibility the
	/// controls stop taking input.
	/// </summary>
	public override void UpdateVisibility() {
		if (windowAnimationState != GUIHierarchyWindowAnimationState.Opening) {
			visibility = Mathf.Min(visibility, playerVisibility);
		}
		else {
			fadeTimer = 0;
		}
		base.UpdateVisibility();
		if (visibility < 0.5f) {
			canvasGroup.interactable = false;
		}
		else {
			canvasGroup.interactable = true;
		}
	}

	/// <summary>
	/// Starts a fade from the current visibility toward 0.001 over fadeLength seconds.
	/// </summary>
	public virtual void FadeOut() {
		sourceVisibility = visibility;
		targetVisibility = 0.001f;
		fadeEndTime = Time.time + fadeLength;
	}

	/// <summary>
	/// While playing with the pointer outside, fadeTimer counts up and starts a fade-out once it
	/// passes player.uptime. The active fade is interpolated by time: with fadeLength 0.125 started
	/// at 10.0, fadeEndTime is 10.125 and at 10.0625 the interpolation is 0.5; at 1 or more it
	/// snaps to the target and clears fadeEndTime.
	/// </summary>
	public virtual void UpdateFade() {
		if ((pointerOut) && (player.IsPlaying())) {
			fadeTimer += Time.deltaTime;
			if (fadeTimer > player.uptime) {
				FadeOut();
				fadeTimer = 0;
			}
		}
		if (fadeEndTime - fadeLength > 0) {
			fadeInterpolation = 1 - (fadeEndTime - Time.time) / fadeLength;
			visibility = Mathf.Lerp(sourceVisibility, targetVisibility, fadeInterpolation);
			if (fadeInterpolation >= 1) {
				fadeEndTime = 0;
				visibility = targetVisibility;
			}
		}
		playerVisibility = visibility;
	}

	/// <summary>
	/// Also restarts the hide countdown, so each interaction gives a full uptime before hiding
	/// again.
	/// </summary>
	public virtual void FadeIn() {
		sourceVisibility = visibility;
		targetVisibility = 1;
		fadeEndTime = Time.time + fadeLength;
		ResetFadeTimer();
	}

	public virtual void ResetFadeTimer() {
		fadeTimer = 0;
	}

	// Event system methods
	public override void OnButtonClick(object[] _params) {
		base.OnButtonClick(_params);
		PointerEventData d = (PointerEventData)_params[0];
		if (((GUIHierarchyButton)_params[1]) == playButton) {
			player.DoButtonClick();
		}
		FadeIn();
	}

	public override void OnDrag(PointerEventData eventData) {
		base.OnDrag(eventData);
	}

	/// <summary>
	/// Stops the hide countdown from running and shows the bar.
	/// </summary>
	public override void OnPointerEnter(PointerEventData eventData) {
		pointerOut = false;
		FadeIn();
		base.OnPointerEnter(eventData);
	}

	/// <summary>
	/// Lets the hide countdown run again and starts the counter decrementing.
	/// </summary>
	public override void OnPointerExit(PointerEventData eventData) {
		pointerOut = true;
		base.OnPointerExit(eventData);
	}

	/// <summary>
	/// Counts a click as interaction, restarting the hide countdown.
	/// </summary>
	public override void OnPointerClick(PointerEventData eventData) {
		pointerOut = false;
		ResetFadeTimer();
		base.OnPointerClick(eventData);
	}
}
