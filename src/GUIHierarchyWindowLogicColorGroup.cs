/*
 * Renders one group as a vertical column: an upper separator at child index 0, a header button at
 * index 1 showing groupData.title, then a separator and an item for each entry of groupData.items.
 * Items and their separators are built by SetData, SetGroupData or InitializeHierarchy, whichever
 * comes first, and the empty-array check stops duplicates. The window reference reaches items when
 * SetGUIHierarchyWindowLogicColor runs, and Update keeps the header text equal to the group title.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowLogicColorGroup : GUIHierarchyElement {

	/// <summary>
	/// Reused if already assigned; otherwise InitializeHierarchy creates it.
	/// </summary>
	public GUIHierarchyImage upperSeparator;
	/// <summary>
	/// Created in InitializeHierarchy, with this element's game object as its click callback
	/// target.
	/// </summary>
	public GUIHierarchyButton headerButton;

	public GUIHierarchyWindowLogicColorItem[] items = new GUIHierarchyWindowLogicColorItem[]{};

	/// <summary>
	/// One per item, created just before that item.
	/// </summary>
	public GUIHierarchyImage[] itemSeparators = new GUIHierarchyImage[]{};

	/// <summary>
	/// Holds the separator being built inside CreateItem.
	/// </summary>
	protected GUIHierarchyImage newItemSeparator;

	/// <summary>
	/// Its title feeds the header and its items decide how many items are built.
	/// </summary>
	public WindowLogicColorGroupData groupData;

	// a panel, aminek a child-je, hogy el lehessen neki kuldeni a layout es minden egyebet
	public GUIHierarchyWindowContent hierarchWindowContent;
	public GUIHierarchyWindowLogicColor guiHierarchyWindowLogicColor;
	
	public override void Awake(){
		base.Awake();
	}
	
	public override void Start(){
		base.Start();
	}

	public override void Update(){
		base.Update();

		// textLabel updatom group data title, headerButton label
		if(  groupData != null && 
			headerButton != null && 
			headerButton.label != null && 
			headerButton.label.label != null && 
			groupData.title != headerButton.label.label.GetText() ){
			
			// The null checks let this run before InitializeHierarchy has created the header and
			// its label.
			headerButton.label.label.SetText( groupData.title );
		}
	}

	public override bool InitializationRequirementsMet(){
		return (!initialized);
	}

	public override bool ReadyToInitialize(){
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize(){
		base.Initialize();

		AddHierarchyElement( headerButton );
		AddHierarchyElement( upperSeparator );
	}

	public override void InitializeHierarchy(){
		base.InitializeHierarchy();

		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
		layoutGroupSettings.childAlignmentMirror = true;
		SetVerticalLayoutGroup( layoutGroupSettings );

		if( upperSeparator == null ){
			upperSeparator = manager.CreateGUIHierarchyImage( "upperSeparator" , transform , "GUI Help Link" );
		}
		
		
		// A thin line: at least 1 unit high, filling the width, with its height fitted to its
		// preferred size.
		upperSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		upperSeparator.layoutElementSettings.minHeight = 1; 
		upperSeparator.layoutElementSettings.flexibleWidth = 1;
		upperSeparator.SetLayoutElement( upperSeparator.layoutElementSettings );

		upperSeparator.contentSizeFitter = upperSeparator.gameObject.AddComponent<ContentSizeFitter>();
		upperSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		upperSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		
		// Indices 0 and 1 are kept free by CreateItem, so the separator and header sit above any
		// items built earlier.
		upperSeparator.SetSiblingIndex( 0 );


		headerButton = manager.CreateGUIHierarchyButton( "headerButton" , rectTransform , "GUI Window Button Highlight"  , "" );
		headerButton.SetClickCallbackObject( gameObject );
		
		// The label's object name uses the title at creation time; Update later changes only the
		// text.
		headerButton.label = manager.CreateGUIHierarchyLabel( "textLabel_"+groupData.title , headerButton.rectTransform , "label" );
		headerButton.label.fontData.alignment = TextAnchor.MiddleCenter;
		headerButton.label.SetOriginalFontData();
		headerButton.label.UseCustomFontData();
		headerButton.label.label.SetText( groupData.title );

		headerButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Padding is 10 left and right, 5 top and bottom, with the label centred and stretched to
		// the width.
		headerButton.layoutGroupSettings.padding = new RectOffset( 10 , 10 , 5 , 5 );
		headerButton.layoutGroupSettings.paddingMirror = true;
		headerButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		headerButton.layoutGroupSettings.childAlignmentMirror = true;
		headerButton.layoutGroupSettings.childForceExpandWidth = true;
		headerButton.SetHorizontalLayoutGroup( headerButton.layoutGroupSettings );

		headerButton.SetSiblingIndex( 1 );

		// Runs only if SetData has not already built the items.
		if( items.Length == 0 ){
			CreateItems();
		}
	}

	/*
		DATA, ITEM
	*/
	public virtual void SetData( WindowLogicColorGroupData _groupData ){
		// Only the first assignment builds items; later data changes the header title through
		// Update but not the items.
		groupData = _groupData;

		if( items.Length == 0 ){
			CreateItems();
		}
	}

	/*
		ITEM
	*/
	public virtual void CreateItems(){
		// crealni

		int i = 0;
		// Requires groupData; appends one item per entry, named dataItem_0, dataItem_1 and so on.
		i = 0;
		for( ; i < groupData.items.Length; i++ ){
			items = items.Concat( new GUIHierarchyWindowLogicColorItem[]{ 
				CreateItem( "dataItem_"+i , rectTransform , groupData.items[i] ) } ).ToArray();
		}
	}

	public virtual GUIHierarchyWindowLogicColorItem CreateItem( string name , Transform parent , WindowLogicColorItemData data ){
		// itemsek kozott mindig legyen egy items elejen es utan egy separator
		// ezt csak itt tudjuk letrehozni es megmondani, hogy ki fele rajzolodjon
		// a legelejen van egy nulladik, utana egy darab s utana mindig van egy plusz
		newItemSeparator = manager.CreateGUIHierarchyImage( "itemSeparator" , transform , "GUI Help Link" );
		
		newItemSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		newItemSeparator.layoutElementSettings.minHeight = 1; 
		newItemSeparator.layoutElementSettings.flexibleWidth = 1;
		newItemSeparator.SetLayoutElement( newItemSeparator.layoutElementSettings );

		newItemSeparator.contentSizeFitter = newItemSeparator.gameObject.AddComponent<ContentSizeFitter>();
		newItemSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		newItemSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		AddHierarchyElement( newItemSeparator );

		// header es radioButtonokon kivu
		newItemSeparator.SetSiblingIndex( items.Length*2+2 );
		itemSeparators = itemSeparators.Concat( new GUIHierarchyImage[]{ 
				newItemSeparator } ).ToArray();

		GUIHierarchyWindowLogicColorItem gUIHierarchyWindowLogicColorItem = manager.CreateUIElement( name , parent , null ).gameObject.AddComponent<GUIHierarchyWindowLogicColorItem>();
		gUIHierarchyWindowLogicColorItem.SetManager( manager );
		// The item keeps the group data as well, since its click passes both group and item to the
		// window.
		gUIHierarchyWindowLogicColorItem.SetData( groupData );
		gUIHierarchyWindowLogicColorItem.SetData( data );
		// items.Length still counts only earlier items, so the third item (two before it) gets its
		// separator at 2*2+2 = 6 and itself at 2*2+3 = 7, leaving 0 and 1 for the upper separator
		// and header.
		gUIHierarchyWindowLogicColorItem.SetSiblingIndex( items.Length*2+3 );
		// Still unset when called from SetData; SetGUIHierarchyWindowLogicColor later pushes the
		// reference to every item.
		gUIHierarchyWindowLogicColorItem.SetGUIHierarchyWindowLogicColor( guiHierarchyWindowLogicColor );

		AddHierarchyElement( gUIHierarchyWindowLogicColorItem );

		return gUIHierarchyWindowLogicColorItem;
	}

	public virtual void SetGUIHierarchyWindowLogicColor( GUIHierarchyWindowLogicColor _guiHierarchyWindowLogicColor ){
		guiHierarchyWindowLogicColor = _guiHierarchyWindowLogicColor;
		int i = 0;
		i = 0;
		for( ; i < items.Length; i++ ){
			items[i].SetGUIHierarchyWindowLogicColor( guiHierarchyWindowLogicColor );
		}
	}

	public virtual void SetGroupData( WindowLogicColorGroupData _groupData ){
		// Same as SetData: stores the data and builds items only when none exist.
		groupData = _groupData;

		if( items.Length == 0 ){
			CreateItems();
		}
	}

	public virtual void SetWindowContent( GUIHierarchyWindowContent _hierarchWindowContent ){
		hierarchWindowContent = _hierarchWindowContent;
	}
	

	/*
		EXTERNAL VALUES GET SET
	*/
	public override void SetManager( GUIHierarchyManager _manager ){
		manager = _manager;
		SetManager();
	}
	
	public override void SetManager(){
		base.SetManager();
	}

	public override void SetupAutoLayout(){
		base.SetupAutoLayout();
	}

	public override void UpdateAutoLayout(){
		base.UpdateAutoLayout();
	}

	public override void LateUpdateAutoLayout(){
		base.LateUpdateAutoLayout();
	}

	public override void ForceUpdateAutoLayout( GUIHierarchyLayoutChangeType changeType ){
		base.ForceUpdateAutoLayout( changeType );
	}

	public override void UpdateLayoutOrientation(){
		base.UpdateLayoutOrientation();
	}

}
