/*
 * A Unity UI window that shows exercise export options as a menu and serves both as the root
 * window and as a pop-up submenu for one menu item. The root finds its WindowExerciseExport in
 * InitializeCustomWindow and builds its menu in InitializeHierarchy; each submenu made by
 * AddSubMenu receives the same WindowExerciseExport, manager, virtual screen and canvas, so every
 * level forwards queries and presses to one shared component. Whether parentExerciseExportMenuItem
 * is null decides root versus submenu behaviour for title, icon, padding, pointer handling and
 * which menu items get built. Dragging, frame moves, hiding and content changes close any shown
 * submenus and reset their expanded flags.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EasyAR;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using LitJson;

[Serializable]
public class GUIHierarchyWindowExerciseExport : GUIHierarchyWindow 
{
	/// <summary>
	/// Item definitions looked up by enum name in GetExerciseExportItem; SetExerciseExportItem
	/// grows it and overwrites entries in place.
	/// </summary>
	public WindowExerciseExportItem[] exerciseExportItems = new WindowExerciseExportItem[0];
	/// <summary>
	/// Child windows appended one per AddSubMenu call and found again by their
	/// parentExerciseExportMenuItem.
	/// </summary>
	public GUIHierarchyWindowExerciseExport[] subMenus = new GUIHierarchyWindowExerciseExport[0];
	public GUIHierarchyWindowExerciseExportMenu menu;
	/// <summary>
	/// Null on the root window; AddSubMenu sets it on each submenu, and its nullness selects root
	/// or submenu behaviour across this class and the menu.
	/// </summary>
	public GUIHierarchyWindowExerciseExportMenuItem parentExerciseExportMenuItem;
	public GUIHierarchyWindowExerciseExport parentWindowExerciseExport;
	/// <summary>
	/// The root gets this in InitializeCustomWindow; submenus receive the parent's instance through
	/// SetWindowExerciseExport.
	/// </summary>
	WindowExerciseExport windowExerciseExport;
	/// <summary>
	/// Label given to the default item returned for the "Generate" type when no stored item
	/// matches.
	/// </summary>
	GUITextData buttonGenerateLabel = new GUITextData();

	public override void Awake()
	{
		base.Awake();
	}

	// Start is called before the first frame update
	public override void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	public override void Update()
	{
		base.Update();
	}

	public override bool InitializationRequirementsMet()
	{
		// Initialization waits until the WindowExerciseExport is linked and reports at least one
		// item; with an empty item array the window stays uninitialized.
		return !initialized && windowExerciseExport != null && windowExerciseExport.exerciseExportItems.Length > 0;
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		int i = 0;
		// A submenu takes its title from the label of the menu item that opened it; the root gets
		// the Quiz icon instead. Both are set before base.Initialize runs.
		if (parentExerciseExportMenuItem != null)
		{
			SetTitle(parentExerciseExportMenuItem.labelButton.label.label);
		}
		else
		{
			iconType = WindowIconType.Quiz;
		}

		titleAlign = WindowTitleAlign.Center;
		base.Initialize();

		// Submenus and the menu are registered as hierarchy elements only after base
		// initialization.
		for (i = 0; i < subMenus.Length; i++)
		{
			AddHierarchyElement(subMenus[i]);
		}
		AddHierarchyElement(menu);

		// Notice that a new value must take the form of a GUIHierarchyGraphic[]
		graphic = graphic.Concat(new GUIHierarchyGraphic[] { title }).ToArray();
	}

	public override void OnPointerDown(PointerEventData eventData) 
	{
		// Only the root window passes pointer-down to the base handler; submenus ignore it.
		if (parentExerciseExportMenuItem == null)
		{
			base.OnPointerDown(eventData);
		}
	}

	public override void SetupContentWrapperPadding()
	{
		// Adds 5 units above and below the content, none at the sides.
		contentWrapperPadding = new RectOffset(0, 0, 5, 5);
	}	

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
		// Expects a WindowExerciseExport component on the custom window's GameObject and registers
		// this window back with it, so each holds a reference to the other.
		windowExerciseExport = customWindow.gameObject.GetComponent<WindowExerciseExport>();
		windowExerciseExport.SetGUIHierarchyWindowExerciseExport(this);
	}

	public override void SetupCoreLayoutGroupSettings()
	{
		base.SetupCoreLayoutGroupSettings();
		bodyLayoutGroupSettings.padding.top = 0;
		bodyLayoutGroupSettings.padding.left = 1;
		bodyLayoutGroupSettings.padding.right = 1;
		bodyLayoutGroupSettings.paddingMirror = true;
		// The settings are stored even when the body does not exist yet; they are only applied
		// when it does.
		if(body != null)
		{
			body.SetHorizontalLayoutGroup(bodyLayoutGroupSettings);
		}
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();
		// The root keeps 5 units of bottom padding, a submenu none; the menu is created after the
		// vertical layout group so it sits inside contentWrapper.
		contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		if (parentExerciseExportMenuItem == null) 
		{
			contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 5);
		}
		else
		{
			contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
		}
		contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
		contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);

		menu = CreateMenu("menu", contentWrapper.rectTransform);
		menu.Initialize();		
	}

	public virtual void CheckButtonAvailabilityByExerciseType()
	{
		// Each forwarding method below returns a neutral value (nothing, None, null or false)
		// while no WindowExerciseExport is linked.
		if(windowExerciseExport != null)
		{
			windowExerciseExport.CheckButtonAvailabilityByExerciseType();
		}
	}

	public virtual ExerciseExportType GetSelectedType()
	{
		if(windowExerciseExport != null)
		{
			return windowExerciseExport.GetSelectedType();
		}
		return ExerciseExportType.None;
	}

	/// <summary>
	/// Returns null rather than an empty array when unlinked; CreateMenuItems checks for both.
	/// </summary>
	public virtual ControlButtonStruct[] GetControlButtonsWithTexts()
	{
		if(windowExerciseExport != null)
		{
			return windowExerciseExport.GetControlButtonsWithTexts();
		}
		return null;
	}

	public virtual ControlButtonStruct[] GetControlButtonsWithHints()
	{
		if(windowExerciseExport != null)
		{
			return windowExerciseExport.GetControlButtonsWithHints();
		}
		return null;
	}

	public virtual ControlButtonStruct[] GetControlButtonsWithInfos()
	{
		if(windowExerciseExport != null)
		{
			return windowExerciseExport.GetControlButtonsWithInfos();
		}
		return null;
	}


	public virtual void ProcessItemButtonPress(GUIHierarchyWindowExerciseExportMenuItem menuItem)
	{
		// Presses on items whose state is false are ignored. Generate starts generation;
		// ControlButton items are built only in menus whose window has a parent item, so the
		// parent's exercise type is sent with the button struct; every other type sends its own
		// type.
		if(menuItem.exerciseExportItem.state)
		{
			if(menuItem.type == GUIHierarchyWindowExerciseExportMenuItemType.Generate)
			{
				windowExerciseExport.ProcessGenerateButtonPress();
			}
			else
			{
				if(menuItem.type == GUIHierarchyWindowExerciseExportMenuItemType.ControlButton)
				{
					windowExerciseExport.ProcessPanelItemPress(parentExerciseExportMenuItem.exerciseExportItem.type, menuItem.controlButtonStruct);
				}
				else
				{
					windowExerciseExport.ProcessItemButtonPress(menuItem.exerciseExportItem.type);
				}
			}
		}
	}

	public virtual WindowExerciseExport GetWindowExerciseExport()
	{
		return windowExerciseExport;
	}

	public virtual bool IsExportReady()
	{
		return (windowExerciseExport != null) && windowExerciseExport.IsExportReady();
	}

	public override float GetMinimumHeaderWidth()
    {
        float minimumWidth = base.GetMinimumHeaderWidth();
        // Keeps the header at least 200 wide, e.g. a base width of 150 becomes 200 while 260 stays
        // 260.
        minimumWidth = Mathf.Max(200.0f, minimumWidth);
        return minimumWidth;
    }

	/// <summary>
	/// Matches by the enum's name, so "Choice" finds the item whose type is Choice. With no match
	/// it returns a new, unstored item that is visible and enabled, labelled with
	/// buttonGenerateLabel only for "Generate"; the menu also asks for "ControlButton" this way.
	/// </summary>
	public virtual WindowExerciseExportItem GetExerciseExportItem(string type)
	{
		int i = 0;
		for (i = 0; i < exerciseExportItems.Length; i++)
		{
			if (exerciseExportItems[i].type.ToString() == type)
			{
				return exerciseExportItems[i];
			}
		}
		WindowExerciseExportItem defaultExerciseExportItem = new WindowExerciseExportItem();
		if(type == "Generate"){
			defaultExerciseExportItem.label = buttonGenerateLabel;
		}
		defaultExerciseExportItem.SetVisible(true);
		defaultExerciseExportItem.state = true;
		return defaultExerciseExportItem;
	}

	public virtual void SetButtonGenerateLabel(GUITextData _buttonGenerateLabel)
	{
		buttonGenerateLabel = _buttonGenerateLabel;
	}

	public virtual GUITextData GetButtonGenerateLabel() 
	{
		return buttonGenerateLabel;
	}

	/// <summary>
	/// Pads with new items until index fits, e.g. length 2 and index 4 appends three items, then
	/// copies field by field into the existing object, so menu items already holding that object
	/// see the new values.
	/// </summary>
	public virtual void SetExerciseExportItem(WindowExerciseExportItem exerciseExportItem, int index)
	{
		while(exerciseExportItems.Length <= index)
		{
			exerciseExportItems = exerciseExportItems.Concat(new WindowExerciseExportItem[]{new WindowExerciseExportItem()}).ToArray();
		}
		exerciseExportItems[index].id = exerciseExportItem.id;
		exerciseExportItems[index].label = exerciseExportItem.label;
		exerciseExportItems[index].text = exerciseExportItem.text;
		exerciseExportItems[index].rawText = exerciseExportItem.rawText;
		exerciseExportItems[index].order = exerciseExportItem.order;
		exerciseExportItems[index].state = exerciseExportItem.state;
		exerciseExportItems[index].SetVisible(exerciseExportItem.GetVisible());
		exerciseExportItems[index].type = exerciseExportItem.type;
	}

	public virtual GUIHierarchyWindowExerciseExportMenu CreateMenu(string name, Transform parent)
	{
		// The menu is created under the given parent, wired to this window, and registered both as
		// a hierarchy element and as a graphic exception.
		GUIHierarchyWindowExerciseExportMenu menu = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyWindowExerciseExportMenu>();
		menu.SetManager(manager);
		menu.SetGUIHierarchyWindowExerciseExport(this);
		AddHierarchyElement(menu);
		AddGraphicException(menu);
		return menu;
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}
		
	public override void SetManager(GUIHierarchyManager _manager)
	{
		// The manager is assigned before the parameterless overload runs base setup.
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
		// A content change closes open submenus and resets expanded flags.
		HideSubmenus();
	}

	public override void Show()
	{
		base.Show();
		// The title is refreshed on every show so a submenu follows its menu item's current label,
		// then layout is forced.
		if (parentExerciseExportMenuItem != null)
		{
			SetTitle(parentExerciseExportMenuItem.labelButton.label.label);
		}
		ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType.None);
	}

	public override void Hide() 
	{
		base.Hide();
		HideSubmenus();
	}

	public override void OnDrag(PointerEventData eventData)
	{
		base.OnDrag(eventData);
		// Dragging moves the frame, so the frame-change handling closes submenus too.
		OnGraphicFramePositionChange();
	}

	public override void OnGraphicFramePositionChange()
	{
		base.OnGraphicFramePositionChange();
		HideSubmenus();
	}

	/// <summary>
	/// Hides every shown submenu and clears the expanded flag on each menu item; HideSubMenus below
	/// does the same.
	/// </summary>
	public virtual void HideSubmenus()
	{
		int i = 0;
		for (i = 0; i < subMenus.Length; i++)
		{
			if(subMenus[i].IsWindowShown())
			{
				subMenus[i].Hide();
			}
		}
		if(menu != null)
		{
			menu.ResetSubmenuExpanded();
		}
	}

	public virtual void SetWindowExerciseExport(WindowExerciseExport _windowExerciseExport)
	{
		windowExerciseExport = _windowExerciseExport;
	}

	public virtual GUIHierarchyWindowExerciseExport AddSubMenu(GUIHierarchyWindowExerciseExportMenuItem menuItem)
	{
		// The submenu is created as a sibling of this window under the same parent transform,
		// named after this window and the menu item type.
		GUIHierarchyWindowExerciseExport subMenu = manager.CreateUIElement(this.gameObject.name + "_subMenu_" + menuItem.type.ToString(), this.transform.parent)
		.gameObject.AddComponent<GUIHierarchyWindowExerciseExport>();
		// Fixed 200 width relative to the window, 10 height, not closable, no alignment, no icon,
		// header style.
		subMenu.width = 200;
		subMenu.widthReference = GUIHierarchyWindowSizeReference.Window;
		subMenu.height = 10;
		subMenu.closable = false;
		subMenu.horizontalAlign = HorizontalAlign.None;
		subMenu.verticalAlign = VerticalAlign.None;
		subMenu.iconType = WindowIconType.None;
		subMenu.windowType = WindowType.Header;
		subMenu.titleAlign = WindowTitleAlign.Center;
		subMenu.parentWindowExerciseExport = this;
		subMenu.parentExerciseExportMenuItem = menuItem;
		subMenu.SetWindowExerciseExport(windowExerciseExport);
		subMenu.SetManager(manager);
		subMenu.SetVirtualScreen(virtualScreen);
		// The anchor is created and updated here; ShowSubMenu later points it at the menu item's
		// world rect.
		subMenu.CreatePositionAnchor();
		subMenu.UpdatePositionAnchor();
		subMenu.SetWindowCanvas(windowCanvas);
		subMenus = subMenus.Concat(new GUIHierarchyWindowExerciseExport[]{subMenu}).ToArray();
		// The new window is registered as a message receiver and with layoutDefault, like other
		// hierarchy windows.
		k.events.AddToReceivers(subMenu.gameObject, MessageSendingMethod.Send);
		layoutDefault.AddGUIHierarchyWindow(subMenu);
		return subMenu;
	}
	public virtual void ShowSubMenu(GUIHierarchyWindowExerciseExportMenuItem menuItem)
	{
		// The item is marked expanded even if no submenu exists or it has no items; the window
		// only opens when both hold.
		menuItem.SetSubmenuExpanded(true);
		GUIHierarchyWindowExerciseExport subMenu = GetSubMenu(menuItem);
		if(subMenu != null && subMenu.menu.menuItems.Length > 0) 
		{
			ShowSubMenu(subMenu, menuItem);
		}	
	}
	/// <summary>
	/// Matches by reference to the menu item; returns null when the item has no submenu.
	/// </summary>
	public GUIHierarchyWindowExerciseExport GetSubMenu(GUIHierarchyWindowExerciseExportMenuItem menuItem)
	{
		for(int i = 0; i < subMenus.Length; i++)
		{
			if(subMenus[i].parentExerciseExportMenuItem == menuItem)
			{
				return subMenus[i];
			}
		}
		return null;
	}

	public virtual void HideSubMenus()
	{
		int i = 0;
		for (i = 0; i < subMenus.Length; i++)
		{
			if(subMenus[i].IsWindowShown())
			{
				subMenus[i].Hide();
			}
		}
		if(menu != null)
		{
			menu.ResetSubmenuExpanded();
		}
	}

	public virtual void ShowSubMenu(GUIHierarchyWindowExerciseExport subMenu, GUIHierarchyWindowExerciseExportMenuItem menuItem)
	{
		// Acts as a toggle: the target submenu, if hidden, is placed at its menu item's world rect
		// and shown, while every other shown submenu is hidden. If the target was already shown it
		// is hidden and the item's expanded flag reset, so a second click on the same button
		// closes it.
		int i = 0;
		for (i = 0; i < subMenus.Length; i++)
		{
			if (subMenus[i] == subMenu && !subMenus[i].IsWindowShown())
			{
				if(subMenus[i].parentExerciseExportMenuItem != null)
				{
					Rect worldRect = GetWorldRect(subMenus[i].parentExerciseExportMenuItem);
					subMenus[i].SetAnchorRect(worldRect);
					subMenus[i].SetPositionByAnchor();
				}
				subMenus[i].Show();
			} 
			else if(subMenus[i].IsWindowShown())
			{
				subMenus[i].Hide();
				if(subMenus[i] == subMenu)
				{
					menuItem.ResetSubmenuExpanded();	
				}	
			}
		}
	}

	public override void EndContentChange()
	{
		base.EndContentChange();
	}				

}
