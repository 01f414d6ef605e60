/*
 * Menu content inside an exercise export window that builds its items and keeps them in step with
 * their WindowExerciseExportItem data. In a root window it makes one item per exercise item plus a
 * Generate item last; in a submenu it makes one item per control button chosen by the parent
 * item's exercise type. Each frame Update copies the window's visibility and syncs each item's
 * visibility, active state and enabled state, recomputing trailing separators only when visibility
 * changed. OnButtonClick matches the clicked button by rect transform and routes it back to the
 * window. The window reference must be set through SetGUIHierarchyWindowExerciseExport before
 * InitializeHierarchy or Update, since both use it.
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
public class GUIHierarchyWindowExerciseExportMenu : GUIHierarchyWindowContent 
{
	/// <summary>
	/// Filled by SetupMenuItem in creation order; that order drives both separator passes.
	/// </summary>
	public GUIHierarchyWindowExerciseExportMenuItem[] menuItems = new GUIHierarchyWindowExerciseExportMenuItem[0];
	/// <summary>
	/// Scratch references to the item most recently built by CreateMenuItem.
	/// </summary>
	protected GUIHierarchyWindowExerciseExportMenuItem menuItem;
	protected GUIHierarchyWindowExerciseExport guiHierarchyWindowExerciseExport;
	protected UnityEngine.RectTransform menuItemRectTransform;
	protected string titleString = "";
	protected string rawTitleString = "";
	/// <summary>
	/// Control buttons chosen for a submenu in CreateMenuItems; stays unset in a root menu.
	/// </summary>
	public ControlButtonStruct[] usedControlButtons;

	public override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	public override void Start () 
	{
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		base.Update();
		// Visibility follows the owning window every frame before the items are synced.
		visibility = guiHierarchyWindowExerciseExport.visibility;
		UpdateMenuItems();
	}

	public virtual void UpdateMenuItems()
	{
		int i = 0;
		bool visibilityChange = false;
		for (i = 0; i < menuItems.Length; i++)
		{
			// Only items with an end separator are shown or hidden here; the item, its GameObject
			// and its separator change together.
			if(menuItems[i].exerciseExportItem.GetVisible()
			&& !menuItems[i].gameObject.activeSelf
			&& menuItems[i].endSeparator != null)
			{		
				menuItems[i].SetVisible(true);			
				menuItems[i].gameObject.SetActive(true);
				menuItems[i].endSeparator.gameObject.SetActive(true);	
				visibilityChange = true;
			}
			if(!menuItems[i].exerciseExportItem.GetVisible()
			&& menuItems[i].gameObject.activeSelf
			&& menuItems[i].endSeparator != null)
			{			
				menuItems[i].SetVisible(false);
				menuItems[i].gameObject.SetActive(false);
				menuItems[i].endSeparator.gameObject.SetActive(false);
				visibilityChange = true;
			}
			// The item's enabled state mirrors its data's state every frame, set only when they
			// differ.
			if(menuItems[i].exerciseExportItem.state && !menuItems[i].GetState())
			{
				menuItems[i].SetState(true);
			}
			else if(!menuItems[i].exerciseExportItem.state && menuItems[i].GetState())
			{
				menuItems[i].SetState(false);
			}
		}
		// Trailing separators are recomputed only when some item's visibility flipped this frame.
		if(visibilityChange)
		{
			UpdateEndSeparators();
		}
	}

	public virtual void UpdateMenu()
	{
	}

	public override bool InitializationRequirementsMet()
	{
		return !initialized;
	}

	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}
	
	public override void Initialize()
	{
		base.Initialize();
		int i = 0;
		for (i = 0; i < menuItems.Length; i++)
		{
			AddHierarchyElement(menuItems[i]);
		}
	}	

	public virtual void ResetSubmenuExpanded()
	{
		int i = 0;
		for(i = 0; i < menuItems.Length; i++)
		{
			menuItems[i].ResetSubmenuExpanded();
		}
	}

	public override void SetContentActive()
	{
		base.SetContentActive();
		// Activating the content pushes this content's title to the owning window.
		guiHierarchyWindowExerciseExport.SetTitle(title);
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();
		// Vertical layout centred with items not stretched sideways; height fits the preferred
		// size, width is left to the parent. Items are built last so they join this layout.
		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		layoutGroupSettings.childAlignmentMirror = true;
		layoutGroupSettings.childForceExpandWidth = false;
		SetVerticalLayoutGroup(layoutGroupSettings);
		contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		CreateMenuItems();
	}

	public virtual void CreateMenuItems()
	{
		int i = 0;
		// Submenu branch: refreshes button availability first, then picks buttons by the parent's
		// type: Choice and Place use texts, Pair hints, Complete infos, any other type none. A
		// null or empty result builds no items.
		if(guiHierarchyWindowExerciseExport.parentExerciseExportMenuItem != null)
		{
			guiHierarchyWindowExerciseExport.CheckButtonAvailabilityByExerciseType();
			switch(guiHierarchyWindowExerciseExport.parentExerciseExportMenuItem.exerciseExportItem.type){
				case ExerciseExportType.Choice:
				case ExerciseExportType.Place:
					usedControlButtons = guiHierarchyWindowExerciseExport.GetControlButtonsWithTexts();
				break;
				case ExerciseExportType.Pair:
					usedControlButtons = guiHierarchyWindowExerciseExport.GetControlButtonsWithHints();
				break;
				case ExerciseExportType.Complete:
					usedControlButtons = guiHierarchyWindowExerciseExport.GetControlButtonsWithInfos();
				break;
				default:
					usedControlButtons = new ControlButtonStruct[0];
				break;
			}
			if(usedControlButtons != null && usedControlButtons.Length > 0)
			{
				for (i = 0; i < usedControlButtons.Length; i++)
				{
					CreateMenuItem(usedControlButtons[i]);
				}
			}
		}
		else
		{
			// Root branch: one item per exercise item in array order, then Generate.
			for (i = 0; i < guiHierarchyWindowExerciseExport.exerciseExportItems.Length; i++)
			{
				CreateMenuItem(GetMenuItemType(guiHierarchyWindowExerciseExport.exerciseExportItems[i].type));
			}
			CreateMenuItem(GUIHierarchyWindowExerciseExportMenuItemType.Generate);
		}
	}

	public virtual GUIHierarchyWindowExerciseExportMenuItemType GetMenuItemType(ExerciseExportType type)
	{
		// Maps each listed exercise type to the menu item type of the same name; any other type
		// gives None.
		GUIHierarchyWindowExerciseExportMenuItemType menuItemType = GUIHierarchyWindowExerciseExportMenuItemType.None;
		switch(type)
		{
			case ExerciseExportType.Choice:
				menuItemType = GUIHierarchyWindowExerciseExportMenuItemType.Choice;
			break;
			case ExerciseExportType.Place:
				menuItemType = GUIHierarchyWindowExerciseExportMenuItemType.Place;
			break;
			case ExerciseExportType.YesNo:
				menuItemType = GUIHierarchyWindowExerciseExportMenuItemType.YesNo;
			break;
			case ExerciseExportType.Complete:
				menuItemType = GUIHierarchyWindowExerciseExportMenuItemType.Complete;
			break;
			case ExerciseExportType.Pair:
				menuItemType = GUIHierarchyWindowExerciseExportMenuItemType.Pair;
			break;
			case ExerciseExportType.Related:
				menuItemType = GUIHierarchyWindowExerciseExportMenuItemType.Related;
			break;
			case ExerciseExportType.Quiz:
				menuItemType = GUIHierarchyWindowExerciseExportMenuItemType.Quiz;
			break;
		}
		return menuItemType;
	}

	public virtual void UpdateSelectionSeparators()
	{
		int i = 0;
		int j = 0;
		for (i = 0; i < menuItems.Length; i++)
		{
			// Generate and ControlButton items and items without a separator are skipped.
			if(menuItems[i].type != GUIHierarchyWindowExerciseExportMenuItemType.Generate
			&& menuItems[i].type != GUIHierarchyWindowExerciseExportMenuItemType.ControlButton
			&& menuItems[i].endSeparator != null)
			{
				// A selected item hides its own separator and that of the nearest earlier visible
				// item that has one, so no line touches it; e.g. with items 0, 1, 2 and 1
				// selected, separators 0 and 1 are hidden. Unselected items show theirs.
				if(menuItems[i].selected)
				{
					menuItems[i].endSeparator.SetVisibility(0.0f);
					for(j = i - 1; j >= 0; j--)
					{
						if(menuItems[j].visible && menuItems[j].endSeparator != null)
						{
							menuItems[j].endSeparator.SetVisibility(0.0f);
							break;
						}
					}
				}
				else
				{
					menuItems[i].endSeparator.SetVisibility(1.0f);
				}
			}
		}
	}

	public virtual void SetupMenuItem(GUIHierarchyWindowExerciseExportMenuItem menuItem)
	{
		// The item is wired to the manager, window and menu before Initialize; its endSeparator is
		// registered as a graphic exception only after Initialize, and the item joins menuItems
		// last.
		menuItem.SetManager(manager);
		menuItem.SetGUIHierarchyWindowExerciseExport(guiHierarchyWindowExerciseExport);
		menuItem.SetGUIHierarchyWindowExerciseExportMenu(this);
		guiHierarchyWindowExerciseExport.AddGraphicException(menuItem);
		menuItem.Initialize();
		AddHierarchyGraphic(menuItem);
		AddHierarchyElement(menuItem);
		guiHierarchyWindowExerciseExport.AddGraphicException(menuItem);
		guiHierarchyWindowExerciseExport.AddGraphicException(menuItem.endSeparator);
		menuItems = menuItems.Concat(new GUIHierarchyWindowExerciseExportMenuItem[]{menuItem}).ToArray();	
	}

	public virtual void CreateMenuItem(ControlButtonStruct controlButton)
	{	
		// Named after the control button id; its data comes from
		// GetExerciseExportItem("ControlButton"), which is a new visible, enabled item unless a
		// stored item has that type name.
		menuItemRectTransform = manager.CreateUIElement("button_" + controlButton.id, rectTransform);
		menuItem = menuItemRectTransform.gameObject.AddComponent<GUIHierarchyWindowExerciseExportMenuItem>();
		menuItem.type = GUIHierarchyWindowExerciseExportMenuItemType.ControlButton;
		menuItem.controlButtonStruct = controlButton;
		menuItem.visible = true;
		menuItem.exerciseExportItem = guiHierarchyWindowExerciseExport.GetExerciseExportItem("ControlButton");
		SetupMenuItem(menuItem);
		menuItem.labelButton.SetActiveStateFontData("Label Bold");
		menuItem.labelButton.label.label = controlButton.label;
		// Line breaks in the button label are replaced by spaces so the label shows on one line.
		menuItem.labelButton.label.label.SetText(menuItem.labelButton.label.label.GetText().Replace("\n", " "));
	}

	public virtual void CreateMenuItem(GUIHierarchyWindowExerciseExportMenuItemType type)
	{	
		menuItemRectTransform = manager.CreateUIElement("button_" + type.ToString(), rectTransform);
		menuItem = menuItemRectTransform.gameObject.AddComponent<GUIHierarchyWindowExerciseExportMenuItem>();
		menuItem.type = type;
		menuItem.exerciseExportItem = guiHierarchyWindowExerciseExport.GetExerciseExportItem(type.ToString());

		menuItem.id = "GUI Window Exercise Export Item";
		// Image data is loaded only when the manager has an image data manager.
		if(manager.imageDataManager)
		{
			menuItem.SetImageData(manager.GetImageData(menuItem.id));
		}
		SetupMenuItem(menuItem);
		// Generate is placed in a horizontal wrapper with 5 left, 5 right and 2 top padding; the
		// wrapper is created under this menu and the item reparented into it after setup.
		if(type == GUIHierarchyWindowExerciseExportMenuItemType.Generate)
		{
			if(menuItem.menuItemWrapper == null)
			{
				menuItem.menuItemWrapper = manager.CreateGUIHierarchyElement("menuItemWrapper", rectTransform);
			}
			menuItem.menuItemWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			menuItem.menuItemWrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 2, 0);
			menuItem.menuItemWrapper.layoutGroupSettings.paddingMirror = true;
			menuItem.menuItemWrapper.SetHorizontalLayoutGroup(menuItem.menuItemWrapper.layoutGroupSettings);
			menuItem.transform.SetParent(menuItem.menuItemWrapper.transform);
		}
	}
	
	public override void SetManager(GUIHierarchyManager _manager)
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
		// Trailing separators are recomputed before the base layout pass.
		UpdateEndSeparators();
		base.UpdateAutoLayout();
	}

	public virtual void UpdateEndSeparators()
	{
		int i = 0;
		int visibilityItemCount = 0;
		// Walks from the end and deactivates the separators of the last visible items that have
		// one: two in a root menu, one in a submenu. E.g. root items A, B, C (hidden), Generate:
		// Generate's and B's separators are turned off, then the loop stops. Nothing is
		// reactivated here.
		if(guiHierarchyWindowExerciseExport.parentWindowExerciseExport == null)
		{
			visibilityItemCount = 2;
		}
		else
		{
			visibilityItemCount = 1;
		}
		for (i = menuItems.Length - 1; i >= 0; i--)
		{
			if(menuItems[i].exerciseExportItem != null 
			&& menuItems[i].endSeparator != null && menuItems[i].exerciseExportItem.GetVisible())
			{
				menuItems[i].endSeparator.gameObject.SetActive(false);
				visibilityItemCount--;
			}
			if(visibilityItemCount <= 0)
			{
				break;
			}
		}
	}

	public override void LateUpdateAutoLayout()
	{
		base.LateUpdateAutoLayout();
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	public virtual void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}	

	public virtual void SetGUIHierarchyWindowExerciseExport(GUIHierarchyWindowExerciseExport _guiHierarchyWindowExerciseExport)
	{
		guiHierarchyWindowExerciseExport = _guiHierarchyWindowExerciseExport;
	}

	public virtual void OnButtonClick(object[] _params)
	{
		int i = 0;
		// Expects _params to hold a PointerEventData then a GUIHierarchyButton; other types make
		// the casts throw.
		PointerEventData eventData = (PointerEventData)_params[0];
		GUIHierarchyButton button = (GUIHierarchyButton)_params[1];
		int menuItemIndex = -1;
		// An icon or label match records the index and hides submenus; a submenu-button match
		// toggles that item's submenu. If several items match, the last index wins, and the press
		// is handled once after the loop.
		for(i = 0; i < menuItems.Length; i++)
		{
			if(menuItems[i].iconButton != null && menuItems[i].iconButton.rectTransform == button.rectTransform)
			{
				menuItemIndex = i;
				guiHierarchyWindowExerciseExport.HideSubMenus();
			}
			if(menuItems[i].labelButton != null && menuItems[i].labelButton.rectTransform == button.rectTransform)
			{
				menuItemIndex = i;
				guiHierarchyWindowExerciseExport.HideSubMenus();
			}
			if(menuItems[i].subMenuButton != null && menuItems[i].subMenuButton.rectTransform == button.rectTransform)
			{
				guiHierarchyWindowExerciseExport.ShowSubMenu(menuItems[i]);
			}
		}
		if(menuItemIndex > -1)
		{
			guiHierarchyWindowExerciseExport.ProcessItemButtonPress(menuItems[menuItemIndex]);
		}
	}
}
