/*
 * A right-click or long-press popup menu drawn with Unity's immediate-mode GUI. Items are built
 * from the "popupMenu" JSON node, one per frame, until initialization ends. Update runs the fade
 * in and fade out, the auto-hide timer and touch scrolling. OnGUI then draws the items, reports
 * clicks and slider changes, and consumes the input events that land on the menu. Show, Hide and
 * HideImmediate drive a small state machine of fadingState and isSwitching, so an open menu first
 * fades out and then reopens at a new position. Layout follows a fixed order: the item count, then
 * the menu rects, then the item rects, then the clamp to the screen.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

[AddComponentMenu("Teltatix Assets NG/Service/GUI/PopupMenu")]
[System.Serializable]
public class kPopupMenu : kGUIBase {
	// inspector props

	// public
		public bool popupMenuEnabled = true;
		/// <summary>
		/// Each of these two flags lets the matching event handler open the menu. Both are read
		/// only when the event arrives, so changing them at runtime takes effect on the next click.
		/// </summary>
		public bool popupOnRightClick = true;
		public bool popupOnLongClick = true;
		/// <summary>
		/// The margins kept between the menu and each screen edge. KeepOnScreen and
		/// CalcMaxItemCount both subtract them.
		/// </summary>
		public RectSideOffset alignOffset = new RectSideOffset(0,0,0,0);
		/// <summary>
		/// The cap on visible rows before the menu scrolls. Zero means no cap when
		/// maxItemCountFitsToScreen is set, and then only the screen height limits the rows.
		/// </summary>
		public int maxItemCount = 10;
		public bool maxItemCountFitsToScreen = true;
		/// <summary>
		/// The scale the menu grows from when it fades in and shrinks to when it fades out. With
		/// 0.8 the menu starts at 80% size around its centre.
		/// </summary>
		public float popupScale = 0.8f;
		/// <summary>
		/// Used as the Lerp factor Time.deltaTime * popupSpeed. At 20 and 60 fps the factor is
		/// about 0.33, so alpha goes 0, 0.33, 0.55, 0.70 and so on until it passes 0.98.
		/// </summary>
		public float popupSpeed = 20f;
		/// <summary>
		/// Once the gap between the current and wanted scroll offset drops below this many pixels,
		/// isScrolling clears and item clicks are accepted again.
		/// </summary>
		public float scrollThreshold = 5f;
		public float scrollDamping = 5f;
		public float scrollSpeed = 1f;
		/// <summary>
		/// Seconds without interaction before the menu hides itself. Zero or less turns the
		/// auto-hide off, and Awake forces zero when OnGUI drawing is not in use.
		/// </summary>
		public float uptime = 25.0f;

		/// <summary>
		/// This array is static, so every instance shares it. Initialization rebuilds it and
		/// re-sorts it by order.
		/// </summary>
		static public PopupMenuItemStruct[] items = new PopupMenuItemStruct[]{};

	// props
		private int currentItemCount = 0;

		private float currentAlpha = 1f;
		private float currentScale = 1f;
		private GUIFadingState fadingState = GUIFadingState.None;

		/// <summary>
		/// canScroll allows touch scrolling for the frame, isScrolling marks an active drag that
		/// blocks clicks, and scrollable means the content is taller than the viewport.
		/// </summary>
		private bool canScroll = false;
		private bool isScrolling = false;
		private bool scrollable = false;
		/// <summary>
		/// The largest scroll offset, which is the content height minus the viewport height and
		/// never below zero. desiredY is clamped to the range 0 to scrollSize.
		/// </summary>
		private float scrollSize = 0f;
		/// <summary>
		/// currentY eases toward desiredY. The result is copied into scrollPosition.y, which the
		/// GUI scroll view reads.
		/// </summary>
		private float currentY = 0f;
		private float desiredY = 0f;
		private Vector2 scrollPosition = Vector2.zero;

		/// <summary>
		/// Auto-hide clock. currentTime grows each frame and startTime stays at 0, so
		/// ResetUptimeTimer restarts the countdown by zeroing both.
		/// </summary>
		private float currentTime = 0f;
		private float startTime = 0f;

		/// <summary>
		/// menuRect is in screen GUI coordinates. scrollRect is the viewport inside the menu
		/// padding, and itemsRect is the full content area of all visible items.
		/// </summary>
		private Rect menuRect = kConstants.NULLRECT;
		private Rect scrollRect = kConstants.NULLRECT;
		private Rect itemsRect = kConstants.NULLRECT;

		private Vector2 position = Vector2.zero;

		/// <summary>
		/// Set when Show is called on an open menu. When the fade out finishes, Update reopens the
		/// menu at switchToPosition.
		/// </summary>
		private bool isSwitching = false;
		private Vector2 switchToPosition = Vector2.zero;

		/// <summary>
		/// Values from the previous frame. Update compares them with the public fields to notice
		/// inspector changes.
		/// </summary>
		private int lastMaxItemCount = 5;
		private bool lastPopupMenuEnabled = true;

		/// <summary>
		/// clickedItem holds the item that got the left mouse-down, and a click fires only if the
		/// mouse-up lands on that same item. itemUnder is the last item the pointer was over.
		/// </summary>
		private PopupMenuItemStruct clickedItem = null;
		private PopupMenuItemStruct itemUnder = null;

		/// <summary>
		/// Makes sure only one slider change is sent per OnGUI pass, because GUI.changed stays true
		/// for the rest of the pass once any control changes.
		/// </summary>
		private bool guiChangeHandled = false;

		/// <summary>
		/// Holds the language submenu. AddPopupMenuLanguageItem fills it, and CreateSubmenuArray
		/// later replaces it with the JSON-built "Languages" item after copying its entries across.
		/// </summary>
		private PopupMenuItemStruct languagesMenu;

		/// <summary>
		/// State for the item build spread over frames. The keys are gathered once, and one key is
		/// turned into an item on each frame.
		/// </summary>
		private bool menuItemsInitInProgress = false;
		private string[] menuItemJsonDataKeys = null;
		private int menuItemJsonDataKeyIndex = 0;

		/// <summary>
		/// The widest visible row in pixels as measured by UpdateTexts. UpdateMenuRects widens the
		/// menu to it when it exceeds the item style width.
		/// </summary>
		private int maxItemWidth = 0;

		private Color tempColor;
		private string tempText;

		/// <summary>
		/// Orders two items by their order field: -1 when the first is smaller, 1 when larger and 0
		/// when equal. For orders 3 and 5 the result is -1, so 3 sorts first.
		/// </summary>
		private System.Func<System.Object, System.Object, int> CompareItemOrders = delegate(System.Object item1, System.Object item2) {
			return ((item1 as PopupMenuItemStruct).order >= (item2 as PopupMenuItemStruct).order) ? ((item1 as PopupMenuItemStruct).order <= (item2 as PopupMenuItemStruct).order) ? 0 : 1 : -1;
		};

		/// <summary>
		/// The same three-way comparison as CompareItemOrders, applied to submenu items.
		/// </summary>
		private System.Func<System.Object, System.Object, int> CompareSubmenuItemOrders = delegate(System.Object item1, System.Object item2) {
			return ((item1 as SubmenuItemStruct).order >= (item2 as SubmenuItemStruct).order) ? ((item1 as SubmenuItemStruct).order <= (item2 as SubmenuItemStruct).order) ? 0 : 1 : -1;
		};

	public virtual void Awake() {
			lastMaxItemCount = maxItemCount;
			lastPopupMenuEnabled = popupMenuEnabled;

			// Without OnGUI drawing this menu is never shown by its own handlers, so the auto-hide
			// countdown is switched off.
			if (!k.service.UsingOnGUI()) {
				uptime = 0f;
			}
	}

	public virtual void Update() {
		if (initialized) {
			// Items update every frame while initialized, even when the menu is hidden.
			for (var i = 0; i < items.Length; i++) {
				items[i].Update();
			}

			StoreOldAxes();

			// An inspector change to maxItemCount relayouts the menu immediately.
			if (maxItemCount != lastMaxItemCount) {
				lastMaxItemCount = maxItemCount;
				UpdateRects();
			}

			if (k.service.UsingOnGUI()) {
				// Toggling popupMenuEnabled is passed on to the control service. Disabling it also
				// closes the menu without a fade.
				if (popupMenuEnabled != lastPopupMenuEnabled) {
					lastPopupMenuEnabled = popupMenuEnabled;

					kService.control.SetPopupMenuVisible(popupMenuEnabled, SenderType.Value);

					if (!popupMenuEnabled) {
						HideImmediate();
					}
				}

				// The countdown only runs while no fade is in progress, so a fading menu cannot
				// trigger a second Hide.
				if (uptime > 0 && fadingState == GUIFadingState.None) {
					currentTime += Time.deltaTime;

					if (currentTime - startTime >= uptime) {
						Hide();
					}
				}

				if (fadingState != GUIFadingState.None) {
					switch(fadingState) {
						case GUIFadingState.FadingIn:
							currentAlpha = Mathf.Lerp(currentAlpha, 1f, Time.deltaTime * popupSpeed);
							currentScale = Mathf.Lerp(currentScale, 1f, Time.deltaTime * popupSpeed);

							// Lerp never quite reaches its target, so the fade snaps to exact
							// values once it is within 0.02.
							if (currentAlpha > 0.98f && Mathf.Abs(1f - currentScale) < 0.02f) {
								fadingState = GUIFadingState.None;

								currentAlpha = 1f;
								currentScale = 1f;
							}
						break;

						case GUIFadingState.FadingOut:
							currentAlpha = Mathf.Lerp(currentAlpha, 0f, Time.deltaTime * popupSpeed);
							currentScale = Mathf.Lerp(currentScale, popupScale, Time.deltaTime * popupSpeed);

							// The fade out ends once alpha is near 0 and the scale is near
							// popupScale.
							if (currentAlpha < 0.02f && Mathf.Abs(popupScale - currentScale) < 0.02f) {
								// HideImmediate disables the component, and ResetPopupMenu then
								// clears isSwitching and switchToPosition. The values are copied
								// first so the menu can reopen. The local position shadows the
								// field.
								bool tempIsSwitching = isSwitching;
								Vector2 position = switchToPosition;

								HideImmediate();

								if (tempIsSwitching) {
									Show(position);
								}
							}
						break;
					}
				}
			}

			// A menu whose content fits pins its scroll offset to 0.
			if (!scrollable) {
				desiredY = 0;
				currentY = 0;
			}

			// This is set on every frame. GUIDrawItems narrows it during OnGUI to whether the
			// content scrolls and the event was not consumed.
			canScroll = true;

			if (canScroll) {
				float deltaY = 0;

				if (Input.touchCount == 1) {
					Touch touch = Input.touches[0];

					if (scrollable && IsPositionOverMenu(touch.position)) {
						// Scales the touch movement to this frame's duration. If touch.deltaTime
						// is 0 the result is infinite or NaN, and the raw movement is used
						// instead.
						float multiplier = Time.deltaTime / touch.deltaTime;

						if (multiplier == 0 || float.IsNaN(multiplier) || float.IsInfinity(multiplier)) {
							multiplier = 1f;
						}

						// Touch y grows upward, so an upward drag adds to desiredY and moves the
						// list toward its end.
						deltaY = (touch.deltaPosition * multiplier).y;
						desiredY += deltaY;

						// Any real drag marks scrolling, which blocks item clicks, and closes the
						// open submenu because its anchor row is moving.
						if (deltaY != 0) {
							isScrolling = true;

							if (kService.submenu.enabled) {
								kService.submenu.Hide();
							}
						}

						ResetUptimeTimer();
					}
				}

				// Within 1 pixel the offset snaps to the whole pixel above desiredY. Otherwise
				// desiredY is clamped to the range 0 to scrollSize and approached by damped Lerp.
				// With scrollSize 120, a desiredY of 150 becomes 120. A scrollDamping of 0 jumps
				// straight to the target.
				if (Mathf.Abs(currentY - desiredY) < 1f) {
					currentY = Mathf.Ceil(desiredY);
				} else {
					desiredY = Mathf.Clamp(desiredY, 0, scrollSize);

					currentY = (scrollDamping > 0) ? Mathf.Lerp(currentY, desiredY, Time.deltaTime * scrollDamping) : desiredY;
				}

				scrollPosition.y = currentY;

				if (isScrolling && Mathf.Abs(currentY - desiredY) < scrollThreshold) {
					isScrolling = false;
				}
			}

			StoreNewAxes();
		} else {
			// Before initialization ends, each frame builds one more item from the JSON keys
			// gathered by CreateItemsArray.
			UpdateMenuItemsArrayInit();
		}
	}

	/// <summary>
	/// Starts the frame-by-frame build only on the first call. Initialization is finished later by
	/// UpdateMenuItemsArrayInit through EndInitialization.
	/// </summary>
	public override void Initialize() {
		base.Initialize();

		if (!initialized) {
			CreateItemsArray();
		}
	}

	// public

	public virtual void Show(Vector2 _position) {
		// Nothing opens while a screenshot is being taken. Icons are refreshed before every show
		// so the state icons match the current settings.
		if (!kGlobals.screenshot) {
			UpdateIcons();

			if (popupMenuEnabled) {
				// An open menu is not moved directly. It fades out first, and Update reopens it at
				// the new position when the fade ends.
				if (enabled) {
					switchToPosition = _position;
					isSwitching = true;
					Hide();
				} else {
					position = _position;
					// The menu starts invisible and at popupScale, then fades in. The rects are
					// computed before the component is enabled so the first OnGUI already has a
					// layout.
					currentAlpha = 0f;
					currentScale = popupScale;
					fadingState = GUIFadingState.FadingIn;
					ResetUptimeTimer();

					UpdateRects();

					SetEnabled(true);

					k.events.DoPopupMenuShow();
				}
			}
		}
	}

	/// <summary>
	/// This only starts the fade out. HideImmediate runs from Update once the fade completes, and
	/// nothing happens if the menu is already disabled.
	/// </summary>
	public virtual void Hide() {
		if (enabled) {
			fadingState = GUIFadingState.FadingOut;

			if (k.submenu.enabled) {
				k.submenu.Hide();
			}
		}
	}

	/// <summary>
	/// Closes the submenu and this menu at once and raises the hide event. Disabling the component
	/// also resets the state through OnDisable.
	/// </summary>
	public virtual void HideImmediate() {
		k.submenu.HideImmediate();

		SetEnabled(false);

		k.events.DoPopupMenuHide();
	}

	/// <summary>
	/// Returns the first item whose id matches under kUtils.StringsEqual, or null. The item getters
	/// and setters below all use it and do nothing on an unknown id.
	/// </summary>
	public virtual PopupMenuItemStruct GetItem(string id) {
		PopupMenuItemStruct item = null;

		foreach (var i in items) {
			if (kUtils.StringsEqual(id, i.id, true)) {
				item = i;
				break;
			}
		}

		return item;
	}

	/// <summary>
	/// Looks up the entry for id under the "popupMenu" node of the given JSON. It returns null when
	/// the node is missing, no key matches, or reading the node throws, since the exception is
	/// swallowed.
	/// </summary>
	public virtual JsonData GetItemData(JsonData jsonData, string id) {
		JsonData itemData = null;

		if (kJson.JsonContainsKey(jsonData, "popupMenu")) {
			try {
				foreach(KeyValuePair<string, JsonData> kvp in (IEnumerable)jsonData["popupMenu"]) {
					var item = kvp.Value;
					var existingId = kvp.Key;

					if (kUtils.StringsEqual(id, existingId, true)) {
						itemData = item;
						break;
					}
				}
			} catch(System.Exception) {
			}
		}

		return itemData;
	}

	public virtual void SetItemText(string id, string text) {
		var item = GetItem(id);

		if (item != null) {
			item.SetText(text);
		}
	}

	public virtual string GetItemText(string id) {
		var text = "";
		var item = GetItem(id);

		if (item != null) {
			text = item.label.GetText();
		}

		return text;
	}

	public virtual void SetItemAltText(string id, string altText) {
		var item = GetItem(id);

		if (item != null) {
			item.SetAltText(altText);
		}
	}

	public virtual string GetItemAltText(string id) {
		var text = "";
		var item = GetItem(id);

		if (item != null) {
			text = item.altLabel.GetText();
		}

		return text;
	}

	/// <summary>
	/// A visibility change alters the row count and the widest label, so the layout and the texts
	/// are recomputed.
	/// </summary>
	public virtual void SetItemVisible(string id, bool visible) {
		var item = GetItem(id);

		if (item != null) {
			item.SetVisible(visible);

			UpdateRects();
			UpdateTexts();
		}
	}

	public virtual bool GetItemVisible(string id) {
		var itemVisible = false;
		var item = GetItem(id);

		if (item != null) {
			itemVisible = item.visible;
		}

		return itemVisible;
	}

	public virtual void SetItemState(string id, bool state) {
		var item = GetItem(id);

		if (item != null) {
			item.SetState(state);
		}
	}

	public virtual bool GetItemState(string id) {
		bool itemState = false;
		var item = GetItem(id);

		if (item != null) {
			itemState = item.GetState();
		}

		return itemState;
	}

	public virtual void SetItemSliderValue(string id, float value) {
		var item = GetItem(id);

		if (item != null && item.type == PopupMenuItemType.Slider) {
			item.SetSliderValue(value);
		}
	}

	/// <summary>
	/// Returns 0 for unknown items and for items that are not sliders.
	/// </summary>
	public virtual float GetItemSliderValue(string id) {
		float itemSliderValue = 0;
		var item = GetItem(id);

		if (item != null && item.type == PopupMenuItemType.Slider) {
			itemSliderValue = item.sliderValue;
		}

		return itemSliderValue;
	}

	public virtual void SetItemIcon(string id, Texture2D texture, bool _state) {
		var item = GetItem(id);

		if (item != null) {
			item.SetIcon(texture, _state);
		}
	}

	/// <summary>
	/// _state chooses the enabled (true) or disabled (false) icon.
	/// </summary>
	public virtual Texture2D GetItemIcon(string id, bool _state) {
		Texture2D icon = null;
		var item = GetItem(id);

		if (item != null) {
			icon = _state ? item.iconEnabled : item.iconDisabled;
		}

		return icon;
	}

	public virtual int GetVisibleItemsCount() {
		int count = 0;
		foreach (var i in items) {
			if (i.visible) {
				count++;
			}
		}

		return count;
	}

	public virtual Vector2 GetPosition() {
		return position;
	}

	public virtual Vector2 GetScrollPosition() {
		return scrollPosition;
	}

	public virtual Rect GetRect() {
		return menuRect;
	}

	public virtual PopupMenuItemStruct GetItemUnder() {
		return itemUnder;
	}

	/// <summary>
	/// Input.mousePosition has its origin at the bottom, so it is flipped to the top-down GUI space
	/// of menuRect.
	/// </summary>
	public virtual bool IsMouseOverMenu() {
		return enabled && menuRect.Contains(kUtils.ReverseY(Input.mousePosition));
	}

	/// <summary>
	/// Only the newest touch is tested. With no touches, or with the menu disabled, the result is
	/// false.
	/// </summary>
	public virtual bool IsTouchOverMenu() {
		if (enabled && Input.touchCount > 0) {
			Touch touch = Input.GetTouch(Input.touchCount - 1);

			return menuRect.Contains(kUtils.ReverseY(touch.position));
		}

		return false;
	}

	public virtual void ResetUptimeTimer() {
		startTime = 0f;
		currentTime = 0f;
	}

	/// <summary>
	/// Reloads the item and submenu labels from the current language and measures the widest
	/// visible row. Nothing is done when no skin is loaded. Items missing from the language data
	/// show "...".
	/// </summary>
	public virtual void UpdateTexts() {
		int i;
		GUISkin skin = k.skinManager.GetCurrentGUISkin();

		if (skin != null) {
			maxItemWidth = 0;

			var labelStyle = skin.GetStyle("Popup Menu Item Label");
			var iconStyle = skin.GetStyle("Popup Menu Item Icon");
			var submenuIconStyle = skin.GetStyle("Popup Menu Item Submenu Icon");

			foreach (var item in items) {
				var itemData = GetItemData(kData.language.service, item.id);

				if (itemData != null) {
					item.SetText(kJson.JsonToString(itemData["text"]));

					if (labelStyle != null && item.visible) {
						GUIContent content = new GUIContent(kJson.JsonToString(itemData["text"]));

						// Row width is the label width plus the icon width and its margins, plus
						// the submenu arrow if present. A 120 px label, a 32 px icon, 4 px margins
						// and a 16 px arrow give 176.
						maxItemWidth = Mathf.FloorToInt(Mathf.Max(maxItemWidth, labelStyle.CalcSize(content).x + iconStyle.fixedWidth + iconStyle.margin.right + iconStyle.margin.left + (item.hasSubmenu ? submenuIconStyle.fixedWidth : 0f)));
					}

					if (kJson.JsonContainsKey(itemData, "altText")) {
						item.SetAltText(kJson.JsonToString(itemData["altText"]));
					}
				} else {
					item.SetText("...");
					item.SetAltText("...");
				}

				// The Languages submenu keeps its own captions and is skipped here. The Texts
				// submenu is rebuilt from settings/fontSizes so the percentages follow
				// right-to-left text direction.
				if (item.hasSubmenu && !kUtils.StringsEqual(item.id, "Languages", true)) {
					if (kUtils.StringsEqual(item.id, "Texts", true)) {
						item.submenu = new SubmenuItemStruct[]{};

						if (kJson.JsonContainsKey(kData.service, "settings/fontSizes")) {
							var submenuItemData = kData.service["settings"]["fontSizes"];

							// The array is grown to one entry per font size before the entries are
							// filled by index.
							while(item.submenu.Length < submenuItemData.Count) {
								item.submenu = item.submenu.Concat(new SubmenuItemStruct[]{new SubmenuItemStruct()}).ToArray();
							}

							i = 0;
							while(i < submenuItemData.Count) {
								int data = kJson.JsonToInt(submenuItemData[i]);

								item.submenu[i].id = "Texts_" + data.ToString();
								tempText = ((k.data.IsRightToLeft()) ? kConverter.TextToRTL("" + data.ToString()) : data.ToString()) + "%";
								item.submenu[i].SetText(tempText);
								item.submenu[i].data = data;
								item.submenu[i].type = SubmenuItemType.Common;
								item.submenu[i].order = i;
								item.submenu[i].visible = true;
								item.submenu[i].parent = item;
								item.submenu[i].SetDefaultIcons();

								i++;
							}
						}
					} else {
						foreach (var subitem in item.submenu) {
							// Other submenus take their texts from the submenu service's lookup
							// under this item's id.
							var submenuItemData = kService.submenu.GetItemData(kData.language.service, item.id, subitem.id);

							if (submenuItemData != null) {
								subitem.SetText(kJson.JsonToString(submenuItemData["text"]));

								if (kJson.JsonContainsKey(submenuItemData, "altText")) {
									subitem.SetAltText(kJson.JsonToString(submenuItemData["altText"]));
								}
							} else {
								subitem.SetText("...");
								subitem.SetAltText("...");
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The order matters. The row count feeds UpdateMenuRects, the item rects are cleared so they
	/// are captured again on the next draw, and the clamp runs last on the final size. The submenu
	/// is then relaid out against the new menu.
	/// </summary>
	public virtual void UpdateRects() {
		currentItemCount = CalcMaxItemCount();

		UpdateMenuRects();
		UpdateItemsRects();
		KeepOnScreen();

		k.submenu.UpdateRects();
	}

	/// <summary>
	/// Texts entries use the default icons, Languages entries show their flag on both sides, and
	/// all other entries reload their own icons. The TextMode item is also synced with the current
	/// text mode.
	/// </summary>
	public virtual void UpdateIcons() {
		foreach (var item in items) {
			item.ReloadIcons();

			if (item.hasSubmenu) {
				foreach (var subitem in item.submenu) {
					if (kUtils.StringsEqual(item.id, "Texts", true)) {
						subitem.SetDefaultIcons();
					} else if (kUtils.StringsEqual(item.id, "Languages", true)) {
						LanguageStruct subitemLanguage = subitem.data as LanguageStruct;

						subitem.SetDefaultIcons();
						subitem.SetIconLeft(subitemLanguage.flags.icon, true);
						subitem.SetIconRight(subitemLanguage.flags.icon, true);

					} else {
						subitem.ReloadIcons();
					}
				}
			}

			if (kUtils.StringsEqual(item.id, "TextMode", true)) {
				k.control.UpdatePopupMenuTextMode(kGlobals.textMode);
			}
		}
	}

	/// <summary>
	/// Language entries show two icons while a secondary language is visible and one icon
	/// otherwise.
	/// </summary>
	public virtual void ResetLanguages() {
		foreach (var item in items) {
			if (kUtils.StringsEqual(item.id, "Languages", true)) {
				foreach (var subitem in item.submenu) {
					if (kGlobals.secondaryLanguageVisible) {
						subitem.type = SubmenuItemType.DoubleIcon;
					} else {
						subitem.type = SubmenuItemType.Common;
					}
				}
			}
		}
	}

	// private methods

	private void UpdateMenuItemsArrayInit() {
		// Each call turns one JSON key into an item, so building a long menu is spread over
		// several frames.
		if (menuItemsInitInProgress) {
			var popupMenuDataNode = kData.service["popupMenu"];

			if (popupMenuDataNode != null && menuItemJsonDataKeyIndex < menuItemJsonDataKeys.Length) {
				var item = new PopupMenuItemStruct();

				item.JsonToObject(menuItemJsonDataKeys[menuItemJsonDataKeyIndex], popupMenuDataNode[menuItemJsonDataKeys[menuItemJsonDataKeyIndex]]);

				// The Languages item is not registered with the GUI text data manager, although
				// its submenu entries are added in CreateSubmenuArray.
				if (!kUtils.StringsEqual(item.id, "Languages", true)) {
					k.guiTextDataManager.popupMenu.AddItem(item);
				}

				items = items.Concat(new PopupMenuItemStruct[]{item}).ToArray();

				CreateSubmenuArray(item, popupMenuDataNode[menuItemJsonDataKeys[menuItemJsonDataKeyIndex]]);

				menuItemJsonDataKeyIndex++;
			} else {
				SetEnabled(false);

				if (items.Length > 0) {
					kUtils.SelectionSort(items, CompareItemOrders);
				}

				UpdateTexts();

				menuItemsInitInProgress = false;

				EndInitialization();
			}
		}
	}

	/// <summary>
	/// Gathers only the keys of the "popupMenu" node. UpdateMenuItemsArrayInit turns them into
	/// items on later frames. If the node is missing, the build is never started.
	/// </summary>
	private void CreateItemsArray() {
		items = new PopupMenuItemStruct[]{};

		if (kJson.JsonContainsKey(kData.service, "popupMenu")) {
			var popupMenuDataNode = kData.service["popupMenu"];

			if (popupMenuDataNode != null) {
				menuItemJsonDataKeys = new string[]{};
				menuItemJsonDataKeyIndex = 0;

				foreach(KeyValuePair<string, JsonData> kvp in (IEnumerable)popupMenuDataNode) {
					menuItemJsonDataKeys = menuItemJsonDataKeys.Concat(new string[]{kvp.Key}).ToArray();
				}

				menuItemsInitInProgress = true;
			}
		}
	}

	/// <summary>
	/// Fills an item's submenu by its id. Texts uses the font sizes from settings, Languages adopts
	/// the entries collected so far, and TextMode reads its "submenu" JSON. Any other id gets no
	/// submenu.
	/// </summary>
	private void CreateSubmenuArray(PopupMenuItemStruct item, JsonData itemJsonData) {
		int i = 0;

		item.submenu = new SubmenuItemStruct[]{};

		if (kUtils.StringsEqual(item.id, "Texts", true)) {
			if (kJson.JsonContainsKey(kData.service, "settings/fontSizes")) {
				var submenuItemData = kData.service["settings"]["fontSizes"];
				i = 0;
				while (i < submenuItemData.Count) {
					int data = kJson.JsonToInt(submenuItemData[i]);

					SubmenuItemStruct subitem = new SubmenuItemStruct();

					subitem.id = "Texts_" + data.ToString();
					tempText = ((k.data.IsRightToLeft()) ? kConverter.TextToRTL("" + data.ToString()) : data.ToString()) + "%";
					subitem.SetText(tempText);
					subitem.data = data;
					subitem.type = SubmenuItemType.Common;
					subitem.order = i;
					subitem.visible = true;
					subitem.parent = item;

					subitem.SetDefaultIcons();

					k.guiTextDataManager.popupMenu.AddSubMenuItem(item, subitem);

					item.submenu = item.submenu.Concat(new SubmenuItemStruct[]{subitem}).ToArray();
					i++;
				}
			}
		} else if (kUtils.StringsEqual(item.id, "Languages", true)) {
			// Entries added through AddPopupMenuLanguageItem before this point are copied in.
			// languagesMenu then points to this item, so later additions reach the item shown in
			// the menu.
			if (languagesMenu != null) {
				foreach(var langItem in languagesMenu.submenu) {
					k.guiTextDataManager.popupMenu.AddSubMenuItem(item, langItem);

					item.submenu = item.submenu.Concat(new SubmenuItemStruct[]{langItem}).ToArray();
				}

				languagesMenu = item;
			}
		} else if (kUtils.StringsEqual(item.id, "TextMode", true)) {
			if (kJson.JsonContainsKey(itemJsonData, "submenu") && item.type != PopupMenuItemType.Slider) {
				var submenuItemsData = itemJsonData["submenu"];

				if (submenuItemsData != null) {
					foreach(KeyValuePair<string, JsonData> kvp in (IEnumerable)submenuItemsData) {
						var submenuItemData = kvp.Value;
						var submenuItemId = kvp.Key;

						var subitem = new SubmenuItemStruct();

						subitem.JsonToObject(submenuItemId, submenuItemData);
						subitem.parent = item;

						k.guiTextDataManager.popupMenu.AddSubMenuItem(item, subitem);

						item.submenu = item.submenu.Concat(new SubmenuItemStruct[]{subitem}).ToArray();
						i++;
					}
				}
			}
		}

		// hasSubmenu follows from whether any entries exist, and the entries are sorted by order
		// for display.
		if (item.submenu.Length > 0) {
			item.hasSubmenu = true;

			kUtils.SelectionSort(item.submenu, CompareSubmenuItemOrders);
		}
	}

	public virtual PopupMenuItemStruct GetLanguagesMenu() {
		return languagesMenu;
	}

	protected virtual void CreateLanguagesMenu() {
		languagesMenu = new PopupMenuItemStruct();
		languagesMenu.id = "Languages";
	}

	/// <summary>
	/// Finds the first language whose id equals languageId and adds it. An unknown id adds nothing.
	/// </summary>
	public virtual void AddPopupMenuLanguageItem(string languageId) {
		int i;

		for (i = 0; i < kData.languages.Length; i++) {
			if (kData.languages[i].id == languageId) {
				AddPopupMenuLanguageItem(kData.languages[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Creates the languages holder on first use. An id that is already present, such as a second
	/// "Languages_en", is ignored.
	/// </summary>
	public virtual void AddPopupMenuLanguageItem(LanguageStruct language) {
		int i;

		if (languagesMenu == null) {
			CreateLanguagesMenu();
		}

		bool exist = false;

		i = 0;

		while(i < languagesMenu.submenu.Length) {
			if (languagesMenu.submenu[i].id == "Languages_" + language.id) {
				exist = true;

				break;
			}

			i++;
		}

		if (!exist) {
			k.skinManager.UpdateLanguageIcon(language.id);

			UpdateIcons();
			k.submenu.UpdateRects();

			var submenuItem = new SubmenuItemStruct();

			submenuItem.id = "Languages_" + language.id;
			submenuItem.label.SetText(language.caption);
			submenuItem.label.SetRawText("");
			submenuItem.data = language;
			submenuItem.type = SubmenuItemType.DoubleIcon;
			submenuItem.order = language.order;
			// An entry stays visible for the default language even when that language is flagged
			// hidden.
			submenuItem.visible = (language.visible || kUtils.StringsEqual(language.id, kData.defaultLanguage));
			submenuItem.parent = languagesMenu;

			submenuItem.SetDefaultIcons();
			submenuItem.SetIconLeft(language.flags.icon, true);
			submenuItem.SetIconRight(language.flags.icon, true);

			languagesMenu.submenu = languagesMenu.submenu.Concat(new SubmenuItemStruct[]{submenuItem}).ToArray();
		}
	}

	/// <summary>
	/// Clamps the menu inside the screen minus alignOffset. Left wins over right and top over
	/// bottom when the menu is larger than the space. The clamped corner is written back to
	/// position.
	/// </summary>
	private void KeepOnScreen() {
		if (menuRect.x < kScreen.rect.left + alignOffset.left) {
			menuRect.x = kScreen.rect.left + alignOffset.left;
		} else if (menuRect.x + menuRect.width > kScreen.rect.right - alignOffset.right) {
			menuRect.x = kScreen.rect.right - alignOffset.right - menuRect.width;
		}

		if (menuRect.y < kScreen.rect.top + alignOffset.top) {
			menuRect.y = kScreen.rect.top + alignOffset.top;
		} else if (menuRect.y + menuRect.height > kScreen.rect.bottom - alignOffset.bottom) {
			menuRect.y = kScreen.rect.bottom - alignOffset.bottom - menuRect.height;
		}

		position = new Vector2(menuRect.x, menuRect.y);
	}

	private void UpdateMenuRects() {
		GUISkin skin = kService.skinManager.GetCurrentGUISkin();

		if (skin) {
			GUIStyle menuBackgroundStyle = skin.GetStyle("Popup Menu");
			GUIStyle itemStyle = skin.GetStyle("Popup Menu Item");
			GUIStyle spacer = skin.GetStyle("Popup Menu Separator");

			int paddingX = menuBackgroundStyle.padding.left + menuBackgroundStyle.padding.right;
			int paddingY = menuBackgroundStyle.padding.top + menuBackgroundStyle.padding.bottom;

			int visibleItemsCount = GetVisibleItemsCount();
			int itemsCount = (visibleItemsCount < currentItemCount) ? visibleItemsCount : currentItemCount;

			// Height is rows times item height plus the separators between rows plus padding. Five
			// rows of 40 px with 2 px separators and 8 px padding on each side give 200 + 8 + 16 =
			// 224.
			menuRect = new Rect(position.x, position.y, Mathf.Max(itemStyle.fixedWidth, maxItemWidth) + paddingX, itemStyle.fixedHeight * itemsCount + spacer.fixedHeight * (itemsCount - 1) + paddingY);
			scrollRect = new Rect(menuBackgroundStyle.padding.left, menuBackgroundStyle.padding.top, (menuRect.width - paddingX), (menuRect.height - paddingY));
			// The content area holds every visible item, not just the rows that fit. Its extra
			// height is what the scroll view scrolls through.
			itemsRect = new Rect(0, 0, Mathf.Max(itemStyle.fixedWidth, menuRect.width), itemStyle.fixedHeight * visibleItemsCount + spacer.fixedHeight * (visibleItemsCount - 1));
		}
	}

	private void UpdateItemsRects() {
		foreach (var item in items) {
			item.ResetRect();
		}
	}

	/// <summary>
	/// Returns maxItemCount unchanged unless fitting to the screen is on and a skin is loaded.
	/// </summary>
	private int CalcMaxItemCount() {
		int itemsCount = maxItemCount;
		if (maxItemCountFitsToScreen) {
			GUISkin skin = kService.skinManager.GetCurrentGUISkin();

			if (skin) {
				GUIStyle menuBackgroundStyle = skin.GetStyle("Popup Menu");
				GUIStyle itemStyle = skin.GetStyle("Popup Menu Item");
				GUIStyle spacer = skin.GetStyle("Popup Menu Separator");

				int availableHeight = Mathf.FloorToInt(kScreen.rect.height - (menuBackgroundStyle.padding.top + menuBackgroundStyle.padding.bottom) - (alignOffset.top + alignOffset.bottom));
				int totalItemSize = Mathf.FloorToInt(itemStyle.fixedHeight + spacer.fixedHeight);

				// Whole rows that fit the screen height. A 720 px screen with 16 px of padding and
				// no offsets leaves 704, and with 42 px per row that gives 16.
				itemsCount = Mathf.FloorToInt(availableHeight / totalItemSize);

				if (maxItemCount > 0 && itemsCount > maxItemCount) {
					itemsCount = maxItemCount;
				}

				// With no cap and too many items to fit, the menu is moved to the screen bottom,
				// and KeepOnScreen then lifts it to sit flush against the bottom edge.
				if (maxItemCount == 0 && itemsCount < GetVisibleItemsCount()) {
					position.y = kScreen.rect.bottom;
				}
			}
		}

		return itemsCount;
	}

	private bool IsPositionOverMenu(Vector2 _position) {
		return menuRect.Contains(kUtils.ReverseY(_position));
	}

	/// <summary>
	/// Draws at the popup depth with the fade alpha and scale applied around the menu centre. Input
	/// events other than Layout and Repaint that fall on the menu are consumed so GUI drawn beneath
	/// it does not get them. Alpha is reset to 1 at the end.
	/// </summary>
	public virtual void OnGUI() {
		if (initialized) {
			if (k.service.UsingOnGUI()) {
				guiChangeHandled = false;

				bool isRTL = kService.data.IsRightToLeft();

				GUI.skin = kService.skinManager.GetCurrentGUISkin();

				GUI.depth = kConstants.GUI_DEPTH_POPUPMENU;

				tempColor = GUI.color;
				tempColor.a = currentAlpha;
				GUI.color = tempColor;

				GUIUtility.ScaleAroundPivot(Vector2.one * currentScale, new Vector2( menuRect.x + menuRect.width/2, menuRect.y + menuRect.height/2));

				GUI.BeginGroup(menuRect, "", "Popup Menu");

					GUIDrawItems(isRTL, Event.current);

				GUI.EndGroup();

				if (scrollable) {
					GUIDrawScrollShadows(isRTL, Event.current);
				}

				if (Event.current.type != EventType.Layout && Event.current.type != EventType.Repaint) {
					if (menuRect.Contains(Event.current.mousePosition)) {
						Event.current.Use();
					}
				}

				tempColor = GUI.color;
				tempColor.a = 1f;
				GUI.color = tempColor;
			}
		}
	}

	/// <summary>
	/// Visible items are stacked with a stride of item height plus separator, and hidden items take
	/// no slot. After drawing, the scroll limits are updated and a consumed event counts as
	/// interaction.
	/// </summary>
	private void GUIDrawItems(bool isRTL, Event eventReference) {
		GUIStyle labelStyle = GUI.skin.GetStyle("Popup Menu Item");
		GUIStyle spacer = GUI.skin.GetStyle("Popup Menu Separator");

		scrollPosition = GUI.BeginScrollView(scrollRect, scrollPosition, itemsRect, GUIStyle.none, GUIStyle.none);

		int actualItemsCount = 0;
		for (int i = 0; i < items.Length; i++) {
			if (items[i].visible) {
				Rect itemRect = new Rect(0, (labelStyle.fixedHeight + spacer.fixedHeight) * (actualItemsCount), scrollRect.width, labelStyle.fixedHeight);

				GUIDrawItem(items[i], itemRect, isRTL, eventReference);

				GUI.Box(new Rect(0, itemRect.y + itemRect.height, itemRect.width, spacer.fixedHeight), "", spacer);

				actualItemsCount++;
			}
		}

		GUI.EndScrollView();

		scrollable = (itemsRect.height > scrollRect.height);

		scrollSize = itemsRect.height - scrollRect.height;

		if (scrollSize < 0) {
			scrollSize = 0;
		}

		if (canScroll) {
			canScroll = (scrollable && eventReference.type != EventType.Used);
		}

		if (scrollable && eventReference.type == EventType.Used) {
			if (kService.submenu.enabled) {
				kService.submenu.Hide();
			}

			ResetUptimeTimer();
		}

		if (eventReference.type == EventType.Used) {
			ResetUptimeTimer();
		}

		// When touch scrolling is off this pass, the scroll offsets follow the scroll view, so
		// Update does not undo scrolling done by the view itself.
		if (!canScroll) {
			desiredY = scrollPosition.y;
			currentY = scrollPosition.y;
		}
	}

	/// <summary>
	/// Draws one row's icon and its label or slider, then turns mouse-down and mouse-up on the row
	/// into a click.
	/// </summary>
	private void GUIDrawItem(PopupMenuItemStruct item, Rect rect, bool isRTL, Event eventReference) {
		GUIStyle iconStyle = GUI.skin.GetStyle("Popup Menu Item Icon");
		GUIStyle submenuIconStyle = GUI.skin.GetStyle("Popup Menu Item Submenu Icon");

		int iconWidth = Mathf.FloorToInt(iconStyle.fixedWidth + iconStyle.margin.left + iconStyle.margin.right);

		// An icon is drawn only when both its enabled and disabled textures exist, for the
		// left-to-right pair or the right-to-left pair.
		if ((item.iconEnabled && item.iconDisabled) || (item.iconEnabledRTL && item.iconDisabledRTL)) {
			var iconRect = new Rect((isRTL) ? rect.width - iconStyle.margin.right - iconStyle.fixedWidth : iconStyle.margin.left, rect.y + (rect.height - 2) / (iconStyle.fixedHeight / 2) + (iconStyle.margin.top - iconStyle.margin.bottom), iconStyle.fixedWidth, iconStyle.fixedHeight);

			var tempIconEnabled = (isRTL && item.iconEnabledRTL != null) ? item.iconEnabledRTL : item.iconEnabled;
			var tempIconDisabled = (isRTL && item.iconDisabledRTL != null) ? item.iconDisabledRTL : item.iconDisabled;

			GUI.Box(iconRect, (item.GetState()) ? tempIconEnabled : tempIconDisabled, iconStyle);
		}

		// The row rect is captured on first draw and kept until UpdateItemsRects clears it. Hit
		// tests and DoMenuItemClick use this stored rect.
		if (item.rect == kConstants.NULLRECT) {
			item.SetRect(rect);
		}

		switch (item.type) {
			case PopupMenuItemType.Common:
				GUIStyle labelStyle = GUI.skin.GetStyle("Popup Menu Item Label");

				Rect labelRect = new Rect((isRTL) ? 0 : iconWidth, rect.y, rect.width - (iconWidth), rect.height);

				if (item.hasSubmenu) {
					labelRect.width = labelRect.width - submenuIconStyle.fixedWidth;
				}

				// The skin's label style is shared, so its text colour and font size are changed
				// only for this label and then restored.
				Color tempColor = labelStyle.normal.textColor;

				if (item.GetState()) {
					labelStyle.normal.textColor = labelStyle.active.textColor;
				}

				var fontSize = labelStyle.fontSize;

				// Japanese, Chinese and Korean labels get a larger font by
				// kConstants.PM_FONT_PERCENT_JAPAN percent.
				if (kData.language.id == "ja" || kData.language.id == "zh" || kData.language.id == "ko") {
					labelStyle.fontSize = Mathf.RoundToInt(kUtils.IncreaseByPercent(labelStyle.fontSize, kConstants.PM_FONT_PERCENT_JAPAN));
				}

				GUI.Label(labelRect, item.GetText(), labelStyle);

				labelStyle.normal.textColor = tempColor;
				labelStyle.fontSize = fontSize;

				if (item.hasSubmenu) {
					int submenuImageY = Mathf.FloorToInt(rect.y + rect.height * 0.5f - submenuIconStyle.fixedHeight * 0.5f);

					GUI.Box(new Rect((isRTL) ? 0 : rect.width - submenuIconStyle.fixedWidth, submenuImageY, submenuIconStyle.fixedWidth, submenuIconStyle.fixedHeight), "", submenuIconStyle);
				}

			break;

			case PopupMenuItemType.Slider:
				GUIStyle sliderStyle = GUI.skin.GetStyle("Popup Menu Item Slider");
				GUIStyle sliderThumbStyle = GUI.skin.GetStyle("Popup Menu Item Slider Thumb");

				Rect sliderRect = new Rect((isRTL) ? sliderStyle.margin.left : iconWidth + sliderStyle.margin.left, rect.y + ((rect.height / 2) - (sliderStyle.fixedHeight / 2)), rect.width - (iconWidth) - (sliderStyle.margin.left + sliderStyle.margin.right), sliderStyle.fixedHeight);

				// In right-to-left layouts the slider's ends are swapped so values grow from right
				// to left.
				item.sliderValue = GUI.HorizontalSlider(sliderRect, item.sliderValue, (isRTL) ? item.sliderMax : item.sliderMin, (isRTL) ? item.sliderMin : item.sliderMax, sliderStyle, sliderThumbStyle);

				if (!guiChangeHandled && GUI.changed) {
					DoMenuItemChange(item, item.sliderValue);
					guiChangeHandled = true;
				}
				break;
		}

		// Clicks count only when press and release are on the same row and no scroll drag is
		// active. Scrolling clears any pending press.
		if (item.rect != kConstants.NULLRECT && !isScrolling) {
			if (item.rect.Contains(eventReference.mousePosition)) {
				itemUnder = item;

				if (eventReference.type == EventType.MouseDown && eventReference.button == 0 && kGlobals.sceneStarted) {
					clickedItem = item;
				} else if (eventReference.type == EventType.MouseUp && eventReference.button == 0 && clickedItem == item) {
					DoMenuItemClick(item, eventReference.mousePosition);
					clickedItem = null;
				}
			}
		} else {
			clickedItem = null;
		}
	}

	/// <summary>
	/// Each shadow's alpha depends on the scroll position through kUtils.NormalizeMinMax, measured
	/// over one item height from the top for the top shadow and from the end of the content for the
	/// bottom one. Both are multiplied by the fade alpha.
	/// </summary>
	private void GUIDrawScrollShadows(bool isRTL, Event eventReference) {
		GUIStyle shadowBottomStyle = GUI.skin.GetStyle("Popup Menu Shadow Bottom");
		GUIStyle shadowTopStyle = GUI.skin.GetStyle("Popup Menu Shadow Top");

		GUIStyle itemStyle = GUI.skin.GetStyle("Popup Menu Item");

		float tempAlpha = GUI.color.a;

		tempColor = GUI.color;
		tempColor.a = currentAlpha * kUtils.NormalizeMinMax(scrollPosition.y, 0, itemStyle.fixedHeight);
		GUI.color = tempColor;
		GUI.Box(new Rect(menuRect.x, menuRect.y, menuRect.width, shadowTopStyle.fixedHeight), "", shadowTopStyle);

		tempColor = GUI.color;
		tempColor.a = currentAlpha * (1f - kUtils.NormalizeMinMax(scrollPosition.y, (itemsRect.height - menuRect.height) - itemStyle.fixedHeight, itemsRect.height - menuRect.height));
		GUI.color = tempColor;
		GUI.Box(new Rect(menuRect.x, menuRect.y + menuRect.height - shadowBottomStyle.fixedHeight, menuRect.width, shadowBottomStyle.fixedHeight), "", shadowBottomStyle);

		tempColor = GUI.color;
		tempColor.a = tempAlpha;
		GUI.color = tempColor;
	}

	/// <summary>
	/// Works out which part of the row was clicked. The icon is checked first, then the submenu
	/// strip at the far edge, then the label. The strip is kConstants.PM_SUBMENU_CLICK_WIDTH wide,
	/// and right-to-left layouts mirror the strip and the icon. Slider rows can only report Icon,
	/// and a click outside every region sends no event.
	/// </summary>
	private void DoMenuItemClick(PopupMenuItemStruct item, Vector2 _position) {
		if (kService.submenu.enabled && (kService.submenu.GetParent() != item)) {
			kService.submenu.Hide();
		}

		ResetUptimeTimer();

		PopupMenuItemRegion region = PopupMenuItemRegion.None;

		bool isRTL = kService.data.IsRightToLeft();

		GUISkin skin = GUI.skin;

		GUIStyle labelStyle = skin.GetStyle("Popup Menu Item");
		GUIStyle iconStyle = skin.GetStyle("Popup Menu Item Icon");

		int iconWidth = Mathf.FloorToInt(iconStyle.fixedWidth + iconStyle.margin.left + iconStyle.margin.right);

		Rect iconRect = new Rect((isRTL) ? item.rect.width - iconStyle.margin.right - iconStyle.fixedHeight : iconStyle.margin.left, item.rect.y, iconStyle.fixedWidth + ((isRTL) ? iconStyle.margin.left : iconStyle.margin.right), item.rect.height);
		Rect labelRect = new Rect((isRTL) ? 0 : iconWidth, item.rect.y, item.rect.width - iconWidth + ((isRTL) ? iconStyle.margin.left : 0), item.rect.height);
		Rect submenuRect = new Rect((isRTL) ? 0 : item.rect.width - kConstants.PM_SUBMENU_CLICK_WIDTH, item.rect.y, kConstants.PM_SUBMENU_CLICK_WIDTH, item.rect.height);

		if (iconRect.Contains(_position)) {
			region = PopupMenuItemRegion.Icon;
		} else if (item.hasSubmenu && item.type == PopupMenuItemType.Common && submenuRect.Contains(_position)) {
			region = PopupMenuItemRegion.SubmenuIcon;
		} else if (item.type == PopupMenuItemType.Common && labelRect.Contains(_position)) {
			region = PopupMenuItemRegion.Label;
		}

		if (region != PopupMenuItemRegion.None) {
			kService.events.DoPopupMenuItemClick(item, region);
		}
	}

	/// <summary>
	/// Another item's open submenu is closed, and only slider items raise the change event.
	/// </summary>
	private void DoMenuItemChange(PopupMenuItemStruct item, float value) {
		if (kService.submenu.enabled && (kService.submenu.GetParent() != item)) {
			kService.submenu.Hide();
		}

		ResetUptimeTimer();

		if (item.type == PopupMenuItemType.Slider) {
			kService.events.DoPopupMenuItemChange(item, value);
		}
	}

	/// <summary>
	/// Each time the component is disabled the menu state is reset. The menu button bar is shown
	/// again when the scene has started, the button is wanted, VR is off and no draw mode is
	/// queued.
	/// </summary>
	public virtual void OnDisable() {
		ResetPopupMenu();

		if (initialized && kGlobals.sceneStarted && kGlobals.menuButtonVisible && !kGlobals.vr && !k.drawTool.GetQueuedDrawMode()) {
			k.menuButtonBar.Show();
		}
	}

	/// <summary>
	/// Returns everything to the closed state. Clearing isSwitching here is the reason Update
	/// copies it before it calls HideImmediate.
	/// </summary>
	public virtual void ResetPopupMenu() {
		ResetUptimeTimer();

		canScroll = false;
		isScrolling = false;
		scrollable = false;

		desiredY = 0;
		currentY = 0;
		scrollPosition = Vector2.zero;

		currentAlpha = 1f;
		currentScale = 1f;

		position = Vector2.zero;

		currentItemCount = 0;

		menuRect = kConstants.NULLRECT;
		scrollRect = kConstants.NULLRECT;
		itemsRect = kConstants.NULLRECT;

		fadingState = GUIFadingState.None;
		isSwitching = false;
		switchToPosition = Vector2.zero;

		clickedItem = null;
		itemUnder = null;
	}

	/// <summary>
	/// A screen resize or orientation change relayouts an open menu and its submenu so both stay on
	/// screen.
	/// </summary>
	public virtual void OnScreenResize(System.Object[] _params) {
		if (initialized && enabled) {
			UpdateRects();

			kService.submenu.UpdateRects();
		}
	}

	public virtual void OnScreenOrientationChanged(System.Object[] _params) {
		if (initialized && enabled) {
			UpdateRects();

			kService.submenu.UpdateRects();
		}
	}

	public virtual void OnBeforeCameraChange(System.Object[] _params) {
		if (initialized && enabled) {
			HideImmediate();
		}
	}

	/// <summary>
	/// Clicks are ignored during a fade. Otherwise any click whose newest touch is outside both
	/// menus closes the menu. Without touches both tests are false, so every click closes it.
	/// </summary>
	public virtual void OnClickedAnywhere(System.Object[] _params) {
		if (initialized && fadingState == GUIFadingState.None) {
			var clickedButton = (ClickedButton) _params[1];

			if (enabled && !IsTouchOverMenu() && !kService.submenu.IsTouchOverMenu()) {
				Hide();
			}
		}
	}

	public virtual void OnPointerMoved(System.Object[] _params) {
		if (initialized && fadingState == GUIFadingState.None && enabled && !IsTouchOverMenu() && !kService.submenu.IsTouchOverMenu()) {
			Hide();
		}
	}

	public virtual void OnRightClicked(System.Object[] _params) {
		// The menu opens only when the click misses the control bar, the tool bar, the current
		// page, both menus, the 2D and 3D texts and every player. The click y is flipped to
		// top-down GUI coordinates.
		if (initialized && kGlobals.sceneStarted && popupOnRightClick && k.service.UsingOnGUI()) {
			ClickPosition position = _params[0] as ClickPosition;

			if (!k.controlBar.IsTouchOverBar() && !k.toolBar.IsTouchOverBar()) {
				if (!k.pageManager.GetCurrentPage() || (k.pageManager.GetCurrentPage() && !k.pageManager.GetCurrentPage().IsTouchOverPage())) {
					if (!IsTouchOverMenu() && !k.submenu.IsTouchOverMenu() && !k.input.IsTouchOverText2D() && !k.input.IsTouchOverText3D() && !k.windowManager.IsTouchOverAnyPlayer()) {
						Show(new Vector2(position.x, kUtils.ReverseY(position.y)));
					}
				}
			}
		}
	}

	/// <summary>
	/// This uses the same guards as right-click, but a long click does not require OnGUI drawing.
	/// </summary>
	public virtual void OnLongClicked(System.Object[] _params) {
		if (initialized && kGlobals.sceneStarted && popupOnLongClick) {
			ClickPosition position = _params[0] as ClickPosition;

			if (!k.controlBar.IsTouchOverBar() && !k.toolBar.IsTouchOverBar()) {
				if (!k.pageManager.GetCurrentPage() || (k.pageManager.GetCurrentPage() && !k.pageManager.GetCurrentPage().IsTouchOverPage())) {
					if (!IsTouchOverMenu() && !k.submenu.IsTouchOverMenu() && !k.input.IsTouchOverText2D() && !k.input.IsTouchOverText3D() && !k.windowManager.IsTouchOverAnyPlayer()) {
						Show(new Vector2(position.x, kUtils.ReverseY(position.y)));
					}
				}
			}
		}
	}

	public virtual void OnLanguageChanged(System.Object[] @params) {
		UpdateTexts();
	}

	public virtual void OnSkinChanged(System.Object[] _params) {
		UpdateTexts();
	}

	public virtual void OnNarrationLanguagesChecked(System.Object[] _params) {
		UpdateIcons();
	}

	public virtual void OnReady() {
		UpdateIcons();
	}
}
