/*
 * A menu window that builds one GUIHierarchyEventGUIMenu per EventGUIMenuData entry inside its
 * content wrapper, and can spawn sub-menu windows of its own type for individual menu items. Menu
 * data must arrive through SetMenuData before the window can initialize; the menus are then built
 * in InitializeHierarchy, or by SetMenuData itself if data arrives after initialization. Sub-menus
 * are created as siblings of this window under the same parent, start concealed, and are
 * positioned at their item's world rect when shown. Showing one sub-menu hides the others, and
 * dragging, moving the frame, hiding this window or a content change closes them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyEventGUI : GUIHierarchyWindow
{
	/// <summary>
	/// Entries map by index to menu, because CreateMenu appends one menu per entry in the same
	/// order.
	/// </summary>
	public EventGUIMenuData[] menuData = new EventGUIMenuData[0];
	public GUIHierarchyEventGUIMenu[] menu = new GUIHierarchyEventGUIMenu[0];
	public GUIHierarchyEventGUI[] subMenus = new GUIHierarchyEventGUI[0];

	/// <summary>
	/// Index of the menu that gets SetContentActive; a value at or past menu.Length activates
	/// nothing.
	/// </summary>
	public int menuIndex = 0;

	/// <summary>
	/// Both parent links stay null for a top-level window and are set only by AddSubMenu on the
	/// parent.
	/// </summary>
	public GUIHierarchyEventGUI parentEventGUI = null;
	public GUIHierarchyEventGUIMenuItem parentEventGUIItem = null;

	/// <summary>
	/// Gates ReadyToInitialize, so the window waits until SetMenuData has run at least once.
	/// </summary>
	private bool menuDataSet = false;
	private bool menuDataCreated = false;

	public override void Awake ()
	{
		base.Awake ();
	}

	public override void Start ()
	{
		base.Start ();
	}

	public override void Update ()
	{
		base.Update ();

		UpdateMenus ();
	}

	public virtual void UpdateMenus ()
	{
		int i = 0;

		for (i = 0; i < menu.Length; i++)
		{
			menu [i].UpdateMenu ();
		}
	}

	/// <summary>
	/// Sub-menus, which have a parent item, are drawn as panels and top-level windows as headers;
	/// the type is set before the base call reads the image settings.
	/// </summary>
	public override void GetElementImageSettings ()
	{
		if (parentEventGUIItem != null)
		{
			windowType = WindowType.Panel;
		}
		else
		{
			windowType = WindowType.Header;
		}
		base.GetElementImageSettings ();
	}

	public override bool InitializationRequirementsMet ()
	{
		// The only requirement is not being initialized yet; the menu-data gate is added in
		// ReadyToInitialize.
		return !initialized;
	}

	public override bool ReadyToInitialize ()
	{
		return InitializationAllowed () && InitializationRequirementsMet () && menuDataSet;
	}

	public override void Initialize ()
	{
		int i = 0;

		base.Initialize ();

		// Sub-menus added before initialization are registered here as hierarchy elements of this
		// window.
		for (i = 0; i < subMenus.Length; i++)
		{
			AddHierarchyElement (subMenus [i]);
		}
	}

	public override void InitializeCustomWindow ()
	{
		base.InitializeCustomWindow ();
	}

	public override void SetupContentWrapperPadding ()
	{
		contentWrapperPadding = new RectOffset (0, 0, 5, 5);
	}

	public override void InitializeHierarchy ()
	{
		base.InitializeHierarchy ();

		contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		// Forcing child width makes every menu stretch to the wrapper's width in the vertical
		// layout.
		contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
		contentWrapper.SetVerticalLayoutGroup (contentWrapper.layoutGroupSettings);

		CreateMenu ();
		// With two menus, a menuIndex of 2 is skipped and no menu is activated.
		if (menuIndex < menu.Length)
			{ menu [menuIndex].SetContentActive (); }
	}

	public override void UpdateSprite ()
	{
		base.UpdateSprite ();
	}

	public override void SetManager (GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager ();
	}

	public override void SetManager ()
	{
		base.SetManager ();
	}

	public override void SetupAutoLayout ()
	{
		base.SetupAutoLayout ();
	}

	public override void UpdateAutoLayout ()
	{
		base.UpdateAutoLayout ();
	}

	public override void LateUpdateAutoLayout ()
	{
		base.LateUpdateAutoLayout ();
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	public override void UpdateLayoutOrientation ()
	{
		base.UpdateLayoutOrientation ();
	}

	public override void StartContentChange ()
	{
		base.StartContentChange ();
	}

	public override void DoContentChange ()
	{
		base.DoContentChange ();
		// Open sub-menus are hidden after the base content change runs.
		HideSubmenus ();
	}

	public override void EndContentChange ()
	{
		base.EndContentChange ();
	}

	public virtual void SetMenuIndex (int _menuIndex)
	{
		menuIndex = _menuIndex;
		if (menuIndex < menu.Length)
		{ menu [menuIndex].SetContentActive (); }
	}

	public virtual void SetMenuData (EventGUIMenuData[] _menu)
	{
		menuDataSet = true;
		menuData = _menu;
		// Builds menus here only when initialization has already passed with none created;
		// otherwise InitializeHierarchy builds them from the stored data.
		if (initialized && menu.Length == 0)
		{
			CreateMenu ();
			menuDataCreated = true;
		}

		if (menuIndex >= 0 && menuIndex < menu.Length)
		{
			// Sub-menus are relaid out only while menuIndex points at an existing menu.
			for (int i = 0; i < subMenus.Length; i++)
			{ subMenus [i].ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType.None); }
		}
	}

	public virtual void CreateMenu ()
	{
		int i = 0;

		// Two passes are used: every menu is created and registered first, named menu_0, menu_1
		// and so on, and only then is each one initialized.
		for (i = 0; i < menuData.Length; i++)
		{
			menu = menu.Concat (new GUIHierarchyEventGUIMenu[] { CreateMenu ("menu_" + i, contentWrapper.rectTransform, menuData [i]) }).ToArray ();
		}

		for (i = 0; i < menuData.Length; i++)
		{
			menu [i].Initialize ();
		}
	}

	public virtual GUIHierarchyEventGUIMenu CreateMenu (string name, Transform parent, EventGUIMenuData menuData)
	{
		// The element is created under the given parent, gets the menu component, and is wired to
		// the manager, its data and this window before being registered as a hierarchy element and
		// a graphic exception.
		GUIHierarchyEventGUIMenu menu = manager.CreateUIElement (name, parent).gameObject.AddComponent<GUIHierarchyEventGUIMenu> ();
		menu.SetManager (manager);
		menu.menuData = menuData;
		menu.SetGUIHierarchyEventGUI (this);
		AddHierarchyElement (menu);
		AddGraphicException (menu);
		return menu;
	}

	public virtual GUIHierarchyEventGUI AddSubMenu (GUIHierarchyEventGUIMenuItem menuItem)
	{
		// Creating the sub-menu under this window's parent makes it a sibling window, named from
		// this object's name plus the item id.
		GUIHierarchyEventGUI subMenu = manager.CreateUIElement (gameObject.name + "_subMenu_" + menuItem.menuItemData.id, transform.parent).gameObject.AddComponent<GUIHierarchyEventGUI> ();
		subMenu.width = 200;
		subMenu.widthReference = GUIHierarchyWindowSizeReference.Window;
		subMenu.height = 10;
		subMenu.closable = false;
		subMenu.horizontalAlign = HorizontalAlign.None;
		subMenu.verticalAlign = VerticalAlign.None;
		subMenu.windowType = WindowType.Panel;
		subMenu.parentEventGUI = this;
		subMenu.parentEventGUIItem = menuItem;
		subMenu.SetManager (manager);
		// The sub-menu starts concealed and becomes visible only through ShowSubMenu.
		subMenu.ConcealHierarchy ();
		subMenu.SetVirtualScreen (virtualScreen);
		subMenu.CreatePositionAnchor ();
		subMenu.UpdatePositionAnchor ();
		// The sub-menu gets a single menu whose data is copied from this window's menu at the
		// index in the item's sub-menu settings, so that index must be below menu.Length.
		subMenu.SetMenuData (new EventGUIMenuData[] { menu [menuItem.menuItemData.settings.subMenuSettings.index].menuData });
		subMenu.SetWindowCanvas (windowCanvas);
		subMenus = subMenus.Concat (new GUIHierarchyEventGUI[] { subMenu }).ToArray ();

		// Registers the new object with k.events and layoutDefault so it joins the same event and
		// layout handling as this window.
		k.events.AddToReceivers (subMenu.gameObject, MessageSendingMethod.Send, false);
		layoutDefault.AddGUIHierarchyWindow (subMenu);
		return subMenu;
	}

	public override void Hide ()
	{
		base.Hide ();

		HideSubmenus ();
	}

	public virtual void HideSubmenus ()
	{
		int i = 0;

		for (i = 0; i < subMenus.Length; i++)
		{
			subMenus [i].Hide ();
		}
	}

	public override void OnDrag (PointerEventData eventData)
	{
		base.OnDrag (eventData);

		// Dragging counts as a frame move, so any open sub-menu is closed while its anchor item
		// moves.
		OnGraphicFramePositionChange ();
	}

	public override void OnGraphicFramePositionChange ()
	{
		int i = 0;

		base.OnGraphicFramePositionChange ();

		for (i = 0; i < subMenus.Length; i++)
		{
			if (subMenus [i].IsActive ())
			{
				subMenus [i].Hide ();
			}
		}
	}

	public virtual void ShowSubMenu (GUIHierarchyEventGUIMenuItem menuItem)
	{
		int i = 0;

		for (i = 0; i < subMenus.Length; i++)
		{
			// Only the first sub-menu tied to the item is shown; if none matches, nothing changes.
			if (subMenus [i].parentEventGUIItem == menuItem)
			{
				ShowSubMenu (subMenus [i]);
				break;
			}
		}
	}

	public virtual void ShowSubMenu (GUIHierarchyEventGUI subMenu)
	{
		int i = 0;

		for (i = 0; i < subMenus.Length; i++)
		{
			// A single loop shows the target and hides all others; if the target is already active
			// it fails the test and is hidden, so calling this on an open sub-menu closes it.
			if (subMenus [i] == subMenu && !subMenus [i].IsActive ())
			{
				if (subMenus [i].parentEventGUIItem != null)
				{
					// The sub-menu is anchored to the item's world rect before Show, so it opens
					// beside the item that opened it.
					Rect rect = GetWorldRect (subMenus [i].parentEventGUIItem);
					subMenus [i].SetAnchorRect (rect);
					subMenus [i].SetPositionByAnchor ();
				}
				subMenus [i].Show ();
			}
			else
			{
				subMenus [i].Hide ();
			}
		}
	}
}
