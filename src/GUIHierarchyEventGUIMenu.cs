using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
#if UNITY_EDITOR
using UnityEditor;
#endif
[System.Serializable]
public class GUIHierarchyEventGUIMenu : GUIHierarchyWindowContent
{
	public EventGUIMenuData menuData;
	public GUIHierarchyEventGUIMenuItem[] menuItems = new GUIHierarchyEventGUIMenuItem[0];
	
	protected GUIHierarchyEventGUIMenuItem menuItem;
	protected RectTransform menuItemRectTransform;
	protected GUIHierarchyEventGUI guiHierarchyEventGUI;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}
	
	public virtual void UpdateMenu()
	{
		int i = 0;
		bool _shouldUpdateEndSeparator = false;

		for (i = 0; i < menuItems.Length; i++)
		{
			if (menuItems[i].labelButton.label.label != null)
			{
				if (menuItems[i].labelButton.label.label.GetText() == "" && !menuItems[i].menuItemData.settings.hidden)
				{
					menuItems[i].menuItemData.settings.hidden = true;
					_shouldUpdateEndSeparator = true;
				}
			}
			
			if (menuItems[i].menuItemData.settings.hidden && menuItems[i].labelButton.label.label != null && menuItems[i].labelButton.label.label.GetText() != "")
			{
				menuItems[i].menuItemData.settings.hidden = false;
				_shouldUpdateEndSeparator = true;
			}
		}
		
		if (_shouldUpdateEndSeparator)
		{
			UpdateEndSeparators();
		}
	}
	
	public override bool InitializationRequirementsMet()
	{
		if (initialized)
		{
			return false;
		}
		
		return true;
	}
	
	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}
	
	public override void Initialize()
	{
		int i = 0;
		
		base.Initialize();
		
		guiHierarchyEventGUI.RegisterContent(this);
		
		for (i = 0; i < menuItems.Length; i++)
		{
			AddHierarchyElement(menuItems[i]);
		}
	}
	
	public override void SetContentActive()
	{
		base.SetContentActive();
		
		guiHierarchyEventGUI.SetTitle(menuData.GetTitle());
	}
	
	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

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
		
		for (i = 0; i < menuData.menuItems.Length && i < menuData.menuItemsOrder.Length; i++)
		{
			menuItemRectTransform = manager.CreateUIElement("button_" + i + "_" + menuData.menuItems[menuData.menuItemsOrder[i]].id, rectTransform, null);
			menuItem = menuItemRectTransform.gameObject.AddComponent<GUIHierarchyEventGUIMenuItem>();
			menuItem.menuItemData = menuData.menuItems[menuData.menuItemsOrder[i]];
			menuItem.useSeparator = menuData.settings.useSeparator;
			menuItem.buttonGap = menuData.settings.buttonGap;
			menuItem.SetManager(manager);
			menuItem.SetEmptyImage(true);
			menuItem.SetGUIHierarchyEventGUI(guiHierarchyEventGUI);
			menuItem.SetGUIHierarchyEventGUIMenu(this);
			guiHierarchyEventGUI.AddGraphicException(menuItem);
			menuItem.Initialize();
			
			AddHierarchyGraphic(menuItem);
			AddHierarchyGraphic(menuItem.endSeparator);
			
			if (menuItem.menuItemData.settings.subMenuSettings.enabled)
			{
				guiHierarchyEventGUI.AddSubMenu(menuItem);
			}
			
			menuItems = menuItems.Concat(new GUIHierarchyEventGUIMenuItem[]{menuItem}).ToArray();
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
		UpdateEndSeparators();
		
		base.UpdateAutoLayout();
		
		UpdateItemWidth();
	}
	
	public void UpdateItemWidth()
	{
		int i = 0;
		float _width = 0;
		float _itemWidth = 0;
		
		for (i = 0; i < menuItems.Length; i++)
		{
			_itemWidth = 0;
			
			if (menuItems[i].iconButton != null)
			{
				_itemWidth += menuItems[i].iconButton.rectTransform.rect.width;
			}
			
			if (menuItems[i].labelButton != null)
			{
				_itemWidth += menuItems[i].labelButton.layoutGroupSettings.padding.left;
				_itemWidth += menuItems[i].labelButton.layoutGroupSettings.padding.right;
				_itemWidth += menuItems[i].labelButton.label.text.preferredWidth;
			}
			
			if (menuItems[i].subMenuButton != null)
			{
				_itemWidth += menuItems[i].subMenuButton.rectTransform.rect.width;
			}
			
			if (_itemWidth % 2 != 0)
			{
				_itemWidth++;
			}
			
			if (_width < _itemWidth)
			{
				_width = _itemWidth;
			}
		}
		
		if (_width < guiHierarchyEventGUI.GetMinimumHeaderWidth())
		{
			_width = guiHierarchyEventGUI.GetMinimumHeaderWidth();
			
			if (_width % 2 != 0)
			{
				_width++;
			}
		}
		
		if (layoutElement == null) layoutElement = gameObject.AddComponent<LayoutElement>();
		
		if (layoutElement != null)
		{
			layoutElement.preferredWidth = _width;
		}
	}
	
	public virtual void UpdateEndSeparators()
	{
		int i = 0;
		bool lastButtonVisible = false;
		
		for (i = menuItems.Length - 1; i >= 0; i--)
		{
			if (!menuItems[i].menuItemData.settings.hidden)
			{
				if (!menuItems[i].gameObject.activeSelf)
				{
					menuItems[i].gameObject.SetActive(true);
				}
			}
			else
			{
				if (menuItems[i].gameObject.activeSelf)
				{
					menuItems[i].gameObject.SetActive(false);
				}
			}

			if (menuItems[i].endSeparator != null)
			{
				if (lastButtonVisible)
				{
					menuItems[i].endSeparator.gameObject.SetActive(true);
				}
				else
				{
					menuItems[i].endSeparator.gameObject.SetActive(false);
					
					if (!menuItems[i].menuItemData.settings.hidden)
					{
						lastButtonVisible = true;
					}
				}		
			}
			else
			{
				Debug.Log("menuItems[i].endSeparator == null");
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
	
	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	public virtual void SetGUIHierarchyEventGUI(GUIHierarchyEventGUI _guiHierarchyEventGUI)
	{
		guiHierarchyEventGUI = _guiHierarchyEventGUI;
	}
	
	public virtual void OnButtonClick(object[] _params)
	{
		PointerEventData eventData = (PointerEventData)_params[0];
		GUIHierarchyButton currentElement = (GUIHierarchyButton)_params[1];
		int i = 0;
		int j = 0;
		
		for (i = 0; i < menuItems.Length; i++)
		{
			if (menuItems[i].iconButton != null && menuItems[i].iconButton.rectTransform == currentElement.rectTransform)
			{				
				menuData.DoButtonClick(menuItems[i].menuItemData);
			}
			
			if (menuItems[i].labelButton != null && menuItems[i].labelButton.rectTransform == currentElement.rectTransform)
			{				
				menuData.DoButtonClick(menuItems[i].menuItemData);
			}
			
			if (menuItems[i].subMenuButton != null && menuItems[i].subMenuButton.rectTransform == currentElement.rectTransform)
			{				
				guiHierarchyEventGUI.ShowSubMenu(menuItems[i]);
			}
			
			for (j = 0; j < menuItems[i].secondaryFunctionIcons.Length; j++)
			{
				if (menuItems[i].secondaryFunctionIcons[j].rectTransform == currentElement.rectTransform)
				{
					EventGUIMenuItemData _menuItemData = menuItems[i].menuItemData;
					EventGUIMenuData _destinationMenuData = guiHierarchyEventGUI.menu[menuItems[i].secondaryFunctions[j].targetMenuIndex].menuData;
					
					_destinationMenuData.DoButtonClick(_menuItemData);
					
					currentElement.SetActiveState(!_menuItemData.active);
				}
			}
		}
	}
}
