using UnityEngine;

/// <summary>
/// One submenu level of an EventGUI: a window that EventGUI creates per submenu depth, places
/// beside the item that opened it and fills with the menu at menuIndex, drawn by the owning
/// EventGUI so that clicks on its items start the same events.
/// </summary>
[System.Serializable]
public class EventGUIPanel : kWindow {
	/// <summary>
	/// The index of the EventGUI menu shown in this panel.
	/// </summary>
	[HideInInspector]
	public int menuIndex;

	/// <summary>
	/// Set by EventGUI when there is no room on the right of the parent window, so deeper levels
	/// open on the left too.
	/// </summary>
	[HideInInspector]
	public bool openPanelLeft = false;

	protected EventGUI eventGUI;
	private float minContentHeight = 21f;

	public virtual void InitPanel(EventGUI _eventGUI) {
		eventGUI = _eventGUI;
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference) {
		if (eventGUI && menuIndex >= 0 && menuIndex < eventGUI.menu.Length) {
			title = eventGUI.menu[menuIndex].name;
			rawTitle = eventGUI.menu[menuIndex].rawName;

			GUI.BeginGroup(rect);
			Vector2 size = eventGUI.DrawMenuContent(menuIndex, rect, windowRect);
			GUI.EndGroup();

			ResizeToContentSize(Mathf.FloorToInt(size.x), Mathf.FloorToInt(Mathf.Max(minContentHeight, size.y)));
		}
	}
}
