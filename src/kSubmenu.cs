/*
 * Shows a scrollable submenu beside the popup menu item passed to Show, fades and scales it in and
 * out, and turns clicks on its items into submenu events. Show fills the runtime state and calls
 * UpdateRects before it enables the component. Update then animates the fade, turns single-touch
 * drags into a damped scroll offset and, after fading out with a switch pending, reopens for the
 * new parent. OnGUI draws the visible items inside a scroll view, stores each item's rect for hit
 * tests, and raises DoSubmenuItemClick when a left press and its release land on the same item.
 * OnDisable clears the runtime state so the next Show starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/GUI/Submenu")]
public class kSubmenu : kGUIBase
{
	/// <summary>
	/// Insets from the screen edges that KeepOnScreen respects when it places the submenu.
	/// </summary>
	public RectSideOffset alignOffset = new RectSideOffset(0, 0, 0, 0);
	public int maxItemCount = 10; // 0 == dynamic size
	/// <summary>
	/// When set, CalcMaxItemCount limits the rows to what fits in the screen height, further capped
	/// by maxItemCount when that is above zero.
	/// </summary>
	public bool maxItemCountFitsToScreen = true;
	
	/// <summary>
	/// Scale the submenu starts from when fading in and shrinks toward when fading out.
	/// </summary>
	public float popupScale = 0.8f;
	/// <summary>
	/// Lerp rate per second for alpha and scale. At 60 fps and a value of 20, each frame covers
	/// about a third of the remaining distance.
	/// </summary>
	public float popupSpeed	= 20.0f;

	/// <summary>
	/// isScrolling ends once currentY is within this many pixels of desiredY. Until then, item
	/// clicks are ignored.
	/// </summary>
	public float scrollThreshold = 5f;
	/// <summary>
	/// Lerp rate for currentY toward desiredY. A value of zero or less jumps straight to the
	/// target.
	/// </summary>
	public float scrollDamping = 5f;
	public float scrollSpeed = 1f;
	
	/// <summary>
	/// Popup menu item whose submenu is shown. While it is null, Update, OnGUI and UpdateRects do
	/// nothing.
	/// </summary>
	private PopupMenuItemStruct parent = null;
	/// <summary>
	/// Row limit from CalcMaxItemCount, used to size menuRect.
	/// </summary>
	private int currentItemCount = 0;
	/// <summary>
	/// Last seen maxItemCount. Update compares the two to rebuild the rects when maxItemCount
	/// changes at runtime.
	/// </summary>
	private int lastMaxItemCount = 5;
	
	private GUIFadingState fadingState = GUIFadingState.None;
	private float currentAlpha = 1f;
	private float currentScale = 1f;
	
	/// <summary>
	/// desiredY is the drag target and currentY the damped value written to scrollPosition.y.
	/// scrollSize is the largest offset, and scrollable is true when the items are taller than the
	/// visible area.
	/// </summary>
	private bool canScroll = false;
	private bool isScrolling = false;
	private bool scrollable = false;
	private float scrollSize = 0f;
	private float currentY = 0f;
	private float desiredY = 0f;
	
	private Vector2 position = Vector2.zero;
	private Vector2 scrollPosition = Vector2.zero;
	
	/// <summary>
	/// menuRect is in screen GUI space. scrollRect is relative to menuRect and inset by the Submenu
	/// padding. itemsRect is the content size of all visible items inside the scroll view.
	/// </summary>
	private Rect menuRect = kConstants.NULLRECT;
	private Rect scrollRect = kConstants.NULLRECT;
	private Rect itemsRect = kConstants.NULLRECT;
	
	/// <summary>
	/// Set by KeepOnScreen. OnGUI scales around the top-left corner for Left and around the
	/// top-right corner for Right.
	/// </summary>
	private SubmenuPivotAlign pivotAlign = SubmenuPivotAlign.Left;
	
	/// <summary>
	/// Set when Show is called with another parent while open, so the fade-out in Update can reopen
	/// for switchToParent.
	/// </summary>
	private bool isSwitching = false;
	private PopupMenuItemStruct switchToParent = null;

	/// <summary>
	/// Item under the last left press. A release counts as a click only over this same item.
	/// </summary>
	private SubmenuItemStruct clickedItem = null;
	/// <summary>
	/// Last item the pointer was over while drawing. It is not cleared when the pointer leaves.
	/// </summary>
	private SubmenuItemStruct itemUnder = null;
	
	private Color tempColor;
	
	// --- INHERITED ------------------------------------------------------------------------------

	public virtual void Awake()
	{
		// Starts hidden. lastMaxItemCount is synced so Update does not rebuild the rects on the
		// first frame.
		lastMaxItemCount = maxItemCount;
		SetEnabled(false);
	}

	public virtual void Update()
	{
		if (parent != null)
		{
			StoreOldAxes();
			
			// A runtime change to maxItemCount resizes the open submenu.
			if (maxItemCount != lastMaxItemCount)
			{
				lastMaxItemCount = maxItemCount;
				UpdateRects();
			}
			
			switch (fadingState)
			{
				case GUIFadingState.FadingIn:
					currentAlpha = Mathf.Lerp(currentAlpha, 1f, Time.deltaTime * popupSpeed);
					currentScale = Mathf.Lerp(currentScale, 1f, Time.deltaTime * popupSpeed);
					// Snaps to exact values once both are within 0.02 of their targets, so the
					// lerp does not creep toward them forever.
					if ((currentAlpha > 0.98f) && (Mathf.Abs(1f - currentScale) < 0.02f))
					{
						fadingState = GUIFadingState.None;
						currentAlpha = 1f;
						currentScale = 1f;
					}
					break;
				
				case GUIFadingState.FadingOut:
					currentAlpha = Mathf.Lerp(currentAlpha, 0f, Time.deltaTime * popupSpeed);
					currentScale = Mathf.Lerp(currentScale, popupScale, Time.deltaTime * popupSpeed);
					if ((currentAlpha < 0.02f) && (Mathf.Abs(popupScale - currentScale) < 0.02f))
					{
						// HideImmediate calls SetEnabled(false). When that disables the component,
						// OnDisable clears isSwitching and switchToParent, so both are copied
						// first.
						bool _isSwitching = isSwitching;
						PopupMenuItemStruct _switchToParent = switchToParent;
						
						HideImmediate();
						
						// Show now sees the component disabled and takes its fresh-open branch for
						// the new parent.
						if (_isSwitching)
							Show(_switchToParent);
					}
					break;
			}
			
			// Scrolling
			if (!scrollable)
			{
				// Without overflow, the scroll offset stays pinned at the top.
				desiredY = 0f;
				currentY = 0f;
			}
			
			// Set every frame here. GUIDrawItems may clear it during the GUI pass, and while it is
			// false the scroll targets follow the scroll view's own position.
			canScroll = true;
				
			if (canScroll)
			{
				if (Input.touchCount == 1)
				{
					Touch touch = Input.touches[0];
					if (scrollable && IsPositionOverMenu(touch.position))
					{
						// Scales the touch delta to this frame's length. For example, a frame of
						// 0.016 s and a touch delta time of 0.032 s give 0.5, which halves the
						// movement. A zero, NaN or infinite factor falls back to 1.
						float timeFactor = Time.deltaTime / touch.deltaTime;
						if (timeFactor == 0 || float.IsNaN(timeFactor) || float.IsInfinity(timeFactor))
							timeFactor = 1f;

						Vector2 movement = touch.deltaPosition * timeFactor;				
						// Touch positions grow upward, so an upward drag raises desiredY and the
						// content moves up with the finger.
						desiredY += movement.y;
						
						isScrolling = true;

						kService.popupMenu.ResetUptimeTimer();
					}
				}
				
				// Within 1 pixel, currentY jumps to desiredY rounded up; for example, 41.3 becomes
				// 42. Clamping to the range 0 to scrollSize happens only in the lerp branch.
				if (Mathf.Abs(currentY - desiredY) < 1f)
				{
					currentY = Mathf.Ceil(desiredY);
				}
				else
				{
					desiredY = Mathf.Clamp(desiredY, 0f, scrollSize);
					currentY = (scrollDamping > 0f) ?
						Mathf.Lerp(currentY, desiredY, Time.deltaTime * scrollDamping) :
						desiredY;
				}
				
				scrollPosition.y = currentY;
				
				// Clicks stay blocked until the damped offset has nearly caught up with the drag.
				if (isScrolling && Mathf.Abs(currentY - desiredY) < scrollThreshold)
					isScrolling = false;
			}
			
			StoreNewAxes();
		}
	}
	
	// --- INTERFACE ------------------------------------------------------------------------------

	public virtual void Show(PopupMenuItemStruct _parent)
	{
		// While the submenu is open, a different parent starts a fade-out that reopens the submenu
		// for the new parent. Showing the same parent again does nothing.
		if (enabled)
		{
			if (_parent != parent)
			{
				switchToParent = _parent;
				isSwitching = true;
				
				Hide();
			}
		}
		else
		{
			// Starts transparent and at popupScale so that Update fades it in.
			parent = _parent;
			position = Vector2.zero;
			currentAlpha = 0f;
			currentScale = popupScale;
			fadingState = GUIFadingState.FadingIn;
			
			kService.popupMenu.ResetUptimeTimer();

			// UpdateRects runs before SetEnabled(true) because OnEnable reads itemsRect and
			// menuRect to choose the first scroll position.
			UpdateRects();
			SetEnabled(true);
			
			kService.events.DoSubmenuShow(parent);
		}
	}
	
	public virtual void Hide()
	{
		// Only starts the fade. Update calls HideImmediate once alpha and scale reach their
		// targets.
		if (enabled)
			fadingState = GUIFadingState.FadingOut;
	}
	
	public virtual void HideImmediate()
	{
		// Raises the hide event while parent is still set, since disabling can lead to OnDisable,
		// which sets parent to null.
		kService.events.DoSubmenuHide(parent);
		SetEnabled(false);
	}

	public virtual SubmenuItemStruct GetItem(string parentId, string id)
	{
		// Finds the popup item by parentId, then returns the first submenu entry whose id matches,
		// or null if either lookup fails.
		SubmenuItemStruct item = null;
		
		PopupMenuItemStruct popupItem = kService.popupMenu.GetItem(parentId);
		if (popupItem != null)
		{
			foreach (SubmenuItemStruct tempItem in popupItem.submenu)
			{
				if (kUtils.StringsEqual(id, tempItem.id, true))
				{
					item = tempItem;
					break;
				}
			}
		}
		
		return item;
	}
	
	public virtual JsonData GetItemData(JsonData jsonData, string parentId, string id)
	{
		// Same lookup on JSON: the parent entry's "submenu" object is scanned by key. It returns
		// null when the parent, the key or a match is missing.
		JsonData item = null;
		
		JsonData parent = kService.popupMenu.GetItemData(jsonData, parentId);
		if (parent == null)
			return item;
		
		if (!kJson.JsonContainsKey(parent, "submenu"))
			return item;
		
		// Any exception while iterating is swallowed, and the method returns the match found so
		// far, or null.
		try
		{
			foreach (KeyValuePair<string, JsonData> kvp in parent["submenu"])
			{
				JsonData itemJsonData = kvp.Value;
				string itemId = kvp.Key;
				
				if (kUtils.StringsEqual(id, itemId, true))
				{
					item = itemJsonData;
					break;
				}
			}
		}
		catch (System.Exception)
		{
		}
		
		return item;
	}
	
	public virtual void SetItemText(string parentId, string id, string text)
	{
		// Each setter and getter below looks up the entry with GetItem. Setters do nothing for a
		// missing entry, and getters return an empty string or false.
		SubmenuItemStruct item = GetItem(parentId, id);
		if (item != null)
			item.SetText(text);
	}
	
	public virtual string GetItemText(string parentId, string id)
	{
		string text = "";

		SubmenuItemStruct item = GetItem(parentId, id);
		if (item != null)
			text = item.label.GetText();

		return text;
	}
	
	public virtual void SetItemAltText(string parentId, string id, string altText)
	{
		SubmenuItemStruct item = GetItem(parentId, id);
		if (item != null)
			item.SetAltText(altText);
	}
	
	public virtual string GetItemAltText(string parentId, string id)
	{
		string altText = "";

		SubmenuItemStruct item = GetItem(parentId, id);
		if (item != null)
			altText = item.altLabel.GetText();

		return altText;
	}

	public virtual void SetItemVisible(string parentId, string id, bool visible)
	{
		SubmenuItemStruct item = GetItem(parentId, id);
		if (item != null)
		{
			item.SetVisible(visible);
			// Visibility changes the row count, so the rects are rebuilt.
			UpdateRects();
		}
	}

	public virtual bool GetItemVisible(string parentId, string id)
	{
		bool visible = false;

		SubmenuItemStruct item = GetItem(parentId, id);
		if (item != null)
			visible = item.visible;

		return visible;
	}
	
	public virtual void SetItemState(string parentId, string id, bool state)
	{
		SubmenuItemStruct item = GetItem(parentId, id);
		if (item != null)
			item.SetState(state);
	}

	public virtual bool GetItemState(string parentId, string id)
	{
		bool state = false;

		SubmenuItemStruct item = GetItem(parentId, id);
		if (item != null)
			state = item.state;

		return state;
	}
	
	public virtual void ResetItemStates(string parentId)
	{
		// The three reset methods do nothing when the parent is missing or has no submenu.
		PopupMenuItemStruct item = kService.popupMenu.GetItem(parentId);
		if (item == null)
			return;
		
		if (!item.hasSubmenu)
			return;
		
		foreach (SubmenuItemStruct submenuItem in item.submenu)
			submenuItem.SetState(false);
	}
	
	public virtual void ResetIconLeftStates(string parentId)
	{
		PopupMenuItemStruct item = kService.popupMenu.GetItem(parentId);
		if (item == null)
			return;
		
		if (!item.hasSubmenu)
			return;
		
		foreach (SubmenuItemStruct submenuItem in item.submenu)
			submenuItem.SetIconLeftState(false);
	}
	
	public virtual void ResetIconRightStates(string parentId)
	{
		PopupMenuItemStruct item = kService.popupMenu.GetItem(parentId);
		if (item == null)
			return;
		
		if (!item.hasSubmenu)
			return;
		
		foreach (SubmenuItemStruct submenuItem in item.submenu)
			submenuItem.SetIconRightState(false);
	}

	public virtual PopupMenuItemStruct GetParent()
	{
		return parent;
	}
	
	public virtual Vector2 GetPosition()
	{
		return position;
	}
	
	public virtual Vector2 GetScrollPosition()
	{
		return scrollPosition;
	}
	
	public virtual Rect GetRect()
	{
		return menuRect;
	}
	
	public virtual SubmenuItemStruct GetItemUnder()
	{
		return itemUnder;
	}
	
	// --- CHECKERS -------------------------------------------------------------------------------
	
	public virtual bool IsMouseOverMenu()
	{
		// menuRect is in GUI space, so the mouse position goes through ReverseY before the test.
		return enabled && menuRect.Contains(kUtils.ReverseY(Input.mousePosition));
	}
	
	public virtual bool IsTouchOverMenu()
	{
		// The conditional applies to the whole conjunction. With the submenu disabled or with no
		// touches it returns false; otherwise it tests the last touch.
		return enabled && Input.touchCount > 0 ? menuRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount - 1).position)) : false;
	}
	
	// --- UTILS ----------------------------------------------------------------------------------

	public virtual void UpdateRects()
	{
		// CalcMaxItemCount may move position.y, UpdateMenuRects reads position, and KeepOnScreen
		// then places menuRect and overwrites position, so this order matters.
		if (parent != null)
		{
			currentItemCount = CalcMaxItemCount();
			UpdateMenuRects();
			UpdateItemsRects();
			KeepOnScreen();
		}
	}
	
	 public virtual int GetCurrentLanguagePositionInLanguages()
    {
		// Get item position in list
		int tempPosition = 0;
		int position = 0;

		// The sort reorders the array that kData.languages refers to, by each language's order
		// value.
		LanguageStruct[] tempFont = kData.languages;

		// Initialize sort if we have items
		if (tempFont.Length > 0)
		kUtils.QuickSort(
			tempFont,
			0,
			tempFont.Length - 1,
			LanguageItemCompareOrder
		);

		// Loop all languages
		for (tempPosition = 0; tempPosition < tempFont.Length; tempPosition++)
		{
			// Check if language and current language ID are the same
			if (tempFont[tempPosition].id == k.data.languageId)
			{
				// Store position
				position = tempPosition + 1;
			}
		}
    
        // The 1-based index of the current language after sorting, or 0 when no id matches. With
        // duplicate ids, the last match wins.
        return position;
    }
    
	public static int LanguageItemCompareOrder(object _i1, object _i2)
    {
        // Returns -1, 0 or 1 by comparing the order fields, so QuickSort gives ascending order.
        LanguageStruct i1 = _i1 as LanguageStruct;
        LanguageStruct i2 = _i2 as LanguageStruct;

        int compare = 0;
        if (i1.order < i2.order)
            compare--;
        else if (i1.order > i2.order)
            compare++;

        return compare;
    }
	
	private int GetVisibleItemsCount()
	{
		// Counts only rows with visible set. Hidden rows take no space in any rect.
		int count = 0;
		if (parent != null)
			foreach (SubmenuItemStruct item in parent.submenu)
				if (item.visible)
					count++;

		return count;
	}
	
	private void KeepOnScreen()
	{
		float tempY = 0f;
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (parent != null && skin)
		{
			bool rtl = kService.data.IsRightToLeft();
			
			GUIStyle submenuStyle = skin.GetStyle("Popup Menu");
			
			Rect popupMenuRect = kService.popupMenu.GetRect();
			Vector2 popupMenuScrollPosition = kService.popupMenu.GetScrollPosition();
			
			float calcX = popupMenuRect.width + menuRect.width + submenuStyle.margin.left + submenuStyle.margin.right;
			// If the submenu would cross the right limit in left-to-right mode, it flips to the
			// left of the popup menu. For example, popup x 600 and width 200, submenu width 180
			// and margins 4+4 give 600+388 = 988. That is past a right edge of 960, so x becomes
			// 600-180+4 = 424.
			if (popupMenuRect.x + calcX > kScreen.rect.right - alignOffset.right && !rtl)
			{
				menuRect.x = popupMenuRect.x - menuRect.width + submenuStyle.margin.left;
				pivotAlign = SubmenuPivotAlign.Left;
			}
			else if (popupMenuRect.x - menuRect.width < kScreen.rect.left + alignOffset.left && rtl)
			{
				menuRect.x = popupMenuRect.x + popupMenuRect.width + submenuStyle.margin.right;
				pivotAlign = SubmenuPivotAlign.Right;
			}
			else if (rtl)
			{
				menuRect.x = popupMenuRect.x - menuRect.width + submenuStyle.margin.left;
				pivotAlign = SubmenuPivotAlign.Left;
			}
			else
			{
				menuRect.x = popupMenuRect.x + popupMenuRect.width + submenuStyle.margin.right;
				pivotAlign = SubmenuPivotAlign.Right;
			}
			
			// Aligns the top with the parent row's on-screen y: the popup's y plus the row's y,
			// minus the popup's scroll offset.
			if (parent != null && parent.rect != kConstants.NULLRECT)
			{
				tempY = popupMenuRect.y + (parent.rect.y - popupMenuScrollPosition.y);
			}
			else
			{
				tempY = menuRect.y;
			}
			
			// If the submenu would overflow the bottom, it is pushed up. For example, y 500 and
			// height 178 with a bottom of 600 give y = 422.
			if (tempY + menuRect.height > kScreen.rect.bottom - alignOffset.bottom)
			{
				menuRect.y = kScreen.rect.bottom - menuRect.height - alignOffset.bottom;
			}
			else
			{
				menuRect.y = tempY;
			}
			
			position = new Vector2(menuRect.x, menuRect.y);
		}
	}
	
	private void UpdateMenuRects()
	{
		if (parent != null)
		{
			GUISkin skin = kService.skinManager.GetCurrentGUISkin();
			if (skin)
			{
				GUIStyle submenuStyle = skin.GetStyle("Submenu");
				GUIStyle submenuItemStyle = skin.GetStyle("Submenu Item");
				GUIStyle submenuSeparatorStyle = skin.GetStyle("Submenu Separator");
				
				int submenuHorizontalPadding = submenuStyle.padding.left + submenuStyle.padding.right;
				int submenuVerticalPadding = submenuStyle.padding.top + submenuStyle.padding.bottom;
				
				// menuRect shows at most currentItemCount rows. For example, 5 rows of 30 with
				// separators of 2 and padding of 20 give 150+8+20 = 178.
				int visibleItemsCount = GetVisibleItemsCount();
				int visibleItems = (visibleItemsCount < currentItemCount) ? visibleItemsCount : currentItemCount;
				menuRect = new Rect(
					position.x,
					position.y,
					submenuItemStyle.fixedWidth + submenuHorizontalPadding,
					submenuItemStyle.fixedHeight * visibleItems + submenuSeparatorStyle.fixedHeight * (visibleItems - 1) + submenuVerticalPadding
				);
				
				scrollRect = new Rect(
					(float)submenuStyle.padding.left,
					(float)submenuStyle.padding.top,
					menuRect.width - submenuHorizontalPadding,
					menuRect.height - submenuVerticalPadding
				);
				
				// itemsRect covers every visible row, so it is taller than scrollRect whenever
				// there are more rows than fit, which enables scrolling.
				itemsRect = new Rect(
					0f,
					0f,
					submenuItemStyle.fixedWidth,
					submenuItemStyle.fixedHeight * visibleItemsCount + submenuSeparatorStyle.fixedHeight * (visibleItemsCount - 1)
				);
			}
		}
	}

	private void UpdateItemsRects()
	{
		if (parent != null)
			foreach (SubmenuItemStruct item in parent.submenu)
				item.ResetRect();
	}
	
	private int CalcMaxItemCount()
	{
		int max = maxItemCount;
		
		if (maxItemCountFitsToScreen)
		{
			GUISkin skin = kService.skinManager.GetCurrentGUISkin();
			if (skin)
			{
			    GUIStyle submenuStyle = skin.GetStyle("Submenu");
				GUIStyle submenuItemStyle = skin.GetStyle("Submenu Item");
				GUIStyle submenuSeparatorStyle = skin.GetStyle("Submenu Separator");
				
				// For example, a screen height of 800, padding of 10+10, rows of 30 and separators
				// of 2 give 780 / 32 = 24 rows, integer division. A maxItemCount of 10 then caps
				// this at 10.
				int itemsHeight = Mathf.FloorToInt(kScreen.rect.height - (submenuStyle.padding.top + submenuStyle.padding.bottom));
				int itemsHeightMod = Mathf.FloorToInt(submenuItemStyle.fixedHeight + submenuSeparatorStyle.fixedHeight);
				max = Mathf.FloorToInt(itemsHeight / itemsHeightMod);
				if (maxItemCount > 0 && max > maxItemCount)
					max = maxItemCount;
				// When maxItemCount is 0 and not all visible rows fit, position.y is set to the
				// screen bottom. KeepOnScreen uses it when the parent row has no rect and then
				// pushes the menu up.
				if (maxItemCount == 0 && max < GetVisibleItemsCount())
					position.y = kScreen.rect.bottom;
			}
		}
		
		return max;
	}

	private bool IsPositionOverMenu(Vector2 position)
	{
		return parent != null && menuRect.Contains(kUtils.ReverseY(position));
	}

	// --- GUI ------------------------------------------------------------------------------------

	public virtual void OnGUI()
	{
		if (parent != null && k.service.UsingOnGUI())
		{
#pragma warning disable 0429
#pragma warning disable 0219
			bool rtl = kService.data.IsRightToLeft();
#pragma warning restore 0219
#pragma warning restore 0429
			
			GUI.skin = kService.skinManager.GetCurrentGUISkin();

			// Alpha follows the fade. It is reset to 1 after drawing, so other GUI drawn later is
			// not faded.
			GUI.depth = kConstants.GUI_DEPTH_SUBMENU;
			tempColor = GUI.color;
			tempColor.a = currentAlpha;
			GUI.color = tempColor;
			
			// Scales by currentScale around a top corner, chosen by pivotAlign.
			if (pivotAlign == SubmenuPivotAlign.Left)
			{
				GUIUtility.ScaleAroundPivot(Vector2.one * currentScale, new Vector2(menuRect.x, menuRect.y));
			}
			else
			{
				GUIUtility.ScaleAroundPivot(Vector2.one * currentScale, new Vector2(menuRect.x + menuRect.width, menuRect.y));
			}

			GUI.BeginGroup(menuRect, "", "Submenu");
			GUIDrawItems(rtl, Event.current);
			GUI.EndGroup();
			
			if (scrollable)
				GUIDrawScrollShadows(rtl, Event.current);

			// Consumes input events over the submenu so GUI drawn beneath it does not also react.
			// Layout and repaint events are left alone.
			if ((Event.current.type != EventType.Layout) && (Event.current.type != EventType.Repaint) && menuRect.Contains(Event.current.mousePosition))
				Event.current.Use();

			tempColor = GUI.color;
			tempColor.a = 1f;
			GUI.color = tempColor;
		}
	}

	private void GUIDrawItems(bool isRTL, Event eventReference)
	{
		Rect rect;
		
		GUIStyle submenuItemStyle = GUI.skin.GetStyle("Submenu Item");
		GUIStyle submenuSeparatorStyle = GUI.skin.GetStyle("Submenu Separator");
		
		// Inside the scroll view, coordinates are relative to the content, so item rects and mouse
		// positions share one space.
		scrollPosition = GUI.BeginScrollView(scrollRect, scrollPosition, itemsRect, GUIStyle.none, GUIStyle.none);

		int visibleCount = 0;
		for (int i = 0; i < parent.submenu.Length; i++)
		{
			if (parent.submenu[i].visible)
			{
				// Rows are packed by visible index. For example, with rows of 30 and separators of
				// 2, the third visible row starts at y 64.
				rect = new Rect(
					0f,
					(submenuItemStyle.fixedHeight + submenuSeparatorStyle.fixedHeight) * visibleCount,
					submenuItemStyle.fixedWidth,
					submenuItemStyle.fixedHeight
				);

				GUIDrawItem(parent.submenu[i], rect, isRTL, eventReference);
				GUI.Box(new Rect(0f, rect.y + rect.height, rect.width, submenuSeparatorStyle.fixedHeight), "", submenuSeparatorStyle);

				visibleCount++;
			}
		}
		
		GUI.EndScrollView();

		// Computed after drawing, so the rest of the pass and the next Update see this frame's
		// overflow.
		scrollable = itemsRect.height > scrollRect.height;
		scrollSize = itemsRect.height - scrollRect.height;
		if (scrollSize < 0f)
			scrollSize = 0f;
		
		// Once the GUI has used the event, scrolling is disabled for the remainder of this GUI
		// pass.
		if (canScroll)
			canScroll = scrollable && eventReference.type != EventType.Used;
		
		if (eventReference.type == EventType.Used)
			kService.popupMenu.ResetUptimeTimer();
	
		// While scrolling is off, the targets follow the scroll view's own position, such as after
		// a mouse wheel, so Update does not pull it back.
		if (!canScroll)
		{
			desiredY = scrollPosition.y;
			currentY = scrollPosition.y;
		}
	}
	
	private void GUIDrawItem(SubmenuItemStruct item, Rect rect, bool isRTL, Event eventReference)
	{
		GUIStyle submenuItemIconStyle = GUI.skin.GetStyle("Submenu Item Icon");
		int submenuItemIconTotalWidth = Mathf.FloorToInt(submenuItemIconStyle.fixedWidth * 2);
		
		int totalWidth = 0;
		
		// DoubleIcon draws two icons side by side, and only when all four textures are set. The
		// left and right states choose each texture.
		if (item.type == SubmenuItemType.DoubleIcon)
		{
			totalWidth = Mathf.FloorToInt(submenuItemIconTotalWidth + submenuItemIconStyle.margin.left + submenuItemIconStyle.margin.right);
			Rect itemIcon_0_Rect = new Rect(
				isRTL ? rect.width - submenuItemIconStyle.margin.right - submenuItemIconStyle.fixedWidth : submenuItemIconStyle.margin.left,
				rect.y + (rect.height - 2f) / (submenuItemIconStyle.fixedHeight / 2f) + (submenuItemIconStyle.margin.top - submenuItemIconStyle.margin.bottom),
				submenuItemIconStyle.fixedWidth,
				submenuItemIconStyle.fixedHeight
				);
			Rect itemIcon_1_Rect = new Rect(
				isRTL ? rect.width - submenuItemIconStyle.margin.right - submenuItemIconTotalWidth : itemIcon_0_Rect.x + itemIcon_0_Rect.width,
				rect.y + (rect.height - 2f) / (submenuItemIconStyle.fixedHeight / 2f) + (submenuItemIconStyle.margin.top - submenuItemIconStyle.margin.bottom),
				submenuItemIconStyle.fixedWidth,
				submenuItemIconStyle.fixedHeight
				);
			
			if (item.iconLeftEnabled != null && item.iconLeftDisabled != null &&
				item.iconRightEnabled  != null && item.iconRightDisabled != null)
			{
				GUI.Box(itemIcon_0_Rect, item.iconLeftState  ? item.iconLeftEnabled : item.iconLeftDisabled, submenuItemIconStyle);
				GUI.Box(itemIcon_1_Rect, item.iconRightState ? item.iconRightEnabled : item.iconRightDisabled, submenuItemIconStyle);
			}
		}
		else if (item.type == SubmenuItemType.DoubleSizedIcon)
		{
			totalWidth = Mathf.FloorToInt(submenuItemIconTotalWidth + submenuItemIconStyle.margin.left + submenuItemIconStyle.margin.right);
			Rect itemIcon_0_Rect = new Rect(
				isRTL ? rect.width - submenuItemIconStyle.margin.right - submenuItemIconTotalWidth : submenuItemIconStyle.margin.left,
				rect.y + (rect.height - 2f) / (submenuItemIconStyle.fixedHeight / 2f) + (submenuItemIconStyle.margin.top - submenuItemIconStyle.margin.bottom),
				submenuItemIconStyle.fixedWidth,
				submenuItemIconStyle.fixedHeight
				);
			
			// The style is shared with the whole skin, so its width is doubled only for this draw
			// and then put back.
			if (item.iconLeftEnabled != null && item.iconLeftDisabled != null)
			{
				int originalWidth = Mathf.FloorToInt(submenuItemIconStyle.fixedWidth);
				// With the doubled width, one icon spans both icon slots.
				submenuItemIconStyle.fixedWidth = submenuItemIconStyle.fixedWidth * 2;
				
				GUI.Box(itemIcon_0_Rect, item.state ? item.iconLeftEnabled : item.iconLeftDisabled, submenuItemIconStyle);
				
				submenuItemIconStyle.fixedWidth = originalWidth;
			}
		}
		else
		{
			totalWidth = Mathf.FloorToInt(submenuItemIconStyle.fixedWidth + submenuItemIconStyle.margin.left + submenuItemIconStyle.margin.right);
			Rect itemIconRectStyle = new Rect(
				isRTL ? rect.width - submenuItemIconStyle.margin.right - submenuItemIconStyle.fixedWidth : submenuItemIconStyle.margin.left,
				rect.y + (rect.height - 2f) / (submenuItemIconStyle.fixedHeight / 2f) + (submenuItemIconStyle.margin.top - submenuItemIconStyle.margin.bottom),
				submenuItemIconStyle.fixedWidth,
				submenuItemIconStyle.fixedHeight
				);
			
			if (item.iconLeftEnabled != null && item.iconLeftDisabled != null)
				GUI.Box(itemIconRectStyle, item.state ? item.iconLeftEnabled : item.iconLeftDisabled, submenuItemIconStyle);
		}

		// Records the rect only once after each ResetRect, in scroll-content coordinates.
		if (item.rect == kConstants.NULLRECT)
			item.SetRect(rect);
	
		GUIStyle submenuItemLabelStyle = GUI.skin.GetStyle("Submenu Item Label");
		// The label fills the width left after the icon area. In right-to-left mode it starts at
		// 0, because the icons sit on the right.
		Rect itemLabelRect = new Rect((float)(isRTL ? 0 : totalWidth), rect.y, rect.width - totalWidth, rect.height);

		Color tempTextColor = submenuItemLabelStyle.normal.textColor;
		if (item.state)
			submenuItemLabelStyle.normal.textColor = submenuItemLabelStyle.active.textColor;
		
		int tempFontSize = submenuItemLabelStyle.fontSize;
		
		// For items whose data is a LanguageStruct with id "ja", "zh" or "ko", the font size is
		// raised by the SM_FONT_PERCENT_JAPAN percentage.
		if (item.data != null)
			if (item.data as LanguageStruct != null)
				if ((item.data as LanguageStruct).id == "ja" || (item.data as LanguageStruct).id == "zh" || (item.data as LanguageStruct).id == "ko")
					submenuItemLabelStyle.fontSize = Mathf.RoundToInt(kUtils.IncreaseByPercent(submenuItemLabelStyle.fontSize, kConstants.SM_FONT_PERCENT_JAPAN));
				
		GUI.Label(itemLabelRect, item.GetText(), submenuItemLabelStyle);
		
		// Restores the shared label style so rows drawn later are not affected.
		submenuItemLabelStyle.normal.textColor = tempTextColor;	
		submenuItemLabelStyle.fontSize = tempFontSize;
	
		// During a scroll, or before the rect is recorded, the pending press is dropped.
		if (item.rect != kConstants.NULLRECT && !isScrolling)
		{
			if (item.rect.Contains(eventReference.mousePosition))
			{
				itemUnder = item;
				// A left press is accepted only after kGlobals.sceneStarted. The click fires on a
				// left release over the same item.
				if (eventReference.type == EventType.MouseDown && eventReference.button == 0 && kGlobals.sceneStarted)
				{
					clickedItem = item;
				}
				else if (eventReference.type == EventType.MouseUp && eventReference.button == 0 && clickedItem == item)
				{
					DoMenuItemClick(item, eventReference.mousePosition);
					clickedItem = null;
				}
			}
		}
		else
		{
			clickedItem = null;
		}
	}

	private void GUIDrawScrollShadows(bool isRTL, Event eventReference)
	{
		GUIStyle submenuShadowBottomStyle = GUI.skin.GetStyle("Popup Menu Shadow Bottom");
		GUIStyle submenuShadowTopStyle = GUI.skin.GetStyle("Popup Menu Shadow Top");
		GUIStyle submenuItemStyle = GUI.skin.GetStyle("Submenu Item");

	    float tempAlpha = GUI.color.a;
		tempColor = GUI.color;
		// The top shadow fades in over the first row height of scrolling. It is invisible at
		// offset 0 and full after one row.
		tempColor.a = currentAlpha * kUtils.NormalizeMinMax(scrollPosition.y, 0f, submenuItemStyle.fixedHeight);
		GUI.color = tempColor;
		GUI.Box(new Rect(menuRect.x, menuRect.y, menuRect.width, submenuShadowTopStyle.fixedHeight), "", submenuShadowTopStyle);

		tempColor = GUI.color;
		// The bottom shadow fades out over the last row height before the end of the content.
		tempColor.a = currentAlpha * (1f - kUtils.NormalizeMinMax(scrollPosition.y, itemsRect.height - menuRect.height - submenuItemStyle.fixedHeight, itemsRect.height - menuRect.height));
		GUI.color = tempColor;
		GUI.Box(new Rect(menuRect.x, menuRect.y + menuRect.height - submenuShadowBottomStyle.fixedHeight, menuRect.width, submenuShadowBottomStyle.fixedHeight), "", submenuShadowBottomStyle);
		
		tempColor = GUI.color;
		tempColor.a = tempAlpha;
		GUI.color = tempColor;
	}
	
	// -- EVENTS --
	
	private void DoMenuItemClick(SubmenuItemStruct item, Vector2 position)
	{
		// Works out which part of the row was hit and sends the click event only if some part was
		// hit.
		kService.popupMenu.ResetUptimeTimer();
		
		SubmenuItemRegion region = SubmenuItemRegion.None;

		bool isRTL = kService.data.IsRightToLeft();
		
		GUI.skin.GetStyle("Submenu Item");
		GUIStyle submenuItemIconStyle = GUI.skin.GetStyle("Submenu Item Icon");
		int submenuItemIconTotalWidth = Mathf.FloorToInt(submenuItemIconStyle.fixedWidth * 2);
		
		int totalWidth = 0;		
		// Icon hit areas include the margin toward the label. For example, left to right with
		// icons 20 wide and margins of 4: the left icon covers 4 to 24, the right icon 24 to 48,
		// and the label starts at 48. A click at x 30 is IconRight, and a click at x 2 hits
		// nothing.
		if (item.type == SubmenuItemType.DoubleIcon)
		{
			totalWidth = submenuItemIconTotalWidth + submenuItemIconStyle.margin.left + submenuItemIconStyle.margin.right;
			Rect itemIconLeftRect = new Rect(
				isRTL ? item.rect.width - submenuItemIconStyle.margin.right - submenuItemIconStyle.fixedWidth : submenuItemIconStyle.margin.left,
				item.rect.y,
				submenuItemIconStyle.fixedWidth + (isRTL ? submenuItemIconStyle.margin.left : 0),
				item.rect.height
				);
			Rect itemIconRightRect = new Rect(
				isRTL ? item.rect.width - submenuItemIconStyle.margin.right - submenuItemIconTotalWidth : itemIconLeftRect.x + itemIconLeftRect.width,
				item.rect.y,
				submenuItemIconStyle.fixedWidth + (isRTL ? 0 : submenuItemIconStyle.margin.right),
				item.rect.height
				);

			if (itemIconLeftRect.Contains(position))
			{
				region = SubmenuItemRegion.IconLeft;
			}
			else if (itemIconRightRect.Contains(position))
			{
				region = SubmenuItemRegion.IconRight;
			}
		}
		else if (item.type == SubmenuItemType.DoubleSizedIcon)
		{
			totalWidth = Mathf.FloorToInt(submenuItemIconTotalWidth + submenuItemIconStyle.margin.left + submenuItemIconStyle.margin.right);
			Rect itemIconRect = new Rect(
				isRTL ? item.rect.width - submenuItemIconStyle.margin.right - submenuItemIconTotalWidth : submenuItemIconStyle.margin.left,
				item.rect.y,
				(submenuItemIconTotalWidth + (isRTL ? submenuItemIconStyle.margin.left : submenuItemIconStyle.margin.right)),
				item.rect.height
				);

			if (itemIconRect.Contains(position))
			{
				region = SubmenuItemRegion.Icon;
			}
		}
		else
		{
			totalWidth = Mathf.FloorToInt(submenuItemIconStyle.fixedWidth + submenuItemIconStyle.margin.left + submenuItemIconStyle.margin.right);
			Rect itemIconRect = new Rect(
				isRTL ? item.rect.width - submenuItemIconStyle.margin.right - submenuItemIconStyle.fixedWidth : submenuItemIconStyle.margin.left,
				item.rect.y,
				submenuItemIconStyle.fixedWidth + (isRTL ? submenuItemIconStyle.margin.left : submenuItemIconStyle.margin.right),
				item.rect.height
				);

			if (itemIconRect.Contains(position))
			{
				region = SubmenuItemRegion.Icon;
			}
		}
		
		// The label area is tested only when no icon was hit.
		if (region == SubmenuItemRegion.None)
		{
			Rect itemLabelRect = new Rect((float)(isRTL ? 0 : totalWidth), item.rect.y, item.rect.width - totalWidth, item.rect.height);

			if (itemLabelRect.Contains(position))
			{
				region = SubmenuItemRegion.Label;
			}
		}
		
		if (region != SubmenuItemRegion.None)
		{
			kService.events.DoSubmenuItemClick(parent, item, region);
		}
	}

	// --- GUI ------------------------------------------------------------------------------------

	public virtual void OnEnable()
	{
		// Scrolls so the current language's row sits roughly mid-view. For example, position 3 of
		// 10 with content 320, menu 178 and rows 30 gives 0.3·320 − 89 − 15 = −8.
		GUIStyle submenuItemStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Submenu Item");
		scrollPosition.y = (((float)GetCurrentLanguagePositionInLanguages() * 1 ) / ((float)kData.languages.Length * 1)) * itemsRect.height - (menuRect.height * 0.5f) - (submenuItemStyle.fixedHeight * 0.5f);
	}
	
	public virtual void OnDisable()
	{
		// Clears all runtime state, including parent, so nothing is drawn or updated until the
		// next Show.
		canScroll = false;
		isScrolling = false;
		scrollable = false;
		desiredY = 0f;
		currentY = 0f;
		
		currentAlpha = 1f;
		currentScale = 1f;
		
		position = Vector2.zero;
		
		currentItemCount = 0;
		
		menuRect = kConstants.NULLRECT;
		scrollRect = kConstants.NULLRECT;
		itemsRect = kConstants.NULLRECT;
		
		fadingState = GUIFadingState.None;
		
		isSwitching = false;
		parent = null;
		switchToParent = null;
		
		clickedItem = null;
		itemUnder = null;
	}
}
