/*
 * Draws a panel window with GUI.Window, faded by currentAlpha and scaled by currentScale around
 * pivotPoint. OnGUI sticks the window to the screen, draws it, keeps it on screen and consumes
 * input over it. WindowFunc draws subclass content in an area inset by the "Panel Window Content"
 * padding, and handles whole-window dragging, which it reports to the input service.
 * ResizeToContentSize turns a content size into a window size by adding that padding.
 */
using UnityEngine;
using System;

[Serializable()]
[AddComponentMenu("Teltatix Assets NG/Base Classes/PanelWindow")]
public class kPanelWindow : kCustomWindow {

	/////////////////////////////
	// Protected/Private Variables
	/////////////////////////////
	// GUIStyles
	protected GUIStyle contentStyle;
	// Rects
	protected Rect contentRect;
	// Colors
	private Color tempColor;

	/////////////////////////////
	// Public Methods
	/////////////////////////////

	// Size panel to content size
	public virtual void ResizeToContentSize(int newContentWidth, int newContentHeight) {
		GUISkin curSkin = kService.skinManager.GetCurrentGUISkin();
		if (curSkin) {
			GUIStyle contentStyle = curSkin.GetStyle("Panel Window Content");
			// For example, content 200×100 with 10 pixels of padding on each side gives a 220×120
			// window.
			int newWidth = newContentWidth + contentStyle.padding.left + contentStyle.padding.right;
			int newHeight = newContentHeight + contentStyle.padding.top + contentStyle.padding.bottom;
			// SetSize is only called when the size actually changes.
			if (width != newWidth || height != newHeight) {
				SetSize(newWidth, newHeight);
			}
		}
	}

	/////////////////////////////
	// OnGUI Methods
	/////////////////////////////

	public virtual void OnGUI() {
		if (initialized && k.service.UsingOnGUI()) {
			// Top level stuff
			GUI.skin = kService.skinManager.GetCurrentGUISkin();
			GUI.depth = depth;

			tempColor = GUI.color;
			tempColor.a = currentAlpha;
			GUI.color = tempColor;
			GUIUtility.ScaleAroundPivot(Vector2.one * currentScale, pivotPoint);

			// Stick to screen
			StickToScreen();

			// Draw main window
			contentStyle = GUI.skin.GetStyle("Panel Window Content");
			this.windowRect = GUI.Window(internalId, windowRect, WindowFunc, "", "Panel Window");
			// Keep on screen
			KeepOnScreen();

			// Input over the window is consumed so GUI below does not receive it.
			if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint && windowRect.Contains(Event.current.mousePosition)) {
				Event.current.Use();
			}

			tempColor = GUI.color;
			tempColor.a = 1;
			GUI.color = tempColor;
		}
	}
	
	// Main worker function for window drag and drop
	protected virtual void WindowFunc(int windowID) {
		bool isRTL = kService.data.IsRightToLeft();
		tempColor = GUI.color;
		tempColor.a = currentAlpha;
		GUI.color = tempColor;
		// A drag ends as soon as the pointer leaves the window.
		if (isDragged && !IsMouseOverWindow()) {
			isDragged = false;
			kService.input.SetGUIDragging(false);
		}
		if (isDragged) {
			SetMoved(true);
		}
		GUIDrawContent(isRTL, Event.current);
		// Draggable window, the whole window area can be dragged
		if (draggable && Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint) {
			Rect dragRect = new Rect(0f, 0f, windowRect.width, windowRect.height);
			// We are dragging
			if (Input.touchCount == 1 && Event.current.type == EventType.MouseDrag && dragRect.Contains(Event.current.mousePosition)) {
				isDragged = true;
			} else {
				isDragged = false;
			}
			kService.input.SetGUIDragging(isDragged);
			GUI.DragWindow(dragRect);
		}
	}

	// Draw content
	protected virtual void GUIDrawContent(bool isRTL, Event eventReference) {
		// The rect is window-local and inset by the padding; Content gets the same size at origin
		// because BeginArea resets coordinates.
		contentRect = new Rect(contentStyle.padding.left, contentStyle.padding.top,
			windowRect.width - contentStyle.padding.left - contentStyle.padding.right, windowRect.height - contentStyle.padding.top - contentStyle.padding.bottom);
		GUILayout.BeginArea(contentRect);
			Content(new Rect(0, 0, contentRect.width, contentRect.height), isRTL, eventReference);
		GUILayout.EndArea();
	}

	// Draw custom window
	public virtual void Content(Rect rect, bool isRTL, Event eventReference) {
	}

}
