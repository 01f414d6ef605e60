/*
 * Builds one content panel: a vertically stacked GUIHierarchyWindowLogicColorGroup for each entry
 * of data.groups, parented to this element. Groups are created by SetData or InitializeHierarchy,
 * whichever runs first, and the empty-array check keeps the other from adding a second set. The
 * window reference is handed to groups at creation and pushed again by
 * SetGUIHierarchyWindowLogicColor, which reaches every existing group.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowLogicColorContentData : GUIHierarchyElement {

	// az adat maga, belole latszik majd, hogy milyen ablakok, csoportok es itemek lesznek
	// kell neki annyi child panel, ahany group van
	public WindowLogicColorContentData data;

	// a panel, aminek a child-je, hogy el lehessen neki kuldeni a layout es minden egyebet
	public GUIHierarchyWindowContent hierarchWindowContent;

	// a fo logic color, ami belehet peldanyositva
	public GUIHierarchyWindowLogicColor guiHierarchyWindowLogicColor;

	// a letrehozott groupok
	public GUIHierarchyWindowLogicColorGroup[] groups = new GUIHierarchyWindowLogicColorGroup[]{};
	
	public override void Awake(){
		base.Awake();
	}
	
	public override void Start(){
		base.Start();
	}

	public override void Update(){
		base.Update();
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

	public override void InitializeHierarchy(){
		base.InitializeHierarchy();

		// Children stack vertically, aligned to the top centre.
		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
		layoutGroupSettings.childAlignmentMirror = true;
		SetVerticalLayoutGroup( layoutGroupSettings );

		// Usually SetData has already built the groups, so this only builds them when it has not.
		if( groups.Length == 0 ){
			CreateGroups();
		}
	}

	/*
		CONTENT IS THE LIST OF GROUPS, GROUPS ARE THE ROW LISTS, ROW LISTS ARE THE RADIO BUTTON GROUPS
	*/
	public virtual void CreateGroups(){
		// Requires data to be set; appends one group per entry, named dataGroup_0, dataGroup_1 and
		// so on.
		int g = 0;
		g = 0;
		for( ; g < data.groups.Length; g++ ){
			groups = groups.Concat( new GUIHierarchyWindowLogicColorGroup[]{ 
				CreateGroup( "dataGroup_"+g, rectTransform, data.groups[g] ) } ).ToArray();
		}
	}

	public virtual GUIHierarchyWindowLogicColorGroup CreateGroup( string name , Transform parent , WindowLogicColorGroupData data ){
		// The reference passed here is whatever the field holds now, which is still unset when
		// SetData runs first; SetGUIHierarchyWindowLogicColor later corrects that.
		GUIHierarchyWindowLogicColorGroup guiHierarchyWindowLogicColorGroup = manager.CreateUIElement( name , parent , null ).gameObject.AddComponent<GUIHierarchyWindowLogicColorGroup>();

		guiHierarchyWindowLogicColorGroup.SetManager( manager );
		guiHierarchyWindowLogicColorGroup.SetData( data );
		guiHierarchyWindowLogicColorGroup.SetGUIHierarchyWindowLogicColor( guiHierarchyWindowLogicColor );

		AddHierarchyElement( guiHierarchyWindowLogicColorGroup );
		
		return guiHierarchyWindowLogicColorGroup;
	}

	public virtual void SetGUIHierarchyWindowLogicColor( GUIHierarchyWindowLogicColor _guiHierarchyWindowLogicColor ){
		// Also passes the reference to each group, which hands it on to its items.
		guiHierarchyWindowLogicColor = _guiHierarchyWindowLogicColor;
		int g = 0;
		g = 0;
		for( ; g < groups.Length; g++ ){
			groups[g].SetGUIHierarchyWindowLogicColor( guiHierarchyWindowLogicColor );
		}
	}

	public virtual void SetData( WindowLogicColorContentData _data ){
		// Replacing data after groups exist does not rebuild them.
		data = _data;

		if( groups.Length == 0 ){
			CreateGroups();
		}
	}

	public virtual void SetWindowContent( GUIHierarchyWindowContent _hierarchWindowContent ){
		// Called from CreateDataContent with the panel this element was moved into.
		hierarchWindowContent = _hierarchWindowContent;
	}

	/*
		EXTERNAL VALUES GET SET
	*/
	public override void SetManager( GUIHierarchyManager _manager ){
		// The manager is stored before the parameterless overload runs the base setup.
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
