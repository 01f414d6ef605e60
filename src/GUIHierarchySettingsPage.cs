/*
 * Runs the settings page: a scrolling page with one group element for each entry in
 * kSettingsPage.groups. InitializeHierarchy creates a vertical wrapper inside the scroll content
 * and builds the groups. Initialize waits until k.settingsPage reports it is initialized, then
 * registers the groups and refreshes the layout. Each Update calls
 * k.settingsPage.UpdatePendingSettings and makes each group's active state match its struct's
 * visible flag. UpdateAutoLayout does the same matching and also hides the separator of the last
 * visible group. A click outside the page and a few shared layout areas closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using IEnumeratorAlias = System.Collections.IEnumerator;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

[System.Serializable]
public class GUIHierarchySettingsPage : GUIHierarchyPage, IDragHandler {
	public GUIHierarchyElement groupsWrapper;
	/// <summary>
	/// Filled by InitializeHierarchy in the order of kSettingsPage.groups; GetSettingsPageButton
	/// searches it in that order.
	/// </summary>
	public GUIHierarchySettingsPageGroup[] groups = new GUIHierarchySettingsPageGroup[0];

	public override void Awake() {
		base.Awake();

		// The page id is assigned after base.Awake has run.
		pageId = "Settings";
	}

	public override void Start() {
		base.Start();
	}

	public override void Update(){
		int i = 0;

		base.Update();

		// Calls UpdatePendingSettings every frame while k.settingsPage exists.
		if(k.settingsPage != null){
			k.settingsPage.UpdatePendingSettings();
		}

		// SetActive is called only when a group's active state differs from its visible flag.
		// Separators and the scroll content are refreshed only through UpdateAutoLayout, not here.
		for(i = 0; i < groups.Length; i++){
			if(groups[i].settingsGroupStruct.visible != groups[i].gameObject.activeSelf){
				groups[i].gameObject.SetActive(groups[i].settingsGroupStruct.visible);
			}
		}
	}

	public override void UpdateHeaderSize(){
		base.UpdateHeaderSize();
	}

	public override void UpdateContentFading(){
		base.UpdateContentFading();
	}

	public override void UpdateVisibility(){
		base.UpdateVisibility();
	}

	public override void Show(){
		base.Show();
	}

	public override void Hide(){
		base.Hide();
	}

	/// <summary>
	/// Updates the sprite.
	/// </summary>
	public override void UpdateSprite(){
		base.UpdateSprite();
	}

	/// <summary>
	/// Determines whether InitializationRequirementsMet for this instance is met.
	/// </summary>
	/// <returns><c>true</c>, if initialization requirements met for this instance is met, <c>false</c> otherwise.</returns>
	public override bool InitializationRequirementsMet(){
		// Initialization also waits for a manager and for k.settingsPage to report that it is
		// initialized.
		return !initialized && manager != null && k.settingsPage.IsInitialized();
	}

	/// <summary>
	/// Determines whether this instance is ready to initialize .
	/// </summary>
	/// <returns><c>true</c> if this instance is ready to initialize ; otherwise, <c>false</c>.</returns>
	public override bool ReadyToInitialize(){
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public override void Initialize(){
		int i = 0;

		base.Initialize();

		title.label = k.guiTextDataManager.settingsPage.title;

		AddHierarchyElement(groupsWrapper);

		//Initialize Groups
		for(i = 0; i < groups.Length; i++){
			AddHierarchyElement(groups[i]);
		}

		// UpdateAutoLayout fixes group visibility and separators before the base layout pass runs.
		UpdateAutoLayout();

		layoutDefault.UpdateSettingsPageState();
	}

	/// <summary>
	/// Returns the first button whose GameObject name matches, searching groups and then buttons in
	/// order; if names are duplicated, the earliest one wins, and null means no match.
	/// </summary>
	public virtual GUIHierarchySettingsPageButton GetSettingsPageButton(string _name){
		int groupsIndex = 0;
		int buttonsIndex = 0;

		for(groupsIndex = 0; groupsIndex < groups.Length; groupsIndex++){
			for(buttonsIndex = 0; buttonsIndex < groups[groupsIndex].buttons.Length; buttonsIndex++){
				if(groups[groupsIndex].buttons[buttonsIndex].name == _name){
					return groups[groupsIndex].buttons[buttonsIndex];
				}
			}
		}

		return null;
	}

	public override void GetElementImageSettings(){
		base.GetElementImageSettings();
	}

	/// <summary>
	/// Initializes the hierarchy.
	/// </summary>
	public override void InitializeHierarchy(){
		int groupsIndex = 0;

		base.InitializeHierarchy();

		// The page icon gets a fixed id, and its image data is loaded only when the manager has an
		// image data manager.
		if(icon){
			icon.id = "GUI Tool Button Icon Settings";
			if(manager.imageDataManager){
				icon.SetImageData(manager.GetImageData(icon.id));
			}
		}

		if(!groupsWrapper){
			groupsWrapper = manager.CreateGUIHierarchyElement("groupsWrapper", scrollPanel.scrollContentRect.contentWrapper.transform);
		}
		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.childForceExpandWidth = true;
		groupsWrapper.SetVerticalLayoutGroup(layoutGroupSettings); 
		groupsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		contentSizeFitter = groupsWrapper.gameObject.AddComponent<ContentSizeFitter>();
		// Preferred-size vertical fitting lets the wrapper grow with its groups, so the scroll
		// content height follows the number of groups.
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

		for(groupsIndex = 0; groupsIndex < kSettingsPage.groups.Length; groupsIndex++){
			// The array is rebuilt with each new group appended; a group at index 2 with id
			// "audio" is named "group2_audio".
			groups = groups.Concat(new GUIHierarchySettingsPageGroup[]{
				CreateGroup(kSettingsPage.groups[groupsIndex], "group" + groupsIndex + "_" + kSettingsPage.groups[groupsIndex].id, groupsWrapper.rectTransform)
			}).ToArray();
		}

		AddGraphicException(scrollPanel);
		AddGraphicException(scrollPanel.scrollBar, true);
	}

	public virtual GUIHierarchySettingsPageGroup CreateGroup(SettingsGroupStruct settingsGroupStruct, string name, Transform parent){
		// Builds the group object with an 18-tall title label and copies the struct, then sets the
		// manager and initializes the group at once; its graphics are added to the scroll panel
		// when one exists.
		RectTransform groupRect = manager.CreateUIElement(name, parent, null);
		GUIHierarchySettingsPageGroup groupUI = groupRect.gameObject.AddComponent<GUIHierarchySettingsPageGroup>();
		groupUI.title = manager.CreateGUIHierarchyLabel("title", groupRect, "Settings Group Title");
		groupUI.title.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		groupUI.title.layoutElementSettings.preferredHeight = 18;
		groupUI.title.SetLayoutElement(groupUI.title.layoutElementSettings);
		groupUI.title.label = settingsGroupStruct.label;
		groupUI.settingsGroupStruct = settingsGroupStruct;
		groupUI.SetManager(manager);
		groupUI.Initialize();

		if(scrollPanel != null){
			AddGraphicsFromHierarchyElementList(scrollPanel, groupUI);
		}

		return groupUI;
	}

	/// <summary>
	/// Sets the manager for this instance.
	/// </summary>
	public override void SetManager(){
		base.SetManager();
	}

	/// <summary>
	/// Sets the layout system.
	/// </summary>
	public override void SetupAutoLayout(){
		base.SetupAutoLayout();
	}

	/// <summary>
	/// Updates the auto layout system.
	/// </summary>
	public override void UpdateAutoLayout(){
		// Separators and group visibility are updated first so that the base layout works on the
		// final active states.
		UpdateEndSeparators();

		base.UpdateAutoLayout();
	}

	public virtual void UpdateEndSeparators(){
		int groupsIndex = 0;
		bool foundFirstVisibleGroup = false;
		bool updateScrollContentRect = false;

		if(groups.Length > 0){
			// Walks backward from the last group: trailing hidden groups and the last visible
			// group get their separator hidden, and every group before that shows one. With A, B,
			// C and C hidden, C and B hide their separators and A shows its own.
			for(groupsIndex = groups.Length - 1; groupsIndex >= 0; groupsIndex--){
				if(groups[groupsIndex].settingsGroupStruct.visible){
					if(!groups[groupsIndex].gameObject.activeSelf){
						groups[groupsIndex].gameObject.SetActive(true);
						// Any change to a group's active state marks the scroll content for a
						// layout refresh.
						updateScrollContentRect = true;
					}
				}else if(groups[groupsIndex].gameObject.activeSelf){
					groups[groupsIndex].gameObject.SetActive(false);
					updateScrollContentRect = true;
				}

				if(groups[groupsIndex].endSeparatorPadding != null){
					if(!foundFirstVisibleGroup){
						groups[groupsIndex].endSeparatorPadding.gameObject.SetActive(false);
						if(groups[groupsIndex].settingsGroupStruct.visible){
							foundFirstVisibleGroup = true;
						}
					}else{
						groups[groupsIndex].endSeparatorPadding.gameObject.SetActive(true);
					}
				}else{
					RenderSharp.Debug.Log("groups[i].endSeparatorPadding == null");
				}
			}
		}

		// The content wrapper is laid out again only when visibility changed and the whole scroll
		// panel chain exists.
		if(updateScrollContentRect && scrollPanel != null && scrollPanel.scrollContentRect != null && scrollPanel.scrollContentRect.contentWrapper != null){
			scrollPanel.scrollContentRect.contentWrapper.UpdateAutoLayout();
		}
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType){
		base.ForceUpdateAutoLayout(changeType);
	}

	/// <summary>
	/// Updates the layout orientation.
	/// </summary>
	public override void UpdateLayoutOrientation(){
		base.UpdateLayoutOrientation();
	}

	public override void UpdateAnimationStates(){
		base.UpdateAnimationStates();
	}

	/// <summary>
	/// Startings the content change.
	/// </summary>
	public override void StartContentChange(){
		base.StartContentChange();
	}

	/// <summary>
	/// Dos the content change.
	/// </summary>
	public override void DoContentChange(){
		base.DoContentChange();
	}

	/// <summary>
	/// Ends the content change.
	/// </summary>
	public override void EndContentChange(){
		base.EndContentChange();
	}

	/// <summary>
	/// Sets the title.
	/// </summary>
	/// <param name="_title">Title.</param>
	public override void SetTitle(string _title){
		base.SetTitle(_title);
	}

	/// <summary>
	/// Sets the title.
	/// </summary>
	/// <param name="_title">Title.</param>
	/// <param name="_rawTitle">Raw title.</param>
	public override void SetTitle(string _title, string _rawTitle){
		base.SetTitle(_title, _rawTitle);
	}

	public override void OnReady(){
		base.OnReady();
	}

	public override void OnLanguageChanged(object[] _params){
		base.OnLanguageChanged(_params);
	}

	/// <summary>
	/// When this instance is dragged.
	/// </summary>
	/// <param name="_params">Parameters.</param>
	public override void OnDrag(object[] _params){
		base.OnDrag(_params);
	}

	/// <summary>
	/// When this instance is starting to be dragged.
	/// </summary>
	/// <param name="_params">Parameters.</param>
	public override void OnBeginDrag(object[] _params){
		base.OnBeginDrag(_params);
	}

	/// <summary>
	/// When this instance's dragging is completed.
	/// </summary>
	/// <param name="_params">Parameters.</param>
	public override void OnEndDrag(object[] _params){
		base.OnEndDrag(_params);
	}

	public override void OnDrag(){
		base.OnDrag();
	}

	public override void OnDrag(PointerEventData eventData){
		base.OnDrag(eventData);
	}

	public override void OnHierarchyElementClick(GUIHierarchyElement hierarchyElement, PointerEventData eventData){
		// While the page is not concealed, a click on anything outside this page, the control bar,
		// the tool bar, the popup menu wrapper and the 2D text wrapper closes the page.
		if(!IsConcealed()){
			bool closeButtonClick = true;
			if(IsChildOf(hierarchyElement, this, true)){
				closeButtonClick = false;
			}
			if(IsChildOf(hierarchyElement, layoutDefault.controlBar, true)){
				closeButtonClick = false;
			}
			if(IsChildOf(hierarchyElement, layoutDefault.toolBar, true)){
				closeButtonClick = false;
			}
			if(IsChildOf(hierarchyElement, layoutDefault.popupMenuWrapper, true)){
				closeButtonClick = false;
			}
			if(IsChildOf(hierarchyElement, layoutDefault.text2DWrapper, true)){
				closeButtonClick = false;
			}
			if(closeButtonClick){
				CloseButtonClick();
			}
		}
	}
}
