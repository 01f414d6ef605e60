/*
 * Builds and runs a popup menu window. It is either the top-level menu, whose entries come from
 * k.guiTextDataManager.popupMenu, or a submenu, whose entries are the sub-items of the parent
 * entry it hangs from. InitializeHierarchy sets up the layout and calls CreateItems, which makes
 * one item per entry and, on the top menu, a submenu for each entry marked hasSubmenu. Each Update
 * syncs item visibility with the item data and measures one row height after each skin change. It
 * then sizes the window to show at most maximumItemVisibleCount rows within the virtual screen.
 * Hiding, hide actions, layout refresh and mouse-over checks are passed on to the submenus.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using UnityEngine.Networking.NetworkSystem;
using LitJson;
using UnityEngine.Video;
using EasyAR;

[System.Serializable]
public class GUIHierarchyPopupMenu:GUIHierarchyWindow, IDragHandler
{
	/// <summary>
	/// Set on a submenu to the menu that created it and null on the top menu. CreateItem and
	/// OnLongClicked check it, so only the top menu creates submenus and opens on long clicks.
	/// </summary>
	public GUIHierarchyPopupMenu parentPopupMenu;

	/// <summary>
	/// The entry in the parent menu that this submenu hangs from. When it is set, the menu uses
	/// submenu images and a different body top padding, and it takes its items from this entry's
	/// sub-item data.
	/// </summary>
	public GUIHierarchyPopupMenuItem parentPopupMenuItem;

	/// <summary>
	/// Rebuilt by CreateItems, which empties it and then lets CreateItem append one element per
	/// entry.
	/// </summary>
	public GUIHierarchyPopupMenuItem[] items=new GUIHierarchyPopupMenuItem[0];

	/// <summary>
	/// Cap on the number of visible rows that GetDesiredHeight counts toward the window height.
	/// </summary>
	public int maximumItemVisibleCount=12;
	
	/// <summary>
	/// Filled only on the top menu, by CreateItem, at most one submenu per entry that has a
	/// submenu.
	/// </summary>
	public GUIHierarchyPopupMenu[] subMenus=new GUIHierarchyPopupMenu[0];

	/// <summary>
	/// Becomes true once UpdateSizes has read nonzero paddings and a positive row height.
	/// OnSkinIdChange clears it so the sizes are measured again.
	/// </summary>
	protected bool gotSizes=false;
	
	protected float bodyPaddingTop=0f;

	protected float bodyPaddingBottom=0f;
	
	/// <summary>
	/// Height of one row: the first measurable button of the first item that yields a height, plus
	/// that item's separator.
	/// </summary>
	protected float itemHeight=0f;

	/// <summary>
	/// Absolute vertical sizeDelta of the scroll rect, which is the space the header and footer
	/// borders take from the window. It is added to the row heights in GetDesiredHeight.
	/// </summary>
	protected float menuOffset=0f;
	
	protected float dragDistance=0f;
	
	private Vector2 tmpV2;
	
	/// <summary>
	/// Widest label preferred width seen so far. It only ever grows and is applied to every label
	/// by UpdateMenuItemSize.
	/// </summary>
	public float maxLabelWidth=0f;

	public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		layoutDefault=_layoutDefault;
		// Registers this window with the layout so the layout can find it.
		layoutDefault.AddMissingReferenceGUIHierarchyWindow(this);
	}

	public override void Awake()
	{
		// Set before base.Awake. InitializeHierarchy later copies it into the preferred width.
		width=150;
		
		base.Awake();
	}

	public override void Start ()
	{
		base.Start();
	}
		
	public override void Update()
	{
		base.Update();
				
		// Sizes are measured before items are synced. When UpdateItems triggers a relayout, it can
		// then use the row height found in this same frame.
		UpdateSizes();

		UpdateItems();
	}
	
	public override void Show()
	{	
		base.Show();
		
		// Relayout after showing, so paddings and scroll rect insets match the current header and
		// footer borders.
		UpdateAutoLayout();
	}

	public override void Show(Vector2 position)
	{
		CreateHideAction(animationClipClose, transitionDuration);

		// Clears alignment so that the left/right and bottom alignment set by the menu button does
		// not override the explicit position.
		horizontalAlign=HorizontalAlign.None;
		verticalAlign=VerticalAlign.None;

		base.Show(position);
	}

	public override void Hide()
	{
		int i=0;
		
		base.Hide();
		
		if(k.popupMenu != null)
		{
			// Disables the k.popupMenu component as well, so it is not left enabled while the menu
			// is hidden.
			k.popupMenu.enabled=false;
		}
		
		// Submenus are hidden together with their parent menu.
		for(i=0;i < subMenus.Length;i++)
		{
			subMenus[i].Hide();
		}
	}

	public override void OnWindowAnimationStateClosed()
	{
		base.OnWindowAnimationStateClosed();
		
		UpdateAutoLayout();
	}

	public override void OnWindowAnimationStateOpened()
	{
		base.OnWindowAnimationStateOpened();
	}

	/// <summary>
	/// Copies each item's visible flag from its data whenever it differs from the data or from the
	/// game object's active state, and toggles the object to match. Any change triggers a single
	/// relayout, so the height follows the number of visible rows.
	/// </summary>
	public virtual void UpdateItems()
	{
		int i=0;
		bool changed=false;
		
		for(i=0;i < items.Length;i++)
		{
			if(items[i].visible != items[i].popupMenuTextItemData.popupMenuItemStruct.visible || items[i].visible != items[i].gameObject.activeSelf)
			{
				items[i].visible=items[i].popupMenuTextItemData.popupMenuItemStruct.visible;

				if(items[i].gameObject.activeSelf != items[i].visible)
				{
					items[i].gameObject.SetActive(items[i].visible);
				}

				changed=true;
			}
		}

		if(changed)
		{
			UpdateAutoLayout();
		}
	}

	public override void UpdateHeaderSize()
	{
		base.UpdateHeaderSize();
	}
	
	public override void UpdateContentFading()
	{
		base.UpdateContentFading();
	}
		
	public override void UpdateVisibility()
	{
		base.UpdateVisibility();
	}

	/// <summary>
	/// Shows only the given submenu and hides every other one, so at most one submenu is open.
	/// Before showing, the submenu is anchored to the world rect of its parent item, which puts it
	/// beside that entry.
	/// </summary>
	public virtual void ShowSubMenu(GUIHierarchyPopupMenu subMenu)
	{
		int i=0;

		for(i=0;i < subMenus.Length;i++)
		{
			if(subMenus[i] == subMenu)
			{
				if(subMenus[i].parentPopupMenuItem != null)
				{
					worldRect=GetWorldRect(subMenus[i].parentPopupMenuItem);
					subMenus[i].SetAnchorRect(worldRect);
				}

				subMenus[i].SetPositionByAnchor();

				subMenus[i].Show();
			}
			else
			{
				subMenus[i].Hide();
			}
		}
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}
						
	public override bool InitializationRequirementsMet()
	{
		// Waits until the manager is set and k.popupMenu reports that it is initialized.
		return(!initialized && manager != null && k.popupMenu.IsInitialized());
	}	
	
	public override bool ReadyToInitialize()
	{
		return(InitializationAllowed() && InitializationRequirementsMet());
	}

	public override void Initialize()
	{	
		int i=0;
		
		base.Initialize();
		
		for(i=0;i < items.Length;i++)
		{
			AddHierarchyElement(items[i]);
		}
		
		for(i=0;i < subMenus.Length;i++)
		{
			AddHierarchyElement(subMenus[i]);
		}
		
		// Registers for skin changes, which arrive in OnSkinIdChange.
		manager.SetSkinIdChangeCallbackObject(this);
	}
	
	public override void GetElementImageSettings()
	{
		base.GetElementImageSettings();
		
		// Submenus and the top menu use different header, body and footer image sets.
		if(parentPopupMenuItem != null)
		{
			headerImageId="GUI Submenu Top";
			bodyImageId="GUI Submenu Body";
			footerImageId="GUI Submenu Bottom";
		}
		else
		{
			headerImageId="GUI Window Popup Menu Top";
			bodyImageId="GUI Window Popup Menu Body";
			footerImageId="GUI Window Popup Menu Bottom";
		}
	}
	
	public override void SetupCoreLayoutGroupSettings()
	{		
		headerLayoutGroupSettings=new GUIHierarchyElementLayoutGroupSettings();
		// RectOffset arguments are left, right, top and bottom.
		headerLayoutGroupSettings.padding=new RectOffset(5,5,7,2);
		headerLayoutGroupSettings.fixPadding=new RectOffset(0,4,0,0);
		headerLayoutGroupSettings.paddingMirror=true;
		
		bodyLayoutGroupSettings=new GUIHierarchyElementLayoutGroupSettings();
		bodyLayoutGroupSettings.padding=new RectOffset(5,5,5,5);
		bodyLayoutGroupSettings.fixPadding=new RectOffset(0,4,0,0);
		bodyLayoutGroupSettings.paddingMirror=true;
		
		footerLayoutGroupSettings=new GUIHierarchyElementLayoutGroupSettings();
		footerLayoutGroupSettings.padding=new RectOffset(5,5,5,5);
		footerLayoutGroupSettings.fixPadding=new RectOffset(0,4,0,4);
		footerLayoutGroupSettings.paddingMirror=true;
	}
	
	public override void SetupContentWrapperPadding()
	{
		contentWrapperPadding=new RectOffset(0,0,0,0);
	}
	
	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();
		
		if(windowScrollRect != null)
		{
			contentWrapper=windowScrollRect.contentWrapper;
		}
		
		// Width follows the window and height follows the content. CreatePopupSubMenu later
		// switches a submenu's width to Content.
		widthReference=GUIHierarchyWindowSizeReference.Window;
		heightReference=GUIHierarchyWindowSizeReference.Content;
		
		layoutElementSettings=GetBaseLayoutElement();
		
		layoutElementSettings.preferredWidth=width;
		// Starting height only. UpdateHeight replaces it once the row sizes are known.
		layoutElementSettings.preferredHeight=250f;
		
		SetLayoutElement(layoutElementSettings);

		body.layoutGroupSettings=body.GetBaseHorizontalLayoutGroup();
		
		if(parentPopupMenuItem != null)
		{
			// Negative top padding pulls the body up under the header. UpdateAutoLayout later
			// replaces both paddings with the header and footer visual borders.
			body.layoutGroupSettings.padding.top=-9;
		}
		else
		{
			body.layoutGroupSettings.padding.top=-6;
		}

		body.layoutGroupSettings.padding.bottom=-5;

		body.SetHorizontalLayoutGroup(body.layoutGroupSettings);
		
		if(contentWrapper != null)
		{
			contentWrapper.layoutGroupSettings=new GUIHierarchyElementLayoutGroupSettings();

			contentWrapper.layoutGroupSettings.childForceExpandWidth=true;
			
			contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);
		}
		
		// Items are created last because CreateItems parents them under the scroll rect's content
		// wrapper.
		CreateItems();
	}

	public virtual void CreateItems()
	{
		int i=0;
		
		for(i=0;i < items.Length;i++)
		{
			// Destroys the old item objects immediately so the new ones are not laid out next to
			// them.
			DestroyImmediate(items[i].gameObject);
		}
		
		items=new GUIHierarchyPopupMenuItem[0];
		
		if(parentPopupMenuItem != null && parentPopupMenuItem.popupMenuTextItemData != null)
		{
			for(i=0;i < parentPopupMenuItem.popupMenuTextItemData.subMenuItems.Length;i++)
			{				
				// Each name is "item_<index>_<entry id>", and every sub-item carries the parent
				// entry's id. The last row gets no separator: with 3 entries, indexes 0 and 1 pass
				// true and index 2 passes false.
				CreateItem(parentPopupMenuItem.popupMenuTextItemData.subMenuItems[i],
								"item_"+i+"_"+parentPopupMenuItem.popupMenuTextItemData.popupMenuItemStruct.id,
								windowScrollRect.contentWrapper.transform,
								(i<parentPopupMenuItem.popupMenuTextItemData.subMenuItems.Length-1));
			}
		}
		else
		{
			for(i=0;i < k.guiTextDataManager.popupMenu.items.Length;i++)
			{
				CreateItem(k.guiTextDataManager.popupMenu.items[i],
								"item_"+i+"_"+k.guiTextDataManager.popupMenu.items[i].popupMenuItemStruct.id,
								windowScrollRect.contentWrapper.transform,
								(i<k.guiTextDataManager.popupMenu.items.Length-1));
			}
		}
		
		for(i=0;i < items.Length;i++)
		{
			AddHierarchyElement(items[i]);
		}
	}

	public virtual GUIHierarchyPopupMenuItem GetPopupMenuItem(string id)
	{
		if(layoutDefault == null)
		{
			// Falls back to the manager's current layout when no layout was given.
			layoutDefault=(GUIHierarchyLayoutDefault)manager.usedLayout;
		}

		if(layoutDefault && layoutDefault.popupMenu)
		{
			// Looks up the entry by id in the layout's top-level popup menu.
			return GetPopupMenuItem(layoutDefault.popupMenu, id);
		}

		return(null);
	}

	public virtual GUIHierarchyPopupMenuItem GetPopupMenuItem(GUIHierarchyPopupMenu parentPopupMenu, string id)
	{
		int i=0;
		
		// Linear search that returns the first item whose entry id matches. If nothing matches, it
		// logs and returns null.
		for(i=0;i < parentPopupMenu.items.Length;i++)
		{
			if(parentPopupMenu.items[i].popupMenuTextItemData.popupMenuItemStruct.id == id)
			{
				return parentPopupMenu.items[i];
			}
		}
		
		RenderSharp.Debug.Log("GetPopupMenuItem FAIL "+(parentPopupMenu != null ? parentPopupMenu.name : "parentPopupMenu ???"));

		return(null);
	}

	/// <summary>
	/// Builds a submenu row. The row shares the parent entry's item data and also keeps its own
	/// sub-item data. This overload never creates submenus.
	/// </summary>
	public virtual GUIHierarchyPopupMenuItem CreateItem(GUIPopupMenuTextSubMenuItemData popupMenuTextSubMenuItemData, string name, Transform parent, bool createSeparator)
	{
		GUIHierarchyPopupMenuItem popupMenuItem=manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyPopupMenuItem>();
		
		// Appended before any further setup, so lookups by id can already find the new item.
		items=items.Concat(new GUIHierarchyPopupMenuItem[]{popupMenuItem}).ToArray();
		
		AddHierarchyGraphic(popupMenuItem);

		popupMenuItem.SetParentPopupMenuItem(parentPopupMenuItem);
		popupMenuItem.popupMenuTextItemData=parentPopupMenuItem.popupMenuTextItemData;
		popupMenuItem.popupMenuTextSubMenuItemData=popupMenuTextSubMenuItemData;
		popupMenuItem.createSeparator=createSeparator;
				
		popupMenuItem.SetManager(manager);
		popupMenuItem.SetLayoutDefault(layoutDefault);
		
		return(popupMenuItem);
	}

	public virtual GUIHierarchyPopupMenuItem CreateItem(GUIPopupMenuTextItemData popupMenuTextItemData, string name, Transform parent, bool createSeparator)
	{
		GUIHierarchyPopupMenuItem popupMenuItem=manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyPopupMenuItem>();
		
		items=items.Concat(new GUIHierarchyPopupMenuItem[]{popupMenuItem}).ToArray();
		
		AddHierarchyGraphic(popupMenuItem);

		popupMenuItem.popupMenuTextItemData=popupMenuTextItemData;

		// Only the top menu creates submenus, so nesting stops at one level. The item is already
		// in items at this point, so GetPopupMenuItem(this, id) inside CreatePopupSubMenu can find
		// it as the submenu's parent item.
		if(popupMenuTextItemData.popupMenuItemStruct.hasSubmenu && parentPopupMenu == null)
		{
			subMenus=subMenus.Concat(new GUIHierarchyPopupMenu[]{CreatePopupSubMenu(popupMenuTextItemData)}).ToArray();
		}

		popupMenuItem.createSeparator=createSeparator;
				
		popupMenuItem.SetManager(manager);
		popupMenuItem.SetLayoutDefault(layoutDefault);
		
		return(popupMenuItem);
	}
	
	/// <summary>
	/// Creates a submenu as a sibling of this menu and parks it off screen at (-1000, -1000). It is
	/// made non-closable, set as a panel, linked to this menu and its entry, concealed, anchored
	/// and initialized. It is then added to the event receivers so its On… handlers receive
	/// messages. Returns null when there is no manager.
	/// </summary>
	public virtual GUIHierarchyPopupMenu CreatePopupSubMenu(GUIPopupMenuTextItemData popupMenuTextItemData)
	{
		if(manager)
		{
			GUIHierarchyPopupMenu popupMenu=manager.CreateUIElement("popupSubMenu_"+popupMenuTextItemData.popupMenuItemStruct.id, transform.parent).gameObject.AddComponent<GUIHierarchyPopupMenu>();
			popupMenu.transform.localPosition=new Vector3(-1000,-1000,0);


			popupMenu.closable=false;
			popupMenu.windowType=WindowType.Panel;

			popupMenu.parentPopupMenu=this;
			popupMenu.parentPopupMenuItem=GetPopupMenuItem(this,popupMenuTextItemData.popupMenuItemStruct.id);
						
			popupMenu.SetManager(manager);
			popupMenu.SetLayoutDefault(layoutDefault);
			
			popupMenu.ConcealHierarchy();

			popupMenu.SetVirtualScreen(virtualScreen);
			
			popupMenu.CreatePositionAnchor();
			popupMenu.UpdatePositionAnchor();

			popupMenu.Initialize();
			
			// Set after Initialize, so the submenu sizes to its content and UpdateAutoLayout runs
			// UpdateMenuItemSize for it.
			popupMenu.widthReference=GUIHierarchyWindowSizeReference.Content;

			k.events.AddToReceivers(popupMenu.gameObject, MessageSendingMethod.Send, false);
				
			return(popupMenu);
		}
		
		return(null);
	}
			
	public override void SetManager()
	{
		base.SetManager();
	}
		
	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}
		
	/// <summary>
	/// Relays out the submenus, then sets the body paddings from the header's top and footer's
	/// bottom visual borders. It then insets the scroll rect by them. Example: top border 12 and
	/// bottom border 8 give offsetMax.y -(12-5) = -7, offsetMin.y 8 and sizeDelta.y -(7+8) = -15,
	/// so GetDesiredHeight later uses a menuOffset of 15.
	/// </summary>
	public override void UpdateAutoLayout()
	{	
		int i=0;
		
		base.UpdateAutoLayout();
		
		for(i=0;i < subMenus.Length;i++)
		{
			subMenus[i].UpdateAutoLayout();
		}
		
		if(body != null && body.layoutGroupSettings != null)
		{
			body.layoutGroupSettings.padding.top=header.imageData.GetVisualBorder().top;

			body.layoutGroupSettings.padding.bottom=footer.imageData.GetVisualBorder().bottom;

			body.SetHorizontalLayoutGroup(body.layoutGroupSettings);
		}
		
		if(windowScrollRect != null)
		{
			tmpV2=windowScrollRect.rectTransform.offsetMax;
			tmpV2.y=(Mathf.Abs(body.layoutGroupSettings.padding.top)-5)*-1;
			windowScrollRect.rectTransform.offsetMax=tmpV2;
			
			tmpV2=windowScrollRect.rectTransform.offsetMin;
			tmpV2.y=Mathf.Abs(body.layoutGroupSettings.padding.bottom);
			windowScrollRect.rectTransform.offsetMin=tmpV2;
			
			tmpV2=windowScrollRect.rectTransform.sizeDelta;
			tmpV2.y=(Mathf.Abs(windowScrollRect.rectTransform.offsetMax.y)+windowScrollRect.rectTransform.offsetMin.y)*-1;
			windowScrollRect.rectTransform.sizeDelta=tmpV2;
		}

		// Only content-width menus, which are submenus, align their label widths.
		if(widthReference == GUIHierarchyWindowSizeReference.Content)
		{
			UpdateMenuItemSize();
		}
	}

	/// <summary>
	/// Finds the widest preferred label width, then gives every label that width so the column
	/// lines up. Because maxLabelWidth is never reset, labels do not shrink after a wider one has
	/// been seen.
	/// </summary>
	public void UpdateMenuItemSize()
	{
		int i=0;
		
		for(i=0;i < items.Length;i++)
		{
			if(items[i].labelButton != null && items[i].labelButton.label != null && maxLabelWidth < items[i].labelButton.label.labelLayoutElement.preferredWidth)
			{
				maxLabelWidth=items[i].labelButton.label.labelLayoutElement.preferredWidth;
			}
		}
			
		for(i=0;i < items.Length;i++)
		{
			if(items[i].labelButton != null && items[i].labelButton.label != null)
			{
				items[i].labelButton.SetLabelWidth(maxLabelWidth);
			}
		}
	}

	public virtual void UpdateSizes()
	{
		int i=0;
			
		// Runs until sizes are found. It runs again after OnSkinIdChange clears gotSizes.
		if(!gotSizes && body != null)
		{
			layoutGroupSettings=body.GetBaseHorizontalLayoutGroup();
			
			if(layoutGroupSettings != null)
			{
				bodyPaddingTop=layoutGroupSettings.padding.top;
				bodyPaddingBottom=layoutGroupSettings.padding.bottom;
			}
			
			// Tries the items in order, and for each one its button, icon button, label button,
			// left icon and right icon, keeping the first nonzero preferred height. The separator
			// height is then added, for example 30 + 2 = 32. The loop stops at the first item that
			// yields a height.
			for(i=0;i < items.Length;i++)
			{				
				itemHeight=0f;
				
				if(itemHeight == 0f && items[i].button != null)
				{
					layoutElementSettings=items[i].button.GetBaseLayoutElement();
				
					if(layoutElementSettings != null)
					{
						itemHeight=layoutElementSettings.preferredHeight;
					}
				}
				
				if(itemHeight == 0f && items[i].iconButton != null)
				{
					layoutElementSettings=items[i].iconButton.GetBaseLayoutElement();
				
					if(layoutElementSettings != null)
					{
						itemHeight=layoutElementSettings.preferredHeight;
					}
				}
				
				if(itemHeight == 0f && items[i].labelButton != null)
				{
					layoutElementSettings=items[i].labelButton.GetBaseLayoutElement();
				
					if(layoutElementSettings != null)
					{
						itemHeight=layoutElementSettings.preferredHeight;
					}
				}
				
				if(itemHeight <= 0f && items[i].iconLeftButton != null)
				{
					layoutElementSettings=items[i].iconLeftButton.GetBaseLayoutElement();
				
					if(layoutElementSettings != null)
					{
						itemHeight=layoutElementSettings.preferredHeight;
					}
				}
				
				if(itemHeight == 0f && items[i].iconRightButton != null)
				{
					layoutElementSettings=items[i].iconRightButton.GetBaseLayoutElement();
				
					if(layoutElementSettings != null)
					{
						itemHeight=layoutElementSettings.preferredHeight;
					}
				}
				
				if(itemHeight > 0)
				{	
					if(items[i].separator != null)
					{
						layoutElementSettings=items[i].separator.GetBaseLayoutElement();
					
						if(layoutElementSettings != null)
						{
							itemHeight+=layoutElementSettings.preferredHeight;
						}
					}
				}
				
				if(itemHeight > 0)
				{
					break;
				}
			}

			// If either padding is zero or no height was found, gotSizes stays false and the next
			// Update tries again.
			if(bodyPaddingTop != 0f && bodyPaddingBottom != 0f && itemHeight > 0)
			{
				gotSizes=true;

				UpdateHeight();
			}
		}
	}

	public override float GetMaximumHeight()
	{
		// Never lets the window grow past the height its rows need.
		return Mathf.Min(base.GetMaximumHeight(), GetDesiredHeight());
	}
	
	public override void OnSkinIdChange(float skinSize)
	{
		UnityEngine.Debug.Log(gameObject.name+" - OnSkinIdChange" ?? "");
		
		// Forces the next Update to re-measure and re-apply the height at the new skin size.
		gotSizes=false;
	}

	/// <summary>
	/// Example: screen height 800 and verticalOffset 20 give a limit of 760. With 15 active items,
	/// a cap of 12, itemHeight 32 and menuOffset 15, height is 12*32+15 = 399. With skinSize 2, 798
	/// exceeds 760, so one row is dropped: 367*2 = 734 fits. The first item's separator, say 2, is
	/// then subtracted to give 365, and the result is made even.
	/// </summary>
	public override float GetDesiredHeight()
	{
		int i=0;
		float height=0;
		float maximumHeight=0;

		maximumHeight=layoutDefault.virtualScreen.rectTransform.rect.height-verticalOffset*2f;

		menuOffset=Mathf.Abs(windowScrollRect.rectTransform.sizeDelta.y);
		
		int visibleCount=0;
		for(i=0;i < items.Length;i++)
		{
			// Counts active game objects, not the items' visible flags.
			if(items[i].gameObject.activeSelf)
			{
				visibleCount++;
			}
		}

		height=Mathf.Min(maximumItemVisibleCount,visibleCount)*itemHeight+menuOffset;

		// The height is compared after scaling by skinSize, because the limit is in screen-space
		// units.
		while(height*manager.skinSize > maximumHeight)
		{
			height-=itemHeight;
		}

		if(items.Length > 0 && items[0] != null && items[0].separator != null)
		{
			height-=items[0].separator.rectTransform.rect.height;
		}

		height=guiHierarchyExtendedLayoutElement.MakeEven(height);
		
		return(height);
	}

	public override void UpdateHeight()
	{
		if(body != null && gotSizes)
		{
			layoutElementSettings=GetBaseLayoutElement();
			
			if(layoutElementSettings != null)
			{
				// Minimum height is one row plus the border space. The layout element is only
				// pushed again when a value changed.
				if(layoutElementSettings.minHeight != itemHeight+menuOffset || layoutElementSettings.preferredHeight !=  GetDesiredHeight())
				{
					layoutElementSettings.minHeight=itemHeight+menuOffset;
					layoutElementSettings.preferredHeight=GetDesiredHeight();
					SetLayoutElement(layoutElementSettings);
				}
			}
		}
	}
		
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation();
	}

	public override void UpdateAnimationStates()
	{
		base.UpdateAnimationStates();
	}

	public override void StartContentChange()
	{
		base.StartContentChange();
	}
	
	public override void DoContentChange()
	{
		base.DoContentChange();
	}
	
	public override void EndContentChange()
	{		
		base.EndContentChange();
	}

	public override void SetTitle(string _title)
	{
		base.SetTitle(_title);
	}
	
	public override void SetTitle(string _title, string _rawTitle)
	{
		base.SetTitle(_title, _rawTitle);
	}

	public override void CreateHideAction(AnimationClip animationClipClose)
	{
		int i=0;
		
		base.CreateHideAction(animationClipClose,transitionDuration);
		
		// The same close clip and transition duration are applied to every submenu.
		for(i=0;i < subMenus.Length;i++)
		{
			subMenus[i].CreateHideAction(animationClipClose,transitionDuration);
		}
	}
	
	public override void OnGraphicFramePositionChange()
	{		
		base.OnGraphicFramePositionChange();
	}
	
	public override void OnReady()
	{
		base.OnReady();
	}

	public override void OnLanguageChanged(object[] _params)
	{
		base.OnLanguageChanged(_params);		
	}
	
	/// <summary>
	/// Expects the clicked entry's struct at index 0 and the clicked region at index 1. This only
	/// acts in a menu that has a parent entry and no submenus of its own. A click on its own parent
	/// entry, either on the submenu icon or on any entry whose id is not "Texts", asks the parent
	/// menu to show this submenu. Any other click hides it.
	/// </summary>
	public virtual void OnPopupMenuItemClick(object[] _params)
	{
		PopupMenuItemStruct popupMenuItemStruct=(PopupMenuItemStruct)_params[0];
		PopupMenuItemRegion popupMenuItemRegion=(PopupMenuItemRegion)_params[1];

		if(parentPopupMenuItem != null && parentPopupMenuItem.popupMenuTextItemData != null && subMenus.Length == 0)
		{
			if(parentPopupMenuItem.popupMenuTextItemData.popupMenuItemStruct == popupMenuItemStruct)
			{
				if(popupMenuItemRegion == PopupMenuItemRegion.SubmenuIcon || popupMenuItemStruct.id != "Texts")
				{
					parentPopupMenu.ShowSubMenu(this);
					return;
				}
			}

			Hide();
		}
	}
	
	public virtual void OnScreenResize(object[] _params)
	{
	}

	public virtual void OnScreenOrientationChanged(object[] _params)
	{
	}
	
	public virtual void OnBeforeCameraChange(object[] _params)
	{		
		// Closes the menu whenever the camera is about to change.
		Hide();
	}
	
	public virtual void OnRightClicked(object[] _params)
	{
	}
	
	public virtual void OnLongClicked(object[] _params)
	{
		// Only the top menu opens on a long click, and only once the scene has started and
		// k.popupMenu allows it.
		if(kGlobals.sceneStarted && k.popupMenu.popupOnLongClick && parentPopupMenu == null)
		{
			ClickPosition clickPosition=_params[0] as ClickPosition;

			OpenMenu(clickPosition);
		}
	}

	public override bool IsMouseOver()
	{
		int i=0;
		
		// Counts the pointer as over this menu when it is over any submenu, so clicks inside a
		// submenu do not reopen or close the menu.
		for(i=0;i < subMenus.Length;i++)
		{
			if(subMenus[i].IsMouseOver())
			{
				return(true);
			}
		}

		return base.IsMouseOver();
	}
	
	public virtual void OpenMenu(ClickPosition clickPosition)
	{
		// Converts the click from screen pixels to canvas units. This writes back into the
		// ClickPosition that was passed in.
		clickPosition.x=clickPosition.x/manager.GetScaleFactor();
		clickPosition.y=clickPosition.y/manager.GetScaleFactor();

		Vector3 position=new Vector3(clickPosition.x,clickPosition.y,0);

		// On a world-space canvas, the point is projected onto this menu's rectangle through the
		// canvas camera instead.
		if(manager.canvas.renderMode == RenderMode.WorldSpace)
		{
			RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform,new Vector2(clickPosition.x,clickPosition.y),manager.canvas.worldCamera,out position);
		}

		// Opens only when the pointer is not over the menu, the control bar, the tool bar, a page,
		// a window or a 2D or 3D text.
		if(!IsMouseOver() && !layoutDefault.controlBar.IsMouseOver() && !layoutDefault.toolBar.IsMouseOver() && !layoutDefault.IsMouseOverPage() && !layoutDefault.IsMouseOverWindow() && !layoutDefault.IsMouseOverText2D() && !layoutDefault.IsMouseOverText3D())
		{
			horizontalAlign=HorizontalAlign.None;
			verticalAlign=VerticalAlign.None;

			Show(new Vector2(position.x,position.y));
		}
	}

	public override void OnDrag()
	{
		base.OnDrag();
	}

	/// <summary>
	/// Handles drags on the menu by doing nothing.
	/// </summary>
	public override void OnDrag(PointerEventData eventData)
	{

	}
	
	/// <summary>
	/// While shown and not concealed, a click on anything outside this menu, its children, a
	/// submenu or a submenu's children hides the menu and all submenus. While hidden, a right click
	/// whose press and release are less than 10 units apart opens the menu at the pointer, provided
	/// mouse and touch input are free.
	/// </summary>
	public virtual void OnHierarchyElementClick(GUIHierarchyElement hierarchyElement, PointerEventData eventData)
	{
		int i=0;
		bool isChild=false;
		
		if(windowShown)
		{
			if(!IsConcealed())
			{
				isChild=IsChildOf(hierarchyElement,this);

				bool isSubChild=false;

				for(i=0;i < subMenus.Length;i++)
				{
					if(IsChildOf(hierarchyElement,subMenus[i]))
					{
						isSubChild=true;
						break;
					}
				}

				bool fromThis=rectTransform == hierarchyElement.rectTransform || isChild || isSubChild;
				bool fromSubMenu=false;

				for(i=0;i < subMenus.Length;i++)
				{
					if(subMenus[i].rectTransform == hierarchyElement.rectTransform)
					{
						fromSubMenu=true;
						break;
					}
				}

				if(!fromSubMenu && !fromThis)
				{
					Hide();
					
					for(i=0;i < subMenus.Length;i++)
					{
						subMenus[i].Hide();
					}
				}
			}
		}
		else
		{
			dragDistance=Vector2.Distance(eventData.pressPosition,eventData.position);
			
			if(eventData != null && dragDistance < 10 && eventData.button == PointerEventData.InputButton.Right && k.input.IsMouseFree() && k.input.IsTouchFree())
			{
				Show(eventData.position);
			}
		}
	}
}
