using UnityEngine;

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Base Classes/Player")]
public class kPlayer : kCustomWindow {

	public override void Awake() {
		base.Awake();
	}
	
	// Reset to default values.
	public virtual void Reset() {
		// Reset only scales by the skin size at the time it runs; SkinSizeMultiply rescales later
		// from origWidth and origHeight.
		width = Mathf.FloorToInt(400 * kGlobals.skinSize);
		height = Mathf.FloorToInt(45 * kGlobals.skinSize);
		draggable = false;
		horizontalAlign = HorizontalAlign.Center;
		verticalAlign = VerticalAlign.Bottom;
		horizontalOffset = Mathf.FloorToInt(5 * kGlobals.skinSize);
		verticalOffset = Mathf.FloorToInt(5 * kGlobals.skinSize);
	}
	
	// Update is called once per frame
	public override void Update() {
		// Toggling fixedHeight in the inspector re-runs SetSize so the height follows the skin's
		// "Player" style again.
		if (lastFixedHeight != fixedHeight) {
			SetSize(width, height);
			lastFixedHeight = fixedHeight;
		}
			
		// Counts only while the game is not paused (timeScale > 0), uptime is positive and no fade
		// is running, so the timer stops during fades and an uptime of 0 never hides the bar.
		if (Time.timeScale > 0 && uptime > 0 && (int) fadingState == 0) {
			if (state == PlayerState.Playing ||
				(state == PlayerState.Paused && hideWhenPaused)) {
				uptimeTimer += Time.deltaTime;
				// startTime and uptimeTimer are both set to 0 in ResetUptimeTimer, so this hides
				// once about `uptime` seconds of unpaused play have passed since the last reset.
				if (uptimeTimer - startTime >= uptime) {
					// Keeps the component enabled so a later touch can fade it back in;
					// HideAndDisable instead turns it off.
					HideAndKeepEnabled();
				}
			}
		}
		
		// Check if visible in a single tap.
		if (Input.touchCount == 1) {
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Began) {
				// With disableAfterHide set, touches never bring the bar back.
				if (!disableAfterHide) {
					ResetVisibility();
				}
			} 
		} 
		
		base.Update();
	}
	
	public override void Show() {
		ResetUptimeTimer();
		base.Show();
	}
	
	public virtual void HideAndDisable() {
		Hide(true, false);
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.HideAndDisable();
		}
	}
	
	public virtual void HideAndKeepEnabled() {
		Hide(false, false);
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.HideAndKeepEnabled();
		}
	}
	
	/// <summary>
	/// Puts the player back to Downloading with zero time and length; OnEnable calls this, so every
	/// re-enable starts from this state.
	/// </summary>
	public virtual void ResetPlayer() {
		ResetUptimeTimer();
		time = 0;
		lastTime = 0;
		length = 0;
		lastLength = 0;
		isGUIChanged = false;
		state = PlayerState.Downloading;
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.ResetPlayer();
		}
	}
	
	public override void SetSize(int newWidth, int newHeight) {
		if (fixedHeight) {	
			// If the skin or its "Player" style cannot be found, the exception is swallowed and
			// the height passed in is kept.
			try {	
				newHeight = Mathf.FloorToInt(kService.skinManager.GetCurrentGUISkin().GetStyle("Player").fixedHeight);
			} catch (System.Exception) {
			}
		}

		// Minimum size is 100 x 15 at skin size 1, scaled with the skin; at skinSize 2 a 150-wide
		// request becomes 200.
		if (newWidth < kConstants.PLAYER_MINIMUM_WIDTH * kGlobals.skinSize) {
			newWidth = Mathf.FloorToInt(kConstants.PLAYER_MINIMUM_WIDTH * kGlobals.skinSize);
		}
		
		if (newHeight < kConstants.PLAYER_MINIMUM_HEIGHT * kGlobals.skinSize) {
			newHeight = Mathf.FloorToInt(kConstants.PLAYER_MINIMUM_HEIGHT * kGlobals.skinSize);
		}
		
		width = newWidth;
		height = newHeight;
		
		// The rect is updated before KeepOnScreen and AlignToScreen so both work on the new size.
		UpdateWindowRect();
		KeepOnScreen();
		AlignToScreen();
	}
	
	// Set the player state.
	public virtual void Play() {
		SetState(PlayerState.Playing);
	}
	
	// Force sound to be playing.
	protected virtual void UnmuteSound() {
		if (kGlobals.volume == 0) {
			// Sets the volume to 0.25 only when it is exactly 0; any nonzero volume is left alone.
			k.control.SetVolume(0.25f);
		}
	}
	
	// Switch to paused.
	public virtual void Pause() {
		SetState(PlayerState.Paused);
	}
	
	// Rewind.
	public virtual void Rewind() {
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.Rewind();
		}
	}
	
	// Rewind and pause.
	public virtual void Stop() {
		// Pause comes first, so the state is Paused before Rewind is forwarded.
		Pause();
		Rewind();
	}
	
	// Return current player state.
	public virtual PlayerState GetState() {
		return state;
	}
	
	// Reset the uptime timer.
	public virtual void ResetUptimeTimer() {
		startTime = 0;
		uptimeTimer = 0;
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.ResetUptimeTimer();
		}
	}
	
	// Set the time of the player.
	public virtual void SetTime(float _time) {
		time = _time;
		lastTime = _time;
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.SetTime(_time);
		}
	}
	
	public virtual void SetUsingUserInput(bool _usingUserInput) {
		usingUserInput = _usingUserInput;
	}
	
	// Return the time of the player.
	public virtual float GetTime() {
		return time;
	}
	
	// Return the length of the media item.
	public virtual float GetLength() {
		return length;
	}
	
	// Return whether playing or not.
	public virtual bool IsPlaying() {
		return (state == PlayerState.Playing);
	}
	
	// Return whether paused or not.
	public virtual bool IsPaused() {
		return (state == PlayerState.Paused);
	}
	
	// Return whether downloading or not.
	public virtual bool IsDownloading() {
		return (state == PlayerState.Downloading);
	}
	
	// Return whether the players GUI has changed.
	public virtual bool IsGUIChanged() {
		return isGUIChanged;
	}
	
	// Return whether this player is fully opaque.
	public virtual bool IsOpaque() {
		return (currentAlpha >= 1);
	}
	
	// Reset the visibility.
	public virtual void ResetVisibility() {
		if (!IsOpaque()) {
			fadingState = GUIFadingState.FadingIn;
		}
		ResetUptimeTimer();
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.ResetVisibility();
		}
	}
	
	// Resize multiply.
	public override void SkinSizeMultiply() {
		height = Mathf.FloorToInt(origHeight * kGlobals.skinSize);
		width = Mathf.FloorToInt(origWidth * kGlobals.skinSize);
		SetSize(width, height);
	}
	
	// Set the player state.
	public virtual void SetState(PlayerState _state) {	
		state = _state;
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.SetState(_state);
		}
	}
	
	// Set the length of the media item.
	protected virtual void SetLength(float _length) {
		length = _length;
		lastLength = length;
		
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.SetLength(_length);
		}
	}
	
	// Get play/pause button style.
	protected virtual GUIStyle GetCurrentButtonStyle(bool isRTL) { 
		GUIStyle buttonStyle = GUIStyle.none;
		
		switch (state) {
		case PlayerState.Downloading:
			buttonStyle = GUI.skin.GetStyle("Player Button Download");
			break;
		case PlayerState.Paused:
			buttonStyle = GUI.skin.GetStyle("Player Button Play");
			break;
		case PlayerState.Playing:
			buttonStyle = GUI.skin.GetStyle("Player Button Pause");
			break;
		}
		
        return buttonStyle;
	}
	
	// Format the time as a string.
	protected virtual string FormatTime(float _time) {
		// Works in hundredths of a second: 125.4 s becomes 12540, giving 2 minutes and (12540 %
		// 6000) / 100 = 5 seconds, shown as "2:05".
		_time *= 100;
		int minutes = Mathf.FloorToInt(_time / 6000);
		int seconds = Mathf.FloorToInt((_time % 6000) / 100);
		return string.Format("{0:0}:{1:00}", minutes, seconds);
	}
	
	// Update window rect.
	protected override void UpdateWindowRect() {
		base.UpdateWindowRect();
		// The click area spans the full screen width at the bar's height, not only the window
		// itself.
		clickRect = new Rect(
			kScreen.rect.left,
			windowRect.y,
			kScreen.rect.width,
			windowRect.height
		);
	}
	
	// GUI.
	public virtual void OnGUI() { 
		if (initialized && k.service.UsingOnGUI()) {
			GUI.skin = kService.skinManager.GetCurrentGUISkin();
			GUI.depth = depth;
			 
			// Support alpha. 		
			tempColor = GUI.color;	
			tempColor.a = currentAlpha;
			GUI.color = tempColor;
		
			// Support dynamic scaling.
			GUIUtility.ScaleAroundPivot(Vector2.one * currentScale, pivotPoint);
		
			StickToScreen();
			
			// Create the GUI style for the player.
			GUIStyle st = GUI.skin.GetStyle("Player");
			// Copy of the style with fixedHeight 0, used when fixedHeight is off so the window
			// keeps its own height instead of the skin's.
			GUIStyle res = new GUIStyle(st);
			res.fixedHeight = 0;

			// Draw the actual player.
			windowRect = GUI.Window(internalId, windowRect, WindowFunc, "", fixedHeight? st : res);
			
			// During fade-out, a pointer over the bar brings it back unless disableAfterHide is
			// set.
			if (fadingState == GUIFadingState.FadingOut && !disableAfterHide && windowRect.Contains(Event.current.mousePosition)) {
				ResetVisibility();
			}
			
			KeepOnScreen();

			// Input events over the window are consumed so controls drawn later do not also react
			// to them; Repaint and Layout must pass through or drawing breaks.
			if ((Event.current.type != EventType.Repaint) && (Event.current.type != EventType.Layout) && 
				(windowRect.Contains(Event.current.mousePosition))) {
				Event.current.Use();
			}

			// Reset alpha.
			tempColor = GUI.color;
			// Alpha is reset to 1 so GUI drawn after this window is not faded too.
			tempColor.a = 1;
			GUI.color = tempColor;
		}
	}
	
	// Window function.
	protected virtual void WindowFunc(int windowID) { 
		bool isRTL = kService.data.IsRightToLeft();
		
		tempColor = GUI.color;
		tempColor.a = currentAlpha;
		GUI.color = tempColor;

		// Since they can move between Edit and Play mode we will check if they are draGgable everytime.
		if (isDragged && !IsMouseOverWindow()) {
			isDragged = false;
			kService.input.SetGUIDragging(false);
		}
		
		if (isDragged) {
			SetMoved(true);
		}
		
		GUILayout.BeginArea(new Rect(0, 0, windowRect.width, windowRect.height));
		
		// Draw window contents.
		GUIDrawContent(isRTL, Event.current);
		
		GUILayout.EndArea();
		
		// Since there is no title bar or any such decorations, we can drag the window around 
		// by its client area.  Do this last so that event handling in the client area has
		// priority over dragging.
		if (draggable && (Event.current.type != EventType.Repaint) && (Event.current.type != EventType.Layout)) {
			// Figure out the valid draggable area.
			Rect dragRect = new Rect(0, 0, windowRect.width, windowRect.height);
							
			// Drags only with exactly one touch; any other event clears isDragged each time.
			if (Input.touchCount == 1 && (Event.current.type == EventType.MouseDrag) && (dragRect.Contains(Event.current.mousePosition))) {
				isDragged = true;
			} else {
				isDragged = false;
			}
			kService.input.SetGUIDragging(isDragged);
			
			GUI.DragWindow(dragRect);
		}
	}
	
	// Draw the custom GUI.
	protected virtual void GUIDrawContent(bool isRTL, Event eventReference) {
		GUILayout.BeginHorizontal("", "Player Content");
		
		Content(isRTL, eventReference);

		GUILayout.EndHorizontal();
		
		// Read right after the content is drawn, so it shows whether any control in Content
		// changed on this pass.
		isGUIChanged = GUI.changed;
	}
	
	// GUI content.
	protected virtual void Content(bool isRTL, Event eventReference) { 
	}
	
	// Perform a simulated button click.
	public virtual void DoButtonClick() {
		if (guiHierarchyWindowPlayer != null) {
			guiHierarchyWindowPlayer.DoButtonClick();
		}
	}
	
	// When GameObject is enabled.
	public override void OnEnable() {
		base.OnEnable();
		ResetPlayer();
		
		if (k.drawTool != null) {
			// Marks a player as visible while enabled; OnDisable clears it again.
			k.drawTool.SetHasVisiblePlayer(true);
		}
	}
	
	// When GameObject is disabled.
	public override void OnDisable() {
		base.OnDisable();
		
		if (k.drawTool != null) {
			k.drawTool.SetHasVisiblePlayer(false);
		}
	}
	
	// When the skin has been changed.
	public virtual void OnSkinChanged() {
		SkinSizeMultiply();
	}
	
	public virtual void SetGUIHierarchyWindowPlayer(GUIHierarchyWindowPlayer _guiHierarchyWindowPlayer) {
		guiHierarchyWindowPlayer = _guiHierarchyWindowPlayer;
	}
	
	public bool fixedHeight = true;
	public bool showLabel = true; // Whether to show the label or not.
	public bool showButton = true; // Whether to show the button or not.
	public float uptime = 2; // The uptime in seconds.
	public bool hideWhenPaused = false;
	
	protected float length = 1; // The length of the media item.
	protected float lastLength = 1;
	
	// Gestures.
	protected Rect clickRect = kConstants.NULLRECT;
	
	// The current player state.
	protected PlayerState state;
	protected float currentTime = 0;
	
	// User specified uptime stuffs.
	protected float uptimeTimer = 0;
	protected float startTime = 0;
	
	protected bool isGUIChanged = false;
	
	// Temporary time and length holders.
	protected Rect contentRect = kConstants.NULLRECT;
	protected float time = 0;
	
	protected float lastTime = 0;
	
	protected bool lastFixedHeight = false;
	
	protected bool lastHideWhenPaused = false;
	
	protected PlayerState stateOnFocusLost = PlayerState.Paused;
	
	protected GUIHierarchyWindowPlayer guiHierarchyWindowPlayer;
	
	protected bool usingUserInput = false;
	
	private Color tempColor;
}
