/*
 * Builds a text input control out of hierarchy elements. InitializeHierarchy creates or reuses a
 * horizontal inputFieldElement holding a wrapper with placeholder and input labels, adds a Unity
 * InputField wired to those labels and to this control's image, and puts a fixed-size clear button
 * in its own wrapper. Initialize, which ReadyToInitialize gates, resolves image data by id and
 * registers the wrapper and labels. The clear button reports clicks to this GameObject, and
 * OnButtonClick empties the text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

[Serializable()]
public class GUIHierarchyInputField : GUIHierarchyImage {
	/// <summary>
	/// Carries the inner horizontal layout and the InputField component itself.
	/// </summary>
	public GUIHierarchyElement inputFieldElement;
	public InputField inputField;
	public GUIHierarchyElement inputFieldWrapper;
	public GUIHierarchyLabel inputLabel;
	public GUIHierarchyLabel placeholderLabel;
	/// <summary>
	/// Child of this control's RectTransform, so it is laid out as a sibling of inputFieldElement.
	/// </summary>
	public GUIHierarchyElement clearButtonWrapper;
	public GUIHierarchyButton clearButton;

	public override void Awake(){
		base.Awake();
		
		if(Application.isPlaying){
			
		} else {
			
		}
	}

	public override void Start(){
		base.Start();
		
		if(Application.isPlaying){
			
		} else {
			
		}
	}

	public override void Update(){
		base.Update();
		
		if(Application.isPlaying){
			
		} else {
			
		}
	}

	/// <summary>
	/// Cannot initialise until manager and its image data manager exist, and only does so once.
	/// </summary>
	public override bool InitializationRequirementsMet(){
		if(initialized == false 
			&& manager != null 
			&& manager.imageDataManager != null){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Both the base permission and the local requirements must hold.
	/// </summary>
	public override bool ReadyToInitialize(){
		if(InitializationAllowed() && InitializationRequirementsMet()){
			return true;
		}
		return false;
	}

	public override void Initialize(){
		base.Initialize();

		// Image data is looked up only when none is assigned and id is non-empty; on success
		// GetImageData runs twice.
		if(!imageData && id != ""){
			if(manager != null 
				&& manager.imageDataManager != null 
				&& manager.GetImageData(id) != null){
				imageData = manager.GetImageData(id);
			}
		}
		// The wrapper and labels are registered as hierarchy elements after the base
		// initialisation.
		AddHierarchyElement(inputFieldWrapper);
		AddHierarchyElement(inputLabel);
		AddHierarchyElement(placeholderLabel);
	}

	public override void InitializeHierarchy(){
		base.InitializeHierarchy();

		CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
		layoutGroupSettings.paddingMirror = true;
		layoutGroupSettings.childForceExpandWidth = false;
		layoutGroupSettings.childForceExpandHeight = true;
		SetHorizontalLayoutGroup(layoutGroupSettings);

		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		layoutElementSettings.preferredHeight = 30f;
		SetLayoutElement(layoutElementSettings);
		
		// Children are created only when missing, so a rebuild reuses them, while their layout
		// settings are replaced on every run.
		if(!inputFieldElement){
			inputFieldElement = manager.CreateGUIHierarchyElement("inputFieldElement", transform);
		}
		inputFieldElement.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		inputFieldElement.layoutGroupSettings.padding = new RectOffset(5, 5, 5, -5);
		inputFieldElement.layoutGroupSettings.paddingMirror = true;
		inputFieldElement.layoutGroupSettings.childForceExpandWidth = true;
		inputFieldElement.layoutGroupSettings.childForceExpandHeight = true;
		inputFieldElement.SetHorizontalLayoutGroup(inputFieldElement.layoutGroupSettings);

		inputFieldElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		inputFieldElement.layoutElementSettings.minHeight = 30f;
		inputFieldElement.layoutElementSettings.preferredHeight = 30f;
		inputFieldElement.SetLayoutElement(inputFieldElement.layoutElementSettings);

		if(inputFieldWrapper == null){
			inputFieldWrapper = manager.CreateGUIHierarchyElement("inputFieldWrapper", inputFieldElement.transform);
		}

		// Both labels must exist before the InputField is created below, because their text
		// components are assigned to it.
		if(!placeholderLabel){
			placeholderLabel = manager.CreateGUIHierarchyLabel("placeholderLabel", inputFieldWrapper.transform, "InputField");
		}
		placeholderLabel.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		if(!inputLabel){
			inputLabel = manager.CreateGUIHierarchyLabel("inputLabel", inputFieldWrapper.transform, "InputField");
		}
		inputLabel.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		// Wiring happens only when the component is added; an InputField already present keeps its
		// existing target graphic, text component and placeholder.
		if(!inputField){
			inputField = inputFieldElement.gameObject.AddComponent<InputField>();
			inputField.targetGraphic = image;
			inputField.textComponent = inputLabel.text;
			inputField.placeholder = placeholderLabel.text;
		}

		if(!clearButtonWrapper){
			clearButtonWrapper = manager.CreateGUIHierarchyElement("clearButtonWrapper", rectTransform);
		}
		clearButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		clearButtonWrapper.layoutGroupSettings.padding = new RectOffset(0, 10, 0, 0);
		clearButtonWrapper.layoutGroupSettings.paddingMirror = true;
		clearButtonWrapper.SetHorizontalLayoutGroup(clearButtonWrapper.layoutGroupSettings);

		// An existing ContentSizeFitter is reused, because AddComponent returns null if one is
		// already there.
		clearButtonWrapper.contentSizeFitter = clearButtonWrapper.gameObject.GetComponent<ContentSizeFitter>();
		if(!clearButtonWrapper.contentSizeFitter){
			clearButtonWrapper.contentSizeFitter = clearButtonWrapper.gameObject.AddComponent<ContentSizeFitter>();
		}
		clearButtonWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		clearButtonWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		if(!clearButton){
			// A new button is created with the "GUI Window Close Button" image data id, while an
			// existing one is moved under the wrapper.
			clearButton = manager.CreateGUIHierarchyButton("clearButton", clearButtonWrapper.transform, "GUI Window Close Button");
		} else {
			clearButton.SetParent((RectTransform)clearButtonWrapper.transform);
		}
		// Minimum and preferred sizes are both 16, fixing the button at 16 by 16 inside the
		// preferred-size wrapper.
		clearButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		clearButton.layoutElementSettings.minWidth = 16f;
		clearButton.layoutElementSettings.minHeight = 16f;
		clearButton.layoutElementSettings.preferredWidth = 16f;
		clearButton.layoutElementSettings.preferredHeight = 16f;
		clearButton.SetLayoutElement(clearButton.layoutElementSettings);

		// This GameObject is registered as the click callback object, and OnButtonClick below
		// handles the parameters it receives.
		clearButton.SetClickCallbackObject(gameObject);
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

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType){
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation(){
		base.UpdateLayoutOrientation();
	}

	/// <summary>
	/// Expects the pointer event data at index 0 and the clicked GUIHierarchyButton at index 1.
	/// Only the clear button has an effect: it empties the input text.
	/// </summary>
	public virtual void OnButtonClick(object[] _params){
		var pointerEventData = ((PointerEventData)_params[0]);
		var guiHierarchyButton = (GUIHierarchyButton)_params[1];
		if(guiHierarchyButton == clearButton){
			inputField.text = "";
		}
	}

}
