/*
 * Builds a color-logic quiz window from an array of WindowLogicColorContentData: each content gets
 * a data item, which creates its own groups and items, wrapped in a GUIHierarchyWindowContent
 * panel at the same index. contentIndex picks the panel to activate and the content sent along on
 * clicks. Item clicks return through ButtonClick and go, with the current content, to the
 * WindowLogicColor custom window, which also supplies the image the items display.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowLogicColor : GUIHierarchyWindowQuiz {

	public GUIHierarchyWindowLogicColorContentData[] dataItems = new GUIHierarchyWindowLogicColorContentData[]{};

	/// <summary>
	/// Parallel to dataItems: dataContents[i] is the panel holding dataItems[i].
	/// </summary>
	public GUIHierarchyWindowContent[] dataContents = new GUIHierarchyWindowContent[]{};

	/// <summary>
	/// ButtonClick reads contents[contentIndex], so this must stay aligned with the built items.
	/// </summary>
	public WindowLogicColorContentData[] contents = new WindowLogicColorContentData[]{};

	/// <summary>
	/// Shared index into all three arrays; Update and SetContentIndex check it against their
	/// lengths first.
	/// </summary>
	public int contentIndex;

	/// <summary>
	/// Typed view of window, set in InitializeHierarchy; its own contentIndex picks the content
	/// shown first.
	/// </summary>
	public WindowLogicColor windowLogicColor;

	public override void Awake(){
		base.Awake();

		// ez alapbol renderereli a 10 gombot, ilyet nem hasznalunk
		useShowQuestionsButton = false;
	}

	public override void Start(){
		base.Start();
	}

	public override void Update(){
		base.Update();

		// az aktiv content cimet szinkronban tartjuk az adattal
		if( contentIndex < dataContents.Length && 
			contentIndex < dataItems.Length && 
			dataContents[contentIndex].title.GetText() != dataItems[contentIndex].data.title ){
			
			// The length checks cover the arrays being empty before CreateContentItems runs, and
			// the text is only written when it differs.
			dataContents[contentIndex].title.SetText( dataItems[contentIndex].data.title );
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
	}

	public override void InitializeCustomWindow(){
		base.InitializeCustomWindow();
	}

	public override void InitializeHierarchy(){
		// a this.window es this.customWindow miatt kell casteolni
		windowLogicColor = (WindowLogicColor) window;

		widthReference = GUIHierarchyWindowSizeReference.Window;

		// After the base setup, items are built before the index is applied, since SetContentIndex
		// activates a panel only if dataContents already holds that index.
		base.InitializeHierarchy();

		// crealni a content itemeket
		CreateContentItems();
		
		// beallitani, melyik contentet hasznaljuk
		SetContentIndex( windowLogicColor.contentIndex );
	}

	/*
		UPDATE
	*/
	public override void UpdateSprite(){
		base.UpdateSprite();
	}

	/*
		FONTOS resz
		contentet betolteni, masikra atvenni
	*/
	public override void SetQuestion( string s ){
		// Answers are reset on every call, but the content change starts only when the question
		// string differs.
		newAnswers = new string[]{};
		newCorrectAnswer = -1;
		if( newQuestion != s ){
			newQuestion = s;
			StartContentChange();
		}
	}

	/*
		CONTENT
	*/
	public virtual void SetContents( WindowLogicColorContentData[] _contents ){
		// Before initialization only the array is stored for InitializeHierarchy to build from;
		// afterwards items are built here only if none exist, so a later array changes what
		// ButtonClick sends while the shown items keep their data.
		contents = _contents;

		if( initialized ){
			if( dataItems.Length == 0 ){
				CreateContentItems();
				SetContentIndex( windowLogicColor.contentIndex );
			}
		}

		StartContentChange();
	}
	
	/*
		a contenteket letrehozni es megjelenitni
	*/
	public virtual void CreateContentItems(){
		// Appends to the arrays: three contents give dataContentItem_0 to dataContentItem_2 under
		// contentWrapper, then the second loop wraps each one in its own panel.
		int c = 0;
		c = 0;
		for( ; c < contents.Length; c++ ){
			dataItems = dataItems.Concat( new GUIHierarchyWindowLogicColorContentData[]{ 
				CreateDataItem( "dataContentItem_"+c, contentWrapper.rectTransform , contents[c] ) } ).ToArray();
		}

		c = 0;
		for( ; c < dataItems.Length; c++ ){
			dataContents = dataContents.Concat( new GUIHierarchyWindowContent[]{ 
				CreateDataContent( dataItems[c] ) } ).ToArray();
		}
	}

	public virtual GUIHierarchyWindowContent CreateDataContent( GUIHierarchyWindowLogicColorContentData dataItem ){
		// The panel is created under the item's current parent and the item is then moved into it,
		// so the panel takes the item's place.
		GUIHierarchyWindowContent gUIHierarchyWindowLogicColorContent = manager.CreateUIElement( "content_"+dataItem.name , dataItem.rectTransform.parent , null ).gameObject.AddComponent<GUIHierarchyWindowContent>();

		gUIHierarchyWindowLogicColorContent.title = new GUITextData();
		gUIHierarchyWindowLogicColorContent.title.SetText( dataItem.data.title );

		gUIHierarchyWindowLogicColorContent.SetManager( manager );
		
		dataItem.SetParent( gUIHierarchyWindowLogicColorContent.rectTransform );

		dataItem.SetWindowContent( gUIHierarchyWindowLogicColorContent );

		RegisterContent( gUIHierarchyWindowLogicColorContent );

		AddHierarchyElement( gUIHierarchyWindowLogicColorContent );

		gUIHierarchyWindowLogicColorContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		gUIHierarchyWindowLogicColorContent.SetHorizontalLayoutGroup( gUIHierarchyWindowLogicColorContent.layoutGroupSettings );

		return gUIHierarchyWindowLogicColorContent;
	}

	public virtual GUIHierarchyWindowLogicColorContentData CreateDataItem( string name , Transform parent , WindowLogicColorContentData data ){
		GUIHierarchyWindowLogicColorContentData gUIHierarchyWindowLogicColorContentData = manager.CreateUIElement( name , parent , null ).gameObject.AddComponent<GUIHierarchyWindowLogicColorContentData>();

		gUIHierarchyWindowLogicColorContentData.SetManager( manager );
		gUIHierarchyWindowLogicColorContentData.SetData( data );
		// SetData has already built the groups while this reference was unset, so this call pushes
		// it down to every group and their items.
		gUIHierarchyWindowLogicColorContentData.SetGUIHierarchyWindowLogicColor( this );

		AddHierarchyElement( gUIHierarchyWindowLogicColorContentData );
		
		return gUIHierarchyWindowLogicColorContentData;
	}

	/// <summary>
	/// Forwards the click together with the content currently selected by contentIndex.
	/// </summary>
	public virtual void ButtonClick( WindowLogicColorGroupData clickedGroup, WindowLogicColorItemData clickedItem ){
		(customWindow as WindowLogicColor).ButtonClick( contents[contentIndex], clickedGroup, clickedItem );
	}

	public virtual Texture2D GetImageTexture(){
		return (customWindow as WindowLogicColor).image;
	}

	/// <summary>
	/// The index is stored even when out of range; a panel is activated only if it exists.
	/// </summary>
	public virtual void SetContentIndex( int _contentIndex ){
		contentIndex = _contentIndex;

		if( contentIndex < dataContents.Length ){
			dataContents[contentIndex].SetContentActive();
		}
	}

	/// <summary>
	/// Keeps buttons in order instead of shuffling: four buttons give buttonIndexes {0, 1, 2, 3}.
	/// </summary>
	public override void RandomizeButtons(){
		int i = 0;
		buttonIndexes = new int[]{};
		
		i = 0;
		for( ; i < buttons.Length; i++ ){
			buttonIndexes = buttonIndexes.Concat( new int[]{ i } ).ToArray();
		}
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

	/// <summary>
	/// This and the other overrides below only call the base; SetQuestion and SetContents enter
	/// here.
	/// </summary>
	public override void StartContentChange(){
		base.StartContentChange();
	}

	public override void DoContentChange(){
		base.DoContentChange();
	}

	public override void EndContentChange(){
		base.EndContentChange();
	}

}
