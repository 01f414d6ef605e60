/*
 * Shows a popup menu of the items in menu[menuIndex] above the active control button, lets the
 * user pick one, and fades and scales it in and out. Update waits until the control buttons are
 * ready. It then loads localized names, links each item to its control button and selects the
 * current one. After that it advances the fade every frame and recomputes menuRect, clamped to the
 * screen. OnGUI draws the items only while visible and measures the menu on Repaint, so the size
 * it finds shapes the next frame's menuRect. Picking an item shows that item's button, hides the
 * others and starts their onEnable and onDisable events.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

[Serializable]
public class EventPopupMenu : kGUIBase
{
	/// <summary>
	/// Picks the one entry of menu that is used; most methods skip their work when it lies outside
	/// 0..menu.Length-1.
	/// </summary>
	public int menuIndex = 0;
	public EventPopupMenuItem[] menu = new EventPopupMenuItem[0];
	/// <summary>
	/// menuHeight and menuWidth are measured in OnGUI on Repaint and read by Update on the next
	/// frame; they stay at 150 until the first measurement.
	/// </summary>
	[HideInInspector] public int menuHeight = 150;
	[HideInInspector] public int menuWidth = 150;
	public int minimumWidth = 150;
	/// <summary>
	/// Reset at the start of each GUIDrawItems pass and raised by GUIDrawItem to the widest label
	/// drawn.
	/// </summary>
	[HideInInspector] public int longestLabelWidth = 0;
	[HideInInspector] public Rect menuRect = new Rect();
	[HideInInspector] public ControlButtonStruct activeButton;
	/// <summary>
	/// The fade moves the scale between popupScale and 1.
	/// </summary>
	protected float currentScale = 0.8f;
	protected float popupScale = 0.8f;
	/// <summary>
	/// Used as the lerp factor Time.deltaTime * popupSpeed: at 60 fps that is about 0.33 per frame,
	/// so alpha rises from 0 past 0.98 in about 10 frames; at 20 fps the factor reaches 1 and the
	/// step completes in one frame.
	/// </summary>
	protected float popupSpeed = 20.0f;
	[HideInInspector] public Texture2D iconEnabled;
	[HideInInspector] public Texture2D iconDisabled;
	protected XMLNode rootNode;
	protected GUIStyle itemStyle;
	protected GUIStyle shadowStyle;
	protected bool dataLoaded = false;
	protected bool languageChanged;
	/// <summary>
	/// Set true as Show starts, but cleared only when the fade-out ends, so OnGUI keeps drawing
	/// while the menu fades out.
	/// </summary>
	protected bool visible = false;
	protected GUIFadingState fadingState;
	protected float currentAlpha = 0;
	
	// Controller Helpers
	protected GUIHierarchyWindowEventPopupMenu guiHierarchyWindowEventPopupMenu;
	protected GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;
	
	#region INITIALIZATIONS
	
	/// <summary>
	/// Only in play mode, registers this GameObject with k.events as a broadcast receiver and this
	/// component with k.input as a custom GUI element, each only when that object exists.
	/// </summary>
	public virtual void Start()
	{
		if (Application.isPlaying)
		{
			if (k.events)
			{
				k.events.AddToReceivers(gameObject, global::MessageSendingMethod.Broadcast);
			}
			if (k.input)
			{
				k.input.AddCustomGUIElement(this);
			}
		}
	}
	
	public virtual void Update()
	{
		int i = 0;
		if (Application.isPlaying)
		{
			// One-time setup, retried every frame until the control buttons are initialized and
			// have a current button.
			if (initialized == false)
			{
				if (k.controlButtons.initialized && k.controlButtons.GetCurrentButton() != null)
				{
					// Names are loaded before the items are linked, so the labels exist before the
					// first draw.
					LoadDatas();
					
					if (menu.Length > menuIndex && menuIndex >= 0)
					{
						// setup controlButtons and ControlButtonStructs for each item
						for (i = 0; i < menu[menuIndex].menuItems.Length; ++i)
						{
							menu[menuIndex].menuItems[i].controlButton = k.controlButtons.GetButton(menu[menuIndex].menuItems[i].id);
							// The item whose id matches the current button becomes active, and
							// UpdateButtonVisibilities shows its button and hides the rest.
							if (kUtils.StringsEqual(menu[menuIndex].menuItems[i].id, k.controlButtons.GetCurrentButton().id))
							{
								activeButton = menu[menuIndex].menuItems[i].controlButton;
								UpdateButtonVisibilities(activeButton.id);
							}
						}
					}
					// Set even when menuIndex is out of range, so the setup is not retried.
					initialized = true;
				}
			}
		}
		
		// update popup fading
		switch (fadingState)
		{
		case GUIFadingState.FadingIn:
			currentAlpha = Mathf.Lerp(currentAlpha, 1, Time.deltaTime * popupSpeed);
			currentScale = Mathf.Lerp(currentScale, 1, Time.deltaTime * popupSpeed);
			// Snaps to exact values once both are within 0.02 of their target, because the lerp
			// alone only approaches them.
			if (currentAlpha > 0.98f && Mathf.Abs(1 - currentScale) < 0.02f)
			{
				fadingState = GUIFadingState.None;
				currentAlpha = 1;
				currentScale = 1;
			}
			break;
		case GUIFadingState.FadingOut:
			currentAlpha = Mathf.Lerp(currentAlpha, 0, Time.deltaTime * popupSpeed);
			// Fading out shrinks the menu toward popupScale while alpha falls toward 0.
			currentScale = Mathf.Lerp(currentScale, popupScale, Time.deltaTime * popupSpeed);
			if (currentAlpha < 0.02f && Mathf.Abs(popupScale - currentScale) < 0.02f)
			{
				fadingState = GUIFadingState.None;
				currentAlpha = 0;
				// currentScale is left near popupScale, so the next fade-in grows from there.
				visible = false;
			}
			break;
		}
		
		// update rectangle
		if (activeButton != null)
		{
			// When the active button has no rect, menuRect keeps its value from the last frame.
			if (activeButton.rect != kConstants.NULLRECT)
			{
				// When the control bar scrolls, the menu shifts left by the fixed width of the
				// scroll shadow style.
				int numShadow = 0;
				if (k.controlBar.IsScrollable())
				{
					// shadowStyle is cached in OnClickedAnywhere, or here when no click has
					// reached that handler yet.
					if (shadowStyle == null && k.skinManager != null && k.skinManager.GetCurrentGUISkin() != null)
					{
						shadowStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Scroll Space Left");
					}
					if (shadowStyle != null)
					{
						numShadow = Mathf.FloorToInt(shadowStyle.fixedWidth);
					}
				}
				if (k.data.IsRightToLeft())
				{
					// In right-to-left layouts the icon area width is added to the button x. In
					// both layouts the menu sits against the screen bottom: a bottom of 1080 and a
					// height of 150 give y = 930.
					menuRect = new Rect(k.controlBar.GetIconsRect().width + activeButton.rect.x - (float)numShadow,
						kScreen.rect.bottom - (float)menuHeight,
						(float)menuWidth,
						(float)menuHeight);
				}
				else
				{
					menuRect = new Rect(activeButton.rect.x - (float)numShadow,
						kScreen.rect.bottom - (float)menuHeight,
						(float)menuWidth,
						(float)menuHeight);
				}
			}
		}
		else
		{
			// Without an active button, the menu's top-left corner, not its centre, is placed at
			// the screen centre.
			menuRect = new Rect(Screen.width * 0.5f, Screen.height * 0.5f, (float)menuWidth, (float)menuHeight);
		}
		
		// align to screen boundaries
		KeepOnScreen();
		
		// HierarchyWindow
		UpdateGUIHierarchyLayoutDefaultCreation();
	}
	
	#endregion
	
	
	#region LOAD CALLS
	
	/// <summary>
	/// Works across two calls: the first call finds the layout with FindObjectOfType, and a later
	/// call creates the hierarchy window once.
	/// </summary>
	public virtual void UpdateGUIHierarchyLayoutDefaultCreation()
	{
		if (guiHierarchyLayoutDefault != null)
		{
			if (guiHierarchyWindowEventPopupMenu == null)
			{
				guiHierarchyWindowEventPopupMenu = guiHierarchyLayoutDefault.CreateEventPopupMenu(this);
			}
		}
		else
		{
			guiHierarchyLayoutDefault = GameObject.FindObjectOfType<GUIHierarchyLayoutDefault>();
		}
	}
	
	/// <summary>
	/// For every registered button, fetches that button's JSON for the current language and copies
	/// its "text" into each item with the same id, converting it for right-to-left display. Items
	/// with no "text" get "..." instead. Items whose id matches no button keep their old names.
	/// SetTitle marks Separator buttons as titles.
	/// </summary>
	public virtual void LoadDatas()
	{
		int i = 0;
		
		// setup button names
		foreach (ControlButtonStruct buttonData in kControlButtons.buttons)
		{
			JsonData itemData = k.controlButtons.GetButtonData(kData.language.dbinit, buttonData.id);
			
			if (menu.Length > menuIndex && menuIndex >= 0)
			{
				for (i = 0; i < menu[menuIndex].menuItems.Length; ++i)
				{
					if(menu[menuIndex].menuItems[i].id == buttonData.id)
					{
						if (itemData != null && kJson.JsonContainsKey(itemData, "text"))
						{
							menu[menuIndex].menuItems[i].rawName = kJson.JsonToString(itemData["text"]);
							if (k.data.IsRightToLeft() == true)
							{
								menu[menuIndex].menuItems[i].name = kConverter.TextToRTL(menu[menuIndex].menuItems[i].rawName);
							}
							else
							{
								menu[menuIndex].menuItems[i].name = menu[menuIndex].menuItems[i].rawName;
							}
						}
						else
						{
							menu[menuIndex].menuItems[i].rawName = "...";
							menu[menuIndex].menuItems[i].name = menu[menuIndex].menuItems[i].rawName;
						}
						menu[menuIndex].menuItems[i].SetTitle(buttonData.type == ControlButtonType.Separator);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Loads the enabled and disabled submenu icons, from Resources with the development prefix or
	/// through the skin manager. Any exception is caught and ignored, which leaves the previous
	/// icons in place.
	/// </summary>
	public virtual void UpdateIcons()
	{
		string iconSubPath = "";
		
		try
		{
			if (k.skinManager.developmentSkin)
			{
				iconSubPath = "GUI Images/Submenu Icons/" + k.skinManager.developmentSkinPrefix + "GUI Submenu Icon Default";
				iconDisabled = Resources.Load(iconSubPath + " Disabled", typeof(Texture2D)) as Texture2D;
				iconEnabled = Resources.Load(iconSubPath + " Enabled", typeof(Texture2D)) as Texture2D;
			}
			else
			{
				iconSubPath = kSkinManager.skin.prefix + "GUI Submenu Icon Default";
				iconDisabled = k.skinManager.LoadAsset(iconSubPath + " Disabled", typeof(Texture2D)) as Texture2D;
				iconEnabled = k.skinManager.LoadAsset(iconSubPath + " Enabled", typeof(Texture2D)) as Texture2D;
			}
		}
		catch (Exception)
		{
		}
	}
	
	#endregion
	
	
	#region ON-SCREEN CALLS
	
	/// <summary>
	/// In right-to-left mode, passes the converter a second argument made of the type name plus the
	/// text; otherwise returns the attribute as it is.
	/// </summary>
	public virtual string GetXMLText(XMLNode node, string attributeName)
	{
		if (k.data.IsRightToLeft())
			return kConverter.TextToRTL(node.attributes[attributeName], this.GetType().Name + node.attributes[attributeName]);
		return node.attributes[attributeName];
	}
	
	public virtual string GetRawXMLText(XMLNode node, string attributeName)
	{
		return node.attributes[attributeName];
	}
	
	/// <summary>
	/// Waits for the end of the frame, then starts the fade-in and marks the control button of
	/// every item as expanded.
	/// </summary>
	public virtual IEnumerator Show()
	{
		// must end frame first - item.controlButton.expanded requires it
		yield return new WaitForEndOfFrame();
		// start popup fade
		fadingState = GUIFadingState.FadingIn;
		visible = true;
		if (menu.Length > menuIndex && menuIndex >= 0)
		{
			for (int i = 0; i < menu[menuIndex].menuItems.Length; ++i)
			{
				menu[menuIndex].menuItems[i].controlButton.expanded = true;
			}
		}
		if (guiHierarchyWindowEventPopupMenu != null)
		{
			guiHierarchyWindowEventPopupMenu.Show();
		}
	}
	
	/// <summary>
	/// Starts the fade-out and clears expanded; visible stays true until Update finishes the fade.
	/// </summary>
	public virtual IEnumerator Hide()
	{
		// must end frame first - item.controlButton.expanded requires it
		yield return new WaitForEndOfFrame();
		// start popup fade
		fadingState = GUIFadingState.FadingOut;
		if (menu.Length > menuIndex && menuIndex >= 0)
		{
			for (int i = 0; i < menu[menuIndex].menuItems.Length; ++i)
			{
				menu[menuIndex].menuItems[i].controlButton.expanded = false;
			}
		}
		if (guiHierarchyWindowEventPopupMenu != null)
		{
			guiHierarchyWindowEventPopupMenu.Hide();
		}
	}
	
	/// <summary>
	/// Because visible stays true during a fade-out, toggling at that time calls Hide again rather
	/// than Show.
	/// </summary>
	public virtual void ToggleVisible()
	{
		if (visible)
		{
			StartCoroutine(Hide());
		}
		else
		{
			StartCoroutine(Show());
		}
	}
	
	/// <summary>
	/// Clamps horizontally, then vertically. A menu 300 wide at x 1700 with a right edge of 1920
	/// moves to x 1620. If the menu is wider than the screen, the left clamp wins because of the
	/// else-if.
	/// </summary>
	protected virtual void KeepOnScreen()
	{
		if (menuRect.x < kScreen.rect.left)
		{
			menuRect.x = kScreen.rect.left;
		}
		else if(menuRect.x + menuRect.width > kScreen.rect.right)
		{
			menuRect.x = kScreen.rect.right - menuRect.width;
		}
		if (menuRect.y < kScreen.rect.top)
		{
			menuRect.y = kScreen.rect.top;
		}
		else if(menuRect.y + menuRect.height > kScreen.rect.bottom)
		{
			menuRect.y = kScreen.rect.bottom - menuRect.height;
		}
	}
	
	/// <summary>
	/// Matches the item by reference and starts each of its onEnable events; an item that is not in
	/// the current menu starts nothing.
	/// </summary>
	public virtual void StartOnEnableEvents(EventPopupMenuItemData _item)
	{
		int i = 0, j = 0;
		
		if (menu.Length > menuIndex && menuIndex >= 0)
		{
			for (i = 0; i < menu[menuIndex].menuItems.Length; ++i)
			{
				if (menu[menuIndex].menuItems[i] == _item)
				{
					for (j = 0; j < menu[menuIndex].menuItems[i].onEnable.Length; ++j)
					{
						menu[menuIndex].menuItems[i].onEnable[j].StartEvent();
					}
				}
			}
		}
	}
	
	public virtual void StartOnDisableEvents(EventPopupMenuItemData _item)
	{
		int i = 0, j = 0;
		
		if (menu.Length > menuIndex && menuIndex >= 0)
		{
			for (i = 0; i < menu[menuIndex].menuItems.Length; ++i)
			{
				if (menu[menuIndex].menuItems[i] == _item)
				{
					for (j = 0; j < menu[menuIndex].menuItems[i].onDisable.Length; ++j)
					{
						menu[menuIndex].menuItems[i].onDisable[j].StartEvent();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Does the same as ClickButton, but picks the item by id rather than by position.
	/// </summary>
	public virtual void UpdateButtonVisibilities(string _id)
	{
		int j = 0;
		
		for (int i = 0; i < menu[menuIndex].menuItems.Length; ++i)
		{
			if (kUtils.StringsEqual(menu[menuIndex].menuItems[i].id, _id))
			{
				menu[menuIndex].menuItems[i].state = true;
				activeButton = menu[menuIndex].menuItems[i].controlButton;
				
				k.controlButtons.GetButton(menu[menuIndex].menuItems[i].id).SetVisible(true);
				k.controlButtons.SetCurrentButton(menu[menuIndex].menuItems[i].controlButton);
				StartOnEnableEvents(menu[menuIndex].menuItems[i]);
				
				// Every other item is switched off and its disable events start, even if it was
				// already off.
				for (j = 0; j < menu[menuIndex].menuItems.Length; ++j)
				{
					if (menu[menuIndex].menuItems[j] != menu[menuIndex].menuItems[i])
					{
						menu[menuIndex].menuItems[j].state = false;
						k.controlButtons.GetButton(menu[menuIndex].menuItems[j].id).SetVisible(false);
						StartOnDisableEvents(menu[menuIndex].menuItems[j]);
					}
				}
			}
		}
	}
	
	#endregion
	
	
	#region Controller Helpers
	
	public virtual void SetGUIHierarchyWindowEventPopupMenu(GUIHierarchyWindowEventPopupMenu _guiHierarchyWindowEventPopupMenu)
	{
		guiHierarchyWindowEventPopupMenu = _guiHierarchyWindowEventPopupMenu;
	}
	
	#endregion
	
	
	#region ON GUI CALLS
	
	/// <summary>
	/// Draws only once initialized with a skin available. It scales around the menu centre for the
	/// fade and consumes any input event inside menuRect other than Layout or Repaint, so that
	/// later GUI code does not handle it too. GUI alpha is reset to 1 at the end.
	/// </summary>
	public virtual void OnGUI()
	{
		if (visible == true)
		{
			if (initialized == true && k.skinManager != null && k.skinManager.GetCurrentGUISkin() != null)
			{
				GUI.skin = k.skinManager.GetCurrentGUISkin();
				
				// update alpha
				GUI.depth = kConstants.GUI_DEPTH_POPUPMENU;
				Color tempColor = GUI.color;
				tempColor.a = currentAlpha;
				GUI.color = tempColor;
				
				GUIUtility.ScaleAroundPivot(Vector2.one * currentScale, new Vector2(menuRect.x + menuWidth * 0.5f, menuRect.y + menuHeight * 0.5f));
				
				bool isRightToLeft = k.data.IsRightToLeft();
				GUIStyle customPopupMenuStyle = new GUIStyle("Submenu");
				
				GUILayout.BeginArea(menuRect);
				GUILayout.BeginVertical(customPopupMenuStyle, GUILayout.MinWidth(menuWidth));
				GUIDrawItems(isRightToLeft, Event.current);
				GUILayout.EndVertical();
				// update width/height
				if (Event.current.type == EventType.Repaint)
				{
					// Example: minimumWidth 150, skinSize 1, a 120-wide label, a 32-wide icon and
					// 20 of padding give max(150, 172) = 172.
					menuWidth = Mathf.FloorToInt(Mathf.Max(minimumWidth * kGlobals.skinSize, longestLabelWidth + iconEnabled.width + customPopupMenuStyle.padding.horizontal));
					// The last rect is the vertical group just closed, so this is the full menu
					// height.
					menuHeight = Mathf.FloorToInt(GUILayoutUtility.GetLastRect().height);
				}
				GUILayout.EndArea();
				if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint)
				{
					if (menuRect.Contains(Event.current.mousePosition))
					{
						Event.current.Use();
					}
				}
				
				// update alpha
				tempColor.a = 1.0f;
				GUI.color = tempColor;
			}
		}
	}
	
	/// <summary>
	/// Draws one horizontal row per item. Each row's rect is stored on Repaint and covered by an
	/// invisible button, so input events hit-test against the rects from the last repaint. A
	/// separator follows each non-title item except the last.
	/// </summary>
	protected virtual void GUIDrawItems(bool isRTL, Event eventReference)
	{
		int i = 0;
		GUIStyle separatorGuiStyle = new GUIStyle("Popup Menu Separator");
		separatorGuiStyle.stretchWidth = true;
		longestLabelWidth = 0;
		
		if (menu.Length > menuIndex && menuIndex >= 0)
		{
			for (i = 0; i < menu[menuIndex].menuItems.Length; ++i)
			{
				GUILayout.BeginHorizontal(GUIStyle.none);
				GUIDrawItem(menu[menuIndex].menuItems[i], isRTL, eventReference);
				GUILayout.EndHorizontal();
				// update item rect
				if (Event.current.type == EventType.Repaint)
				{
					menu[menuIndex].menuItems[i].rect = GUILayoutUtility.GetLastRect();
				}
				// call buttons
				if (menu[menuIndex].menuItems[i].IsTitle() == false)
				{
					if (GUI.Button(menu[menuIndex].menuItems[i].rect, "", GUIStyle.none))
					{
						ClickButton(menuIndex, i);
					}
					// separator
					if (i < menu[menuIndex].menuItems.Length - 1)
					{
						GUILayout.Box("", separatorGuiStyle,  GUILayout.Height(separatorGuiStyle.fixedHeight));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The menuIndex parameter hides the field of the same name. This selects item i, shows its
	/// button and makes it current, then hides every other item's button.
	/// </summary>
	public virtual void ClickButton(int menuIndex, int i)
	{
		menu[menuIndex].menuItems[i].state = true;
		activeButton = menu[menuIndex].menuItems[i].controlButton;
		k.controlButtons.GetButton(menu[menuIndex].menuItems[i].id).SetVisible(true);
		k.controlButtons.SetCurrentButton(menu[menuIndex].menuItems[i].controlButton);
		StartOnEnableEvents(menu[menuIndex].menuItems[i]);
		
		for (int j = 0; j < menu[menuIndex].menuItems.Length; ++j)
		{
			if (menu[menuIndex].menuItems[j] != menu[menuIndex].menuItems[i])
			{
				menu[menuIndex].menuItems[j].state = false;
				k.controlButtons.GetButton(menu[menuIndex].menuItems[j].id).SetVisible(false);
				StartOnDisableEvents(menu[menuIndex].menuItems[j]);
			}
		}
	}
	
	/// <summary>
	/// Temporarily gives the skin's shared label style the active text colour for a selected item
	/// and restores it at the end; without the restore, later items would also draw as active.
	/// Titles use another style, half the height and no icon. Right-to-left rows put flexible space
	/// first, then the label, then the icon.
	/// </summary>
	protected virtual void GUIDrawItem(EventPopupMenuItemData item, bool isRTL, Event eventReference)
	{
		GUIStyle popupMenuItemStyle = GUI.skin.GetStyle("Popup Menu Item");
		GUIStyle popupMenuLabelStyle = null;
		popupMenuLabelStyle = GUI.skin.GetStyle("Popup Menu Item Label");
		float iconHeight = popupMenuItemStyle.fixedHeight;
		if (item.IsTitle())
		{
			// title override
			popupMenuLabelStyle = GUI.skin.GetStyle("Settings Group Title");
			iconHeight *= 0.5f;
		}
		Color tempColor = popupMenuLabelStyle.normal.textColor;
		// active item
		if (item.state == true)
		{
			popupMenuLabelStyle.normal.textColor = popupMenuLabelStyle.active.textColor;
		}
		longestLabelWidth = Mathf.FloorToInt(Mathf.Max(longestLabelWidth, popupMenuLabelStyle.CalcSize(new GUIContent(item.name)).x));
		if (k.data.IsRightToLeft())
		{
			GUILayout.FlexibleSpace();
			// name
			GUILayout.Label(item.name, popupMenuLabelStyle, GUILayout.Height(iconHeight));
			// icon
			if (item.IsTitle() == false)
			{
				GUILayout.Box(item.state ? iconEnabled : iconDisabled, popupMenuLabelStyle, GUILayout.Height(iconHeight));
			}
		}
		else
		{
			// icon
			if (item.IsTitle() == false)
			{
				GUILayout.Box(item.state ? iconEnabled : iconDisabled, popupMenuLabelStyle, GUILayout.Height(iconHeight));
			}
			// name
			GUILayout.Label(item.name, popupMenuLabelStyle, GUILayout.Height(iconHeight));
			GUILayout.FlexibleSpace();
		}
		popupMenuLabelStyle.normal.textColor = tempColor;
	}
	
	#endregion
	
	
	#region EVENT HANDLING
	
	public override bool IsMouseOver()
	{
		if (visible == true)
		{
			// Flips the y of Input.mousePosition with kUtils.ReverseY before testing it against
			// menuRect.
			if (menuRect.Contains(kUtils.ReverseY(Input.mousePosition)) == true)
			{
				return true;
			}
		}
		return false;
	}
	
	public override bool IsTouchOver()
	{
		if (visible == true && Input.touchCount > 0)
		{
			// Only the most recent touch, at index touchCount - 1, is tested.
			if (menuRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount - 1).position)) == true)
			{
				return true;
			}
		}
		return false;
	}
	
	public virtual void OnLanguageChanged(System.Object[] _params)
	{
		LoadDatas();
	}
	
	public virtual void OnSkinChanged(System.Object[] _params)
	{
		UpdateIcons();
	}
	
	/// <summary>
	/// Writes the flipped y back into the passed ClickPosition object itself. It hides the menu
	/// when both mouse and touch are free and the click falls strictly outside menuRect, so a click
	/// on an edge counts as outside. It also caches shadowStyle for Update.
	/// </summary>
	public virtual void OnClickedAnywhere(object[] _params)
	{
		ClickPosition mousePos = _params[0] as ClickPosition;
		mousePos.y = kUtils.ReverseY(mousePos.y);
		
		if (visible == true)
		{
			if (k.input.IsMouseFree() && k.input.IsTouchFree())
			{
				if (!(mousePos.x > menuRect.x && mousePos.x < menuRect.x + menuRect.width && mousePos.y > menuRect.y && mousePos.y < menuRect.y + menuRect.height))
				{
					StartCoroutine(Hide());
				}
			}
		}
		// caching
		if (k.skinManager != null && k.skinManager.GetCurrentGUISkin() != null)
		{
			shadowStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Control Bar Scroll Space Left");
		}
	}
	
	#endregion
}
