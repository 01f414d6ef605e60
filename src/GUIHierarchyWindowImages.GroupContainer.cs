/*
 * Holds a set of image contents built from groupData.imageData and decides which one is active.
 * InitializeHierarchy creates one content per entry, in order. Then, if the group is active, it
 * activates the index requested earlier through SetImageIndex, or index 0. An index asked for
 * before its content exists waits in pendingActiveIndex until the contents are built. The images
 * window must be set before InitializeHierarchy so that each new content is linked to it and
 * registered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowImagesGroup: GUIHierarchyElement{
    public bool groupActive;
    public WindowImageGroupStruct groupData;
	public GUIHierarchyWindowImagesContent[] contents = new GUIHierarchyWindowImagesContent[0];
    protected int lastContentIndex;	
	/// <summary>
	/// Index into contents of the shown image; UpdateGroup reads it directly, so it must lie inside
	/// the array.
	/// </summary>
	public int contentIndex;
	/// <summary>
	/// -1 means no index is waiting.
	/// </summary>
	protected int pendingActiveIndex = -1;

	protected GUIHierarchyWindowImages guiHierarchyWindowImages;
	
	public override void Awake(){
		base.Awake();
	}	

	public override void Start(){
		base.Start();
	}
	
	public override void Update(){

		base.Update();
	}

	/// <summary>
	/// Copies each content's title from its data and reactivates the current one. Expects at least
	/// one content, since contents[contentIndex] is read without a bounds check.
	/// </summary>
	public void UpdateGroup(){

        for(int i = 0; i < contents.Length; i++){
            contents[i].SetTitleText(new GUITextData(contents[i].contentData.title));
        }

        contents[contentIndex].SetContentActive();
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

	public override void InitializeHierarchy(){

		base.InitializeHierarchy();

		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();

		SetHorizontalLayoutGroup(layoutGroupSettings);

        for(int i = 0; i < groupData.imageData.Length; i++){

			AddContent(groupData.imageData[i]);
        }

        // A waiting index wins over the default of 0.
        if (groupActive){

			if(pendingActiveIndex > -1){
				SetImageIndex(pendingActiveIndex);
			}else{
				SetImageIndex(0);
			}
            
        }

    }

	public virtual void AddContent(WindowImageStruct contentData){
		// Concat copies the whole array on each call. The name uses the length before the append,
		// so names run content_0, content_1 and so on.
		contents =  Enumerable.Concat(contents, new[] {CreateContent("content_"+contents.Length, rectTransform, contentData)}).ToArray();
	}

	public virtual GUIHierarchyWindowImagesContent CreateContent(string name, Transform parent, WindowImageStruct contentData){
		GUIHierarchyWindowImagesContent content = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyWindowImagesContent>();

		content.SetManager(manager);
		content.contentData = contentData;

		// A content created while the window is unset is neither linked to it nor registered.
		if(guiHierarchyWindowImages != null){
			content.SetGUIHierarchyWindowImages(guiHierarchyWindowImages);
			guiHierarchyWindowImages.RegisterContent(content);
		}

		return content;
	}

	/// <summary>
	/// An index past the end is stored for InitializeHierarchy instead of applied. The parameter
	/// hides the field, hence this.contentIndex.
	/// </summary>
	public virtual void SetImageIndex(int contentIndex){
		if(contentIndex < contents.Length){
			this.contentIndex = contentIndex;
			contents[contentIndex].SetContentActive();
		}else{
			pendingActiveIndex = contentIndex;
		}
	}
	
	/// <summary>
	/// Only records the flag, which InitializeHierarchy reads to decide whether to activate an
	/// image; base.SetActive is not called.
	/// </summary>
	public override void SetActive(bool _groupActive){
        groupActive = _groupActive;
    }
	
	public override void SetManager(GUIHierarchyManager _manager){
		manager = _manager;
		SetManager();
	}
	
	public override void SetManager(){
		base.SetManager();
		
	}

    public virtual void SetGUIHierarchyWindowImages(GUIHierarchyWindowImages _guiHierarchyWindowImages){
        this.guiHierarchyWindowImages = _guiHierarchyWindowImages;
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
	
}
