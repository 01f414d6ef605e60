/*
 * Builds an info window from an array of data records, with one data sheet per record, each
 * wrapped in its own window content. InitializeHierarchy sets a vertical, width-filling layout and
 * then builds sheets and contents from data. After initialization, SetData either builds them,
 * when none exist yet, or marks them for refresh. That refresh happens in DoContentChange, during
 * the content change SetData starts. Update polls contentIndex and activates the matching content
 * whenever it differs from the last applied value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowInfo: GUIHierarchyWindow{

	/// <summary>
	/// Source records; dataSheets[i] and dataContents[i] are built from data[i] in the same order.
	/// </summary>
	public WindowInfoContentData[] data = new WindowInfoContentData[0];
	public GUIHierarchyWindowInfoDataSheet[] dataSheets = new GUIHierarchyWindowInfoDataSheet[0];
	public GUIHierarchyWindowContent[] dataContents = new GUIHierarchyWindowContent[0];
	public int contentIndex;
    /// <summary>
    /// Starts at 0, so an initial contentIndex of 0 is not applied by Update; CreateDataSheets
    /// activates it instead.
    /// </summary>
    protected int lastContentIndex;
    /// <summary>
    /// Set by SetData when sheets already exist, and cleared in DoContentChange after the refresh.
    /// </summary>
    protected bool updateDataSheets = false;
	
	public override void Awake(){
		base.Awake();
	}	

	public override void Start(){
		base.Start();
	}
	
	public override void Update(){

		base.Update();

        if(contentIndex != lastContentIndex){
            SetContentIndex(contentIndex);
            lastContentIndex = contentIndex;
        }
	}
	
	public override bool InitializationRequirementsMet(){
		return !initialized;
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
		base.InitializeHierarchy();
		
		this.widthReference = GUIHierarchyWindowSizeReference.Window;
		contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		
        // 5 units of padding top and bottom and none on the sides. Forcing child width stretches
        // each content to the wrapper's width.
        contentWrapper.layoutGroupSettings.padding = new RectOffset(0,0,5,5);
		contentWrapper.layoutGroupSettings.paddingMirror = true;

		contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
		
		contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);

        CreateDataSheets();

	}

	/// <summary>
	/// Before initialization only the array is stored, and InitializeHierarchy builds from it
	/// later.
	/// </summary>
	public virtual void SetData(WindowInfoContentData[] _data){
		
        this.data = _data;

		if(initialized){
            if(dataSheets.Length == 0){
                CreateDataSheets();
            }else{
                updateDataSheets = true;
            }
		}
		
		StartContentChange();

	}

	/// <summary>
	/// Pairs sheet i with data[i], so data needs at least as many records as there are sheets.
	/// Extra records get no sheet, since the sheet count is unchanged.
	/// </summary>
	public virtual void UpdateDataSheets(){
		
		for(int i=0; i < dataSheets.Length; i++){
			dataSheets[i].UpdateDataSheet(data[i]);
		}
		
	}

	/// <summary>
	/// Appends to the existing arrays rather than replacing them, which is why SetData calls it
	/// only when no sheets exist. Example: three records give dataSheet_0 to dataSheet_2 and
	/// contents content_dataSheet_0 to content_dataSheet_2.
	/// </summary>
	public virtual void CreateDataSheets(){
		
		for(int i=0; i < data.Length; i++){
			dataSheets =  Enumerable.Concat(dataSheets, new[] {CreateDataItem("dataSheet_"+i, contentWrapper.rectTransform, data[i])}).ToArray();
        }

		for(int i=0; i < dataSheets.Length; i++){
			dataContents =  Enumerable.Concat(dataContents, new[] {CreateDataContent(dataSheets[i])}).ToArray();
        }

        // An out-of-range index leaves every content inactive instead of failing.
        if(contentIndex < dataContents.Length){
            dataContents[contentIndex].SetContentActive();
        }

	}
	

	public virtual GUIHierarchyWindowContent CreateDataContent(GUIHierarchyWindowInfoDataSheet dataSheet){
		// The content is created beside the sheet, under the sheet's parent, and then the sheet
		// moves inside it. Each sheet thus ends one level deeper, wrapped by a content whose title
		// is the sheet's title label.
		GUIHierarchyWindowContent content = manager.CreateUIElement("content_"+dataSheet.name, dataSheet.rectTransform.parent).gameObject.AddComponent<GUIHierarchyWindowContent>();
		content.title = dataSheet.data.title.label;
		content.SetManager(manager);

		dataSheet.SetParent(content.rectTransform);
		dataSheet.SetWindowContent(content);
		
		RegisterContent(content);

		AddHierarchyElement(content);

		content.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		content.SetHorizontalLayoutGroup(content.layoutGroupSettings);
		
		return content;
	}

	public virtual GUIHierarchyWindowInfoDataSheet CreateDataItem(string name, Transform parent, WindowInfoContentData data){
		GUIHierarchyWindowInfoDataSheet dataSheet = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyWindowInfoDataSheet>();
		dataSheet.SetManager(manager);
		dataSheet.data = data;
        dataSheet.SetGUIHierarchyWindowInfo(this);

		AddHierarchyElement(dataSheet);

		return dataSheet;
	}

	/// <summary>
	/// An index past dataContents is still stored, so Update treats it as applied and does not
	/// retry it.
	/// </summary>
	public virtual void SetContentIndex(int _contentIndex){
        this.contentIndex = _contentIndex;
		
        if(contentIndex < dataContents.Length){
            dataContents[contentIndex].SetContentActive();
        }
	}

	public override void UpdateSprite(){

		base.UpdateSprite();

	}
	
	public override void SetManager(GUIHierarchyManager _manager){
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
	
	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType = GUIHierarchyLayoutChangeType.Default){
		base.ForceUpdateAutoLayout(changeType);

	}

	public override void UpdateLayoutOrientation(){
		base.UpdateLayoutOrientation();
	}
	
	public override void StartContentChange(){
		base.StartContentChange();
	}

	/// <summary>
	/// Refreshes the sheets after the base step, so data passed to SetData lands during the change
	/// SetData started.
	/// </summary>
	public override void DoContentChange(){
		base.DoContentChange();

        if(updateDataSheets){
            UpdateDataSheets();
            updateDataSheets = false;
        }
	}

	public override void EndContentChange(){
		base.EndContentChange();
	}

}
