/*
 * Drives a scrollable data-filter popup menu whose items are built from the "dataFilterPopupMenu"
 * section of kData.dbinit, with a language entry placed first. Update handles inspector trigger
 * flags, the idle timeout, fade and scale animation, and touch scrolling. OnGUI draws the menu
 * with IMGUI, applies any rect recalculation that setters and events requested through
 * doUpdateRects, and turns mouse-down followed by mouse-up on the same item into ClickItem.
 * ClickItem flips the item's state and passes it to filterManager. Show, Hide and HideImmediate
 * form a fade-in, fade-out, teardown cycle, and calling Show while the menu is open fades out and
 * then reopens at the new position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

[System.Serializable]
public class DataFilterPopupMenu : kGUIBase 
{
	/// <summary>
	/// One-shot trigger: while true, Update calls Initialize every frame until settings are ready,
	/// and Initialize then clears it.
	/// </summary>
	public bool initialize;
	/// <summary>
	/// One-shot trigger: Update calls Show at the current mouse position and clears this flag in
	/// the same frame.
	/// </summary>
	public bool show;
	/// <summary>
	/// One-shot trigger: Update calls Hide and clears this flag.
	/// </summary>
	public bool hide;

	/// <summary>
	/// Rebuilt by CreateItemsArray. The language item comes first, then one entry per JSON key, and
	/// the array is then sorted by order.
	/// </summary>
	public PopupMenuItemStruct[] items = new PopupMenuItemStruct[0];

	/// <summary>
	/// Update compares this against lastPopupMenuEnabled. Turning it off hides the menu at once,
	/// and while it is off Show does nothing except the hierarchy window call.
	/// </summary>
	public bool popupMenuEnabled = true;

	/// <summary>
	/// Margins from the screen edges that KeepOnScreen and CalcMaxItemCount keep clear.
	/// </summary>
	public RectSideOffset alignOffset = new RectSideOffset (0, 0, 0, 0);

	/// <summary>
	/// Upper limit on rows shown before the list scrolls. When maxItemCountFitsToScreen is set, 0
	/// means only the screen-height limit applies.
	/// </summary>
	public int maxItemCount = 10;
	/// <summary>
	/// When true, CalcMaxItemCount derives the row count from screen height and uses maxItemCount
	/// only as a cap.
	/// </summary>
	public bool maxItemCountFitsToScreen = true;
	
	/// <summary>
	/// Scale the menu grows from when fading in and shrinks to when fading out.
	/// </summary>
	public float popupScale = .8f;
	/// <summary>
	/// Lerp factor per second for alpha and scale. At 20 and 60 fps, each frame closes about 32% of
	/// the gap.
	/// </summary>
	public float popupSpeed = 20.0f;

	/// <summary>
	/// Distance in pixels between current and desired scroll below which isScrolling clears and
	/// item clicks are accepted again.
	/// </summary>
	public float scrollThreshold = 5.0f;
	/// <summary>
	/// Lerp rate for smoothing the scroll. Zero or less jumps straight to the target.
	/// </summary>
	public float scrollDamping = 5.0f;
	public float scrollSpeed = 1.0f;

	/// <summary>
	/// Seconds without interaction before the menu hides itself. Zero or less turns the timeout
	/// off.
	/// </summary>
	public float uptime = 5.0f;

	/// <summary>
	/// Started by both Hide and HideImmediate, so a full hide can start it twice: once when the
	/// fade begins and again on teardown.
	/// </summary>
	public TemplateEvent hideEvent;
	/// <summary>
	/// Receives ClickItem's toggled state. With no manager assigned, clicks change nothing.
	/// </summary>
	public Menu3DFilterManager filterManager;

	/// <summary>
	/// Animated by Update and applied as GUI.color alpha in OnGUI.
	/// </summary>
	private float currentAlpha = 1.0f;
	private float currentScale = 1.0f;

	/// <summary>
	/// Only y is driven by touch scrolling. GUI.BeginScrollView can also write it, for example on
	/// wheel input.
	/// </summary>
	private Vector2 scrollPosition = Vector2.zero;
	/// <summary>
	/// Outer menu rect in GUI coordinates. KeepOnScreen moves it onto the screen, and every hit
	/// test uses it.
	/// </summary>
	private Rect menuRect = kConstants.NULLRECT;
	/// <summary>
	/// Viewport inside the menu padding. itemsRect holds the full height of all visible rows, so
	/// scrolling is possible when itemsRect is taller.
	/// </summary>
	private Rect scrollRect = kConstants.NULLRECT;
	private Rect itemsRect = kConstants.NULLRECT;

	/// <summary>
	/// Top-left corner for the next layout. KeepOnScreen writes the clamped corner back here.
	/// </summary>
	private Vector2 position = Vector2.zero;
	private Vector2 switchToPosition = Vector2.zero;

	/// <summary>
	/// Row limit from CalcMaxItemCount. The menu height uses the smaller of this and the visible
	/// item count.
	/// </summary>
	private int currentItemCount = 0;
	/// <summary>
	/// Last values seen by Update. A difference triggers a rect refresh or a visibility change.
	/// </summary>
	private int lastMaxItemCount = 5;

	private GUIFadingState fadingState = GUIFadingState.None;

	private bool lastPopupMenuEnabled = true;
	private bool canScroll = false;
	private bool isScrolling = false;
	private bool scrollable = false;

	/// <summary>
	/// Maximum scroll offset, meaning the items height minus the viewport height, floored at 0.
	/// </summary>
	private float scrollSize = 0;
	/// <summary>
	/// desiredY is the touch target and currentY is the smoothed value copied into scrollPosition.y
	/// each frame.
	/// </summary>
	private float currentY = 0;
	private float desiredY = 0;

	/// <summary>
	/// Both fields are zeroed together by ResetUptimeTimer, so the elapsed time is simply
	/// currentTime.
	/// </summary>
	private float currentTime = 0.0f;
	private float startTime = 0.0f;

	/// <summary>
	/// Set when Show is called while the menu is open. Once the fade-out finishes, Update reopens
	/// the menu at switchToPosition.
	/// </summary>
	private bool isSwitching = false;

	/// <summary>
	/// Row pressed on mouse-down. A click only fires if mouse-up lands on this same row.
	/// </summary>
	private PopupMenuItemStruct clickedItem;
	private PopupMenuItemStruct itemUnder;

	/// <summary>
	/// Reset at the start of each OnGUI pass, so at most one slider change is reported per pass.
	/// </summary>
	private bool guiChangeHandled = false;

	private Texture2D toggleIconDisabled;
	private Texture2D toggleIconEnabled;

	/// <summary>
	/// Cached "Popup Menu Item" style, widened by 25 * kGlobals.skinSize when fetched.
	/// OnSkinChanged sets it to null so the next UpdateRects fetches it again.
	/// </summary>
	private GUIStyle itemStyle;
	/// <summary>
	/// Widest label plus icon widths, computed by UpdateTexts. Row width is the larger of this and
	/// the style's fixed width.
	/// </summary>
	private float maxItemWidth = 0;

	private Color tempColor;

	/// <summary>
	/// Sorts items by order in ascending sequence and returns 0 on ties. The arguments are cast
	/// with as, so both must be PopupMenuItemStruct.
	/// </summary>
	private System.Func<object, object, int> CompareItemOrders = delegate(System.Object item1, System.Object item2)
	{
		PopupMenuItemStruct item1AsTemplateEventStruct = item1 as PopupMenuItemStruct;
		PopupMenuItemStruct item2AsTemplateEventStruct = item2 as PopupMenuItemStruct;
		return(item1AsTemplateEventStruct.order < item2AsTemplateEventStruct.order ? -1 : (item1AsTemplateEventStruct.order > item2AsTemplateEventStruct.order ? 1 : 0));
	};

	/// <summary>
	/// Same ascending order comparison for submenu entries. Used by CreateSubmenuArray.
	/// </summary>
	private System.Func<object, object, int> CompareSubmenuItemOrders = delegate(System.Object item1, System.Object item2)
	{
		SubmenuItemStruct item1AsTemplateEventStruct = item1 as SubmenuItemStruct;
		SubmenuItemStruct item2AsTemplateEventStruct = item2 as SubmenuItemStruct;
		return(item1AsTemplateEventStruct.order < item2AsTemplateEventStruct.order ? -1 : (item1AsTemplateEventStruct.order > item2AsTemplateEventStruct.order ? 1 : 0));
	};

	/// <summary>
	/// Records the inspector values so Update only reacts to later changes, then starts with the
	/// menu disabled.
	/// </summary>
	public virtual void Awake ()
	{
		// Init menu
		this.lastMaxItemCount = this.maxItemCount;
		this.lastPopupMenuEnabled = this.popupMenuEnabled;

		this.SetEnabled(false);
	}
	
	/// <summary>
	/// Runs every frame. Settings-dependent setup and language-item syncing run even before
	/// initialization, while animation, timeout and scrolling run only once initialized.
	/// </summary>
	public virtual void Update ()
	{
		// Retries each frame until Initialize finds the settings page ready and clears the flag.
		if (this.initialize)
		{
			this.Initialize();
		}
		UpdateLanguageItem ();

		if (this.show)
		{
			this.Show();
			this.show = false;
		}

		if (this.hide)
		{
			this.Hide();
			this.hide = false;
		}

		if (this.initialized)
		{
			for (int i = 0; i < this.items.Length; i++)
			{
				this.items[i].Update();
			}

			// store old axes on the beginning of every update
			this.StoreOldAxes();

			// Changing maxItemCount at runtime only marks rects dirty. OnGUI does the
			// recalculation.
			if (this.maxItemCount != this.lastMaxItemCount)
			{
				this.lastMaxItemCount = this.maxItemCount;
				this.doUpdateRects = true;
			}

			if (this.popupMenuEnabled != this.lastPopupMenuEnabled)
			{
				this.lastPopupMenuEnabled = this.popupMenuEnabled;
				// Tells kService.control about the new visibility before any immediate hide.
				kService.control.SetPopupMenuVisible(this.popupMenuEnabled, SenderType.Value);

				// custom popup menu settings - turning off
				if (this.popupMenuEnabled == false)
				{
					this.HideImmediate();
				} 
			}
			
			// timeout mechanics
			if (k.service.UsingOnGUI() && this.uptime > 0 && this.fadingState == GUIFadingState.None)
			{
				this.currentTime += Time.deltaTime;

				if (this.currentTime - this.startTime >= this.uptime)
				{
					this.Hide();
				}
			}

			switch (this.fadingState)
			{
				// Fade-in: with popupSpeed 20 at 60 fps, the remaining alpha shrinks by about 0.68
				// each frame, so alpha passes 0.98 after about 11 frames. Values then snap to
				// exactly 1.
				case GUIFadingState.FadingIn:
					this.currentAlpha = Mathf.Lerp(this.currentAlpha, 1, Time.deltaTime * this.popupSpeed);
					this.currentScale = Mathf.Lerp(this.currentScale, 1, Time.deltaTime * this.popupSpeed);
					if (this.currentAlpha > .98f && Mathf.Abs(1 - this.currentScale) < .02f)
					{
						this.fadingState = GUIFadingState.None;
						this.currentAlpha = 1;
						this.currentScale = 1;
					}
					break;
					
				// Fade-out ends when alpha is below 0.02 and scale is within 0.02 of popupScale.
				// Only then is the menu torn down.
				case GUIFadingState.FadingOut:
					this.currentAlpha = Mathf.Lerp(this.currentAlpha, 0, Time.deltaTime * this.popupSpeed);
					this.currentScale = Mathf.Lerp(this.currentScale, this.popupScale, Time.deltaTime * this.popupSpeed);
					if (this.currentAlpha < .02f && Mathf.Abs(this.popupScale - this.currentScale) < .02f)
					{
						// Copied to locals first because HideImmediate may lead to OnDisable,
						// which clears isSwitching and switchToPosition.
						bool _isSwitching = this.isSwitching;
						Vector2 _switchToPosition = this.switchToPosition;
						this.HideImmediate();
						if (_isSwitching)
						{
							this.Show(_switchToPosition);
						}
					}
					break;
					
				default:
					break;					
			}
			
			// With nothing to scroll, the offset is pinned to the top.
			if (!this.scrollable)
			{
				this.desiredY = 0f;
				this.currentY = 0f;
			}
			
			this.canScroll = true;
	        if (this.canScroll)
	        {        
	            float deltaY = 0f;
				
				// Single-finger drag over the menu moves the target by the touch delta times
				// scrollSpeed. Touch y grows upward, so dragging up raises desiredY.
				if (Input.touchCount == 1 && this.scrollable)
				{
					if (this.IsPositionOverMenu(Input.GetTouch(0).position))
					{
						deltaY = Input.GetTouch(0).deltaPosition.y;
						this.desiredY += deltaY * this.scrollSpeed;
						if (deltaY != 0)
						{
							// isScrolling blocks item clicks in GUIDrawItem until the scroll
							// settles within scrollThreshold.
							this.isScrolling = true;
							
							// hide submenu if scrolled away from parent
							if (kService.submenu.enabled)
							{
								kService.submenu.Hide();
							}
						}
						// Any touch over the menu counts as activity for the timeout, even without
						// movement.
						this.ResetUptimeTimer();
					}
				}
				
				// scroll
				if (Mathf.Abs(this.currentY - this.desiredY) < 1)
				{
					this.currentY = Mathf.Ceil(this.desiredY);
				}
				else
				{
					this.desiredY = Mathf.Clamp(this.desiredY, 0, this.scrollSize);
					this.currentY = (this.scrollDamping > 0 ? Mathf.Lerp(this.currentY, this.desiredY, Time.deltaTime * this.scrollDamping) : this.desiredY);
				}
				
				this.scrollPosition.y = this.currentY;
				
				// Ends the scrolling state once the smoothed position is close to the target, so
				// taps register again.
				if (this.isScrolling && Mathf.Abs(this.currentY - this.desiredY) < this.scrollThreshold)
				{
					this.isScrolling = false;
				}
	        }
			
			this.StoreNewAxes();
        }
		
		this.UpdateGUIHierarchyLayoutDefaultCreation();
	}
	
	/// <summary>
	/// Polls FindObjectOfType until a layout exists. Once the menu is initialized, asks the layout
	/// to create the hierarchy window once and keeps that reference.
	/// </summary>
	public virtual void UpdateGUIHierarchyLayoutDefaultCreation()
	{
		if(guiHierarchyLayoutDefault != null && initialized)
		{
			if(guiHierarchyWindowDataFilterPopupMenu == null)
			{
				guiHierarchyWindowDataFilterPopupMenu = guiHierarchyLayoutDefault.CreateDataFilterPopupMenu(this);
			}
		}
		else
		{
			guiHierarchyLayoutDefault = FindObjectOfType<GUIHierarchyLayoutDefault>();
		}
	}
	
	public virtual void SetGUIHierarchyWindowDataFilterPopupMenu(GUIHierarchyWindowDataFilterPopupMenu _guiHierarchyWindowDataFilterPopupMenu)
	{
		guiHierarchyWindowDataFilterPopupMenu = _guiHierarchyWindowDataFilterPopupMenu;
	}
	
	protected GUIHierarchyWindowDataFilterPopupMenu guiHierarchyWindowDataFilterPopupMenu;
	protected GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;
	
	protected bool doUpdateRects;

	/// <summary>
	/// Builds items only when k.settingsPage reports ready. Otherwise the menu stays uninitialized
	/// and the initialize flag keeps it retrying.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		if (this.initialized == false)
		{
			if(k.settingsPage.IsInitialized())
			{
				// init menu items
				this.CreateItemsArray();
				this.initialized = true;
				this.initialize = false;
			}
		}
	}

	/// <summary>
	/// If already initialized, only clears the pending trigger.
	/// </summary>
	public virtual void OnReady()
	{
		if (!initialized)
		{
			Initialize ();
		} else 
		{
			initialize = false;
		}
	}

	/// <summary>
	/// Converts the mouse position from screen space, where y grows upward, to GUI space, where y
	/// grows downward. Example: y 100 on a 1080-high screen becomes 980.
	/// </summary>
	public virtual void Show()
	{
		// get mouse position
		Vector2 position = Input.mousePosition;
		position.y = Screen.height - position.y;
		this.Show(position);
	}

	/// <summary>
	/// Show at specific position.
	/// </summary>
	/// <param name="position">Position.</param>
	public virtual void Show(Vector2 _position)
	{
		// Showing before initialization attempts setup first. If settings are not ready, items
		// stay empty.
		if (!this.initialized)
		{
			this.Initialize();
		}
		
		// custom popup settings
		if (this.popupMenuEnabled)
		{
			// Already open: fade out first and reopen at the new point once Update sees the
			// fade-out complete.
			if (this.enabled)
			{
				// switch
				this.switchToPosition = _position;
				this.isSwitching = true;
				this.Hide();
			} else
			{
				// reset
				this.position = _position;
				
				this.currentAlpha = 0;
				this.currentScale = this.popupScale;
				this.fadingState = GUIFadingState.FadingIn;
				this.ResetUptimeTimer();
				
				this.doUpdateRects = true;
				
				this.SetEnabled(true);
				
				// send events
				kService.events.DoCustomEvent("OnDataFilterPopupMenuShow", new object[1]);
			}
		}
		// The hierarchy window is shown whether or not popupMenuEnabled allowed the menu itself to
		// open.
		if(guiHierarchyWindowDataFilterPopupMenu != null)
		{
			guiHierarchyWindowDataFilterPopupMenu.Show();
		}
	}
	
	/// <summary>
	/// Only starts the fade. Teardown happens in Update when the fade finishes. The hide event and
	/// the window hide run even if the menu was not enabled.
	/// </summary>
	public virtual void Hide()
	{
		// start fading out
		if (this.enabled)
		{
			this.fadingState = GUIFadingState.FadingOut;
			
			// also hide submenu
			if (kService.submenu.enabled)
			{
				kService.submenu.Hide();
			}			
		}
		
		if (this.hideEvent)
		{
			this.hideEvent.StartEvent();
		}
		if(guiHierarchyWindowDataFilterPopupMenu != null)
		{
			guiHierarchyWindowDataFilterPopupMenu.Hide();
		}
	}
	
	/// <summary>
	/// Hides menu without animation and resets its state
	/// </summary>
	public virtual void HideImmediate()
	{
		// also hide submenu
		kService.submenu.HideImmediate();
		this.SetEnabled(false);
		
		// send events
		kService.events.DoCustomEvent("OnDataFilterPopupMenuHide", new object[1]);

		if (this.hideEvent)
		{
			this.hideEvent.StartEvent();
		}
		if(guiHierarchyWindowDataFilterPopupMenu != null)
		{
			guiHierarchyWindowDataFilterPopupMenu.Hide();
		}
	}

	/// <summary>
	/// Gets menu item by its id.
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="id">Identifier.</param>
	public virtual PopupMenuItemStruct GetItem(string id)
	{
		PopupMenuItemStruct result = null;
		foreach (PopupMenuItemStruct item in this.items)
		{
			if (kUtils.StringsEqual(id, item.id, true))
			{
				result = item;
				break;
			}
		}
					
		return result;
	}

	/// <summary>
	/// Gets JSON object of specified popup menu item.
	/// </summary>
	/// <returns>The item data.</returns>
	/// <param name="jsonData">Json data.</param>
	/// <param name="id">Identifier.</param>
	public virtual JsonData GetItemData(JsonData jsonData, string id)
	{
		JsonData result = null;
		if (kJson.JsonContainsKey(jsonData, "dataFilterPopupMenu"))
		{
			try
			{
				foreach (KeyValuePair<string, JsonData> current in jsonData["dataFilterPopupMenu"]) {
					JsonData value = current.Value;
					string key = current.Key;
					if (kUtils.StringsEqual(id, key, true))
					{
						result = value;
						break;
					}
				}
			}
			catch (System.Exception)
			{
			}
		}
		
		return result;
	}

	/// <summary>
	/// Sets menu item text.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="text">Text.</param>
	public virtual void SetItemText(string id, string text)
	{
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			item.SetText(text);
		}
	}

	/// <summary>
	/// Gets text of specified item
	/// </summary>
	/// <returns>The item text.</returns>
	/// <param name="id">Identifier.</param>
	public virtual string GetItemText(string id)
	{
		string result = "";

		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			result = item.label.GetText();
		}

		return result;
	}

	public virtual void SetItemAltText(string id, string altText)
	{
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			item.SetAltText(altText);
		}
	}
	
	public virtual string GetItemAltText(string id)
	{
		string result = "";
		
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			result = item.altText;
		}
		
		return result;
	}

	/// <summary>
	/// Sets menu item visibility.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	public virtual void SetItemVisible(string id, bool visible)
	{
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			item.SetVisible(visible);
			this.doUpdateRects = true;
		}
	}

	/// <summary>
	/// Gets menu item visibility.
	/// </summary>
	/// <returns>The item visible.</returns>
	/// <param name="id">Identifier.</param>
	public virtual bool GetItemVisible(string id)
	{
		bool result = false;

		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			result = item.visible;
		}
		
		return result;
	}

	/// <summary>
	/// Sets menu item state
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="state">If set to <c>true</c> state.</param>
	public virtual void SetItemState(string id, bool state)
	{
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			item.SetState(state);
		}
	}

	/// <summary>
	/// Gets menu item state.
	/// </summary>
	/// <returns>The item state.</returns>
	/// <param name="id">Identifier.</param>
	public virtual bool GetItemState(string id)
	{
		bool result = false;

		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			result = item.GetState();
		}
		
		return result;
	}

	/// <summary>
	/// Sets slider value of specified slider item.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="value">Value.</param>
	public virtual void SetItemSliderValue(string id, float value)
	{
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			if (item.type == PopupMenuItemType.Slider)
			{
				item.SetSliderValue(value);
			}
		}
	}

	/// <summary>
	/// Gets slider value of slider item.
	/// </summary>
	/// <returns>The item slider value.</returns>
	/// <param name="id">Identifier.</param>
	public virtual float GetItemSliderValue(string id)
	{
		float result = 0;
		
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			if (item.type == PopupMenuItemType.Slider)
			{
				result = item.sliderValue;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Sets menu item icon.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="texture">Texture.</param>
	/// <param name="_state">Enabled or disabled state of icon</param>
	public virtual void SetItemIcon(string id, Texture2D texture, bool _state)
	{
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			item.SetIcon(texture, _state);
		}
	}

	/// <summary>
	/// Gets menu item icon.
	/// </summary>
	/// <returns>The item icon.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="_state">Enabled or disabled state of icon</param>
	public virtual Texture2D GetItemIcon(string id, bool _state)
	{
		Texture2D result = null;
		
		PopupMenuItemStruct item = this.GetItem(id);
		if (item != null)
		{
			result = _state ? item.iconEnabled : item.iconDisabled;
		}
		
		return result;
	}

	/// <summary>
	/// Gets count of visible menu items.
	/// </summary>
	/// <returns>The visible items count.</returns>
	public virtual int GetVisibleItemsCount()
	{
		int result = 0;

		foreach (PopupMenuItemStruct item in this.items)
		{
			if (item.visible)
			{
				result++;
			}
		}

		return result;
	}

	public virtual Vector2 GetPosition()
	{
		return this.position;
	}

	public virtual Vector2 GetScrollPosition()
	{
		return this.scrollPosition;
	}

	public virtual Rect GetRect()
	{
		return this.menuRect;
	}

	public virtual PopupMenuItemStruct GetItemUnder()
	{
		return this.itemUnder;
	}

	/// <summary>
	/// menuRect is in GUI coordinates, so the mouse position goes through kUtils.ReverseY before
	/// the test.
	/// </summary>
	public virtual bool IsMouseOverMenu()
	{
		return this.enabled && this.menuRect.Contains(kUtils.ReverseY(Input.mousePosition));
	}

	/// <summary>
	/// Uses the most recent touch, meaning the last index. Returns false when there are no touches.
	/// </summary>
	public virtual bool IsTouchOverMenu()
	{
		if (this.enabled && Input.touchCount > 0)
		{
			return this.menuRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount - 1).position));
		}
		
		return false;
	}

	/// <summary>
	/// Restarts the idle timeout. Update compares currentTime - startTime against uptime.
	/// </summary>
	public virtual void ResetUptimeTimer()
	{
		this.startTime = 0;
		this.currentTime = 0;
	}

	/// <summary>
	/// Updates menu items texts
	/// </summary>
	public virtual void UpdateTexts()
	{
		this.maxItemWidth = 0;
		GUIStyle style = k.skinManager.GetCurrentGUISkin().GetStyle("Popup Menu Item Label");
		GUIStyle iconStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Popup Menu Item Icon");
		GUIStyle submenuIconStyle = k.skinManager.GetCurrentGUISkin().GetStyle("Popup Menu Item Submenu Icon");
		foreach (PopupMenuItemStruct item in this.items)
		{
			// The "Language" item takes its text from languageItem's label rather than from JSON.
			if (item.id != "Language")
			{
				JsonData itemJsonData = this.GetItemData(kData.language.dbinit, item.id);
				
				if (style != null && item.visible && itemJsonData != null)
				{
					this.maxItemWidth = Mathf.Max(this.maxItemWidth, style.CalcSize(new GUIContent(kJson.JsonToString(itemJsonData["text"]))).x + iconStyle.fixedWidth * 2 + iconStyle.margin.right + iconStyle.margin.left + (item.hasSubmenu ? submenuIconStyle.fixedWidth : 0));
				}
				else
				{
					Debug.Log("¿ dickbutt ?");
				}
				
				// assign text texts
				if (itemJsonData != null)
				{
					item.SetText(kJson.JsonToString(itemJsonData["text"]));
					item.SetAltText(kJson.JsonToString(itemJsonData["altText"]));
				} 
				else
				{
					item.SetText("...");
					item.SetAltText("...");
				}
				
				// do the same for items in every submenu
				if (item.hasSubmenu && !kUtils.StringsEqual(item.id, "Languages", true) && !kUtils.StringsEqual(item.id, "Texts", true))
				{
					foreach (SubmenuItemStruct subitem in item.submenu)
					{
						JsonData submenuItemJsonData = kService.submenu.GetItemData(kData.language.dbinit, item.id, subitem.id);
						if (submenuItemJsonData != null)
						{
							subitem.SetText(kJson.JsonToString(submenuItemJsonData["text"]));
							subitem.SetAltText(kJson.JsonToString(submenuItemJsonData["altText"]));
						} 
						else
						{							
							subitem.SetText("...");
							subitem.SetAltText("...");
						}
					}
				}
			}
			else
			{
				item.label.SetText(languageItem.label.GetText());
			}
		}
	}

	/// <summary>
	/// Updates menu item and submenu rects.
	/// </summary>
	public virtual void UpdateRects()
	{
		// get itemStyle
		if (this.itemStyle == null)
		{
			this.itemStyle = kService.skinManager.GetCurrentGUISkin().GetStyle("Popup Menu Item");
			this.itemStyle.fixedWidth = this.itemStyle.fixedWidth + (25 * kGlobals.skinSize);
		}

		// calculate maximum menu item count
		this.currentItemCount = this.CalcMaxItemCount();

		// update menu rects
		this.UpdateMenuRects();
		
		// update items rects
		this.UpdateItemsRects();

		// keep on screen
		this.KeepOnScreen();
	}

	/// <summary>
	/// Updates menu icons.
	/// </summary>
	public virtual void UpdateIcons()
	{
		foreach (PopupMenuItemStruct item in this.items)
		{
			item.ReloadIcons();

			if (item.hasSubmenu)
			{
				foreach (SubmenuItemStruct subitem in item.submenu)
				{
					// update language item icon
					if (kUtils.StringsEqual(item.id, "Texts", true))
					{
						// skip
						subitem.SetDefaultIcons();
					} else if (kUtils.StringsEqual(item.id, "Languages", true))
					{
						// Languages submenu entries carry a LanguageStruct in data. A different
						// type there would make language null.
						LanguageStruct language = subitem.data as LanguageStruct;
						subitem.SetDefaultIcons();
						subitem.SetIconLeft(language.flags.icon, true);
						subitem.SetIconRight(language.flags.icon, true);
					} else
					{
						subitem.ReloadIcons();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The menu entry that stands for the current language. It is created in CreateItemsArray and
	/// kept in sync by UpdateLanguageItem and UpdateLanguageSettings.
	/// </summary>
	public PopupMenuItemStruct languageItem;
	public SettingStruct languageSettings;
	
	private bool languageSettingsCreated = false;
	
	/// <summary>
	/// Runs every frame from Update. When the settings icon differs from the item's icon, it copies
	/// the icon into both icon slots and sets visibility to the component's enabled state.
	/// </summary>
	private void UpdateLanguageItem()
	{
		if (languageItem != null && languageSettings != null && languageSettings.iconAdditional != languageItem.iconEnabled)
		{
			languageItem.visible = enabled;
			languageItem.iconEnabled = languageSettings.iconAdditional;
			languageItem.iconDisabled = languageSettings.iconAdditional;
		}

		if (guiHierarchyWindowDataFilterPopupMenu)
		{
			guiHierarchyWindowDataFilterPopupMenu.UpdateLanguageItem(languageSettings.iconAdditional);
		}
	}
	
	/// <summary>
	/// Finds the "Languages_&lt;languageId&gt;" setting in the "LanguagesGroup" group. The first
	/// call stores that setting, and later calls copy its icon and push its raw label into the
	/// matching items. The method stops after the first LanguagesGroup group, whether or not the
	/// setting was found.
	/// </summary>
	private void UpdateLanguageSettings()
	{
		int ig = 0;
		int is_ = 0;
		int ii = 0;

		k.settingsPage.UpdateIcons();

		for (ig = 0; ig < kSettingsPage.groups.Length; ig++)
		{
			if (kSettingsPage.groups[ig].id == "LanguagesGroup")
			{
				for (is_ = 0; is_ < kSettingsPage.groups[ig].settings.Length; is_++)
				{
					if (kSettingsPage.groups[ig].settings[is_].id == "Languages_" + kGlobals.languageId)
					{
						if (!languageSettingsCreated)
						{
							languageSettings = kSettingsPage.groups[ig].settings[is_];
							languageSettingsCreated = true;
						}
						else
						{
							languageSettings.iconAdditional = kSettingsPage.groups[ig].settings[is_].iconAdditional;
							for(ii = 0; ii < items.Length; ii++)
							{
								if(items[ii].id == languageItem.id)
								{
									items[ii].label.SetNewText(kSettingsPage.groups[ig].settings[is_].label.GetRawText());
								}
							}
						}
						// Sets the label and marks it RTLDone. That state name suggests the text
						// needs no further right-to-left processing.
						languageItem.label.SetText(kSettingsPage.groups[ig].settings[is_].label.GetText());
						languageItem.label.SetState(GUITextDataState.RTLDone);
						return;
					}
				}
				return;
			}
		}
	}

	/// <summary>
	/// Creates the items array.
	/// </summary>
	private void CreateItemsArray()
	{
		int i = 0;
		PopupMenuItemStruct item = null;

		this.items = new PopupMenuItemStruct[0];
		
		// language needs to be injected first
		this.languageItem = new PopupMenuItemStruct();
		this.languageItem.id = "Language";
		this.languageItem.type = PopupMenuItemType.Common;
		this.languageItem.visible = true;
		
		this.UpdateLanguageSettings();
		
		this.items = this.items.Concat(new PopupMenuItemStruct[] { this.languageItem }).ToArray();	

		if (kJson.JsonContainsKey(kData.dbinit, "dataFilterPopupMenu"))
		{
			JsonData jsonData = kData.dbinit["dataFilterPopupMenu"];
			if (jsonData != null)
			{
				foreach (KeyValuePair<string, JsonData> current in jsonData) {
					item = new PopupMenuItemStruct();
					
					item.JsonToObject(current.Key, current.Value);
					// Concat plus ToArray reallocates the array on every key. The list is assumed
					// to be short.
					this.items = this.items.Concat(new PopupMenuItemStruct[] { item }).ToArray();
					
					this.CreateSubmenuArray(item, current.Value);
				}
			}
			
			// sort by order
			if (this.items.Length > 0)
			{
				// After sorting, each item's position, including the language item's, depends only
				// on its order value.
				kUtils.SelectionSort(this.items, this.CompareItemOrders);
			}
			
			for (i = 0; i < this.items.Length; i++)
			{
				// The enabled texture goes into the true slot and the disabled texture into the
				// false slot.
				Texture2D texture = GetFilterIconById (this.items[i].id, true);
				Texture2D hoverTexture = GetFilterIconById (this.items[i].id, false);

				this.items[i].SetIcon(texture, true);
				this.items[i].SetIcon(hoverTexture, false);
			}
			
			this.UpdateTexts();
		}
	}
	
	/// <summary>
	/// Tries "&lt;prefix&gt;GUI Control Button Icon &lt;id&gt; Enabled|Disabled" and falls back to
	/// the "GUI Tool Button Icon" name. Example: id "Parks" enabled first tries prefix + "GUI
	/// Control Button Icon Parks Enabled". Returns null if neither asset loads.
	/// </summary>
	public virtual Texture2D GetFilterIconById(string id, bool _enabled)
	{
		Texture2D texture = null;

		SkinStruct currentSkin = kSkinManager.skin;

		string assetName = currentSkin.prefix + "GUI Control Button Icon " + id + (_enabled ? " Enabled" : " Disabled");
		if (currentSkin != null)
		{
			texture = k.skinManager.LoadAsset(assetName, typeof(Texture2D)) as Texture2D;

			if (texture)
			{
				return texture;
			}
			else
			{
				assetName = currentSkin.prefix + "GUI Tool Button Icon " + id + (_enabled ? " Enabled" : " Disabled");
				texture = k.skinManager.LoadAsset(assetName, typeof(Texture2D)) as Texture2D;
				return texture;
			}
		}

		return texture;
	}

	/// <summary>
	/// Creates the submenus.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="itemJsonData">Item json data.</param>
	private void CreateSubmenuArray(PopupMenuItemStruct item, JsonData itemJsonData)
	{
		item.submenu = new SubmenuItemStruct[0];
		
		if (kJson.JsonContainsKey(itemJsonData, "submenu") && item.type != PopupMenuItemType.Slider)
		{
			JsonData submenuJsonData = itemJsonData["submenu"];
			if (submenuJsonData != null)
			{
				foreach (KeyValuePair<string, JsonData> current in submenuJsonData) {
					// create submenu object
					SubmenuItemStruct subitem = new SubmenuItemStruct();
					
					subitem.JsonToObject(current.Key, current.Value);
					// Each submenu entry keeps a link to its parent item.
					subitem.parent = item;// IMPORTANT!
					
					item.submenu = item.submenu.Concat(new SubmenuItemStruct[] { subitem }).ToArray();
				}
			}
		}
		
		if (item.submenu.Length > 0)
		{
			item.hasSubmenu = true;
			
			kUtils.SelectionSort(item.submenu, this.CompareSubmenuItemOrders);
		}
	}

	/// <summary>
	/// Keeps popup menu on screen.
	/// </summary>
	private void KeepOnScreen()
	{
		if (this.menuRect.x < kScreen.rect.left + this.alignOffset.left)
		{
			this.menuRect.x = kScreen.rect.left + this.alignOffset.left;
		} else if (this.menuRect.x + this.menuRect.width > kScreen.rect.right - this.alignOffset.right)
		{
			this.menuRect.x = kScreen.rect.right - this.alignOffset.right - this.menuRect.width;
		}

		if (this.menuRect.y < kScreen.rect.top + this.alignOffset.top)
		{
			this.menuRect.y = kScreen.rect.top + this.alignOffset.top;
		} else if (this.menuRect.y + this.menuRect.height > kScreen.rect.bottom - this.alignOffset.bottom)
		{
			this.menuRect.y = kScreen.rect.bottom - this.alignOffset.bottom - this.menuRect.height;
		}
		
		// also update position
		this.position = new Vector2(this.menuRect.x, this.menuRect.y);
	}

	/// <summary>
	/// Updates the menu rectangles.
	/// </summary>
	private void UpdateMenuRects()
	{
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();
		if (skin)
		{
			GUIStyle menuStyle = skin.GetStyle("Popup Menu");
			
			GUIStyle menuItemSeparatorStyle = skin.GetStyle("Popup Menu Separator");

			int menuPaddingHorizontal = menuStyle.padding.left + menuStyle.padding.right;
			int menuPaddingVertical = menuStyle.padding.top + menuStyle.padding.bottom;

			int visibleItemsCount = this.GetVisibleItemsCount();
			int itemsCount = visibleItemsCount < this.currentItemCount ? visibleItemsCount : this.currentItemCount;
			this.menuRect = new Rect(this.position.x, this.position.y, Mathf.Max(this.itemStyle.fixedWidth, this.maxItemWidth) + menuPaddingHorizontal, this.itemStyle.fixedHeight * itemsCount + menuItemSeparatorStyle.fixedHeight * (itemsCount - 1) + menuPaddingVertical);
			this.scrollRect = new Rect(menuStyle.padding.left, menuStyle.padding.top, this.menuRect.width - menuPaddingHorizontal, this.menuRect.height - menuPaddingVertical);
			this.itemsRect = new Rect(0, 0, Mathf.Max(this.itemStyle.fixedWidth, this.maxItemWidth), this.itemStyle.fixedHeight * visibleItemsCount + menuItemSeparatorStyle.fixedHeight * (visibleItemsCount - 1));
		}
	}
	
	/// <summary>
	/// Updates the items rectangles.
	/// </summary>
	private void UpdateItemsRects()
	{
		// Each item's rect is recorded again in GUIDrawItem on the next draw, since it is only set
		// while it equals NULLRECT.
		foreach (PopupMenuItemStruct item in this.items)
		{
			item.ResetRect();
		}
	}

	/// <summary>
	/// Calculates the maximum item count.
	/// </summary>
	/// <returns>The max item count.</returns>
	private int CalcMaxItemCount()
	{
		int result = this.maxItemCount;
		if (this.maxItemCountFitsToScreen)
		{
			GUISkin skin = kService.skinManager.GetCurrentGUISkin();
			if (skin)
			{
				GUIStyle menuStyle = skin.GetStyle("Popup Menu");
				
				GUIStyle menuItemSeparatorStyle = skin.GetStyle("Popup Menu Separator");
				
				int screenHeight = kScreen.rect.height - (menuStyle.padding.top + menuStyle.padding.bottom) - (this.alignOffset.top + this.alignOffset.bottom);
				int itemHeight = Mathf.FloorToInt(this.itemStyle.fixedHeight + menuItemSeparatorStyle.fixedHeight);
				result = Mathf.FloorToInt(screenHeight / itemHeight);
				if (this.maxItemCount > 0 && result > this.maxItemCount)
				{
					result = this.maxItemCount;
				}

				// needs to be at least desired height
				if (this.maxItemCount == 0 && result < this.GetVisibleItemsCount())
				{
					this.position.y = kScreen.rect.bottom;
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// Determines whether this instance is position over menu the specified _position.
	/// </summary>
	/// <returns><c>true</c> if this instance is position over menu the specified _position; otherwise, <c>false</c>.</returns>
	/// <param name="_position">_position.</param>
	private bool IsPositionOverMenu(Vector2 _position)
	{
		return this.menuRect.Contains(kUtils.ReverseY(_position));
	}

	#region GUI METHODS

	/// <summary>
	/// IMGUI pass, active only in OnGUI mode. Deferred rect updates happen here because they read
	/// GUI skin styles. Then the menu is drawn with the current alpha and scale, and events over it
	/// are consumed.
	/// </summary>
	public virtual void OnGUI()
	{
		if (this.initialized && k.service.UsingOnGUI())
		{
			// updating menu rects
			if (this.doUpdateRects)
			{
				this.UpdateRects();
				this.doUpdateRects = false;
			}
			
			this.guiChangeHandled = false;
			
			bool isRTL = kService.data.IsRightToLeft();

			GUI.skin = kService.skinManager.GetCurrentGUISkin();
				
			// update alpha
			GUI.depth = kConstants.GUI_DEPTH_POPUPMENU;
			// Alpha goes into GUI.color so the fade affects everything drawn after it.
			this.tempColor = GUI.color;
			this.tempColor.a = this.currentAlpha;
			GUI.color = this.tempColor;
			
			// scale transform
			GUIUtility.ScaleAroundPivot(Vector2.one * this.currentScale, new Vector2(this.menuRect.x + this.menuRect.width / 2, this.menuRect.y + this.menuRect.height / 2));
			GUI.BeginGroup (this.menuRect, "", "Submenu");
	
			this.GUIDrawItems(isRTL, Event.current);
			
			GUI.EndGroup();
			
			// scroll shadows
			if (this.scrollable)
			{
				this.GUIDrawScrollShadows(isRTL, Event.current);
			}
	
			// fake modal window
			if (Event.current.type != EventType.Repaint && Event.current.type != EventType.Layout)
			{
				if (this.menuRect.Contains(Event.current.mousePosition))
				{
					Event.current.Use();
				}
			}
			
			// Restores full opacity for GUI code that draws after this component.
			tempColor = GUI.color;
			tempColor.a = 1;
			GUI.color = tempColor;
		}
	}
	
	/// <summary>
	/// The top shadow fades in over the first row height of scroll. The bottom shadow fades out
	/// over the last row height before the end. Both are multiplied by the menu alpha, and the
	/// original alpha is restored afterwards.
	/// </summary>
	private void GUIDrawScrollShadows(bool isRTL, Event eventReference)
	{
		GUIStyle style1 = GUI.skin.GetStyle("Popup Menu Shadow Bottom");
		GUIStyle style2 = GUI.skin.GetStyle("Popup Menu Shadow Top");
		
		// draw top shadow
		float previousAlpha = GUI.color.a;
		tempColor = GUI.color;
		tempColor.a = this.currentAlpha * kUtils.NormalizeMinMax(this.scrollPosition.y, 0, this.itemStyle.fixedHeight);
		GUI.color = tempColor;
		GUI.Box(new Rect(this.menuRect.x, this.menuRect.y, this.menuRect.width, style2.fixedHeight), "", style2);
		
		// draw bottom shadow
		tempColor = GUI.color;
		tempColor.a = this.currentAlpha * (1.0f - kUtils.NormalizeMinMax(this.scrollPosition.y, this.itemsRect.height - this.menuRect.height - this.itemStyle.fixedHeight, this.itemsRect.height - this.menuRect.height));
		GUI.color = tempColor;
		GUI.Box(new Rect(this.menuRect.x, this.menuRect.y + this.menuRect.height - style1.fixedHeight, this.menuRect.width, style1.fixedHeight), "", style1);
		
		// restore alpha
		tempColor = GUI.color;
		tempColor.a = previousAlpha;
		GUI.color = tempColor;
	}
	
	/// <summary>
	/// Draws the visible rows inside a scroll view, each followed by a separator. It then
	/// recomputes scrollable and scrollSize from the rects and decides whether touch scrolling
	/// stays in control.
	/// </summary>
	private void GUIDrawItems(bool isRTL, Event eventReference)
	{
		GUIStyle seperatorStyle = GUI.skin.GetStyle("Popup Menu Separator");
		
		this.scrollPosition = GUI.BeginScrollView(this.scrollRect, this.scrollPosition, this.itemsRect, GUIStyle.none, GUIStyle.none);
		int visibleItemIndex = 0;
		for (int i = 0; i < this.items.Length; i++)
		{
			if (this.items[i].visible)
			{
				// Row y comes from the count of visible rows before it. Example: third visible row
				// with height 40 and separator 2 gives (40 + 2) * 2 = 84.
				Rect rect = new Rect(0, (this.itemStyle.fixedHeight + seperatorStyle.fixedHeight) * (visibleItemIndex),Mathf.Max(this.itemStyle.fixedWidth, this.maxItemWidth), this.itemStyle.fixedHeight);
				this.GUIDrawItem(this.items[i], rect, isRTL, eventReference);
				
				// separator
				GUI.Box(new Rect(0, rect.y + rect.height, rect.width, seperatorStyle.fixedHeight), "", seperatorStyle);
				
				visibleItemIndex++;
			}
		}
		GUI.EndScrollView();
		
		// set scrolling properties
		this.scrollable = (this.itemsRect.height > this.scrollRect.height);
		this.scrollSize = this.itemsRect.height - this.scrollRect.height;
		if (this.scrollSize < 0)
		{
			this.scrollSize = 0;
		}
		
		if (this.canScroll)
		{
			// An event the scroll view consumed, such as wheel or drag, takes scroll control away
			// from touch smoothing for this frame.
			this.canScroll = this.scrollable && (eventReference.type != EventType.Used);
		}
		if (this.scrollable && eventReference.type == EventType.Used)
		{	
			// hide submenu if scrolled away from parent
			if (kService.submenu.enabled)
			{
				kService.submenu.Hide();
			}
			
			this.ResetUptimeTimer();
		}
		
		// reset timer
		if (eventReference.type == EventType.Used)
		{
			this.ResetUptimeTimer();
		}
		
		// Without touch control, the smoothing targets follow the scroll view's own position, so
		// there is no jump when touch scrolling resumes.
		if (!this.canScroll)
		{
			this.desiredY = this.scrollPosition.y;
			this.currentY = this.scrollPosition.y;
		}
	}
	
	/// <summary>
	/// Draws one row's icons and its label or slider, and records the row rect the first time. It
	/// then tracks press and release on that rect, in scroll content coordinates, to detect clicks.
	/// </summary>
	private void GUIDrawItem(PopupMenuItemStruct item, Rect rect, bool isRTL, Event eventReference)
	{
		GUIStyle checkboxStyle = GUI.skin.GetStyle("Settings Toggle Icon");
		GUIStyle iconStyle = GUI.skin.GetStyle("Popup Menu Item Icon");
		GUIStyle submenuStyle = GUI.skin.GetStyle("Popup Menu Item Submenu Icon");
		
		// item icon
		Rect itemIconRect = new Rect((isRTL ? rect.width - iconStyle.margin.right - iconStyle.fixedWidth : iconStyle.margin.left), rect.y + (rect.height - 2) / (iconStyle.fixedHeight / 2) + (iconStyle.margin.top - iconStyle.margin.bottom), iconStyle.fixedWidth, iconStyle.fixedHeight);
		
		// state icon
		Rect stateIconRect = new Rect((isRTL ? rect.width - iconStyle.margin.right - iconStyle.fixedWidth - itemIconRect.width : iconStyle.margin.left + itemIconRect.width), rect.y + (rect.height - 2) / (iconStyle.fixedHeight / 2) + (iconStyle.margin.top - iconStyle.margin.bottom), iconStyle.fixedWidth, iconStyle.fixedHeight);
		
		int totalIconWidth = Mathf.FloorToInt(iconStyle.fixedWidth + iconStyle.margin.left + iconStyle.margin.right + itemIconRect.width);
		
		// Icons are drawn only when both normal or both RTL variants exist. The item icon goes in
		// stateIconRect and the toggle checkbox in itemIconRect.
		if ((item.iconEnabled && item.iconDisabled) || (item.iconEnabledRTL && item.iconDisabledRTL))
		{
			Texture2D icon2 = (isRTL && item.iconDisabledRTL != null ? item.iconDisabledRTL : item.iconDisabled);
			
			// draw icon		
			GUI.Box(stateIconRect, icon2, iconStyle);
			GUI.Box(itemIconRect, (item.GetState() ? this.toggleIconEnabled : this.toggleIconDisabled), checkboxStyle);
		}
		
		// item click check
		if (item.rect == kConstants.NULLRECT)
		{
			item.SetRect(rect);
		}
		
		// set text
		switch (item.type)
		{
			case PopupMenuItemType.Common:
				GUIStyle labelStyle = GUI.skin.GetStyle("Popup Menu Item Label");
				Rect labelRect = new Rect((isRTL ? 0 : totalIconWidth), rect.y, rect.width - totalIconWidth, rect.height);
				if (item.hasSubmenu)
				{
					labelRect.width = labelRect.width - submenuStyle.fixedWidth;
				}
				
				// set text state style
				Color color = labelStyle.normal.textColor;
				if (item.GetState())
				{
					labelStyle.normal.textColor = labelStyle.active.textColor;
				}
				
				int fontSize = labelStyle.fontSize;
				
				GUI.Label(labelRect, item.label.GetText(), labelStyle);
				
				// reset style
				labelStyle.normal.textColor = color;
				labelStyle.fontSize = fontSize;
				
				if (item.hasSubmenu)
				{
					int submenuIconTopOffset = Mathf.FloorToInt(rect.y + rect.height / 2 - submenuStyle.fixedHeight / 2);
					GUI.Box(new Rect((isRTL ? 0 : rect.width - submenuStyle.fixedWidth), submenuIconTopOffset, submenuStyle.fixedWidth, submenuStyle.fixedHeight), "", submenuStyle);
				}
				
				break;
				
			case PopupMenuItemType.Slider:
				
				GUIStyle sliderStyle = GUI.skin.GetStyle("Popup Menu Item Slider");
				GUIStyle sliderThumbStyle = GUI.skin.GetStyle("Popup Menu Item Slider Thumb");
				
				Rect sliderRect = new Rect((isRTL ? sliderStyle.margin.left : totalIconWidth + sliderStyle.margin.left), rect.y + (rect.height / 2 - sliderStyle.fixedHeight / 2), rect.width - totalIconWidth - (sliderStyle.margin.left + sliderStyle.margin.right), sliderStyle.fixedHeight);
				
				item.sliderValue = GUI.HorizontalSlider(sliderRect, item.sliderValue, item.sliderMin, item.sliderMax, sliderStyle, sliderThumbStyle);
				
				// GUI.changed can stay true for the rest of the pass, so only the first changed
				// slider reports per OnGUI call.
				if (!this.guiChangeHandled && GUI.changed == true)
				{
					this.DoMenuItemChange(item, item.sliderValue);
					this.guiChangeHandled = true;
				}
				
				break;
		}
		
		// item rect click handler
		if (item.rect != kConstants.NULLRECT && !isScrolling)
		{
			if (item.rect.Contains(eventReference.mousePosition))
			{
				this.itemUnder = item;
				// A press is only recorded once kGlobals.sceneStarted is true.
				if (eventReference.type == EventType.MouseDown && eventReference.button == 0 && kGlobals.sceneStarted)
				{
					this.clickedItem = item;
				}
				else if (eventReference.type == EventType.MouseUp && eventReference.button == 0 && this.clickedItem == item)
				{
					this.DoMenuItemClick(item, eventReference.mousePosition);
					this.clickedItem = null;
				}
			}
		} else
		{
			this.clickedItem = null;
		}
	}

	/// <summary>
	/// Hides a submenu that belongs to another item and restarts the timeout. It then hit-tests the
	/// click against the icon, submenu-arrow and label regions, mirrored for RTL, and toggles the
	/// item if any region was hit.
	/// </summary>
	public virtual void DoMenuItemClick(PopupMenuItemStruct item, Vector2 _position)
	{
		if (kService.submenu.enabled && kService.submenu.GetParent() != item)
		{
			kService.submenu.Hide();
		}
		
		this.ResetUptimeTimer();

		PopupMenuItemRegion region = PopupMenuItemRegion.None;
		
		bool isRTL = kService.data.IsRightToLeft();
		
		GUIStyle iconStyle = GUI.skin.GetStyle("Popup Menu Item Icon");
		int totalIconWidth = Mathf.FloorToInt(iconStyle.fixedWidth + iconStyle.margin.left + iconStyle.margin.right);
		Rect itemIconRect = new Rect((isRTL ? item.rect.width - iconStyle.margin.right - iconStyle.fixedHeight : iconStyle.margin.left), item.rect.y, iconStyle.fixedWidth + (isRTL ? iconStyle.margin.left : iconStyle.margin.right), item.rect.height);
		Rect labelRect = new Rect((isRTL ? 0 : totalIconWidth), item.rect.y, (item.rect.width - totalIconWidth) + (isRTL ? iconStyle.margin.left : 0), item.rect.height);
		// The submenu arrow area is a fixed 25 pixels wide at the trailing edge.
		Rect submenuIconRect = new Rect((isRTL ? 0 : item.rect.width - 25), item.rect.y, 25, item.rect.height);

		// item icon click
		if (itemIconRect.Contains(_position))
		{
			region = PopupMenuItemRegion.Icon;
		}
		// submenu icon click
		else if (item.hasSubmenu && item.type == PopupMenuItemType.Common && submenuIconRect.Contains(_position))
		{
			region = PopupMenuItemRegion.SubmenuIcon;
		}
		// label click
		else if (item.type == PopupMenuItemType.Common && labelRect.Contains(_position))
		{
			region = PopupMenuItemRegion.Label;
		}
       
	  if (region != PopupMenuItemRegion.None)
	  {
		  this.ClickItem(item);
	  }
	}

	/// <summary>
	/// Flips the stored state and sends the new value to filterManager. Example: a checked item
	/// becomes false, and ApplyDataFilter receives (id, false).
	/// </summary>
	public virtual void ClickItem(PopupMenuItemStruct item)
	{
		if (this.filterManager)
		{
			bool state = !item.GetState();
			this.SetItemState(item.id, state);
			this.filterManager.ApplyDataFilter(item.id, state);
		}
	}

	/// <summary>
	/// Sliders report their new value through the OnDataFilterPopupMenuItemChange event with item
	/// and value.
	/// </summary>
	private void DoMenuItemChange(PopupMenuItemStruct item, float value)
	{
		if (kService.submenu.enabled && kService.submenu.GetParent() != item)
		{
			kService.submenu.Hide();
		}
		this.ResetUptimeTimer();

		if (item.type == PopupMenuItemType.Slider)
		{
			kService.events.DoCustomEvent("OnDataFilterPopupMenuItemChange", new object[2] { item, value });
		}
	}
	#endregion

	#region STANDARD EVENTS

	/// <summary>
	/// Resets scroll, animation, layout and click state so the next Show starts clean. Items and
	/// their texts stay as they are.
	/// </summary>
	public virtual void OnDisable()
	{
		this.ResetUptimeTimer();
		
		// clean up vars, prepare for reuse
		this.canScroll = false;
		this.isScrolling = false;
		this.scrollable = false;
		this.desiredY = 0;
		this.currentY = 0;
		this.scrollPosition = Vector2.zero;
		this.currentAlpha = 1;
		this.currentScale = 1;
		this.position = Vector2.zero;
		this.currentItemCount = 0;
		this.menuRect = kConstants.NULLRECT;
		this.scrollRect = kConstants.NULLRECT;
		this.itemsRect = kConstants.NULLRECT;
		this.fadingState = GUIFadingState.None;
		this.isSwitching = false;
		this.switchToPosition = Vector2.zero;
		this.clickedItem = null;
		this.itemUnder = null;
	}

	/// <summary>
	/// Resize and orientation changes only mark rects dirty here. The submenu is asked to refresh
	/// its rects right away.
	/// </summary>
	public virtual void OnScreenResize(System.Object[] _params)
	{
		if (this.initialized && this.enabled)
		{
			this.doUpdateRects = true;
			kService.submenu.UpdateRects();
		}
	}

	public virtual void OnScreenOrientationChanged(System.Object[] _params)
	{
		if (this.initialized && this.enabled)
		{
			this.doUpdateRects = true;
			kService.submenu.UpdateRects();
		}
	}

	/// <summary>
	/// Refreshes item texts first, then re-reads the language setting so the language item's label
	/// and icon match the new language.
	/// </summary>
	public virtual void OnLanguageChanged(System.Object[] _params)
	{
		this.UpdateTexts();
		this.UpdateLanguageSettings();
	}

	/// <summary>
	/// Reloads item icons and the toggle checkbox icons for the new skin prefix. Clearing itemStyle
	/// makes the next UpdateRects fetch and widen the style again.
	/// </summary>
	public virtual void OnSkinChanged(System.Object[] _params)
	{
		for (int i = 0; i < this.items.Length; i++)
		{
			Texture2D texture = GetFilterIconById (this.items[i].id, true);
			Texture2D hoverTexture = GetFilterIconById (this.items[i].id, false);
			
			this.items[i].SetIcon(texture, true);
			this.items[i].SetIcon(hoverTexture, false);
		}
		
		string prefix = kSkinManager.skin.prefix + "GUI Settings Toggle Icon";
		this.toggleIconDisabled = k.skinManager.LoadAsset(prefix + " Disabled", typeof(Texture2D)) as Texture2D;
		this.toggleIconEnabled = k.skinManager.LoadAsset(prefix + " Enabled", typeof(Texture2D)) as Texture2D;

		// reset style width
		this.itemStyle = null;
	}

	/// <summary>
	/// Camera changes close an open menu without a fade.
	/// </summary>
	public virtual void OnBeforeCameraChange(System.Object[] _params)
	{
		if (this.initialized && this.enabled)
		{
			this.HideImmediate();
		}
	}

	public virtual void OnLongClicked(System.Object[] _params)
	{
		this.Hide();
	}

	public virtual void OnRightClicked(System.Object[] _params)
	{
		this.Hide();
	}

	/// <summary>
	/// Hides only when the menu is fully shown and the tap lands outside both this menu and the
	/// submenu.
	/// </summary>
	public virtual void OnClickedAnywhere(System.Object[] _params)
	{
		if (this.initialized && this.enabled && this.fadingState == GUIFadingState.None && k.service.UsingOnGUI())
		{
			if (!this.IsTouchOverMenu() && !k.submenu.IsTouchOverMenu())
			{
				this.Hide();
			}
		}
	}

	/// <summary>
	/// Same rule as OnClickedAnywhere, but for pointer movement.
	/// </summary>
	public virtual void OnPointerMoved(System.Object[] _params)
	{
		if (this.initialized && this.enabled && this.fadingState == GUIFadingState.None)
		{
			if (k.service.UsingOnGUI() && !this.IsTouchOverMenu() && !k.submenu.IsTouchOverMenu())
			{
				this.Hide();// hide menu when off-hovered
			}
		}
	}
	
	#endregion
}
