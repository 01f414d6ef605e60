/*
 * Slides an immediate-mode GUI bar down from the top of the screen and draws a title strip (exit
 * icon, optional bundle-history arrows, clickable title) beside a row of tool buttons and sliders
 * described by ToolButtonStruct. Show, Hide and Change only set start and target heights, reset
 * smoothTime and pick a barState. Update then eases currentPositionY toward the target and settles
 * the state, and OnGUI places barRect from that height each frame. The title is built from
 * language data and the current control button, then shortened in UpdateTitle to the width left
 * over after buttonsWidth, which OnGUI recomputes every pass. Nothing is drawn until Initialize
 * has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Debug = RenderSharp.Debug;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Service/ToolBar")]
public class kToolBar : kAsset {

	/// <summary>
	/// Multiplies deltaTime when advancing smoothTime; at 1.0 a transition takes about one second,
	/// since SmoothStep clamps once smoothTime reaches 1.
	/// </summary>
	public float speed = 1.0f;
	/// <summary>
	/// Chooses which parts GetDefaultTitleText joins into the title.
	/// </summary>
	public TitleShowElements showTitleElements;
	
	/// <summary>
	/// Drives the animation in Update and decides which of Show, Hide and Change are accepted.
	/// </summary>
	private ToolBarState barState;
	private GUITextData title = new GUITextData();
	
	/// <summary>
	/// Transition progress, reset to 0 by each Show, Hide and Change; values above 1 leave the bar
	/// at its target.
	/// </summary>
	private float smoothTime;
	
	// 2D
	private Rect barRect			= kConstants.NULLRECT;
	private Rect titleRect			= kConstants.NULLRECT;
	private Rect buttonsRect		= kConstants.NULLRECT;
	/// <summary>
	/// Starts at -1 so the first OnGUI pass loads the button styles before measuring.
	/// </summary>
	private float buttonsWidth		= -1;
	private GUIStyle toolbuttonStyle;
	private GUIStyle toolbuttonsStyle;
	private GUIStyle sliderStyle;

	/// <summary>
	/// Heights of the bar's bottom edge in pixels: 0 is fully hidden, the "Tool Bar" style's
	/// fixedHeight is fully shown.
	/// </summary>
	private float fromPositionY;
	private float toPositionY;
	private float currentPositionY;

	/// <summary>
	/// Copied from the live values only while not Closing or Changing, so a bar sliding out keeps
	/// the direction and skin it was opened with.
	/// </summary>
	private bool lastRTL			= false;
	private GUISkin lastSkin		= null;

	/// <summary>
	/// Button that received the left mouse-down; a mouse-up only counts as a click on this same
	/// button.
	/// </summary>
	private ToolButtonStruct clickedButton = null;
	/// <summary>
	/// Reset each OnGUI pass so at most one change event is raised per pass.
	/// </summary>
	private bool guiChangeHandled = false;

	private bool exitIconVisible = false;

	public virtual void Awake() {
		// Asks the render player for bundle history; the answer is expected to arrive through
		// SetBundleHistory.
		k.service.SendMessageToRenderPlayer("RequestForBundleHistory");

		if (SystemInfo.deviceModel.Contains("iPad")) {
			this.isIpad = true;
		}

		this.lastScreenOrientation = Screen.orientation;
		// The component stays disabled until Show enables it.
		SetEnabled(false);
		exitIconVisible = false;
		exitIconVisible = true;
	}

	public virtual void CalculateStatusBarHeight() {
		// Picks the status bar height from the exact screen width; for example 1242 gives 60, and
		// any width not listed, such as 750, gives 40.
		if (Screen.width == 1920 || Screen.width == 1080) {
			this.iOSStatusBarHeight = 52.173916f;
		} else if (Screen.width == 2208 || Screen.width == 1242) {
			this.iOSStatusBarHeight = 60f;
		} else {
			this.iOSStatusBarHeight = 40f;
		}
	}

	public virtual void SetExitIconVisible(bool _exitIconVisible) {
		exitIconVisible = _exitIconVisible;
	}

	private GUISkin skin;
	private GUIStyle exitButtonStyle;
	private GUIStyle barStyle;
	private ToolButtonStruct[] buttons;
	
	public virtual void Update() {


		// Only the three moving states animate; Opened and Closed leave the height untouched.
		if (barState == ToolBarState.Opening || barState == ToolBarState.Closing || barState == ToolBarState.Changing) {
		
			// calculate smoothTime
			smoothTime += Time.deltaTime * speed;

			// transition position
			currentPositionY = Mathf.Lerp(fromPositionY, toPositionY, Mathf.SmoothStep(0.0f, 1.0f, smoothTime));
		
			// Snaps to the target once within 0.01 px, or at once when OnGUI drawing is off,
			// because nothing would show the animation.
			if (Mathf.Abs(currentPositionY - toPositionY) < 0.010f || !k.service.UsingOnGUI()) {
				currentPositionY = toPositionY;
				switch (barState) {
				  case ToolBarState.Opening :
				  	barState = ToolBarState.Opened;
					kService.toolButtons.UpdateRects();
				  	break;
				  case ToolBarState.Closing :
				  	barState = ToolBarState.Closed;
					HideImmediate();
				  	break;
				  // Changing slides the bar out and then reopens it; barState must be Closed
				  // first, or Show would refuse to start.
				  case ToolBarState.Changing :
				  	barState = ToolBarState.Closed;
					StartCoroutine(Show());
				  	break;
				}
			}

			// update bar height
			barStyle = kService.skinManager.GetCurrentGUISkin().GetStyle("Tool Bar");
			// While opening, the target is re-read from the current skin each frame, so a skin
			// switch mid-slide aims at the new height.
			if (barState == ToolBarState.Opening && barStyle != null) {
				toPositionY = barStyle.fixedHeight;
			}

		}
	}


	public override void Initialize() {
		base.Initialize();
		// Makes Initialize run its setup only once, however often it is called.
		if (!this.initialized) {
			kService.toolButtons.Initialize();
			currentPositionY = 0;
			barState = ToolBarState.Closed;
			this.initialized = true;
		}
	}
			
	/// <summary>
	/// Coroutine that opens the bar; it is ignored while opening, opened or changing, and when no
	/// skin is available.
	/// </summary>
	public virtual IEnumerator Show() {
		
		currentSkin = k.skinManager.GetCurrentGUISkin();
		if (currentSkin && barState != ToolBarState.Opening && barState != ToolBarState.Opened && barState != ToolBarState.Changing) {
			
			// 2D
			barStyle = currentSkin.GetStyle("Tool Bar");
			
			// For example, with a fixedHeight of 40 the bar slides from 0 down to 40.
			fromPositionY	= 0;
			toPositionY		= barStyle.fixedHeight;
			currentPositionY = fromPositionY;
			
			smoothTime = 0;
			
			SetEnabled(true);

			// The short wait happens before barState becomes Opening, so the bar is enabled but
			// stays at height 0 meanwhile.
			if (k.service.UsingOnGUI()) {
				yield return new WaitForSeconds(0.2f);
			}

			// change the title if it is on automated
			if (kService.control.automated.changeTitle) {
				SetTitleText(GetDefaultTitleText(false), GetDefaultTitleText(true));
			}

			// update the title
			UpdateTitle();

			// start the bar
			barState = ToolBarState.Opening;



			// Raised as soon as the slide starts, not when the bar is fully open.
			kService.events.DoToolBarShow();
		}
	}
	
	/// <summary>
	/// Slides the bar up from wherever it currently is, so hiding halfway through opening reverses
	/// smoothly; the component is disabled later by Update through HideImmediate.
	/// </summary>
	public virtual void Hide() {
		currentSkin = kService.skinManager.GetCurrentGUISkin();
		if (enabled && currentSkin && barState != ToolBarState.Closing && barState != ToolBarState.Closed && barState != ToolBarState.Changing) {

			// smooth transition
			fromPositionY	= currentPositionY;
			toPositionY		= 0;
			smoothTime		= 0;

			barState 		= ToolBarState.Closing;
		}
	}
	
	/// <summary>
	/// Disables the component and raises the hide event without animating; it does not change
	/// barState or the heights itself.
	/// </summary>
	public virtual void HideImmediate() {
		SetEnabled(false);
		kService.events.DoToolBarHide();
	}

	
	/// <summary>
	/// Same as Hide, but ends in Changing so Update reopens the bar with a freshly built title;
	/// unlike Hide it does not require a skin.
	/// </summary>
	public virtual void Change() {
		if (enabled && barState != ToolBarState.Closing && barState != ToolBarState.Closed && barState != ToolBarState.Changing) {

			// smooth transition
			fromPositionY	= currentPositionY;
			toPositionY		= 0;
			smoothTime		= 0;

			barState 		= ToolBarState.Changing;
		}		
	}
	
	public virtual void SetTitleText(string _text, string _rawText) {

		// Only the raw text is stored; the text shown on screen is derived from it in UpdateTitle.
		k.guiTextDataManager.toolBar.title.SetNewText(_rawText);
		// Points title at the shared toolbar title data, so later changes made through that object
		// also show here.
		title = k.guiTextDataManager.toolBar.title;

		UpdateTitle();
		k.events.DoTitleChanged(_rawText);
	}
	
	public virtual string GetTitleText() {
		// Rebuilds the title from the defaults on every call, so each call also raises the
		// title-changed event.
		SetTitleText(GetDefaultTitleText(false), GetDefaultTitleText(true));
		return title.GetText();
	}

	public virtual string GetTitleRawText() {
		// Falls back to the display text when no raw text has been set.
		if (title.GetRawText() != "") {
			return title.GetRawText();
		} else {
			return title.GetText();
		}
	}

	public virtual Rect GetRect() {
		return barRect;
	}

	public virtual ToolBarState GetState() {
		return barState;
	}

	public virtual int GetVisibleHeight() {
		// Floors the height; for example 39.7 gives 39.
		return Mathf.FloorToInt(currentPositionY);
	}
	
	public virtual bool IsMouseOverBar() {
		// Input.mousePosition is measured from the bottom-left, while barRect is in GUI
		// coordinates measured from the top.
		return enabled && barRect.Contains(kUtils.ReverseY(Input.mousePosition));
	}

	public virtual bool IsTouchOverBar() {
		if (enabled && Input.touchCount > 0) {
			// Only the most recent touch is tested.
			return barRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount-1).position));
		}
		return false;
	}
	
	public virtual string GetDefaultTitleText(bool isRaw) {
		
		string text = "";
		// Also stores the parts in the titleText and buttonText fields as a side effect.
		titleText = (isRaw) ? GetCurrentTitleRawText() : GetCurrentTitleText();
		buttonText = (isRaw) ? GetCurrentButtonRawText() : GetCurrentButtonText();

		switch (showTitleElements) {
		case TitleShowElements.TitleOnly:
			text = titleText;
			break;
		case TitleShowElements.ButtonOnly:
			text = buttonText;
			break;
		// For example, title "Map" and button "Floor 2" give "Map - Floor 2"; RTL display text
		// gives "Floor 2 - Map", but raw text always keeps the title first.
		case TitleShowElements.TitleAndButton:
			if (isRaw || !kService.data.IsRightToLeft()) {
				text = titleText + " - " + buttonText;
			} else {
				text = buttonText + " - " + titleText;
			}
			break;
		}
		
		// Newlines are removed so the title stays on one line.
		text = kUtils.RemoveNewlines(text);
		return text;
	}
	
	public virtual void RefreshButtons() {
		// Does nothing until Initialize has run.
		if (initialized) {
			kService.toolButtons.UpdateRects();
			UpdateTitle();
		}
	}
	
	public virtual void SetBundleHistory(int _bundleHistoryLength, int _bundleHistoryId) {
		this.bundleHistoryLength = _bundleHistoryLength;
		this.bundleHistoryId = _bundleHistoryId;

		// History arrows appear only when there are at least two entries; for example, length 3
		// with id 0 greys out back and enables forward, because 0 < 2.
		this.hasBundleHistory = (_bundleHistoryLength > 1);
	}

	private GUIStyle titleStyle;
	private GUIStyle labelStyle;
	private GUIStyle iconStyle;
	private GUIStyle backButtonStyle;
	private GUIStyle backButtonInactiveStyle;
	private GUIStyle forwardButtonStyle;
	private GUIStyle forwardButtonInactiveStyle;
	private GUISkin currentSkin;
	private string titleText;
	private string buttonText;
	private float iOSStatusBarHeight;
	private bool isIpad;
	private float oldStatusBarValue;
	private ScreenOrientation lastScreenOrientation;
	private bool hasBundleHistory;
	private int bundleHistoryLength;
	private int bundleHistoryId;
    private string GetCurrentTitleText() {
		string title = "...";
		try {
			// Any failure, such as a missing "title" key, is logged and leaves the "..."
			// placeholder.
			title = kJson.JsonToString(kData.language.dbinit["title"]);
			// Turns the two literal characters backslash and n into a real newline.
			title = title.Replace("\\n", "\n");
			if (k.data.IsRightToLeft() ) {
				title = kConverter.TextToRTL(title);
			}
		} catch (Exception) {
			Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT_LANG);
		}
		return title;
	}
	
	private string GetCurrentTitleRawText() {
		string title = "...";
		try {
			// Same lookup as GetCurrentTitleText, but without RTL conversion.
			title = kJson.JsonToString(kData.language.dbinit["title"]);
			title = title.Replace("\\n", "\n");
		} catch (Exception) {
			Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT_LANG);
		}
		return title;
	}
	
	private string GetCurrentButtonText() {
		string buttonText = "...";
		// Without a current control button the placeholder "..." is returned.
		ControlButtonStruct currentButton = kService.controlButtons.GetCurrentButton();
		if (currentButton != null) {
			buttonText = currentButton.label.GetText();
		}
		return buttonText;
	}
	
	private string GetCurrentButtonRawText() {
		string buttonText = "...";
		ControlButtonStruct currentButton = kService.controlButtons.GetCurrentButton();
		if (currentButton != null) {
			buttonText = currentButton.label.GetRawText();
		}
		return buttonText;
	}
	
	private void UpdateTitle() {

		// Only matters for OnGUI drawing, since the result is used only by GUIDrawTitle.
		if (k.service.UsingOnGUI()) {

			currentSkin = kService.skinManager.GetCurrentGUISkin();

			if (currentSkin) {
				// A copy of the skin's style is stored, and GUIDrawTitle draws the title box with
				// it.
				titleStyle = new GUIStyle(currentSkin.GetStyle("Tool Bar Title"));
				labelStyle = currentSkin.GetStyle("Tool Bar Title Label");
				backButtonStyle = currentSkin.GetStyle("Tool Bar Button Back");
				backButtonInactiveStyle = currentSkin.GetStyle("Tool Bar Button Back Inactive");
				forwardButtonStyle = currentSkin.GetStyle("Tool Bar Button Forward");
				forwardButtonInactiveStyle = currentSkin.GetStyle("Tool Bar Button Forward Inactive");
				iconStyle = currentSkin.GetStyle("Tool Bar Title Icon");
				// The exit icon style replaces the normal icon only when the exit icon is visible
				// and the skin defines it.
				if (exitIconVisible && currentSkin.GetStyle("Tool Bar Title Icon Exit") != null) {
					iconStyle = currentSkin.GetStyle("Tool Bar Title Icon Exit");
				}

				var titleTextWidth = Mathf.FloorToInt(labelStyle.CalcSize(new GUIContent(k.data.IsRightToLeft() ? kConverter.TextToRTL(title.GetRawText()) : title.GetRawText())).x);
				// Despite its name, this is the width taken by the icon, padding and margins
				// around the title text.
				var availableTitleWidth = Mathf.FloorToInt(
					iconStyle.fixedWidth
				  + titleStyle.padding.left
				  + titleStyle.padding.right
				  + iconStyle.margin.left
				  + iconStyle.margin.right
				  + labelStyle.margin.left
				  + labelStyle.margin.right
				);
				// Width left for the title; for example, a 1024 px screen minus 80 px of icon and
				// padding minus 300 px of buttons, with no history, leaves 644.
				var availableMiddleWidth = Mathf.FloorToInt(
					Screen.width
				  - availableTitleWidth
				  - this.buttonsWidth
				  - (this.hasBundleHistory ? (backButtonStyle.fixedWidth + backButtonStyle.margin.horizontal + forwardButtonStyle.fixedWidth + forwardButtonStyle.margin.horizontal) : 0)
				);

				// A label measuring 700 px against 644 available is shortened to fit; otherwise
				// the full text is shown.
				if (titleTextWidth > availableMiddleWidth) {
					title.SetText(kUtils.EllipsizeString(k.data.IsRightToLeft() ? kConverter.TextToRTL(title.GetRawText()) : title.GetRawText(), availableMiddleWidth, labelStyle));
				} else {
					title.SetText(k.data.IsRightToLeft() ? kConverter.TextToRTL(title.GetRawText()) : title.GetRawText());
				}

			}
		}
	}
	

	
	public virtual void OnGUI() {

		if (initialized && k.service.UsingOnGUI()) {

			// Allows one change event in this pass.
			guiChangeHandled = false;

			bool isRTL = kService.data.IsRightToLeft();

			skin = kService.skinManager.GetCurrentGUISkin();
			
			// During Closing and Changing the remembered direction and skin are kept rather than
			// refreshed.
			if (barState != ToolBarState.Closing && barState != ToolBarState.Changing) {
				lastRTL = isRTL;
				lastSkin = skin;
			}
			
			// calculate buttons width
			if (GUI.skin != lastSkin || this.buttonsWidth == -1) {
				toolbuttonStyle = lastSkin.GetStyle("Tool Bar Button");
				sliderStyle = lastSkin.GetStyle("Tool Bar Slider");

				toolbuttonsStyle = new GUIStyle(lastSkin.GetStyle("Tool Bar Buttons"));

				// The skin's own exit style is edited here: its right margin is folded into its
				// width, with a negative overflow, so the clickable area runs to the screen edge.
				// For example, a right margin of 10 and top margin of 5 add 10 to the width and 10
				// to the height. Zeroing the margin stops the adjustment from being applied twice.
				exitButtonStyle = lastSkin.GetStyle("Tool Bar Title Icon Exit");
				if (exitButtonStyle != null && exitButtonStyle.margin.right != 0) {
					exitButtonStyle.fixedWidth += exitButtonStyle.margin.right;
					exitButtonStyle.fixedHeight += exitButtonStyle.margin.top * 2;
					exitButtonStyle.overflow.right = -exitButtonStyle.margin.right;
					exitButtonStyle.overflow.top = -exitButtonStyle.margin.top;
					exitButtonStyle.overflow.bottom = -exitButtonStyle.margin.top;
					exitButtonStyle.margin.right = 0;
					exitButtonStyle.margin.top = 0;
				}

				
			}
			
			// gui setup
			GUI.skin = lastSkin;
			GUI.depth = Mathf.FloorToInt(kConstants.GUI_DEPTH_TOOLBAR);

			barStyle = GUI.skin.GetStyle("Tool Bar");



			
			// While partly shown the rect starts above the screen; for example, a height of 40 at
			// currentPositionY 20 gives y = -20, with half the bar visible.
			barRect = new Rect(0, currentPositionY - barStyle.fixedHeight, Screen.width, barStyle.fixedHeight);
			
			// look for each button, search it's style and check its state
			buttons = kToolButtons.buttons;
			// This local shadows the field; it is compared with the field below.
			float buttonsWidth				= 0;
			for (int i=0; i < buttons.Length; i++) {
				if (buttons[i].visible) {
					// A slider counts both its slider width and its button width.
					if (buttons[i].type == ToolButtonType.Slider) {
						buttonsWidth			+= sliderStyle.fixedWidth + sliderStyle.margin.left + sliderStyle.margin.right;
					}
					buttonsWidth			+= toolbuttonStyle.fixedWidth + toolbuttonStyle.margin.left + toolbuttonStyle.margin.right;
				}
			}
			buttonsWidth					+= toolbuttonsStyle.padding.left + toolbuttonsStyle.padding.right;
			// The title is re-measured only when the space taken by the buttons changes.
			if (this.buttonsWidth != buttonsWidth) {
				this.buttonsWidth = buttonsWidth;
				UpdateTitle(); // recalculate title width
			}

			GUILayout.BeginArea(barRect, barStyle);
			GUILayout.BeginHorizontal();
			// In RTL the buttons are laid out first so the title sits on the right.
			if (lastRTL) {
				GUIDrawButtons(lastRTL, Event.current);
				GUIDrawTitle(lastRTL, Event.current);
			} else {
				GUIDrawTitle(lastRTL, Event.current);
				GUIDrawButtons(lastRTL, Event.current);
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();

			// touch bar blocker
			bool isTouching = (Input.touchCount > 0 || Input.GetButton("Fire1") || Input.GetButton("Fire2") || Input.GetButton("Fire3"));
			// Input events over the bar are consumed so GUI drawn later this frame does not also
			// react to them; Layout and Repaint events are left alone.
			if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint && barRect.Contains(Event.current.mousePosition) && isTouching) {
				Event.current.Use();
			}
		}
	}

    public virtual bool HasBundleHistory () {
		return this.hasBundleHistory;
	}

	/// <summary>
	/// Back is available at any position after the first entry.
	/// </summary>
	public virtual bool BundleHistoryBackAvailable () {
		return this.bundleHistoryId > 0;
	}

	public virtual bool BundleHistoryForwardAvailable () {
		return this.bundleHistoryId < this.bundleHistoryLength - 1;
	}

	/// <summary>
	/// Draws the exit icon, the history arrows and the title label, mirrored for RTL. Clicking the
	/// label sends the raw title to text-to-speech.
	/// </summary>
	private void GUIDrawTitle (bool isRTL, Event eventReference) {
		labelStyle = GUI.skin.GetStyle("Tool Bar Title Label");
		iconStyle = GUI.skin.GetStyle("Tool Bar Title Icon");
		if (exitIconVisible && GUI.skin.GetStyle("Tool Bar Title Icon Exit") != null) {
			iconStyle = GUI.skin.GetStyle("Tool Bar Title Icon Exit");
		}

		GUILayout.BeginVertical("", titleStyle);
		GUILayout.BeginHorizontal();

		// The label is capped at its measured width so it does not stretch, and the flexible space
		// absorbs the rest.
		int width = Mathf.FloorToInt(labelStyle.CalcSize(new GUIContent(title.GetText())).x);
		if (isRTL) {
			GUILayout.FlexibleSpace();
			if (GUILayout.Button(title.GetText(), labelStyle, GUILayout.MaxWidth(width))) {
				k.textToSpeech.GetSpeechByType(title.GetRawText(), "Title");
			}

			if (this.hasBundleHistory && k.service.HasRenderPlayer()) {
				if (GUILayout.Button("", BundleHistoryForwardAvailable() ? forwardButtonStyle : forwardButtonInactiveStyle)) {
					// History navigation is ignored until the scene has started.
					if (kGlobals.sceneStarted) {
						k.service.SendMessageToRenderPlayer("LoadNextBundle");
					}
				}
				if (GUILayout.Button("", BundleHistoryBackAvailable() ? this.backButtonStyle : this.backButtonInactiveStyle)) {
					if (kGlobals.sceneStarted) {
						k.service.SendMessageToRenderPlayer("LoadPreviousBundle");
					}
				}
			}

			if (GUILayout.Button("", iconStyle)) {
				// Clicks on the icon only act while the exit icon is shown.
				if (this.exitIconVisible) {
					k.service.SendMessageToRenderPlayer("ClearBundleUrlHistory");
					// The quit action is only changed when the service came from the 3D menu and
					// the current scene is not "3dmenu".
					if (kService.fromMenu3D && !kUtils.StringsEqual(k.data.GetSceneId(), "3dmenu")) {
						k.service.quitAction = ServiceQuitAction.QuitDialogeAndEvent;
					}
					StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.ToolBarExitButton));
				}
			}
		} else {
			if (GUILayout.Button("", iconStyle)) {
				if (this.exitIconVisible) {
					k.service.SendMessageToRenderPlayer("ClearBundleUrlHistory");
					if (kService.fromMenu3D && !kUtils.StringsEqual(k.data.GetSceneId(), "3dmenu")) {
						k.service.quitAction = ServiceQuitAction.QuitDialogeAndEvent;
					}
					StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.ToolBarExitButton));
				}
			}

			if (this.hasBundleHistory && k.service.HasRenderPlayer()) {
				if (GUILayout.Button("", (this.bundleHistoryId > 0) ? this.backButtonStyle : this.backButtonInactiveStyle)) {
					if (kGlobals.sceneStarted) {
						k.service.SendMessageToRenderPlayer("LoadPreviousBundle");
					}
				}
				if (GUILayout.Button("", (this.bundleHistoryId < this.bundleHistoryLength - 1) ? this.forwardButtonStyle : this.forwardButtonInactiveStyle)) {
					if (kGlobals.sceneStarted) {
						k.service.SendMessageToRenderPlayer("LoadNextBundle");
					}
				}
			}

			if (GUILayout.Button(title.GetText(), labelStyle, GUILayout.MaxWidth(width))) {
				k.textToSpeech.GetSpeechByType(title.GetRawText(), "Title");
			}
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();		
		
		// calculate title rect
		if (eventReference.type == EventType.Repaint) {
			titleRect = GUILayoutUtility.GetLastRect();
		}
	}
	
	/// <summary>
	/// Lays out the visible buttons inside the "Tool Bar Buttons" box, walking the array backwards
	/// for RTL so the order mirrors.
	/// </summary>
	private void GUIDrawButtons (bool isRTL, Event eventReference) {
		int i							= 0;
		
		GUILayout.BeginVertical("", toolbuttonsStyle);
		GUILayout.BeginHorizontal();
		
		if (isRTL) {
			// RTL right-to-left
			i = buttons.Length - 1;
			while (i >= 0) {
				GUIDrawButton(buttons[i], isRTL, eventReference);
				i--;
			}
		} else {
			// LTR left-to-right
			i = 0;
			while (i < buttons.Length) {
				GUIDrawButton(buttons[i], isRTL, eventReference);
				i++;
			}
		}

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		// calculate buttons rect
		if (eventReference.type == EventType.Repaint) {
			buttonsRect = GUILayoutUtility.GetLastRect();
		}
	}

	private Texture2D iconEnabled;
	private Texture2D iconDisabled;
	
	/// <summary>
	/// Draws one tool button and its optional slider, and turns a matching mouse down and up over
	/// its rect into a click event. Hidden buttons draw nothing and take no input.
	/// </summary>
	private void GUIDrawButton (ToolButtonStruct button, bool isRTL, Event eventReference) {
		if (button.visible) {
			try {
				if (isRTL) {
					// RTL right-to-left
					
					// draw slider?
					if (button.type == ToolButtonType.Slider) {
						// In RTL the slider comes before the box, and its ends are swapped so
						// larger values lie to the left.
						button.sliderValue = GUILayout.HorizontalSlider(
							button.sliderValue,
							button.sliderMax,
							button.sliderMin, 
							"Tool Bar Slider",
							"Tool Bar Slider Thumb"
						);
					}

					// icons
					iconEnabled = (button.iconEnabledRTL != null) ? button.iconEnabledRTL : button.iconEnabled;
					iconDisabled = (button.iconDisabledRTL != null) ? button.iconDisabledRTL : button.iconDisabled;
					
					// draw button
					GUILayout.Box(
						(button.GetState()) ? iconEnabled : iconDisabled,
						"Tool Bar Button"
					);
					
					// calculate button rect
					if (button.rect == kConstants.NULLRECT && eventReference.type == EventType.Repaint) {
						button.rect = GUILayoutUtility.GetLastRect();
					}
					
				} else {
					// LTR left-to-right
					
					// icons
					iconEnabled = button.iconEnabled;
					iconDisabled = button.iconDisabled;
					
					
					// draw button
					GUILayout.Box(
						(button.GetState()) ? iconEnabled : iconDisabled,
						"Tool Bar Button"
					);
					
					// calculate button rect
					if (button.rect == kConstants.NULLRECT && eventReference.type == EventType.Repaint) {
						button.rect = GUILayoutUtility.GetLastRect();
					}
					
					// draw slider?
					if (button.type == ToolButtonType.Slider) {
						button.sliderValue = GUILayout.HorizontalSlider(
							button.sliderValue,
							button.sliderMin,
							button.sliderMax,
							"Tool Bar Slider",
							"Tool Bar Slider Thumb"
						);
					}
				}
				
				// fire event on value change
				if (guiChangeHandled == false && GUI.changed) {
					k.events.DoToolButtonChange(button, button.sliderValue);
					guiChangeHandled = true;
				}
				
				// specific handles to react if the button was pressed
				if (button.rect != kConstants.NULLRECT) {
					// A click needs a left mouse-down inside the rect after the scene has started,
					// and then a left mouse-up inside the same rect; releasing outside it gives no
					// click.
					if(eventReference.type == EventType.MouseDown && 
					   eventReference.button == 0 &&
					   button.rect.Contains(eventReference.mousePosition) &&
					   kGlobals.sceneStarted) {
					   	// set as clicked button
						clickedButton = button;
						
					} else if(eventReference.type == EventType.MouseUp &&
					   eventReference.button == 0 &&
					   clickedButton == button &&
					   button.rect.Contains(eventReference.mousePosition)) {			
						// do standard click
						k.events.DoToolButtonClick(button);
						clickedButton = null;
					}
					
				} else {
					// Without a measured rect, any pending press is dropped.
					clickedButton = null;
				}
			} catch (Exception) {}
		}
	}
	
	/// <summary>
	/// Returns everything to the hidden, closed layout so the next Show starts from height 0.
	/// </summary>
	public virtual void OnDisable() {
		fromPositionY	= 0;
		toPositionY		= 0;
		currentPositionY = 0;
		smoothTime		= 0;
		lastRTL			= false;
		lastSkin		= null;
		
		barRect			= kConstants.NULLRECT;
		titleRect		= kConstants.NULLRECT;
		buttonsRect		= kConstants.NULLRECT;
		
		clickedButton 	= null;
		barState		= ToolBarState.Closed;
	}
	
	public virtual void OnScreenResize (object[] _params) {
		// Only a true value at index 3 triggers a refresh.
		bool _isNew = Convert.ToBoolean(_params[3]);
		if (_isNew) {
			RefreshButtons(); // force refresh
		}
	}

	public virtual void OnScreenOrientationChanged (object[] _params) {
		RefreshButtons(); // force refresh
	}
}

/// <summary>
/// A button id paired with a state value; hasBeenSet is left false by the constructor.
/// </summary>
[System.Serializable]
public class PendingButtonStateStruct {
    public string id;
    public bool state;
    public bool hasBeenSet;
    
    public PendingButtonStateStruct(string _id, bool _state) {        
        id		= _id;
        state	= _state;
    }
}

/// <summary>
/// A button id paired with a visibility value; hasBeenSet is left false by the constructor.
/// </summary>
[System.Serializable]
public class PendingButtonVisibilityStruct {
    public string id;
    public bool visibility;
    public bool hasBeenSet;
    
    public PendingButtonVisibilityStruct(string _id, bool _visibility) {        
        id			= _id;
        visibility	= _visibility;
    }
}

/// <summary>
/// Holds one tool button loaded from JSON: its type, order, visibility, state, slider range, drawn
/// rect and icons.
/// </summary>
[System.Serializable]
public class ToolButtonStruct {
	
	public string id					= "";
	public ToolButtonType type;
	public string hint					= "...";
	public int order					= 0;
	
	public bool visible					= false;
	public bool enabled					= true;
	public bool state					= false;
	/// <summary>
	/// SetState writes only this field; GetState does not report the new value until Update copies
	/// it into state.
	/// </summary>
	private bool desiredState			= false;
	
	public float sliderMin;
	public float sliderMax				= 1;
	public float sliderValue;
	
	public Rect rect					= kConstants.NULLRECT;
	
	public Texture2D iconDisabled;
	public Texture2D iconEnabled;
	public Texture2D iconDisabledRTL;
	public Texture2D iconEnabledRTL;
    
	public virtual void Update () {
		state = desiredState;
	}
	
	/// <summary>
	/// Needs "type", "order" and "visible"; sliders also need "sliderMin", "sliderMax" and
	/// "sliderValue". If a key is missing, the error is logged and the fields set before it are
	/// kept.
	/// </summary>
	public virtual void JsonToObject (string _id, JsonData jsonData) {
		if (jsonData != null) {
			try {
				id			= _id;
				type		= ButtonTypeToEnum(kJson.JsonToString(jsonData["type"]));
				order		= kJson.JsonToInt(jsonData["order"]);
				visible		= kJson.JsonToBoolean(jsonData["visible"]);
				
				// load sliders
				if (type == ToolButtonType.Slider) {
					sliderMin	= kJson.JsonToFloat(jsonData["sliderMin"]);
					sliderMax	= kJson.JsonToFloat(jsonData["sliderMax"]);
					sliderValue	= kJson.JsonToFloat(jsonData["sliderValue"]);
				}
				
				LoadIcons();

				if (kJson.JsonContainsKey(jsonData, "minVersion")) {
					string versionString = kJson.JsonToString(jsonData["minVersion"]);
					// When the app's version compares lower than minVersion, the button is
					// disabled, and SetVisible(true) then cannot show it.
					if (kService.self.GetVersionInfo().CompareTo(versionString) < 0) {
						enabled = false;
					}
				}

			} catch (Exception) {
				Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE);
			}
		}
	}
	
	public virtual void SetHint (string _hint) {
		if (kService.data.IsRightToLeft()) {
			_hint = kConverter.TextToRTL(_hint, this);
		}
		hint = _hint;
	}
	
	public virtual void SetVisible (bool _visible) {
		// For example, SetVisible(true) on a disabled button leaves it hidden.
		visible = _visible && enabled;
		
		ResetRect();
	}
	
	public virtual void SetState (bool _state) {
		desiredState = _state;
		
		ResetRect();
	}
	
	public virtual bool GetState() {
		return state;
	}
	
	public virtual void SetSliderValue (float _value) {
		// Calls on non-slider buttons are ignored.
		if (type == ToolButtonType.Slider) {
			sliderValue = _value;
		}
	}
	
	public virtual void ResetRect() {
		rect = kConstants.NULLRECT;
	}

	public virtual void ReloadIcons () {
		LoadIcons();
	}
	
	private ToolButtonType ButtonTypeToEnum (string typeString) {
		ToolButtonType type = ToolButtonType.Button;
		
		// The match ignores case and surrounding spaces, so " Slider " is a slider; unknown
		// strings become Button.
		if (typeString.Trim().ToLower() == "button") {
			type = ToolButtonType.Button;
		} else if (typeString.Trim().ToLower() == "slider") {
			type = ToolButtonType.Slider;
		}
		
		return type;
	}
	
	
	/// <summary>
	/// Icon names follow a prefix plus "GUI Tool Button Icon " plus id, with suffixes such as "
	/// Enabled RTL". For example, id "zoom" with prefix "Dark " loads "Dark GUI Tool Button Icon
	/// zoom Enabled". Icons that cannot be found are left null.
	/// </summary>
	private void LoadIcons () {
		try {
			string loadName 			= "";
			SkinStruct skin			= kSkinManager.skin;
			// Development skins load from the Resources folder, while other skins load through the
			// skin manager.
			if (kService.skinManager.developmentSkin) {
				loadName = "GUI Images/Tool Button Icons/" + kService.skinManager.developmentSkinPrefix + "GUI Tool Button Icon " + id;
				
				iconDisabled 		= (Texture2D)Resources.Load(loadName + " Disabled", typeof(Texture2D));
				iconEnabled 		= (Texture2D)Resources.Load(loadName + " Enabled", typeof(Texture2D));
				iconDisabledRTL 	= (Texture2D)Resources.Load(loadName + " Disabled RTL", typeof(Texture2D));
				iconEnabledRTL 		= (Texture2D)Resources.Load(loadName + " Enabled RTL", typeof(Texture2D));
				
			} else {
				loadName = skin.prefix + "GUI Tool Button Icon " + id;
				
				iconDisabled 		= k.skinManager.LoadAsset(loadName + " Disabled", typeof(Texture2D)) as Texture2D;
				iconEnabled 		= k.skinManager.LoadAsset(loadName + " Enabled", typeof(Texture2D)) as Texture2D;
				iconDisabledRTL 	= k.skinManager.LoadAsset(loadName + " Disabled RTL", typeof(Texture2D)) as Texture2D;
				iconEnabledRTL 		= k.skinManager.LoadAsset(loadName + " Enabled RTL", typeof(Texture2D)) as Texture2D;
			}
		} catch (Exception) {}
	}
}
