/*
 * Draws a skinned IMGUI window made of a header, an optional footer and a content area, with all
 * styles looked up by windowType in the current skin. Each OnGUI first caches the header, content
 * and footer styles in fields, because WindowFunc and the draw methods read those fields.
 * WindowFunc then draws the header, the footer and the content in that order, and handles dragging
 * by the header last. The measured header, footer and title rects are kept in fields for reuse by
 * the sizing code and by the title hit test that Update uses to speak the title. Subclasses fill
 * the window by overriding Content and Footer.
 */
using UnityEngine;

/// <summary>
/// Holds the pair of styles used by a Custom icon; GetCurrentIconStyle picks one by reading
/// direction.
/// </summary>
[System.Serializable()]
public class CustomIconStyleStruct {
	public GUIStyle LeftToRight;
	public GUIStyle RightToLeft;
}

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Base Classes/Window")]
public class kWindow : kCustomWindow {
	
	// Get the current skins window.
	protected virtual GUIStyle GetCurrentWindowStyle() { 
		// The style starts as GUIStyle.none, so a missing skin or an unlisted window type yields
		// an empty style rather than null.
		GUIStyle windowStyle = GUIStyle.none;
		
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (skin) {
			switch (windowType) {
				case WindowType.Header:
					windowStyle = skin.GetStyle("Window With Header");
					break;
				case WindowType.HeaderAndFooter:
					windowStyle = skin.GetStyle("Window With Header And Footer");
					break;
				case WindowType.Quiz:
					windowStyle = skin.GetStyle("Window Quiz");
					break;
			}
		}
		
		return windowStyle;
	}
	
	// Get the current skins content.
	protected virtual GUIStyle GetCurrentContentStyle() {
		GUIStyle contentStyle = GUIStyle.none;
		
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (skin) {
			switch (windowType) {
				case WindowType.Header:
					contentStyle = skin.GetStyle("Window Content");
					break;
				case WindowType.HeaderAndFooter:
					contentStyle = skin.GetStyle("Window Content With Footer");
					break;
				case WindowType.Quiz:
					contentStyle = skin.GetStyle("Window Content Quiz");
					break;
			}
		}
		
		return contentStyle;
	}
	
	// Get the current skins footer.
	protected virtual GUIStyle GetCurrentFooterStyle() {
		// A Header window has no case below, so it gets GUIStyle.none and no footer space.
		GUIStyle footerStyle = GUIStyle.none;
		
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (skin) {
			switch (windowType) {
				case WindowType.HeaderAndFooter:
					footerStyle = skin.GetStyle("Window Footer");
					break;
				case WindowType.Quiz:
					footerStyle = skin.GetStyle("Window Footer Quiz");
					break;
			}
		}

		return footerStyle;
	}
	
	// Get the current skins icon.
	protected virtual GUIStyle GetCurrentIconStyle(bool isRTL) {
		GUIStyle iconStyle = GUIStyle.none;
		
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (skin) {
			switch (iconType) {
				case WindowIconType.Quiz:
					iconStyle = skin.GetStyle("Window Icon Quiz");
					break;
				case WindowIconType.OtherGame:
					iconStyle = skin.GetStyle("Window Icon OtherGame");
					break;
				case WindowIconType.TextGame:
					iconStyle = skin.GetStyle("Window Icon TextGame");
					break;
				case WindowIconType.Eye:
					iconStyle = skin.GetStyle("Window Icon Eye");
					break;
				case WindowIconType.Custom:
					// Custom icons come from the serialized customIconStyle, not the skin, but are
					// still returned only when a skin is present.
					iconStyle = isRTL ? customIconStyle.RightToLeft : customIconStyle.LeftToRight;
					break;
			}
		}
		
		return iconStyle;
	}
	
	// Resize to content size.
	protected virtual void ResizeToContentSize(int newContentWidth, int newContentHeight) {
		// Content size plus chrome gives the window size; with content padding 10 and 10, content
		// 300 wide becomes a window 320 wide.
		Vector2 sizeOffset = GetContentSizeOffset();
		int newWindowWidth = Mathf.FloorToInt(newContentWidth + sizeOffset.x);
		int newWindowHeight = Mathf.FloorToInt(newContentHeight + sizeOffset.y);
		
		// SetSize runs only on an actual change, so calling this every frame with the same size
		// does no relayout.
		if (width != newWindowWidth || height != newWindowHeight) {
			SetSize(newWindowWidth, newWindowHeight);
		}
	}
	
	protected virtual Vector2 GetContentSizeOffset() {
		Vector2 offset = Vector2.zero;
		
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (skin) {
			GUIStyle localHeaderStyle = skin.GetStyle("Window Header");
			GUIStyle localContentStyle = GetCurrentContentStyle();
			offset.x =  localContentStyle.padding.left + localContentStyle.padding.right;
			
			switch (windowType) {
				case WindowType.HeaderAndFooter:
					// This also overwrites the shared footerStyle field.
					footerStyle = skin.GetStyle("Window Footer");
					// Footer and header heights come from footerRect and headerRect as last
					// measured while drawing, so the offset is only meaningful once the window has
					// been drawn.
					offset.y = footerRect.height + footerStyle.padding.top + footerStyle.padding.bottom;
					break;
				case WindowType.Quiz:
					footerStyle = skin.GetStyle("Window Footer Quiz");
					offset.y = footerRect.height + footerStyle.padding.top + footerStyle.padding.bottom;
					break;
			}
			
			// For a Header window with header height 30, header padding 5 and 5, and content
			// padding 8 and 8, offset.y = 30 + 10 + 16 = 56.
			offset.y += headerRect.height + localHeaderStyle.padding.top + localHeaderStyle.padding.bottom;
			offset.y += localContentStyle.padding.top + localContentStyle.padding.bottom;
		}
		
		return offset;
	}
	
	// Reposition and background swapping should happen outside OnGUI according to the Unity API.
	// Because they might not function in OnGUI.
	public override void Update() {
		base.Update();
		
		if (kGlobals.windowsVisible) {
			// Speak the title when clicked on.
			if (!titleClicked && Input.GetButtonDown("Fire1") && IsMouseOverTitle()) {
				titleClicked = true;
			}
			
			// A release anywhere clears the flag.
			if (titleClicked && Input.GetButtonUp("Fire1")) {
				if (IsMouseOverTitle()) {
					// An empty raw title falls back to the displayed title, which then stays
					// stored as the raw title.
					if (kUtils.StringEmpty(rawTitle)) {
						rawTitle = title;
					}
					k.textToSpeech.GetSpeechByType(rawTitle, "WindowTitle");
				}
				titleClicked = false;
			}
			
			// Dragging the window cancels a pending title click.
			if (titleClicked && isDragged) {
				titleClicked = false;
			}
		}
	}
	
	public virtual bool IsMouseOverTitle() {
		Rect windowPosition = this.windowRect;
		Rect titlePosition = this.titleRect;
		
		// headerStyle is null until the first OnGUI, so no hover is reported before the window is
		// drawn.
		if (headerStyle != null) {
			// titleRect is relative to the header area, so the window origin and the header's left
			// padding are added to place it on screen.
			Rect newPosition = new Rect(windowPosition.x + titlePosition.x + headerStyle.padding.left, windowPosition.y + titlePosition.y, titlePosition.width, titlePosition.height);
			return (enabled && newPosition.Contains(kUtils.ReverseY(Input.mousePosition)));
		}
		
		return false;
	}
	
	public virtual void OnGUI() {
		if (initialized && kGlobals.windowsVisible && k.service.UsingOnGUI()) {
			GUI.skin = kService.skinManager.GetCurrentGUISkin();
			GUI.depth = depth;
				
			// Support alpha. 		
			tempColor = GUI.color;	
			tempColor.a = currentAlpha;
			GUI.color = tempColor;
		
			// Support dynamic scaling.
			GUIUtility.ScaleAroundPivot(Vector2.one * currentScale, pivotPoint);
		
			StickToScreen();

			// These fields must be set before GUI.Window, because the window function and the draw
			// methods read them.
			headerStyle = GUI.skin.GetStyle("Window Header");
			contentStyle = GetCurrentContentStyle();
			footerStyle = GetCurrentFooterStyle();
			
			// Draw the actual window.
			windowRect = GUI.Window(internalId, windowRect, WindowFunc, "", GetCurrentWindowStyle());

			// The window is clamped after GUI.Window, because a drag may have moved it off screen.
			KeepOnScreen();

			// Input events inside the window are consumed so GUI drawn underneath does not react
			// to the same click.
			if ((Event.current.type != EventType.Repaint) && (Event.current.type != EventType.Layout) &&
				(windowRect.Contains(Event.current.mousePosition))) {
				Event.current.Use();
			}
			
			// Reset alpha.
			tempColor = GUI.color;
			// Alpha is restored to 1 so later GUI drawing is not faded by this window.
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
		
		// Draw header.
		GUIDrawHeader(isRTL, Event.current);
		
		// The footer is drawn before the content because GUIDrawContent sizes the content from
		// footerRect.y, which GUIDrawFooter sets.
		if (windowType == WindowType.HeaderAndFooter || windowType == WindowType.Quiz) {
			GUIDrawFooter(isRTL, Event.current);
		}

		// Draw window contents.
		GUIDrawContent(isRTL, Event.current);
		
		// Since there is no title bar or any such decorations, we can drag the window around 
		// by its client area.  Do this last so that event handling in the client area has
		// priority over dragging.
		if (draggable && (Event.current.type != EventType.Repaint) && (Event.current.type != EventType.Layout)) {
			// Figure out the valid draggable area.
			Rect dragRect = new Rect(0, 0, windowRect.width, headerStyle.fixedHeight); // Just the header.
							
			// A drag starts only with exactly one touch and a MouseDrag event inside the header
			// strip.
			if (Input.touchCount == 1 && (Event.current.type == EventType.MouseDrag) && (dragRect.Contains(Event.current.mousePosition))) {
				isDragged = true;
			} else {
				isDragged = false;
			}
			kService.input.SetGUIDragging(isDragged);
			
			GUI.DragWindow(dragRect);
		}
	}
	
	// Draw the custom window header.
	protected virtual void GUIDrawHeader(bool isRTL, Event eventReference) {	
		// A window 400 wide with header padding 10, 10, 5, 5 and fixedHeight 40 gives Rect(10, 5,
		// 380, 30).
		headerRect = new Rect(headerStyle.padding.left, headerStyle.padding.top, 
			windowRect.width - headerStyle.padding.left - headerStyle.padding.right, 
			headerStyle.fixedHeight - headerStyle.padding.top - headerStyle.padding.bottom);
		
		GUILayout.BeginArea(headerRect);
		
		// User header function.
		Header(new Rect(0, 0, headerRect.width, headerRect.height), isRTL, eventReference);
			
		GUILayout.EndArea();
	}
	
	// Draw the custom window contents.
	protected virtual void GUIDrawContent(bool isRTL, Event eventReference) {
		// Without a footer, a window 300 tall with header fixedHeight 40 and content padding 8 and
		// 8 gets a content height of 300 - 40 - 16 = 244.
		contentRect = new Rect(contentStyle.padding.left, headerRect.height + contentStyle.padding.top, 
			windowRect.width - contentStyle.padding.left - contentStyle.padding.right, 
			(windowType == WindowType.HeaderAndFooter || windowType == WindowType.Quiz) 
				? footerRect.y - headerRect.height - contentStyle.padding.top - contentStyle.padding.bottom
				: windowRect.height - headerStyle.fixedHeight - contentStyle.padding.top - contentStyle.padding.bottom);
		
		GUILayout.BeginArea(contentRect);

		// User content function.
		Content(new Rect(0, 0, contentRect.width, contentRect.height), isRTL, eventReference);

		GUILayout.EndArea();	
	}
	
	// Draw the custom window footer.
	protected virtual void GUIDrawFooter(bool isRTL, Event eventReference) {	
		// For a window 300 tall with footer fixedHeight 50 and padding top 6, bottom 4: y = 300 -
		// 4 - 50 + 6 = 252 and height = 44.
		footerRect = new Rect(footerStyle.padding.left, 
			windowRect.height - footerStyle.padding.bottom - footerStyle.fixedHeight + footerStyle.padding.top, 
			windowRect.width - footerStyle.padding.left - footerStyle.padding.right, 
			footerStyle.fixedHeight - footerStyle.padding.top);
		
		GUILayout.BeginArea(footerRect);
		
		// User footer function.
		Footer(new Rect(0, 0, footerRect.width, footerRect.height), isRTL, eventReference);
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Computes the narrowest window that fits the title, icon and close button, and stores it in
	/// minimumHeaderWidth.
	/// </summary>
	protected virtual void UpdateMinimumHeaderWidth(Rect rect, bool isRTL, Event eventReference) {
		minimumHeaderWidth = 0;
		
		float iconWidth = 0;
		float closeWidth = 0;
		
		GUIStyle localIconStyle = GetCurrentIconStyle(isRTL);
		GUIStyle localCloseStyle = GUI.skin.GetStyle("Window Close Button");

		if (closable) { 
			closeWidth = localCloseStyle.fixedWidth + localCloseStyle.margin.left + localCloseStyle.margin.right;
		}
		
		if (iconType != WindowIconType.None) {
			iconWidth = localIconStyle.fixedWidth + localIconStyle.margin.left + localIconStyle.margin.right;
		}
		
		GUIStyle localTitleStyle = GUI.skin.GetStyle("Window Title Label");
		Vector2 titleSize = localTitleStyle.CalcSize(new GUIContent(title));
		minimumHeaderWidth += titleSize.x;
		
		if (iconType == WindowIconType.None) {
			// A title margin is counted only on a side with no icon or close button, and the sides
			// swap in right-to-left layout.
			minimumHeaderWidth += isRTL ? localTitleStyle.margin.right : localTitleStyle.margin.left;
		}
		
		if (!closable) {
			minimumHeaderWidth += isRTL ? localTitleStyle.margin.left : localTitleStyle.margin.right;
		}
		
		// With a title 120 wide, an icon taking 40 and a close button taking 32, Side gives 192
		// and Center gives 120 + 40 * 2 = 200, because centring reserves the larger part on both
		// sides.
		switch (titleAlign) {
			case WindowTitleAlign.Side:
				minimumHeaderWidth += iconWidth;
				minimumHeaderWidth += closeWidth;
				break;
			case WindowTitleAlign.Center:
				minimumHeaderWidth += Mathf.Max(iconWidth, closeWidth) * 2;
				break;
		}
		
		// Adding the gap between the window width and the header area turns a header width into a
		// window width.
		minimumHeaderWidth += width - rect.width;
	}
	
	// Draw the header.
	protected virtual void Header(Rect rect, bool isRTL, Event eventReference) {	
		UpdateMinimumHeaderWidth(rect, isRTL, eventReference);
		
		// Draw close button if closable.
		GUIStyle localCloseStyle = GUI.skin.GetStyle("Window Close Button");
		if (closable) {
			// The close button sits at the right edge in left-to-right layout and at the left
			// margin in right-to-left layout.
			closeRect = new Rect(isRTL ? localCloseStyle.margin.left : rect.width - localCloseStyle.fixedWidth - localCloseStyle.margin.right, 
				localCloseStyle.margin.top, 
				localCloseStyle.fixedWidth,
				localCloseStyle.fixedHeight);
			
			if (GUI.Button(closeRect, "", localCloseStyle)) {
				Hide(true, true);
			}
		}
		
		GUIStyle localIconStyle = GetCurrentIconStyle(isRTL);
		Vector2 iconSize = localIconStyle.CalcSize(new GUIContent(""));
		
		// Draw icon if needed.
		if (iconType != WindowIconType.None) {
			Rect iconRect = new Rect(isRTL ? rect.width - localIconStyle.margin.right - iconSize.x : localIconStyle.margin.left, 
				localIconStyle.margin.top,
				iconSize.x,
				iconSize.y);
			GUI.Box(iconRect, "", localIconStyle);
		}
		
		GUIStyle localTitleStyle = GUI.skin.GetStyle("Window Title Label");
		Vector2 titleSize = localTitleStyle.CalcSize(new GUIContent(title));
		switch (titleAlign) {
			case WindowTitleAlign.Side:
				if (iconType != WindowIconType.None) {
					// The title follows the icon and its margins, and the position is mirrored
					// from the right edge in right-to-left layout.
					titleRect = new Rect(isRTL ? rect.width - localIconStyle.margin.right - iconSize.x - localIconStyle.margin.left - titleSize.x : localIconStyle.margin.left + iconSize.x + localIconStyle.margin.right,
						localTitleStyle.margin.top, 
						titleSize.x,
						titleSize.y);
				} else {
					titleRect = new Rect(isRTL ? rect.width - localTitleStyle.margin.right - titleSize.x : localTitleStyle.margin.left, 
						localTitleStyle.margin.top, 
						titleSize.x,
						titleSize.y);
				}
				
				GUI.Label(titleRect, title, localTitleStyle);	
				break;
			case WindowTitleAlign.Center:
				int localLeftPos = localTitleStyle.margin.left;
				if (iconType != WindowIconType.None) {
					localLeftPos = Mathf.FloorToInt(localIconStyle.fixedWidth + localIconStyle.margin.left + localIconStyle.margin.right);
				}
				
				if (closable) {
					localLeftPos = Mathf.FloorToInt(Mathf.Max(localLeftPos, localCloseStyle.fixedWidth + localCloseStyle.margin.left + localCloseStyle.margin.right));
				}
				// The centred position is kept clear of the icon and close button space; in a 380
				// header a 120 title sits at 130, while a 360 title would be centred at 10 and is
				// pushed to the reserved width instead.
				localLeftPos = Mathf.FloorToInt(Mathf.Max(localLeftPos, (rect.width * 0.5f) - (titleSize.x * 0.5f)));
				
				titleRect = new Rect(localLeftPos,
					localTitleStyle.margin.top, 
					titleSize.x,
					titleSize.y);
					
				GUI.Label(titleRect, title, localTitleStyle);
				break;
		}
	}

	// GUI content.
	public virtual void Content(Rect rect, bool isRTL, Event eventReference) {
	}
	
	// Additional content in footer (if any).
	protected virtual void Footer(Rect rect, bool isRTL, Event eventReference) {
	}
	
	public virtual void SetClosable(object[] _params) {
		// System.Convert.ToBoolean accepts a bool, a number (nonzero is true) or the strings
		// "True"/"False" in any case; other strings throw a FormatException.
		bool _closable = System.Convert.ToBoolean(_params[0]);
		SetClosable(_closable);
	}
	
	public virtual void SetClosable(bool _closable) {
		closable = _closable;
	}
	
	// Set the window title.
	public virtual void SetTitle(string _title) {
		title = _title;
		
		// The title is mirrored to the linked hierarchy window only when one is set.
		if (guiHierarchyWindow) { 
			guiHierarchyWindow.SetTitle(title);
		}
	}
	
	// Set the window title and raw title.
	public virtual void SetTitle(string _title, string _rawTitle) {
		title = _title;
		rawTitle = _rawTitle;
		
		if (guiHierarchyWindow) { 
			guiHierarchyWindow.SetTitle(title, rawTitle);
		}
	}
	
	// Set the raw window title.
	public virtual void SetRawTitle(string _rawTitle) {
		// Unlike SetTitle, this is not forwarded to the hierarchy window.
		rawTitle = _rawTitle;
	}
	
	// Return the window title.
	public virtual string GetTitle() {
		return title;
	}
	
	// Return the raw window title.
	public virtual string GetRawTitle() {
		return rawTitle;
	}
	
	public bool closable = true; // Whether to use the close button or not.
	public WindowIconType iconType = WindowIconType.None; // Which icon to use.
	public CustomIconStyleStruct customIconStyle = new CustomIconStyleStruct();
	public WindowTitleAlign titleAlign = WindowTitleAlign.Side; // How to align the title.
	public WindowType windowType = WindowType.Header;
	
	protected string title = ""; // The title.
	/// <summary>
	/// The text passed to speech when the title is clicked; it is filled from title when empty.
	/// </summary>
	protected string rawTitle = ""; // The raw title.
	
	protected GUIStyle headerStyle = null;
	protected GUIStyle contentStyle = null;
	protected GUIStyle footerStyle = null;
	
	/// <summary>
	/// Rebuilt on every draw and read by GetContentSizeOffset, GUIDrawContent and IsMouseOverTitle.
	/// </summary>
	protected Rect headerRect = kConstants.NULLRECT;
	protected Rect contentRect = kConstants.NULLRECT;
	protected Rect footerRect = kConstants.NULLRECT;

	/// <summary>
	/// Recomputed each time the header is drawn.
	/// </summary>
	protected float minimumHeaderWidth = 0;
	
	/// <summary>
	/// True between a press over the title and the next release or drag.
	/// </summary>
	protected bool titleClicked = false;
	protected Rect titleRect = kConstants.NULLRECT;
	protected Rect closeRect = kConstants.NULLRECT;
	
	private Color tempColor;
}
