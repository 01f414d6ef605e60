using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Internal;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

[System.Serializable]
[ExecuteInEditMode] public class EventGUI : kWindow {
	public EventGUIMenuData[] menu = new EventGUIMenuData[1];
	[HideInInspector]
	public EventGUIMenuSettingsData initMenuSettings = new EventGUIMenuSettingsData();
	[HideInInspector]
	public EventGUIMenuItemSettingsData initMenuItemSettings = new EventGUIMenuItemSettingsData();
	private int lastActiveIndex = -1;
	public int menuIndex;
	public int xmlChildNum;
	[HideInInspector]
	public XMLNode editorXMLNode;
	[HideInInspector]
	public float activeChangeDelay;
	private string editorXMLString;
	private int lastMenuIndex;
	private kXML editorXML;
	private XMLNode rootNode;
	private bool enabledFirst;
	private bool buttonsLocked;
	private Texture2D linkTexture;
	private Color _tempColor;

	protected GUIHierarchyEventGUI guiHierarchyEventGUI;

	private EventGUIPanel[] eventGUIPanels = new EventGUIPanel[0];
	private VerticalAlign originalVerticalAlign = VerticalAlign.None;
	private HorizontalAlign originalHorizontalAlign = HorizontalAlign.None;
	private XMLNode eventGUINode;
	private EventGUIMenuData tmpMenu;
	private EventGUIMenuItemData tmpMenuItem;
	private XMLNode menuNode;
	private XMLNode menuItemNode;
	private int usedPosXLeft;
	private int usedPosXRight;
	private int usedPosX;
	private string NO_NAME = "?";
	private float iconHeight = 25f;
	private float iconWidth = 25f;
	private bool haveSpaceOnRight = true;
	private bool haveSpaceOnLeft = true;
	public static string version = "1.0.12";

	private bool collapseModeVisible = false;
	private TextGameWindowMode collapseMode = TextGameWindowMode.Full;
	private float minContentHeight = 21f;

	//EDITOR SCRIPTING//
	//EDITOR SCRIPTING//
	//EDITOR SCRIPTING//

	//this function is called when script is used in an editor window
	public virtual void Reset () {
		closable = false;
		titleAlign = WindowTitleAlign.Center;
		iconType = WindowIconType.Eye;
		if (Application.isPlaying) {
			OnGUIMenuChange();
		}
	}

	//RUNTIME SCRIPTS//
	//RUNTIME SCRIPTS//
	//RUNTIME SCRIPTS//
	// Run on Startup
	//
	public override void Awake () {
		base.Awake();
		if (Application.isPlaying) {
			//initialize panels for submenu windows
			InitPanels (GetSubMenuDepth());
			// The aligns from the inspector are stored here so that OnGUIMenuChange can restore
			// them for menus that have no align of their own.
			originalVerticalAlign = verticalAlign;
			originalHorizontalAlign = horizontalAlign;
		} else {
			// In the editor, items still serialized under the old onDisbale field are moved to
			// onDisable once and the old field is emptied.
			UpdateDeprecated();
		}
	}

	public virtual void UpdateDeprecated () {
		for (int ci = 0; ci < menu.Length; ci++) {
			if (menu[ci] != null) {
				for (int mii = 0; mii < menu[ci].menuItems.Length; mii++) {
					//if has onDisable event
					if (menu[ci].menuItems[mii].onDisbale.Length > 0) {
						//Change variable name to correct one
						menu[ci].menuItems[mii].onDisable = menu[ci].menuItems[mii].onDisbale;
						//Clear old variable
						menu[ci].menuItems[mii].onDisbale = new TemplateEvent[0];
					}
				}
			}
		}
	}

	public virtual void AddSecondaryFunction (int menuIndex, int itemIndex, Texture2D enabledIcon, Texture2D disabledIcon, HorizontalAlign align, int targetMenuIndex) {
		// Any align other than Right is treated as Left.
		if (align != HorizontalAlign.Right) {
			align = HorizontalAlign.Left;
		}
		menu[menuIndex].AddSecondaryFunction(itemIndex, enabledIcon, disabledIcon, align, targetMenuIndex);
	}

	public virtual void AddSecondaryFunction (int menuIndex, Texture2D enabledIcon, Texture2D disabledIcon, HorizontalAlign align, int targetMenuIndex) {
		for (int mii = 0; mii < menu[menuIndex].menuItems.Length; mii++) {
			AddSecondaryFunction (menuIndex, mii, enabledIcon, disabledIcon, align, targetMenuIndex);
		}
	}

	public virtual void AddSecondaryFunction (int menuIndex, HorizontalAlign align, int targetMenuIndex) {
		for (int mii = 0; mii < menu[menuIndex].menuItems.Length; mii++) {
			// The item's own icon is used for both the enabled and the disabled state.
			AddSecondaryFunction (menuIndex, mii, menu[menuIndex].menuItems[mii].settings.icon, menu[menuIndex].menuItems[mii].settings.icon, align, targetMenuIndex);
		}
	}

	//return how menys eventguipanels are needed to create for submenus
	public virtual int GetSubMenuDepth () {
		int i = 0;
		int di = 0;
		int depth = 0;
		
		int depthMax = 10;
		int[] eventGUIMenuIndexes = new int[0];
		for (i = 0; i < menu.Length; i++) {
			eventGUIMenuIndexes = eventGUIMenuIndexes.Concat(new int[] { i }).ToArray();
		}

		// This is a breadth-first walk over submenu links, capped at depthMax levels so that a
		// cycle of menus cannot loop forever. The result is the number of levels that hold at
		// least one submenu item, which is the number of panels to create. Example: root -> A -> B
		// gives 2.
		for (di = 0; di < depthMax; di++) {
			bool haveSubmenu = false;
			int[] eventGUIMenuIndexesNext = new int[0];
			for (int ii = 0; ii < eventGUIMenuIndexes.Length; ii++) {
				i = eventGUIMenuIndexes[ii];
				
				for (int mii = 0; mii < menu[i].menuItems.Length; mii++) {
					if (menu[i].menuItems[mii].settings.subMenuSettings.enabled == true) {
						// This records on each submenu item the panel level it opens in. ShowPanel
						// and HidePanel index eventGUIPanels by this value.
						menu[i].menuItems[mii].settings.subMenuSettings.depth = depth;
						// A menu reached from several items is queued once per item, so duplicates
						// are visited again on the next level.
						eventGUIMenuIndexesNext = eventGUIMenuIndexesNext.Concat (new int[] { menu[i].menuItems[mii].settings.subMenuSettings.index }).ToArray();
						haveSubmenu = true;
					}
				}				
			}
			
			if (haveSubmenu == false) {
				break;
			}

			depth = depth + 1;
			eventGUIMenuIndexes = eventGUIMenuIndexesNext;
		}


		return depth;
	}
	
	// Run on Startup
	//
	public virtual void Start (){
		if (Application.isPlaying) {
			LoadkXMLData ();
			OnGUIStart ();
			PreparePanels ();
		}
	}
	
	//create new objects for submenu windows
	public virtual void InitPanels (int panelCount){
		// Each panel is a child GameObject of this window and starts disabled. One panel serves
		// one submenu depth.
		for (int id = 0; id < panelCount; id++){
			GameObject panelGameObject = new GameObject("eventGUIPanel" + id){
				transform = { 
					parent = this.transform, 
					position = Vector3.zero
				}
			};
			panelGameObject.AddComponent<EventGUIPanel>();
			EventGUIPanel eventGUIPanel = panelGameObject.GetComponent<EventGUIPanel>();
			
			//by default hidden
			eventGUIPanel.enabled = false;
			eventGUIPanel.closable = false;
			eventGUIPanel.draggable = true;
			eventGUIPanel.width = width;
			eventGUIPanel.Initialize();
			
			//add to array
			eventGUIPanels = eventGUIPanels.Concat(new EventGUIPanel[] { eventGUIPanel }).ToArray();
		}
	}
	
	//copy objects into kWindowManager, because submenu windows need to be registered.
	public virtual void PreparePanels (){
		for (int id = 0; id < eventGUIPanels.Length; id++){
			kCustomWindow customWindowObject = eventGUIPanels[id];
			customWindowObject.id = eventGUIPanels[id].GetClassName();
			// internalId is the panel's position in kWindowManager.windows, taken before the
			// append, so it matches the new slot.
			customWindowObject.internalId = kWindowManager.windows.Length;

			//extend kWindowManager with eventGUIPanel
			kWindowManager.windows = kWindowManager.windows.Concat(new kCustomWindow[] { customWindowObject }).ToArray();
			eventGUIPanels[id].InitPanel (this);
		}
	}
	
	//show submenu by right coordinates
	public virtual void ShowPanel (Rect parentRect, int height, int menuIndex, int menuItemIndex, int _depth) {
		int padding = -3;
		int eventGUISubMenuIndex = menu[menuIndex].menuItems[menuItemIndex].settings.subMenuSettings.index;
		
		//add panels by recursion children count
		if (eventGUIPanels.Length > _depth && eventGUIPanels[_depth] != null) {

			// When this level is hidden or shows a different menu, the expanded flags of every
			// open deeper level are cleared, and panels below this level are closed. The panel at
			// _depth itself is reused and repositioned.
			if (!eventGUIPanels[_depth].enabled || eventGUIPanels[_depth].menuIndex != eventGUISubMenuIndex) {
				for (int d = _depth; d < eventGUIPanels.Length; d++) {
					if (eventGUIPanels[d].enabled) {
						//hide other opened menus
						for (int mii = 0; mii < menu[eventGUIPanels[d].menuIndex].menuItems.Length; mii++) {
							menu[eventGUIPanels[d].menuIndex].menuItems[mii].settings.subMenuSettings.expanded = false;
						}
						if (d > _depth) {
						eventGUIPanels[d].Hide();
						}
					}
				}
			}

			// Padding is negative, so each side overlaps the parent window by 3 px. Example:
			// parent x=400, width=200, panel width=150 gives a left x of 253 and a right x of 597.
			usedPosXLeft = Mathf.FloorToInt(parentRect.x - eventGUIPanels[_depth].width - padding);
			usedPosXRight = Mathf.FloorToInt(parentRect.x + parentRect.width + padding);

			haveSpaceOnRight = true;
			if ((kScreen.rect.right) < (usedPosXRight + eventGUIPanels[_depth].width)) {
				haveSpaceOnRight = false;
			}

			haveSpaceOnLeft = true;
			if (kScreen.rect.left > usedPosXLeft) {
				haveSpaceOnLeft = false;
			}

			// The chosen side is written to every level up to this one so that a cascade keeps
			// opening in one direction. If neither side fits, the previous side is kept.
			if (haveSpaceOnRight) {
				for (int tmpdepth = 0; tmpdepth <= _depth; tmpdepth++) {
					eventGUIPanels[tmpdepth].openPanelLeft = false;
				}
			} else if (haveSpaceOnLeft) {
				for (int tmpdepth = 0; tmpdepth <= _depth; tmpdepth++) {
					eventGUIPanels[tmpdepth].openPanelLeft = true;
				}
			}

			
			if (eventGUIPanels[_depth].openPanelLeft) {
				usedPosX = usedPosXLeft;
			} else {
				usedPosX = usedPosXRight;
			}

			// The height is the Y reached by the item drawing loop, so the panel top aligns just
			// under the clicked button.
			eventGUIPanels[_depth].SetPosition(usedPosX, Mathf.FloorToInt(parentRect.y + height));
			eventGUIPanels[_depth].menuIndex = eventGUISubMenuIndex;
			if (!eventGUIPanels[_depth].enabled) {
				eventGUIPanels[_depth].Show();
			}
			
		}
	}
	
	//used for closing one level of submenu
	public virtual void HidePanel (int menuIndex, int depth) {
		if (eventGUIPanels[depth].enabled) {
			bool allSubmenuClosed = true;
			for (int mii = 0; mii < menu[menuIndex].menuItems.Length; mii++) {
				if (menu[menuIndex].menuItems[mii].settings.subMenuSettings.expanded) {
					allSubmenuClosed = false;
					break;
				}
			}
			
			// Panels at this depth and below close only when no item of this menu is still
			// expanded.
			if (allSubmenuClosed) {
				for (int d = depth; d < eventGUIPanels.Length; d++) {
					eventGUIPanels[d].Hide();
				}
			}
		}
	}
	

	public override void OnDisable (){
		base.OnDisable ();
		
		//hide submenus
		for (int i = 0; i < eventGUIPanels.Length; i++) {
			eventGUIPanels[i].Hide();
		}
	}



	public override  void Hide (){
		base.Hide ();
	}



	public override  void Show (){
		base.Show ();
	}

	//PUBLIC METHODS//
	//PUBLIC METHODS//
	//PUBLIC METHODS//
	
	// Set the new menu index
	//
	public virtual void SetMenuIndex (object[] _params){
		menuIndex = System.Convert.ToInt32(_params[0]);
	}

	public virtual void HideMenuItem (object[] _params){
		int _menuIndex = System.Convert.ToInt32 (_params [0]);
		// Every item is unhidden first, so each call replaces the hidden set rather than adding to
		// it. _params[0] is the menu index; the remaining params are item ids to hide.
		for(int i = 0; i < menu[_menuIndex].menuItems.Length; i++)
		{
			menu[_menuIndex].menuItems[i].settings.hidden = false;
		}
		for(int i = 1; i < _params.Length; i++)
		{
			for(int j = 0; j < menu[_menuIndex].menuItems.Length; j++)
			{
				if(menu[_menuIndex].menuItems[j].id == System.Convert.ToString(_params[i])) {
					menu[_menuIndex].menuItems[j].settings.hidden = true;
				}
			}
		}
	}
		
	// Sets the delay of the change of "on" state
	//
	public virtual void SetActiveChangeDelay (float _activeChangeDelay){
		activeChangeDelay = _activeChangeDelay;
	}



	// Returns the delay of the change of "on" state
	//
	public virtual float GetActiveChangeDelay (){
		return activeChangeDelay;
	}
	
	// PRIVATE METHODS //
	// PRIVATE METHODS //
	// PRIVATE METHODS //
	
	// Called when the game starts
	//
	public virtual void OnGUIStart (){
		for(int m=0; m < menu.Length; m++){
			// Only the current menu applies resetAtStart and actionAtStart. Other menus only sync
			// lastActive, so they raise no events at startup.
			if(m == menuIndex){
				for(int mi=0; mi < menu[m].menuItems.Length; mi++){
					if(menu[m].settings.resetAtStart){
						if(menu[m].menuItems[mi].settings.activeByDefault){
							menu[m].menuItems[mi].SetActive(true);
						}else{
							menu[m].menuItems[mi].SetActive(false);
						}
					}
					if(menu[m].settings.actionAtStart){
						// Setting lastActive to the opposite of active makes Update see a change,
						// so the item's event runs on a following frame.
						menu[m].menuItems[mi].lastActive = !menu[m].menuItems[mi].active;
					}else{
						menu[m].menuItems[mi].lastActive = menu[m].menuItems[mi].active;
					}
				}
			}else{
				for(int mi=0; mi < menu[m].menuItems.Length; mi++){
					menu[m].menuItems[mi].lastActive = menu[m].menuItems[mi].active;
				}
			}
		}
	}



	// When menu is changed then this function called and
	// check for reset and actionAtMenuChange
	//
	public virtual void OnGUIMenuChange () {
		int smi = 0;
		int subMenuIndex = 0;
		
		int m = menuIndex;
		for(int mi=0; mi < menu[m].menuItems.Length; mi++){

			// A menu that has never started also resets here when resetAtStart is set. started is
			// set at the end of this method.
			if(menu[m].settings.resetAtMenuChange || (menu[m].started == false && menu[m].settings.resetAtStart)){
				
				if(menu[m].menuItems[mi].settings.activeByDefault){
					menu[m].menuItems[mi].SetActive(true);
				}else{
					menu[m].menuItems[mi].SetActive(false);
				}
			}
			if(menu[m].settings.actionAtMenuChange){
				menu[m].menuItems[mi].lastActive = !menu[m].menuItems[mi].active;
			}else{
				menu[m].menuItems[mi].lastActive = menu[m].menuItems[mi].active;
			}
		}

		//update item settings, the sub menus are open always, because the "menu[m].menuItems[mi].settings.subMenuSettings.expanded" variable is false.
		//also the lastActive variable, it is not updated, it will trigger the change!
		for(int mi = 0; mi < menu[m].menuItems.Length; mi++){
			if (menu[m].menuItems[mi].settings.subMenuSettings.enabled)
			{
				subMenuIndex = menu[m].menuItems[mi].settings.subMenuSettings.index;
				// Every item in a submenu takes the activeByDefault value of the parent item that
				// opens it, and the submenu is marked collapsed.
				for(smi = 0; smi < menu[subMenuIndex].menuItems.Length; smi++){
					if (menu[m].menuItems[mi].settings.activeByDefault)
					{
						menu[subMenuIndex].menuItems[smi].SetActive(true);
					}
					else
					{
						menu[subMenuIndex].menuItems[smi].SetActive(false);
					}
				}

				menu[m].menuItems[mi].settings.subMenuSettings.expanded = false;
			}

			// subMenuIndex keeps its last value, or 0, when this item has no submenu, so that
			// menu's lastActive values are still rewritten here.
			if(menu[m].settings.actionAtMenuChange){
				for(smi = 0; smi < menu[subMenuIndex].menuItems.Length; smi++){
					menu[subMenuIndex].menuItems[smi].lastActive = !menu[subMenuIndex].menuItems[smi].active;
				}
			}else{
				for(smi = 0; smi < menu[subMenuIndex].menuItems.Length; smi++){
					menu[subMenuIndex].menuItems[smi].lastActive = menu[subMenuIndex].menuItems[smi].active;
				}
			}
		}
		//hide in all menu item type, the only one shown will be visible after size change
		for(int ep=0; ep < eventGUIPanels.Length; ep++) {
			eventGUIPanels[ep].Hide();
		}
		
		HorizontalAlign oldAlign = horizontalAlign;
		//fix for alignment changes when content become larger the screen - not good method
		if(menu[menuIndex].settings.horizontalAlign != HorizontalAlign.None) {
			horizontalAlign = menu[menuIndex].settings.horizontalAlign;
			
			//change horizontal align follow right-to-left language
			if (menu[menuIndex].settings.horizontalAlignRTLMirror && k.data.IsRightToLeft()) {
				if (horizontalAlign == HorizontalAlign.Left) {
					horizontalAlign = HorizontalAlign.Right;
				} else if (horizontalAlign == HorizontalAlign.Right) {
					horizontalAlign = HorizontalAlign.Left;
				}
			}
		} else {
			verticalAlign = originalVerticalAlign;
			horizontalAlign = originalHorizontalAlign;
		}

		// The window is re-aligned only when the align actually changed.
		if (horizontalAlign != oldAlign) AlignToScreen ();

		menu[m].started = true;

		if (guiHierarchyEventGUI != null) {
			guiHierarchyEventGUI.SetMenuIndex(menuIndex);
		}
	}
	
	//RTL management for menu and menu item titles
	public virtual string GetXMLText (XMLNode node, string attributeName) {
		if (k.data.IsRightToLeft()) {
			//cache reversed string and pass to TextToRTL
			return kConverter.TextToRTL (node.attributes[attributeName], this.GetType().Name + node.attributes[attributeName]);
		} else {
			return node.attributes[attributeName];
		}
	}

	//use original text value not reversed
	public virtual string GetRawXMLText (XMLNode node, string attributeName) {
		return node.attributes[attributeName];
	}
	
	//set value to array index, it's overwrite for 0, and not add it
	public virtual int[] SetArrayValue (int[] array, int index, int value) {
		int i = 0;
		// An in-range index is overwritten in place. An index beyond the end grows a new array of
		// size index+1, with gaps filled by 0. Example: [4], index 2, value 7 gives [4,0,7].
		if (index < array.Length) {
			array[index] = value;
			return array;
		}
		
		//create new array if index is greater and array can't expand
		int[] newArray = new int[index+1];
		for (i = 0; i <= index; i++) {
			if (i < array.Length) {
				if (i != index) {
					newArray[i] = array[i];
				}
			}
			if (i == index) {
				newArray[i] = value;
			}
		}
		
		return newArray;
	}

	// Loads the XML Data from kData
	//
	public virtual void LoadkXMLData (){
		if (kData.language.dataXML != null) {
			rootNode = kData.language.dataXML;
			if (rootNode != null) {
			if (rootNode.children.Length > xmlChildNum) {
				
				
				int mi;
				int cni;
				XMLNode eventGUINode = rootNode.children[xmlChildNum];
				if (eventGUINode != null) {
					for(int m=0; m < menu.Length; m++){
						XMLNode currentMenuNode = eventGUINode.children[menu[m].xmlChildNum];
						
						//update menu title
						if(currentMenuNode.HasAttribute("title")){
							if (k.data.IsRightToLeft()) {
								//title runtime reverse
								menu[m].name = kConverter.TextToRTL(currentMenuNode.attributes["title"], this.GetType().Name + currentMenuNode.attributes["title"]);
							} else {
								menu[m].name = currentMenuNode.attributes["title"];
							}

							menu[m].rawName = currentMenuNode.attributes["title"];
							menu[m].SetTitleText(currentMenuNode.attributes["title"]);
						}

						//set order array empty by default
						menu[m].menuItemsOrder = new int[0];

						//set to false if not all nolang_id found
						bool autoIndex = true;
						
						//check all items have nolang_id
						for (cni = 0; cni < currentMenuNode.children.Length; cni++) {
							if (!currentMenuNode.children[cni].HasAttribute("nolang_id")) {
								autoIndex = false;
								break;
							}
						}
						
						for (mi=0; mi<menu[m].menuItems.Length; mi++) {
							//set default name to menu item
							menu[m].menuItems[mi].name = NO_NAME;
							
							if (autoIndex) {
								
								for (cni = 0; cni < currentMenuNode.children.Length; cni++) {
									if (menu[m].menuItems[mi].id == currentMenuNode.children[cni].attributes["nolang_id"]) {
										
										// Display order follows the XML node order; each slot
										// holds the item index. Items that do not match any node
										// get no slot and are not drawn.
										menu[m].menuItemsOrder = SetArrayValue (menu[m].menuItemsOrder, cni, mi);

										menu[m].menuItems[mi].rawName = GetRawXMLText(currentMenuNode.children[cni], "button");

										menu[m].menuItems[mi].name = GetXMLText(currentMenuNode.children[cni], "button");
										
										menu[m].menuItems[mi].SetLabelText (GetXMLText(currentMenuNode.children[cni], "button"));

										// A submenu item's label is then replaced by the title of
										// its target menu node.
										if (!menu[m].menuItems[mi].settings.subMenuSettings.enabled) break;

										if (menu[m].menuItems[mi].settings.subMenuSettings.enabled) {
											menu[m].menuItems[mi].SetLabelText (GetXMLText(rootNode.children[xmlChildNum].children[menu[m].menuItems[mi].settings.subMenuSettings.index], "title"));
										}
										
										break;
									}
								}
								
							} else {
								
								//add all item by their order
								menu[m].menuItemsOrder = menu[m].menuItemsOrder.Concat (new int[] { mi }).ToArray();
								
								menu[m].menuItems[mi].rawName = GetRawXMLText(currentMenuNode.children[mi], "button");

								menu[m].menuItems[mi].name = GetXMLText(currentMenuNode.children[mi], "button");
								
								menu[m].menuItems[mi].SetLabelText (GetXMLText(currentMenuNode.children[mi], "button"));
							}
							

						}

					}
				}
				
			}
			}
		}

		if (guiHierarchyEventGUI != null) {
			guiHierarchyEventGUI.SetMenuData(menu);
		}
	}



	// Activates onEnable events or onDisable events
	//
	public virtual void StartEvent (int m, int i){
		int mi;
		int si;

		// When a handler object is set, it receives (menu, item, active, null) instead of the
		// item's own events or link.
		if (menu[m].settings.menuHandlerObject) {
			object[] _params = new object[] { m, i, menu[m].menuItems[i].active, null };
			k.events.SendMsg (menu[m].settings.menuHandlerObject, menu[m].settings.menuHandlerFunction, _params);
		} else {
			if (menu [m].menuItems [i].active) {
				for (si = 0; si < menu[m].menuItems[i].onEnable.Length; si++) {
					if (menu[m].menuItems[i].onEnable[si]) {
						menu[m].menuItems[i].onEnable [si].StartEvent (null);
					}
				}
				if (!kUtils.StringEmpty (menu[m].menuItems[i].GetLinkId ())) {
					k.links.OpenLink (menu[m].menuItems[i].GetLinkId ());
				}
			} else {
				for (si = 0; si < menu[m].menuItems [i].onDisable.Length; si++) {
					if (menu [m].menuItems [i].onDisable [si]) {
						menu[m].menuItems[i].onDisable [si].StartEvent (null);
					}
				}
			}
		}

		//close other menu panels after last action
		if (menu [m].settings.subMenuSettings.closeOnAction) {
			for (mi = 0; mi < menu.Length; mi++) {
				for (si = 0; si < menu[mi].menuItems.Length; si++) {
					menu[mi].menuItems[si].settings.subMenuSettings.expanded = false;
				}
			}
		}
	}
	
	public virtual void UpdateSecondaryFunctions () {
		for(int m=0; m < menu.Length; m++) {
			for(int mi=0; mi < menu[m].menuItems.Length; mi++) {
				for(int si=0; si < menu[m].menuItems[mi].GetSecondaryFunctionsLength(); si++) {
					// Each secondary function mirrors the state of the item with the same index in
					// its target menu, so that menu needs at least as many items.
					menu[m].menuItems[mi].GetSecondaryFunction(si).activeState = menu[menu[m].menuItems[mi].GetSecondaryFunction(si).targetMenuIndex].menuItems[mi].active;
				}
			}
		}
	}

	public override void Update (){
		
		base.Update ();
		int mi;
		int smi;
		
		
		//ONLY RUNTIME
		if (Application.isPlaying)
		{
			
		UpdateSecondaryFunctions ();
		if (rootNode != null) {
			//check menu item state modifications - runtime ONLY!
			for(int m=0; m < menu.Length; m++){
				for(mi=0; mi < menu[m].menuItems.Length; mi++){
					
					//check for change only at last and active
					if(menu[m].menuItems[mi].lastActive != menu[m].menuItems[mi].active){
						//force all sub menu same state
						if (menu[m].menuItems[mi].settings.subMenuSettings.enabled && menu[m].menuItems[mi].settings.subMenuSettings.index != m) {
							for (smi = 0; smi < menu[menu[m].menuItems[mi].settings.subMenuSettings.index].menuItems.Length; smi++) {
								menu[menu[m].menuItems[mi].settings.subMenuSettings.index].menuItems[smi].SetActive(menu[m].menuItems[mi].active);
							}
						}

						//activeChanged is zero by default
						//check is menu activeChangeDelay is ready to do the event
						//if activeChanged is time.time + delay because condition will be false
						if(menu[m].menuItems[mi].activeChanged + activeChangeDelay < Time.time){
							//if active changed from last setting
							StartEvent(m, mi);
							//now update lastActive with new one (for next change check)
							menu[m].menuItems[mi].lastActive = menu[m].menuItems[mi].active;
							//clear last changed time
							menu[m].menuItems[mi].activeChanged = 0;
						}
						
					}
				}
			}
			
			//check for change menuIndex
			if(lastMenuIndex != menuIndex){
				OnGUIMenuChange ();
				lastMenuIndex = menuIndex;
			}
		} else {
			//reload any way
			LoadkXMLData();
		}
		}
		else
		{
			if (editorXMLNode != null && editorXMLNode.children.Length > 0){
				// Menus are built from the XML only while the menu array is empty; after that,
				// only the names are refreshed.
				if (menu.Length == 0 && editorXMLNode.children.Length > xmlChildNum) {
					eventGUINode = editorXMLNode.children[xmlChildNum];
					if (eventGUINode != null) {
						//create unexisted menus and menu items from xml structure
						while (menu.Length < eventGUINode.children.Length) {
							int i = menu.Length;
							tmpMenu = new EventGUIMenuData();
							tmpMenu.xmlChildNum = i;
							// Every generated menu shares the same settings object, and likewise
							// every generated item shares one settings instance. Editing one
							// therefore edits them all.
							tmpMenu.settings = initMenuSettings;
							while (tmpMenu.menuItems.Length < eventGUINode.children[i].children.Length) {
								int r = tmpMenu.menuItems.Length;
								tmpMenuItem = new EventGUIMenuItemData();
								//create not lang id name from node if have
								if (eventGUINode.children[i].children[r].HasAttribute("nolang_id")) {
									tmpMenuItem.id = eventGUINode.children[i].children[r].attributes["nolang_id"];
								}
								tmpMenuItem.settings = initMenuItemSettings;
								tmpMenu.menuItems = tmpMenu.menuItems.Concat(new EventGUIMenuItemData[] { tmpMenuItem }).ToArray();
								
							}	
							menu = menu.Concat(new EventGUIMenuData[] { tmpMenu }).ToArray();
						}

						//update menu names from xml
						for(int m=0; m < menu.Length; m++) {
							if (m < eventGUINode.children.Length) {
								menuNode = eventGUINode.children[m];
								if(menuNode.HasAttribute("title")){
									menu[m].name = menuNode.attributes["title"];
									menu[m].SetTitleText (menuNode.attributes["title"]);
								}
							} else {
								break;
							}
							for(mi=0; mi < menu[m].menuItems.Length && mi < menuNode.children.Length; mi++){
								menuItemNode = menuNode.children[mi];
								menu[m].menuItems[mi].name = "?";
								menu[m].menuItems[mi].SetLabelText ("?");
									for (smi = 0; smi < menuNode.children.Length; smi++) {
									//if menu id is equals node nolang_id set by id compare
									if (menuNode.children[smi].HasAttribute("nolang_id")) {
										if (menu[m].menuItems[mi].id == menuNode.children[smi].attributes["nolang_id"]) {
											menu[m].menuItems[mi].name = menuNode.children[smi].attributes["button"];
											menu[m].menuItems[mi].SetLabelText(menuNode.children[smi].attributes["button"]);
										}
									}
								}
							}
						}
					}
				}
			} else {
				//try to grab the xml content
				if (string.IsNullOrEmpty(editorXMLString)) {
					StartCoroutine(LoadEditorXML ());
				} else {
					if (editorXMLString != "loading") {
						//parse structure to editorXMLNode
						//grab the text instantly
						if (editorXML) {
							editorXMLNode = kXML.Parse (editorXMLString);
						}
					}
				}
			}
		}
	}
	
	public virtual string PrepareFileUrl (string url) {
		if ((url.IndexOf("file://") != 0) && (url.IndexOf("http://") != 0)) {
			return "file://" + url; // if a local path given simply by "d:/workdir/..." then prepend "file://"
		}
		return url;
	}

	public virtual System.Collections.IEnumerator LoadEditorXML () {
		editorXMLString = "loading";

	    string url = Application.dataPath + "/External Data/languages/hu/data/data.xml";
	    url = PrepareFileUrl(url); // Here is the magic. Adding the file:/// protocol before the path
	    WWW www = new WWW(url);
	    yield return www;
	    if (string.IsNullOrEmpty(www.error))
	    {
		editorXMLString = www.text;
	    }
	    else
	    {
		editorXMLString = "";
		Debug.Log(www.error + " " + url);
	    }

	}
	
	public virtual void OnEnable ()
	{
		if (Application.isPlaying)
		{
			base.OnEnable();
			LoadkXMLData();
			if (enabledFirst == false)
			{
				OnGUIMenuChange();
				enabledFirst = true;
			}
		}
		else
		{
			editorXML = FindObjectOfType<kXML>();
			if (menu.Length == 0) {
				editorXMLNode = new XMLNode ();
			}
		}
	}

	public virtual void LockButtons(object[] _params){
		int m = 0;
		bool value = System.Convert.ToBoolean (_params [0]);
		buttonsLocked = value;
		for (m=0; m<menu.Length; m++){
			menu[m].LockButtons(value);
		}
	}

	public virtual GUIStyle GetMenuItemButtonStyle (GUIStyle buttonStyle, EventGUIMenuItemSettingsData settings) {
		//Change alignment
		if(settings.horizontalAlign == HorizontalAlign.Left) {
			// For right-to-left languages Left and Right map to the opposite text anchors, so an
			// item keeps its side relative to reading order.
			if (k.data.IsRightToLeft()) {
				buttonStyle.alignment = TextAnchor.MiddleRight;
			} else {
				buttonStyle.alignment = TextAnchor.MiddleLeft;
			}
		}
		if(settings.horizontalAlign == HorizontalAlign.Center) {
			buttonStyle.alignment = TextAnchor.MiddleCenter;
		}
		if(settings.horizontalAlign == HorizontalAlign.Right) {
			if (k.data.IsRightToLeft()) {
				buttonStyle.alignment = TextAnchor.MiddleLeft;
			} else {
				buttonStyle.alignment = TextAnchor.MiddleRight;
			}
		}
		//Change button style
		if(settings.buttonStyle == "Normal") {
			buttonStyle.fontStyle = FontStyle.Normal;
		}
		if(settings.buttonStyle == "Bold") {
			buttonStyle.fontStyle = FontStyle.Bold;
		}
		if(settings.buttonStyle == "Italic") {
			buttonStyle.fontStyle = FontStyle.Italic;
		}
		if(settings.buttonStyle == "BoldAndItalic") {
			buttonStyle.fontStyle = FontStyle.BoldAndItalic;
		}

		// An expanded submenu item is always bold, whatever buttonStyle says.
		if (settings.subMenuSettings.expanded == true) {
			buttonStyle.fontStyle = FontStyle.Bold;
		}
		return buttonStyle;
	}

	public virtual Vector2 DrawMenuContent(int m, Rect rect, Rect callWindowRect){
		
		Rect iconRect;
		Rect callWindowIconRect;
		
		int mi;
		int si;
		Vector2 size = new Vector2 (0, 0);
		
		Rect drawedIconRect;

		float oldColorA = 0;

		//original dimensions
		float minW = contentRect.width;
		float maxW = contentRect.width;
		// With minimizeWidth set, the width grows from 0 to fit the content instead of starting
		// from the current content width.
		if (menu[m].settings.minimizeWidth) {
			maxW = 0;
		}
		
		GUIStyle menuItemSeparatorStyle = new GUIStyle("Panel Window Separator");
		GUIStyle horizontalArrowStyle = new GUIStyle("Panel Window Submenu Icon");
		GUIStyle titleStyle = GUI.skin.GetStyle("Window Title Label");

		//add separator size
		float drawedButtonY = menu[m].settings.buttonGap;

		string name = "";

		callWindowIconRect = new Rect (k.data.IsRightToLeft() ? 0 : rect.width - horizontalArrowStyle.fixedWidth, 0, horizontalArrowStyle.fixedWidth, horizontalArrowStyle.fixedHeight);
		iconRect = callWindowIconRect;
		
		//icon rect width width padding multiplied by skin size
		int iconRectSkinPadding = Mathf.FloorToInt (8 * kGlobals.skinSize);
		iconRect.x -= iconRectSkinPadding * 2;
		iconRect.width += iconRectSkinPadding * 2;
		
		//support custom content width setting
		float defaultMenuButtonWidth = iconRect.width;
		
		EventGUIMenuItemData menuItem;
		
		Vector2 titleSize = titleStyle.CalcSize(new GUIContent(title));
		int contentSizePadding = 10;
		if (closable) {
			contentSizePadding = titleAlign == WindowTitleAlign.Center ? 55 : 30;
		}
		
		// Checking if window has got icon
		if (iconType != WindowIconType.None){
			Vector2 iconSize = GetCurrentIconStyle(k.data.IsRightToLeft()).CalcSize(new GUIContent(""));
			contentSizePadding += Mathf.FloorToInt(iconSize.x + 8);
		}
		
		maxW = Mathf.Max (maxW, titleSize.x + contentSizePadding);
		
		maxW = Mathf.Max (maxW, menu[m].settings.minimumWidth);
		// The header minimum is reduced by the window chrome, the difference between the window
		// width and the content width.
		maxW = Mathf.Max (maxW, minimumHeaderWidth - (width - rect.width));


		//VISUAL PART
		for (si=0; si<menu[m].menuItemsOrder.Length; si++) {
			mi = menu[m].menuItemsOrder[si];

			name = menu[m].menuItems[mi].name;	
			if(menu[m].menuItems[mi].settings.hidden == false) {
				GUIStyle buttonStyle = new GUIStyle ("EventGUI Button");
				if (menu[m].menuItems[mi].settings.subMenuSettings.enabled) {
					buttonStyle.fontStyle = FontStyle.Bold;
				}
				menuItem = menu[m].menuItems[mi];
				
				if (name != "") {
					size = buttonStyle.CalcSize(new GUIContent(name));
				}
				
				if (menuItem.settings.subMenuSettings.enabled) {
					if (menu[menuItem.settings.subMenuSettings.index].menuItems.Length == 1) {
						//when contains only one item, revert to button if selected
						name = menuItem.name;
					} else {
						//selected menu item name
						name = menu[menuItem.settings.subMenuSettings.index].name;
					}
					
					if (name != "") {
						size = buttonStyle.CalcSize (new GUIContent (name));
					}
				}
				
				float iconPaddingForButton = 0f;
				if (menuItem.settings.icon) {
					float iconWidthMultiplier = 2f;
					if (menuItem.settings.horizontalAlign != HorizontalAlign.Center) {
						iconWidthMultiplier = 1f;
					}
					// A centered label reserves icon space on both sides, while a side-aligned
					// label reserves it on one side.
					iconPaddingForButton = iconWidth * kGlobals.skinSize * iconWidthMultiplier;
				}

				maxW = Mathf.Max (maxW, size.x + defaultMenuButtonWidth + iconPaddingForButton);
				minW = Mathf.Max (minW, size.x + iconPaddingForButton);
			}
		}


		// THERE IS THE DRAW
		for (si=0; si < menu[m].menuItemsOrder.Length; si++) {
			mi = menu[m].menuItemsOrder[si];
			string rawName = menu[m].menuItems[mi].rawName;
			name = menu[m].menuItems[mi].name;

			//reset postion Y
			iconRect.y = drawedButtonY;

			//button style
			GUIStyle buttonStyle = GetMenuItemButtonStyle(new GUIStyle  ("EventGUI Button"), menu[m].menuItems[mi].settings);
			
			if (menu[m].menuItems[mi].settings.hidden == false) {
				
				if (collapseMode != TextGameWindowMode.None) {
					menuItem = menu[m].menuItems[mi];
					bool haveArrow = (menuItem.settings.subMenuSettings.enabled && (menuItem.settings.subMenuSettings.index == m) == false);
					if (menuItem.settings.subMenuSettings.enabled) {
						if (menu[menuItem.settings.subMenuSettings.index].menuItems.Length == 1) {
							//when contains only one item, revert to button if selected
							haveArrow = false;
							// A submenu holding a single item is drawn as that item's button, and
							// a click toggles that item directly.
							menuItem = menu[menuItem.settings.subMenuSettings.index].menuItems[0];
							name = menuItem.name;
							rawName = menuItem.rawName;
						} else {
							name = menu[menuItem.settings.subMenuSettings.index].name;
							rawName = menu[menuItem.settings.subMenuSettings.index].rawName;
						}
					}
					
					GUIStyle sizeStyle = new GUIStyle("EventGUI Button");
					if (menu[m].menuItems[mi].settings.subMenuSettings.enabled) {
						sizeStyle.fontStyle = FontStyle.Bold;
					}
					
					if (name != "") {
						size.x = minW;
						size.y = sizeStyle.CalcHeight(new GUIContent(name), minW);
					}
					
					iconRect.height = size.y;
					Rect drawedButtonRect = new Rect(rect.x, rect.y + drawedButtonY, maxW, size.y);
					Rect drawedMarkRect;
					
					//show icon if have
					if (menuItem.settings.icon) {
						float iconPaddingForButton = iconWidth * kGlobals.skinSize * 2;
						if (k.data.IsRightToLeft()) {
							//from end
							drawedIconRect = new Rect(rect.x + defaultMenuButtonWidth, rect.y + drawedButtonY, maxW - defaultMenuButtonWidth - iconPaddingForButton, size.y);
						} else {
							//from right
							drawedIconRect = new Rect(rect.x + iconPaddingForButton, rect.y + drawedButtonY, maxW - defaultMenuButtonWidth - iconPaddingForButton, size.y);
						}
					} else {
						//without icon
						drawedIconRect = new Rect(rect.x + 5, rect.y + drawedButtonY, maxW - 5 - (haveArrow ? iconRect.width : 5), size.y);
					}
					
					bool buttonClickSubmenu = false;
					
					if (haveArrow) {
						//move in y
						callWindowIconRect.y = drawedButtonY + size.y * 0.5f - horizontalArrowStyle.fixedHeight / 2;
						
						GUI.Box (callWindowIconRect, "", horizontalArrowStyle);
						
						//detect click to submenu button
						if (GUI.Button (iconRect, "", buttonStyle) && buttonsLocked == false) {
							buttonClickSubmenu = true;
						}
					}
					
					if (menuItem.active) {
						_tempColor = buttonStyle.normal.textColor;
						_tempColor.a = 1.0f;
						buttonStyle.normal.textColor = _tempColor;
						_tempColor = buttonStyle.hover.textColor;
						_tempColor.a = 1.0f;
						buttonStyle.hover.textColor = _tempColor;
					} else {
						_tempColor = buttonStyle.normal.textColor;
						_tempColor.a = 0.5f;
						buttonStyle.normal.textColor = _tempColor;
						_tempColor = buttonStyle.hover.textColor;
						_tempColor.a = 0.5f;
						buttonStyle.hover.textColor = _tempColor;
					}
					
					bool iconClicked = false;
					if (!kUtils.StringEmpty (menu[m].menuItems[mi].GetLinkId ())) {
						drawedMarkRect = new Rect(drawedButtonRect.x + linkTexture.width * 0.5f,
						                          drawedButtonRect.y + (drawedButtonRect.height - linkTexture.height) * 0.5f,
						                          linkTexture.width,
						                          linkTexture.height);
						
						if (k.data.IsRightToLeft()) {
							//RTL convert
							drawedMarkRect.x = drawedButtonRect.x + drawedButtonRect.width - (drawedMarkRect.x - drawedButtonRect.x) - linkTexture.width;
						}
						
						oldColorA = GUI.color.a;
						_tempColor = GUI.color;
						_tempColor.a = 1.0f * currentAlpha;
						GUI.color = _tempColor;
						GUI.DrawTexture(drawedMarkRect, linkTexture);
						_tempColor.a = oldColorA;
						GUI.color = _tempColor;
					} else if (menuItem.settings.icon) {
						// The icon is capped at 22 px high while keeping its aspect ratio.
						// Example: a 64x32 icon is drawn at 44x22 times skinSize.
						iconHeight = Mathf.Min (22.0f, menuItem.settings.icon.height);
						iconWidth = iconHeight * ((menuItem.settings.icon.width + 0.0f) / menuItem.settings.icon.height);
						drawedMarkRect = new Rect(drawedButtonRect.x + (iconWidth * kGlobals.skinSize / 2),
						                          drawedButtonRect.y + (drawedButtonRect.height - iconHeight * kGlobals.skinSize) / 2,
						                          iconWidth * kGlobals.skinSize,
						                          iconHeight * kGlobals.skinSize);
						if (k.data.IsRightToLeft()) {
							//begins from end mode
							drawedMarkRect.x = drawedButtonRect.x + drawedButtonRect.width - (drawedMarkRect.x - drawedButtonRect.x) - iconWidth * kGlobals.skinSize;
						}
						
						oldColorA = GUI.color.a;
						_tempColor = GUI.color;
						if (menuItem.active) {
							_tempColor.a = 1.0f * currentAlpha;
						} else {
							_tempColor.a = 0.5f * currentAlpha;
						}
						GUI.color = _tempColor;
						
						GUI.DrawTexture(drawedMarkRect, menuItem.settings.icon, ScaleMode.ScaleToFit, true);
						
						_tempColor.a = oldColorA;
						GUI.color = _tempColor;
						
						//detect click on the icon
						if (Event.current.type == EventType.MouseDown && drawedMarkRect.Contains (Event.current.mousePosition)) {
							iconClicked = true;
						}
					}

					// The first operator is the short-circuit ||, but iconClicked is joined with
					// the non-short-circuit |, so the button is always drawn and registers its
					// click even when the icon was hit. A locked state suppresses the result
					// without skipping the draw, so IMGUI control ids stay stable across frames.
					bool butClicked = ((GUI.Button (drawedIconRect, name, buttonStyle) || menu[m].menuItems[mi].buttonClick) | iconClicked) && buttonsLocked == false;
					
					//check click
					if (butClicked)
					{
						k.textToSpeech.GetSpeechByType (rawName, "EventGUIButton");
						
						if (menu[m].settings.deselectableStates) {
							menuItem.active = !menuItem.active;
							if (menu[m].settings.preservedStates) {
								//backup active menu item, when allowed null state from previous menu
								lastActiveIndex = -1;
							}
						} else {
							menuItem.active = true;
							// Without preserved states, lastActive is forced false so that a
							// repeat click on an already active item still counts as a change and
							// refires its event.
							if (!menu[m].settings.preservedStates) {
								//active last never be true in result process
								menuItem.lastActive = false;
							}
							if (haveArrow) {
								buttonClickSubmenu = true;
							}
						}
						
						if (menu[m].settings.subMenuSettings.preservedStates) {
							//change state of other submenus
							for (int msi = 0; msi < menu[m].menuItems.Length; msi++) {
								//not this button
								if (mi != msi) {
									menu[m].menuItems[msi].settings.subMenuSettings.expanded = false;
								}
							}
						}
						
						menuItem.activeChanged = Time.time;
						
						// Preserved states make the menu behave like radio buttons. The previously
						// active item is remembered in lastActiveIndex so
						// DeactivateMenuItemByLinkId can restore it.
						if (menu[m].settings.preservedStates && menuItem.active) {
							for(int msi = 0; msi < menu[m].menuItems.Length; msi++){
								//if menu id is not this id mean is a other menu, so false this state
								if (mi != msi) {
									menu[m].menuItems[msi].active = false;
									if (menu[m].menuItems[msi].lastActive) {
										lastActiveIndex = msi;
									}
								}
							}
							
							//not repeating selected button again
							menu[m].menuItems[mi].buttonClick = false;
						}
						
						if (buttonClickSubmenu) {
							//expand current menu					
							if (menu[m].settings.subMenuSettings.deselectableStates) {
								menu[m].menuItems[mi].settings.subMenuSettings.SetExpanded(!menu[m].menuItems[mi].settings.subMenuSettings.expanded);
							} else {
								menu[m].menuItems[mi].settings.subMenuSettings.SetExpanded(true);
							}
							
							//close other submenu when clicked
							if (menu[m].menuItems[mi].settings.subMenuSettings.expanded && menu[m].settings.subMenuSettings.preservedStates) {
								//change state of other submenus
								for (int msi = 0; msi < menu[m].menuItems.Length; msi++) {
									//not this button
									if (mi != msi) {
										menu[m].menuItems[msi].settings.subMenuSettings.SetExpanded(false);
									}
								}
							}
						}
					}

					//this is swap from previous item draw to current
					drawedButtonY += size.y;

					// The separator height is always added once. When separators are used it is
					// added a second time, so the step stays the same whether or not one is drawn.
					drawedButtonY += menuItemSeparatorStyle.fixedHeight;

					//add padding between items if separator enabled
					drawedButtonY += menu[m].settings.buttonGap;
					if (menu[m].settings.useSeparator == true) {
						drawedButtonY += menuItemSeparatorStyle.fixedHeight;
					}

					//hide separator for lates button
					if (si < menu[m].menuItemsOrder.Length-1) {
						//draw separator between buttons
						if(menu[m].settings.useSeparator == true) {
							drawedButtonRect = new Rect(0, drawedButtonY, rect.width, menuItemSeparatorStyle.fixedHeight);
							GUI.Box(drawedButtonRect, "", menuItemSeparatorStyle);
						}
						
						drawedButtonY += menu[m].settings.buttonGap;						
					}
					
					//PANEL DRAW ON CLICK (FOR SUBMENUS!)
					if (butClicked && haveArrow) {
						// A pending expanded change disables the panel first, so ShowPanel treats
						// it as closed and reopens it at the new position.
						if (menuItem.settings.subMenuSettings.IsExpandedSet()) {
							//close all panel
							eventGUIPanels[menuItem.settings.subMenuSettings.depth].enabled = false;
						}
						
						if (menuItem.settings.subMenuSettings.expanded) {
							//open panel by wrap size, position relative to this transform
							ShowPanel(callWindowRect, Mathf.FloorToInt(drawedButtonY), m, mi, menuItem.settings.subMenuSettings.depth);
							
						} else {
							HidePanel(m, menuItem.settings.subMenuSettings.depth);
						}
					}
				}
			}
		}
		
		return new Vector2(maxW, drawedButtonY);
	}

	protected override GUIStyle GetCurrentContentStyle() {
		GUIStyle currentContentStyle = GUIStyle.none;
		GUISkin skin = k.skinManager.GetCurrentGUISkin();
		if(skin) {
			switch (windowType) {
				case WindowType.Header:
					currentContentStyle = new GUIStyle("Window Content");
					//do the titleRect height calculate
					currentContentStyle.padding.top -= Mathf.FloorToInt (4f * kGlobals.skinSize);
					currentContentStyle.padding.bottom -= Mathf.FloorToInt (2f * kGlobals.skinSize);

					//only when is lastmenu item has separator use padding
					GUIStyle eventGUIMenuItemForSeparatorSkin = new GUIStyle("EventGUI Button");
					// Without separators, the button margins are added to the content padding so
					// that the first and last buttons keep their spacing.
					if(menu[menuIndex].settings.useSeparator == false && eventGUIMenuItemForSeparatorSkin != null) {
						currentContentStyle.padding.top += eventGUIMenuItemForSeparatorSkin.margin.bottom;
						currentContentStyle.padding.bottom += eventGUIMenuItemForSeparatorSkin.margin.top;
					}
					break;
				case WindowType.HeaderAndFooter:
					currentContentStyle = skin.GetStyle("Window Content With Footer");
					break;
				case WindowType.Quiz:
					currentContentStyle = skin.GetStyle("Window Content Quiz");
					break;
			}
		}

		return currentContentStyle;
	}

	public virtual void SetCollapseModeVisible(object[] _params) {
		collapseModeVisible = System.Convert.ToBoolean (_params [0]);
	}
	
	public virtual void SetCollapseModeVisible(bool _modeVisible) {
		collapseModeVisible = _modeVisible;
	}
	
	public virtual void SetCollapseMode (TextGameWindowMode _mode) {
		collapseMode = _mode;
	}
	
	// Draws the window header
	//
	protected override void Header (Rect rect, bool isRTL, Event eventReference) {
		base.Header (rect, isRTL, eventReference);
		
		
		string customButtonStyleString = "Text Game Window Button " + (collapseMode == TextGameWindowMode.None ? "Compact" : "Full");
		GUIStyle buttonStyle = GUI.skin.GetStyle(customButtonStyleString);
		Rect collapseButtonRect = new Rect(isRTL ? (buttonStyle.margin.left + closeRect.width + buttonStyle.margin.right): rect.width - buttonStyle.fixedWidth - buttonStyle.margin.right - closeRect.width - buttonStyle.margin.right, buttonStyle.margin.top, buttonStyle.fixedWidth, buttonStyle.fixedHeight);

		//icon button switch depending on the state
		if (collapseModeVisible && GUI.Button(collapseButtonRect, "", buttonStyle)) {
			SetCollapseMode(collapseMode == TextGameWindowMode.None ? TextGameWindowMode.Full : TextGameWindowMode.None);
		}
	}
	
	// Draws the window, needed because of the abstract class declaration and virtual methods.
	//
	public override void Content (Rect rect, bool isRTL, Event eventReference) {


		int m = 0;

		GUI.BeginGroup (rect);
		for (m=0; m<menu.Length; m++){
			if (m == menuIndex){
				title = menu[m].name;
				rawTitle = menu[m].rawName;
				Vector2 size = DrawMenuContent(m, rect, windowRect);

				//update size regarding to content to dynamic sizing
				int headerResize = Mathf.FloorToInt(Mathf.Max(minContentHeight, size.y));
				
				ResizeToContentSize (Mathf.FloorToInt(size.x), headerResize);
			}
		}
		GUI.EndGroup ();
	}

	//make sure we create custom window, when we create EventGUI
	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow) {
		base.SetGUIHierarchyWindow (_guiHierarchyWindow);

		//we have to extend this GUIHierarchy with EventGUI specific code
		guiHierarchyEventGUI = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyEventGUI>();
	}



	// Deactivate a menu item by link id
	//
	public virtual void DeactivateMenuItemByLinkId(string _linkId){
		int i = 0;
		int linkIndex = -1;
		for(i=0; i < menu[menuIndex].menuItems.Length; i++){
			if(kUtils.StringsEqual(menu[menuIndex].menuItems[i].GetLinkId(), _linkId)){
				linkIndex = i;
			}
		}
		// Restoring the previous item happens before deactivating the linked one. When deselecting
		// is allowed, it is restored only if the link item differs from it.
		if(lastActiveIndex > -1 && menu[menuIndex].settings.preservedStates) {
			// when deselectable states is false then the user must set another button true
			// when deselectable states is true then deactivate the
			// help button when help still highlighted but the program has been closed
			if(!menu[menuIndex].settings.deselectableStates || 
				(menu[menuIndex].settings.deselectableStates && linkIndex > -1 && linkIndex != lastActiveIndex)) {
				menu[menuIndex].menuItems[lastActiveIndex].active = true;
			}
		}
		
		for(i=0; i < menu[menuIndex].menuItems.Length; i++){
			if(kUtils.StringsEqual(menu[menuIndex].menuItems[i].GetLinkId(), _linkId)){
				menu[menuIndex].menuItems[i].active = false;
			}
		}

	}



	// Functions for the events that gets into template//
	// Functions for the events that gets into template//
	// Functions for the events that gets into template//
	
	// Reloads the XML Data
	//
	
	public override void OnLanguageChanged(object[] _params) {
		LoadkXMLData ();
	}
	
	// Reloads the textures in the menu buttons.
	//
	public virtual void OnSkinChanged(object[] _params) {
		linkTexture = k.skinManager.LoadTextureFromSkin ("GUI Help ToolButton Related");
	}

	// Deactivates menu item by link id when the second dialog closed
	//
	public virtual void OnOpenRelatedDialogClosed(object[] _params) {
		string _sceneId = System.Convert.ToString(_params[0]);
		DeactivateMenuItemByLinkId (k.links.GetLinkIdBySceneId (_sceneId));
	}
	
	//don't use custom window type if any
	public override System.Type GetGUIHierarchyWindowType() {
		return typeof(GUIHierarchyEventGUI);
	}


}
