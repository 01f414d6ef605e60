/*
 * Places and drives one screen-corner button from a CornerButton description. InitializeHierarchy
 * builds the enabled and disabled sprites, registers them under an id, anchors the button to the
 * configured edges, and sizes it from the description's width and height. Each Update keeps the
 * active state, sprite and image visibility in step with the CornerButton. OnButtonClick forwards
 * clicks to the CornerButton and refreshes the sprite at once, and pointer enter and exit are
 * reported to the manager.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyCornerButton : GUIHierarchyButton, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Set from outside to reapply anchors and offsets on the next Update; it is cleared after one
	/// application.
	/// </summary>
	public bool 						  updateRectTransformSettings;	
	public CornerButton					  cornerButton;

	private GUIHierarchyLayoutDefault 	  layoutDefault;
	private string  					  imageDataId;
	private Sprite 						  spriteDisabled;
	private Sprite 						  spriteEnabled;
	private float 						  defaultHorizontalOffset;

	public override void Awake()   { base.Awake();      }
	public override void Start()   { base.Start();      }

	public override void Update ()
	{		
		base.Update ();

		if (updateRectTransformSettings == true) 
		{
			UpdateRectTransformSettings ();
			updateRectTransformSettings = false;
		}

		// The sprite is rebuilt only when the described state differs from the one shown.
		if(activeState != cornerButton.state)
		{
			activeState = cornerButton.state;
			UpdateSprite ();
		}
		// Once initialized, the image's visibility follows the description every frame.
		if (initialized == true && image != null && cornerButton != null) {
			image.enabled = cornerButton.visible;
		}
	}

	public override bool InitializationRequirementsMet()
	{
		return initialized == false;
	}

	public override bool ReadyToInitialize()
	{						
		return InitializationAllowed () && InitializationRequirementsMet ();
	}

	public override void Initialize()
	{
		base.Initialize ();

		SetClickCallbackObject (this.gameObject);
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy ();

		manager.SetupGUIHierarchyButton (this, "", "");

		if (cornerButton != null) {

			// Scalable textures take precedence; the plain texture is used only when no scalable
			// one is set.
			if (cornerButton.textureDisabledScalable != null) {			
				spriteDisabled = manager.CreateSprite (cornerButton.textureDisabledScalable);
			} else {			
				spriteDisabled = manager.CreateSprite (cornerButton.textureDisabled);
			}

			if (cornerButton.textureEnabledScalable != null) {			
				spriteEnabled  = manager.CreateSprite (cornerButton.textureEnabledScalable);
			} else {			
				spriteEnabled  = manager.CreateSprite (cornerButton.textureEnabled);
			}
			// The sprite pair is stored under an id built from the button's id, with the disabled
			// sprite first and the enabled sprite second.
			imageDataId = "CornerButton" + cornerButton.id;
			SetImageData (manager.universalImageDataManager.AddNewSprite (imageDataId, spriteDisabled, spriteEnabled));
		}

		UpdateRectTransformSettings ();

		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
		layoutElementSettings.preferredWidth  = cornerButton.width + 0f;
		layoutElementSettings.preferredHeight = cornerButton.height + 0f;
		SetLayoutElement (layoutElementSettings);

		// Fitting both axes to preferred size makes the rect take exactly the CornerButton's width
		// and height.
		contentSizeFitter = gameObject.AddComponent<ContentSizeFitter> ();
		contentSizeFitter.verticalFit   = ContentSizeFitter.FitMode.PreferredSize;
		contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
	}

	/// <summary>
	/// Anchors and pivot are set to the same edge on each axis (0, 0.5 or 1), so the offsets
	/// measure from that parent edge to the matching button edge. Each case reads the RectTransform
	/// vectors, changes one component and writes them back, because these properties return copies.
	/// Right and Top negate their offsets so positive values move inward: with
	/// defaultHorizontalOffset 0, a horizontalOffset of 20 on the right gives x = -20. Only Left
	/// and Right add defaultHorizontalOffset, and an align value matching no case leaves that axis
	/// unchanged.
	/// </summary>
	public virtual void UpdateRectTransformSettings()
	{
		switch (cornerButton.horizontalAlign) 
		{
		case HorizontalCornerButtonAlign.Left:
			Vector2 anchorMin = this.rectTransform.anchorMin;
			Vector2 anchorMax = this.rectTransform.anchorMax;
			Vector2 pivot     = this.rectTransform.pivot;
			Vector2 anchoredPosition = this.rectTransform.anchoredPosition;
			anchorMin.x = 0f;
			anchorMax.x = 0f;
			pivot.x     = 0f;
			this.rectTransform.anchorMin = anchorMin;
			this.rectTransform.anchorMax = anchorMax;
			this.rectTransform.pivot     = pivot;
			anchoredPosition.x = cornerButton.horizontalOffset + defaultHorizontalOffset;
			this.rectTransform.anchoredPosition = anchoredPosition;
			break;
		case HorizontalCornerButtonAlign.Center:		
			anchorMin = this.rectTransform.anchorMin;
			anchorMax = this.rectTransform.anchorMax;
			pivot     = this.rectTransform.pivot;
			anchoredPosition = this.rectTransform.anchoredPosition;
			anchorMin.x = 0.5f;
			anchorMax.x = 0.5f;
			pivot.x     = 0.5f;
			this.rectTransform.anchorMin = anchorMin;
			this.rectTransform.anchorMax = anchorMax;
			this.rectTransform.pivot     = pivot;
			anchoredPosition.x = cornerButton.horizontalOffset;
			this.rectTransform.anchoredPosition = anchoredPosition;
			break;
		case HorizontalCornerButtonAlign.Right:
			anchorMin = this.rectTransform.anchorMin;
			anchorMax = this.rectTransform.anchorMax;
			pivot     = this.rectTransform.pivot;
			anchoredPosition = this.rectTransform.anchoredPosition;
			anchorMin.x = 1f;
			anchorMax.x = 1f;
			pivot.x     = 1f;
			this.rectTransform.anchorMin = anchorMin;
			this.rectTransform.anchorMax = anchorMax;
			this.rectTransform.pivot     = pivot;
			anchoredPosition.x = (cornerButton.horizontalOffset + defaultHorizontalOffset) * -1f;
			this.rectTransform.anchoredPosition = anchoredPosition;
			break;
		}

		switch (cornerButton.verticalAlign) 
		{
		case VerticalCornerButtonAlign.Top:
			Vector2 anchorMin = this.rectTransform.anchorMin;
			Vector2 anchorMax = this.rectTransform.anchorMax;
			Vector2 pivot     = this.rectTransform.pivot;
			Vector2 anchoredPosition = this.rectTransform.anchoredPosition;
			anchorMin.y = 1f;
			anchorMax.y = 1f;
			pivot.y     = 1f;
			this.rectTransform.anchorMin = anchorMin;
			this.rectTransform.anchorMax = anchorMax;
			this.rectTransform.pivot     = pivot;
			anchoredPosition.y = (cornerButton.verticalOffset) * -1f;
			this.rectTransform.anchoredPosition = anchoredPosition;
			break;
		case VerticalCornerButtonAlign.Center:
			anchorMin = this.rectTransform.anchorMin;
			anchorMax = this.rectTransform.anchorMax;
			pivot     = this.rectTransform.pivot;
			anchoredPosition = this.rectTransform.anchoredPosition;
			anchorMin.y = 0.5f;
			anchorMax.y = 0.5f;
			pivot.y     = 0.5f;
			this.rectTransform.anchorMin = anchorMin;
			this.rectTransform.anchorMax = anchorMax;
			this.rectTransform.pivot     = pivot;
			anchoredPosition.y = cornerButton.verticalOffset;
			this.rectTransform.anchoredPosition = anchoredPosition;
			break;
		case VerticalCornerButtonAlign.Bottom:
			anchorMin = this.rectTransform.anchorMin;
			anchorMax = this.rectTransform.anchorMax;
			pivot     = this.rectTransform.pivot;
			anchoredPosition = this.rectTransform.anchoredPosition;
			anchorMin.y = 0f;
			anchorMax.y = 0f;
			pivot.y     = 0f;
			this.rectTransform.anchorMin = anchorMin;
			this.rectTransform.anchorMax = anchorMax;
			this.rectTransform.pivot     = pivot;
			anchoredPosition.y = cornerButton.verticalOffset;
			this.rectTransform.anchoredPosition = anchoredPosition;
			break;
		}
	}

	/// <summary>
	/// Stores the manager, then runs the base setup through the parameterless overload.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager)
	{	
		manager = _manager;

		SetManager ();
	}

	public override void SetManager()
	{        
		base.SetManager ();
	}

	public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
	{
		layoutDefault = _layoutDefault;
	}

	public override void SetupAutoLayout()
	{
		base.SetupAutoLayout ();		
	}

	public override void UpdateAutoLayout()
	{
		base.UpdateAutoLayout ();
	}

	public override void LateUpdateAutoLayout()
	{
		base.LateUpdateAutoLayout ();
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	public override void UpdateLayoutOrientation()
	{
		base.UpdateLayoutOrientation ();
	}

	/// <summary>
	/// Enter and exit are reported only when a manager is set; otherwise they are ignored.
	/// </summary>
	public override void OnPointerEnter (PointerEventData eventData)
	{
		if (manager != null) {
			manager.RegisterPointerEnter (this, eventData);
		}
	}

	public override void OnPointerExit (PointerEventData eventData)
	{
		if (manager != null) {
			manager.RegisterPointerExit (this, eventData);
		}
	}

	/// <summary>
	/// Expects _params[0] to be the PointerEventData and _params[1] the clicked button; other types
	/// or a shorter array throw. Only a click on this button, with a description set, is acted on,
	/// and the state and sprite are synced at once rather than on the next Update.
	/// </summary>
	public virtual   void OnButtonClick (object[] _params)
	{
		PointerEventData eventData    = ((PointerEventData)_params [0]);
		GUIHierarchyButton button = (GUIHierarchyButton)_params [1];

		if (button == this && cornerButton != null) 
		{
			cornerButton.DoClick ();
			activeState = cornerButton.state;
			UpdateSprite ();
		}
	}
}
