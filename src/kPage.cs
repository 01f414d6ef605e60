/*
 * Draws a page that slides in from the screen edge (the right edge, or the left for right-to-left
 * text) and handles touch scrolling and swipe-to-close. Show or ShowImmediate enable the component
 * and set the page state. Update moves currentPositionX from fromPositionX to toPositionX, and
 * when a close finishes it calls HideImmediate. OnGUI rebuilds pageRect from currentPositionX,
 * draws the header, the scroll view and the scroll bar, and measures their rects during Repaint.
 * Update waits for guiUpdated, which is set only after the first Repaint, and uses the measured
 * rects and scrollSize for touch scrolling. OnDisable resets all of this state so the next Show
 * starts from closed.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable()]
[AddComponentMenu("Teltatix Assets NG/Base Classes/Page")]
public class kPage : kGUIBase {

	/////////////////////////////
	// Public Variables
	/////////////////////////////
	public PageStyle style;
	/// <summary>
	/// Gap in pixels between current and desired scroll below which isScrolling is cleared.
	/// </summary>
	public float scrollThreshold = 5f;
	/// <summary>
	/// Lerp rate per second for touch scrolling; zero or less jumps straight to the target.
	/// </summary>
	public float scrollDamping = 5f;
	public float scrollSpeed = 1f;
	/// <summary>
	/// Multiplier on the slide timer; SmoothStep clamps at 1, so at speed 1 a slide lasts about one
	/// second.
	/// </summary>
	public float speed = 1f;

	/////////////////////////////
	// Protected/Private Variables
	/////////////////////////////
	// Strings
	protected string id = "";
	// Structs
	protected GUITextData title = new GUITextData();
	/// <summary>
	/// GUI-space rect of the page, rebuilt from currentPositionX; NULLRECT until the first layout
	/// and after OnDisable.
	/// </summary>
	protected Rect pageRect = kConstants.NULLRECT;
	protected Rect headerRect = kConstants.NULLRECT;
	/// <summary>
	/// Visible viewport of the scroll view, relative to the page area; measured only on Repaint.
	/// </summary>
	protected Rect contentScrollRect = kConstants.NULLRECT;
	/// <summary>
	/// Full height of the content; when it is taller than contentScrollRect the scroll bar appears.
	/// </summary>
	protected Rect contentEntireRect = kConstants.NULLRECT;
	// Vectors
	protected Vector2 scrollPosition = Vector2.zero;
	// Floats
	protected float fromPositionX, toPositionX, currentPositionX,
		currentScrollY, desiredScrollY,
		smoothTime,
		scrollSize;
	// Integers
	protected int defaultWidth = -1;
	// Methods
	protected PageState pageState;
	// Booleans
	protected bool scrollable = false, canScroll = false, canGesture = false, isScrolling,
		guiUpdated = false,
		isTouched = false, isMouseOverSlider = false;
	// GUIStyle
	protected GUIStyle pageStyle;
	private Color tempColor;
	
	/////////////////////////////
	// Public Methods
	/////////////////////////////

	public virtual void Awake(){}
	
	/// <summary>
	/// In OnGUI mode the page starts disabled; only Show or ShowImmediate enable it.
	/// </summary>
	public virtual void Start(){
		if (k.service.UsingOnGUI()) {
			this.SetEnabled(false);
		}
	}
	
	public virtual void Update(){
		// guiUpdated gates all work because the scroll rects and scrollSize are only valid after
		// OnGUI has run a Repaint.
		if(initialized && guiUpdated)
		{
			// Update old axes
			StoreOldAxes();
			
			// State management
			if(pageState == PageState.Opening || pageState == PageState.Closing)
			{
				// Example: at speed 1 and 60 fps, smoothTime grows by about 0.0167 per frame.
				smoothTime += (Time.deltaTime * speed);
				currentPositionX = Mathf.Lerp(fromPositionX, toPositionX, Mathf.SmoothStep(0f, 1f, smoothTime));
				// Once within 0.01 pixels the position snaps to the target and the state advances.
				if(Mathf.Abs(currentPositionX - toPositionX) < 0.01f)
				{
					currentPositionX = toPositionX;
					if(pageState == PageState.Opening)
					{
						pageState = PageState.Opened;
					}
					if(pageState == PageState.Closing)
					{
						pageState = PageState.Closed;
						// Disabling the component here also triggers OnDisable, which resets
						// position, rects and scroll.
						this.HideImmediate();
					}
				}
				// While opening, the target width is read again each frame, so a change in width
				// takes effect mid-slide.
				GUIStyle pageSTyle = GetPageStyle();
				if(pageState == PageState.Opening && pageSTyle != null)
				{
					toPositionX = GetPageFixedWidth();
				}
			}

			if(pageState == PageState.Opened)
			{
				// Gesture detection with OnGUI enabled.
				bool _IsRightToLeft = kService.data.IsRightToLeft();
				// Only one-finger touches drive swipes and scrolling; any other count clears
				// isTouched.
				if(Input.touchCount == 1)
				{			
					// IsPositionOverScroll offsets contentScrollRect by the page origin before the
					// test.
					if(IsPositionOverScroll(Input.GetTouch(0).position))
					{
						// Get current touch
						Touch _currentTouch = Input.touches[0];
						
						// Touch has started...
						if(_currentTouch.phase == TouchPhase.Began)
						{
							isTouched = true;
						}
						
						// Touch has moved...
						if(_currentTouch.phase == TouchPhase.Moved && isTouched)
						{
							// Fix for deltaTime being 0.!
							float _correctDeltaTime = Time.deltaTime / _currentTouch.deltaTime;
							// The ratio rescales the touch movement to this frame's duration; for
							// example, a 0.016 s frame with a 0.032 s touch delta halves the
							// movement. A zero, NaN or infinite ratio falls back to 1.
							if (_correctDeltaTime == 0 || Single.IsNaN(_correctDeltaTime) || Single.IsInfinity(_correctDeltaTime)) {
								_correctDeltaTime = 1;
							}
							Vector2 deltaThisFrame = _currentTouch.deltaPosition * _correctDeltaTime;

							// Gestures
							if(this.canGesture && pageState == PageState.Opened && Mathf.Abs(deltaThisFrame.y) < 10)
							{
								// Check horizontal displacement
								if(_IsRightToLeft) {
									// A swipe closes the page only when vertical movement is under
									// 10, canGesture is set and horizontal movement exceeds 50
									// pixels toward the page's own edge: leftward in right-to-left
									// mode, rightward otherwise.
									if(deltaThisFrame.x < -50)
									{
										this.Hide();
									}
								} else {
									if(deltaThisFrame.x > 50)
									{
										this.Hide();
									}
								}
							}

							// Scrolling only on vertical motion
							if (canScroll && scrollable) {
								// Touch y grows upward, so dragging a finger up raises the scroll
								// offset and shows lower content; clamping happens further down.
								desiredScrollY += deltaThisFrame.y;
								if (deltaThisFrame.y != 0) {
									isScrolling = true;
									// Any real vertical scroll hides the submenu if it is open.
									if (kService.submenu.enabled) {
										kService.submenu.Hide();
									}
								}
							}
						}
						
						// Touch has ended...
						if(_currentTouch.phase == TouchPhase.Ended)
						{
							isTouched = false;
						}
					}
					else
					{
						isTouched = false;
					}
				}
				else
				{
					isTouched = false;
				}
				// Update scroll values.
				if (canScroll && !(pageState == PageState.Closing || pageState == PageState.Closed) ) {
					// Within one pixel, the current value snaps to the ceiling of the target
					// instead of easing.
					if (Mathf.Abs(currentScrollY - desiredScrollY) < 1f) {
						currentScrollY = Mathf.Ceil(desiredScrollY);
					} else {
						// scrollSize is the overflow height computed in GUIDrawScrollBar.
						desiredScrollY = Mathf.Clamp(desiredScrollY, 0, scrollSize);
						if (scrollDamping > 0) {
							// Exponential approach: with damping 5 at 60 fps, each frame closes
							// about 8% of the remaining gap.
							currentScrollY = Mathf.Lerp(currentScrollY, desiredScrollY, Time.deltaTime * scrollDamping);
						} else {
							currentScrollY = desiredScrollY;
						}
					}
					// OnGUI passes scrollPosition to BeginScrollView on the next frame.
					scrollPosition.y = currentScrollY;

					// If currenScrollY already close to desired, set to desired and get out of scroll motion
					if (isScrolling && Mathf.Abs(currentScrollY - desiredScrollY) < scrollThreshold) {
						isScrolling = false;
					}
				}
			}

			// Update new axes
			this.StoreNewAxes();

		}
	}
	
	/// <summary>
	/// base.Initialize runs on every call; the page's own setup runs only once and leaves it closed
	/// at position 0.
	/// </summary>
	public override void Initialize(){
		base.Initialize();
		if(!initialized)
		{
			currentPositionX = 0f;
			pageState = PageState.Closed;
			if(title != null)
			{
				title.SetText(GetPageTitle());
			}
			initialized = true;
		}
	}

	/// <summary>
	/// Must run as a coroutine. It polls every 0.1 s until a running close finishes, then waits 0.2
	/// s and starts the slide, unless the page is already opening or opened or no skin is set.
	/// </summary>
	public virtual IEnumerator Show(){
		GUISkin skin = k.skinManager.GetCurrentGUISkin();
		while(pageState == PageState.Closing)
		{
			yield return new WaitForSeconds(0.1f);
		}
		if(skin && pageState != PageState.Opening && pageState != PageState.Opened)
		{
			yield return new WaitForSeconds(0.2f);
			GetPageStyle();
			// The slide starts from wherever the page currently sits.
			fromPositionX = currentPositionX;
			toPositionX = GetPageFixedWidth();
			smoothTime = 0f;
			UpdateRects();
			SetEnabled(true);
			pageState = PageState.Opening;
			if (k.service.UsingOnGUI()) {
				// In OnGUI mode this tells the control service the page is now shown.
				kService.control.SetPage(id, true, SenderType.Value);
			}
		}
	}
	
	/// <summary>
	/// Opens the page at full width with no slide; OnSkinChanged uses it to apply a new width.
	/// </summary>
	public virtual void ShowImmediate(){
		if(GetPageStyle() != null)
		{
			currentPositionX = GetPageFixedWidth();
			pageState = PageState.Opened;
			UpdateRects();
			SetEnabled(true);
			if (k.service.UsingOnGUI()) {
				k.control.SetPage(id, true, SenderType.Value);
			}
		}
	}

	/// <summary>
	/// Looks up the "Page Dark" or "Page Light" style in the current skin and caches it in
	/// pageStyle.
	/// </summary>
	public virtual GUIStyle GetPageStyle(){
		GUISkin curSkin = k.skinManager.GetCurrentGUISkin();
		pageStyle = curSkin.GetStyle(GetPageStylePrefix());
		return pageStyle;
	}

	/// <summary>
	/// A defaultWidth of -1 means the style's fixedWidth is used, floored; for example, 320.7 gives
	/// 320.
	/// </summary>
	public virtual int GetPageFixedWidth() {
		if (defaultWidth > -1) {
			return defaultWidth;
		} else {
			return Mathf.FloorToInt(this.GetPageStyle().fixedWidth);
		}
	}

	/// <summary>
	/// Starts only the slide-out; Update disables the page once the position reaches 0.
	/// </summary>
	public virtual void Hide(){
		if(this.enabled && !(pageState == PageState.Closing || pageState == PageState.Closed))
		{
			fromPositionX = currentPositionX;
			toPositionX = 0f;
			smoothTime = 0f;
			pageState = PageState.Closing;
		}
	}
	
	/// <summary>
	/// Also called by Update when a close animation ends, so the control and event notifications
	/// happen on both paths.
	/// </summary>
	public virtual void HideImmediate(){
		SetEnabled(false);
		kService.control.SetPage(id, false, SenderType.Value);
		kService.events.DoPageHide(this);
	}
	
	public virtual Rect GetRect(){
		return pageRect;
	}

	public virtual PageState GetState(){
		return pageState;
	}

	/// <summary>
	/// Right-to-left: the right edge x + width. Otherwise: the distance to the right screen edge;
	/// for example, screen 1024 with x 800 gives 224.
	/// </summary>
	public virtual float GetVisibleWidth(){
		return kService.data.IsRightToLeft() ? pageRect.width + pageRect.x : Screen.width - pageRect.x;
	}

	public virtual string GetId() {
		return id;
	}

	public virtual bool IsMouseOverPage() {
		// The mouse position goes through kUtils.ReverseY before the test against the GUI-space
		// pageRect.
		return this.enabled && pageRect.Contains(kUtils.ReverseY(Input.mousePosition));
	}

	public virtual bool IsTouchOverPage() {
		if (this.enabled && Input.touchCount > 0) {
			// Only the most recent touch is tested.
			return pageRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount-1).position));
		} else {
			return false;
		}
	}

	/// <summary>
	/// All three are reset together so that Update's easing does not pull the view back to an old
	/// offset.
	/// </summary>
	public virtual void ResetScrollPosition() {
		scrollPosition = Vector2.zero;
		currentScrollY = 0;
		desiredScrollY = 0;
	}

	/// <summary>
	/// Page width minus page padding, minus scroll bar width, padding and margins when the content
	/// overflows, minus content padding and 5. For example, 320 − (10+10) − (8+8) − 5 = 279.
	/// Returns 0 with no skin.
	/// </summary>
	public virtual int GetContentMaxWidth() {
		int result = 0;
		GUISkin curSkin = k.skinManager.GetCurrentGUISkin();
		if (curSkin) {
			string prefix = GetPageStylePrefix();
			GUIStyle pageStyle = GetPageStyle();
			GUIStyle scrollBarStyle = curSkin.GetStyle(prefix + " Scrollbar");
			GUIStyle contentStyle = curSkin.GetStyle(prefix + " Content");
			result = Mathf.FloorToInt(GetPageFixedWidth() - pageStyle.padding.left - pageStyle.padding.right
				- (contentEntireRect.height > contentScrollRect.height ? scrollBarStyle.fixedWidth + scrollBarStyle.padding.left + scrollBarStyle.padding.right + scrollBarStyle.margin.left + scrollBarStyle.margin.right : 0)
				- contentStyle.padding.left - contentStyle.padding.right - 5);
		}
		return result;
	}
	
	/////////////////////////////
	// Protected/Private Methods
	/////////////////////////////

	public virtual void UpdateRects() {
		// In right-to-left mode x = currentPositionX − width, so at 0 the page sits just off the
		// left edge. Otherwise x = Screen.width − currentPositionX, just off the right edge.
		GUISkin curSkin = kService.skinManager.GetCurrentGUISkin();
		if (curSkin) {
			GUIStyle pageStyle = this.GetPageStyle();
			this.pageRect = new Rect(
				kService.data.IsRightToLeft() ? 
					currentPositionX - GetPageFixedWidth() :
					Screen.width - currentPositionX,
				kScreen.rect.top,
				GetPageFixedWidth(),
				kScreen.rect.height
				);
		}
	}
	
	public virtual PageState GetPageState() {
		return pageState;
	}
	
	public virtual GUITextData GetPageTitleLabel() {
		title.SetText(GetPageTitle());
		return title;
	}
	
	/// <summary>
	/// Reads pages[id].title from the language service data; a missing key is caught and logged,
	/// leaving an empty string.
	/// </summary>
	protected virtual string GetPageTitle() {
		string result = "";
		if (kJson.JsonContainsKey(kData.language.service, "pages")) {
			try {
				result = kJson.JsonToString(kData.language.service["pages"][id]["title"]);
				if (kService.data.IsRightToLeft()) {
					result = kConverter.TextToRTL(result);
				}
			} catch (Exception) {
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG + " - pages/" + id + "/title");
			}
		}
		return result;
	}

	protected virtual bool IsPositionOverPage(Vector2 _position){
		return this.pageRect.Contains(kUtils.ReverseY(_position));
	}

	protected virtual bool IsPositionOverScroll(Vector2 _position){
		// contentScrollRect is measured inside the page area, so the page origin is added to get
		// screen GUI coordinates.
		Rect _checkScrollRect = new Rect(pageRect.x + contentScrollRect.x,
			pageRect.y + contentScrollRect.y,
			contentScrollRect.width,
			contentScrollRect.height);
		return _checkScrollRect.Contains(kUtils.ReverseY(_position));
	}

	protected virtual string GetPageStylePrefix(string styleName) {
		// Adds a part name, e.g. "Page Dark Header".
		return (style == PageStyle.Dark ? "Page Dark" : "Page Light") + " " + styleName;
	}
	protected virtual string GetPageStylePrefix() {
		return style == PageStyle.Dark ? "Page Dark" : "Page Light";
	}
	
	/////////////////////////////
	// OnGUI Methods
	/////////////////////////////

	public virtual void OnGUI() {
		if (initialized && k.service.UsingOnGUI()) {
			bool _IsRightToLeft = k.data.IsRightToLeft();
			// Top level stuff
			GUI.skin = k.skinManager.GetCurrentGUISkin();
			// Assumes that OnGUI passes skip calls with a null skin.
			GUI.depth = kConstants.GUI_DEPTH_PAGE;

			GUIStyle pageStyle = this.GetPageStyle();
			this.pageRect = new Rect(
				_IsRightToLeft ?
					currentPositionX - GetPageFixedWidth() :
					Screen.width - currentPositionX,
				kScreen.rect.top,
				GetPageFixedWidth(),
				kScreen.rect.height
				);
			GUILayout.BeginArea (pageRect, pageStyle);
			GUIDrawPage(_IsRightToLeft, Event.current);
			GUILayout.EndArea();
			// Clicks and other input over the page are consumed so GUI drawn below does not react
			// to them.
			if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint && pageRect.Contains(Event.current.mousePosition)) {
				Event.current.Use();
			}

			// The first Repaint has measured all rects; from now on Update may act.
			if (!guiUpdated && Event.current.type == EventType.Repaint) {
				guiUpdated = true;
			}

		}
	}

	protected virtual void GUIDrawPage(bool isRTL, Event eventReference) {
		try {
			GUILayout.BeginVertical();
				GUIDrawHeader(isRTL, eventReference);
				GUILayout.BeginHorizontal();
					// Until the first Repaint the body is drawn fully transparent, hiding the
					// layout that has not been measured yet; alpha is restored to 1 afterwards.
					if (!guiUpdated) {
						tempColor = GUI.color;
						tempColor.a = 0;
						GUI.color = tempColor;
					}
					// Right-to-left layouts put the scroll bar on the left.
					if (isRTL) {
						GUIDrawScrollBar(isRTL, eventReference);
						GUIDrawScrollView(isRTL, eventReference);
					} else {
						GUIDrawScrollView(isRTL, eventReference);
						GUIDrawScrollBar(isRTL, eventReference);
					}
					tempColor = GUI.color;
					tempColor.a = 1f;
					GUI.color = tempColor;
				GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			// If a control consumed the event, touch scrolling is switched off and both scroll
			// targets are synced to the scroll bar's value so that Update does not fight the drag.
			if (eventReference.type != EventType.Layout && eventReference.type != EventType.Repaint) {
				if (eventReference.type == EventType.Used) {
					canScroll = false;
				} else {
					canScroll = true;
				}
				if (eventReference.type == EventType.Used) {
					currentScrollY = scrollPosition.y;
					desiredScrollY = scrollPosition.y;
				}
			}
		} catch (Exception) {
		}
	}

	protected virtual void GUIDrawHeader(bool isRTL, Event eventReference) {
		GUILayout.BeginHorizontal(String.Empty, this.GetPageStylePrefix("Header"));
			Header(isRTL, eventReference);
		GUILayout.EndHorizontal();
		// GetLastRect gives real values only during Repaint, so rects are captured then.
		if (eventReference.type == EventType.Repaint) {
			headerRect = GUILayoutUtility.GetLastRect();
		}
	}

	protected virtual void GUIDrawScrollView(bool isRTL, Event eventReference) {
		// Both built-in bars are hidden; GUIDrawScrollBar draws the visible bar.
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUIStyle.none, GUIStyle.none, GUILayout.ExpandHeight(true));
			GUILayout.BeginVertical(String.Empty, GUI.skin.GetStyle(GetPageStylePrefix("Content")));
				Content(isRTL, eventReference);
			GUILayout.EndVertical();
			if (eventReference.type == EventType.Repaint) {
				contentEntireRect = GUILayoutUtility.GetLastRect();
			}
			// When content controls consume the event, swipe-to-close is turned off for that
			// touch.
			if (eventReference.type != EventType.Layout && eventReference.type != EventType.Repaint) {
				if (eventReference.type == EventType.Used) {
					canGesture = false;
				} else {
					canGesture = true;
				}
			}
		GUILayout.EndScrollView();
		if (eventReference.type == EventType.Repaint) {
			contentScrollRect = GUILayoutUtility.GetLastRect();
		}
	}

	protected virtual void GUIDrawScrollBar(bool isRTL, Event eventReference) {
		GetPageStyle();
		GUILayout.BeginVertical();
		// The bar ranges up to overflow + PAGE_SCROLLBAR_SIZE with a thumb of that size, so its
		// top stops at the overflow. For example, content 900 in a 600 viewport gives scrollSize
		// 300.
		if (contentEntireRect != kConstants.NULLRECT && contentScrollRect != kConstants.NULLRECT && contentEntireRect.height > contentScrollRect.height) {
			scrollPosition.y = GUILayout.VerticalScrollbar(scrollPosition.y, kConstants.PAGE_SCROLLBAR_SIZE, 0,
				contentEntireRect.height - (contentScrollRect.height) + kConstants.PAGE_SCROLLBAR_SIZE, GetPageStylePrefix("Scrollbar"), GUILayout.ExpandHeight(true));
			scrollable = true;
			scrollSize = contentEntireRect.height - contentScrollRect.height;
		} else {
			// Without overflow, touch scrolling is disabled as well.
			scrollable = false;
			canScroll = false;
		}
		GUILayout.EndVertical();
	}

	protected virtual void Header(bool isRTL, Event eventReference) {
		string prefix = GetPageStylePrefix();
		if (title != null) {
			if (isRTL) {
				// In right-to-left mode the close button comes first and the title last.
				if (GUILayout.Button(String.Empty, prefix + " Close Button")) {
					this.Hide();
				}
				GUILayout.FlexibleSpace();
				GUILayout.Label(title.GetText(), prefix + " Title");
			} else {
				GUILayout.Label (title.GetText (), prefix + " Title");
				GUILayout.FlexibleSpace ();
				if (GUILayout.Button(String.Empty, prefix + " Close Button")) {
					this.Hide();
				}
			}
		}
	}

	/// <summary>
	/// Override point for subclasses; it is drawn inside the scroll view.
	/// </summary>
	protected virtual void Content(bool isRTL, Event eventReference) {
	}

	/////////////////////////////
	// Listener Methods
	/////////////////////////////

	public virtual void OnDisable() {
		// Resetting the rects to NULLRECT and guiUpdated to false forces a fresh measure and a
		// transparent first frame the next time the page is enabled.
		this.pageState = PageState.Closed;
		this.ResetScrollPosition();
		this.scrollSize = 0;
		this.scrollable = false;
		this.canScroll = false;
		this.canGesture = false;
		this.isScrolling = false;
		this.isMouseOverSlider = false;
		this.guiUpdated = false;
		this.fromPositionX = this.toPositionX = this.currentPositionX = this.smoothTime = 0;
		this.pageRect = kConstants.NULLRECT;
		this.headerRect = kConstants.NULLRECT;
		this.contentScrollRect = kConstants.NULLRECT;
		this.contentEntireRect = kConstants.NULLRECT;
	}

	public virtual void OnLanguageChanged(object[] _params) {
		if (title != null) {
			title.SetText(GetPageTitle());
		}
	}

	public virtual void OnSkinChanged(object[] _params) {
		// If showing, reset to calculate fixed width correctly.
		if (pageState == PageState.Opening || pageState == PageState.Opened) {
			this.ShowImmediate();
		}
	}

	public virtual void OnClickedAnywhere(object[] _params) {
		// Only the "related" and "settings" pages close on a click that lands outside any GUI.
		if (id == "related" || id == "settings") {
			if (!k.input.IsMouseOverGUI()) {
				this.Hide();
			}
		}
	}
	
}
