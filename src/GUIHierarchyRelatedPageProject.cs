/*
 * Shows one related project as a list row with a bordered thumbnail, a type icon in the
 * thumbnail's lower-left corner, a title, a description and a thin separator line.
 * InitializeHierarchy reuses any child element that is already assigned or creates it, then
 * applies layout settings in either case. Initialize registers those children and subscribes to
 * skin size changes. Each Update sets up the thumbnail image while its raw texture is still empty,
 * applies a pending aspect-ratio request, and cuts the description down to the box left beside the
 * thumbnail. relatedPageProjectData must be assigned first, because ReadyToInitialize waits for it
 * and InitializeHierarchy reads its struct.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using IEnumeratorAlias = System.Collections.IEnumerator;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

[System.Serializable]
public class GUIHierarchyRelatedPageProject : GUIHierarchyButton, IPointerClickHandler {
	public GUIHierarchyImage projectThumbnailBackground;
	public GUIHierarchyImage projectThumbnail;
	public GUIHierarchyElement titlePadding;
	public GUIHierarchyLabel title;
	public GUIHierarchyElement descriptionPadding;
	public GUIHierarchyLabel description;
	public GUIHierarchyElement endSeparatorWrapper;
	public GUIHierarchyImage endSeparator;
	public GUIHierarchyRelatedPageProjectData guiHierarchyRelatedPageProjectData;
	public GUIRelatedPageProjectData relatedPageProjectData;

	/// <summary>
	/// When true, Update resizes the thumbnail on the next frame and then clears the flag.
	/// </summary>
	public bool setImageAspectRatio;

	public GUIHierarchyElement cornerIconWrapper;
	public GUIHierarchyImage cornerIconBackground;
	public GUIHierarchyImage cornerIcon;

	/// <summary>
	/// When true, Update fits the description again even if the title column is no taller than the
	/// thumbnail; Update clears it after every fitting check.
	/// </summary>
	public bool descriptionUpdated;

	/// <summary>
	/// Width divided by height for the thumbnail; the default of 1 gives a square 70x70 image, and
	/// only SetImageAspectRatio(float) changes it.
	/// </summary>
	private float imageAspectRatio = 1f;

	public override void Awake() {
		base.Awake();
	}

	public override void Start() {
		base.Start();
	}

	public override void Update(){
		base.Update();

		// This runs every frame but only acts while the thumbnail's raw texture is still null, so
		// the image is set up once and not on every frame.
		UpdateProjectImage();

		if(setImageAspectRatio){
			SetImageAspectRatio();

			setImageAspectRatio = false;
		}
		// Calls DoUpdateSprite again for an image that has a sprite assigned but is still
		// disabled.
		if(projectThumbnail != null && projectThumbnail.image != null && !projectThumbnail.image.enabled && projectThumbnail.image.sprite != null){
			projectThumbnail.DoUpdateSprite();
		}

		if(titlePadding != null && projectThumbnailBackground != null){
			// The description is fitted again when the title column has grown taller than the
			// thumbnail or when descriptionUpdated asks for it.
			if((titlePadding.rectTransform.rect.height > projectThumbnailBackground.rectTransform.rect.height || descriptionUpdated)){
				// Text that already contains "..." counts as already fitted and is not processed
				// again, so a fit that added an ellipsis is not repeated every frame.
				if(!IsTextEllipsized(description.label.GetText())){
					// The usable width is the title column minus its left and right padding; for
					// example, a 211-wide column with the 11 and 0 padding from
					// InitializeHierarchy gives 200.
					relatedPageProjectData.relatedStruct.descriptionRect.width = titlePadding.rectTransform.rect.width - titlePadding.layoutGroupSettings.padding.left - titlePadding.layoutGroupSettings.padding.right;
					// The usable height is the thumbnail background height minus the title height
					// and the vertical padding of both wrappers; for example, 72 - 20 (title) - 0
					// - 5 - 4 - 0 = 43.
					relatedPageProjectData.relatedStruct.descriptionRect.height = projectThumbnailBackground.rectTransform.rect.height - title.rectTransform.rect.height - titlePadding.layoutGroupSettings.padding.top - titlePadding.layoutGroupSettings.padding.bottom - descriptionPadding.layoutGroupSettings.padding.top - descriptionPadding.layoutGroupSettings.padding.bottom;

					// The same style is passed to kUtils.EllipsizeString below, so word wrap is
					// switched on before that call.
					description.fontData.guiStyle.wordWrap = true;

					// The box is floored to whole pixels before the text is truncated; a width of
					// 200.6 becomes 200.
					string ellipsizeString = kUtils.EllipsizeString(description.label.GetText(), Mathf.FloorToInt(relatedPageProjectData.relatedStruct.descriptionRect.width), Mathf.FloorToInt(relatedPageProjectData.relatedStruct.descriptionRect.height), description.fontData.guiStyle);

					description.label.SetText(ellipsizeString);
				}

				// The flag is cleared whether or not the text was changed, so one request triggers
				// at most one fitting.
				descriptionUpdated = false;
			}
		}
	}

	public virtual bool IsTextEllipsized(string _text){
		// Any three dots in a row count, including dots that belong to the description itself.
		return _text.IndexOf("...") > -1;
	}

	public virtual void UpdateProjectImage(){
		// The wrapper data from InitializeHierarchy, a completed Initialize and an image source on
		// the struct are all required first.
		if(guiHierarchyRelatedPageProjectData != null && initialized && relatedPageProjectData.relatedStruct.image != null){
			// A null texture marks an image that has not been set up yet, and the aspect ratio is
			// applied again right after setup.
			if(projectThumbnail && projectThumbnail.rawImage && projectThumbnail.rawImage.texture == null){
				manager.SetupImage(projectThumbnail, relatedPageProjectData.relatedStruct.image);
				SetImageAspectRatio();
			}
		}
	}

	/// <summary>
	/// Determines whether InitializationRequirementsMet for this instance is met.
	/// </summary>
	/// <returns><c>true</c>, if initialization requirements met for this instance is met, <c>false</c> otherwise.</returns>
	public override bool InitializationRequirementsMet(){
		// Only an instance that is not yet initialized and has its data assigned qualifies, so
		// initialization happens once.
		return !initialized && relatedPageProjectData != null;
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
		base.Initialize();

		// Registers every child that InitializeHierarchy built or reused, including the corner
		// icon parts.
		AddHierarchyElement(titlePadding);
		AddHierarchyElement(title);
		AddHierarchyElement(descriptionPadding);
		AddHierarchyElement(description);
		AddHierarchyElement(projectThumbnailBackground);
		AddHierarchyElement(projectThumbnail);
		AddHierarchyElement(endSeparatorWrapper);
		AddHierarchyElement(endSeparator);
		AddHierarchyElement(cornerIconWrapper);
		AddHierarchyElement(cornerIconBackground);
		AddHierarchyElement(cornerIcon);

		// Subscribes to skin size changes and applies the current size at once, so the separator
		// height is right before the first change.
		manager.SetSkinSizeChangeCallbackObject(this);
		OnSkinSizeChange(manager.desiredSkinSize);
	}

	/// <summary>
	/// Initializes the hierarchy.
	/// </summary>
	public override void InitializeHierarchy(){
		base.InitializeHierarchy();

		// The row is a horizontal group with 10 right padding and 5 top and bottom padding; the
		// minimum height of 70 matches the thumbnail height.
		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.padding = new RectOffset(0, 10, 5, 5);
		layoutGroupSettings.paddingMirror = true;
		layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
		layoutGroupSettings.childAlignmentMirror = true;
		SetHorizontalLayoutGroup(layoutGroupSettings);

		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		layoutElementSettings.minHeight = 70;
		layoutElementSettings.flexibleWidth = 1;
		SetLayoutElement(layoutElementSettings);

		// Vertical fit is left unconstrained, so the row's height comes from its parent layout and
		// the layout element.
		contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;

		// The 1-unit padding on every side forms the thumbnail's border; SetImageAspectRatio adds
		// 2 to the background size to make room for it.
		if(!projectThumbnailBackground){
			projectThumbnailBackground = manager.CreateGUIHierarchyImage("projectThumbnailBackground", rectTransform, "GUI Related Image");
		}
		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.padding = new RectOffset(1, 1, 1, 1);
		projectThumbnailBackground.SetHorizontalLayoutGroup(layoutGroupSettings);

		if(!projectThumbnail){
			projectThumbnail = manager.CreateGUIHierarchyImage("projectThumbnail", projectThumbnailBackground.rectTransform, "", true);

		}
		// Applies the stored aspect ratio now that both the background and the thumbnail exist.
		SetImageAspectRatio();

		if(!titlePadding){
			titlePadding = manager.CreateGUIHierarchyElement("titlePadding", rectTransform);
		}
		titlePadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		titlePadding.layoutGroupSettings.padding = new RectOffset(11, 0, 0, 5);
		titlePadding.layoutGroupSettings.paddingMirror = true;
		titlePadding.layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
		titlePadding.layoutGroupSettings.childAlignmentMirror = true;
		titlePadding.layoutGroupSettings.childForceExpandWidth = false;
		titlePadding.SetVerticalLayoutGroup(titlePadding.layoutGroupSettings);
		titlePadding.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// A minimum width of 211 holds the 200 maximum title and description width plus the 11
		// left padding.
		titlePadding.layoutElementSettings.minWidth = 211;
		titlePadding.layoutElementSettings.minHeight = 72;
		titlePadding.SetLayoutElement(titlePadding.layoutElementSettings);

		if(!title){
			title = manager.CreateGUIHierarchyLabel("title", titlePadding.rectTransform, "Related Label");
		}

		// Wraps relatedPageProjectData to supply the title label; the description label below
		// comes from the same kind of wrapper.
		guiHierarchyRelatedPageProjectData = new GUIHierarchyRelatedPageProjectData(relatedPageProjectData);

		title.label = guiHierarchyRelatedPageProjectData.label;
		title.SetMaxWidth(200f);

		if(descriptionPadding == null){
			// The description wrapper sits inside the title column, so the description stacks
			// under the title.
			descriptionPadding = manager.CreateGUIHierarchyElement("descriptionPadding", titlePadding.transform);
		}
		descriptionPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		descriptionPadding.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 0);
		descriptionPadding.layoutGroupSettings.paddingMirror = true;
		descriptionPadding.SetHorizontalLayoutGroup(descriptionPadding.layoutGroupSettings);

		if(!description){
			description = manager.CreateGUIHierarchyLabel("description", descriptionPadding.rectTransform, "Related Label Description");
		}
		layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		description.SetLayoutElement(layoutElementSettings);

		guiHierarchyRelatedPageProjectData = new GUIHierarchyRelatedPageProjectData(relatedPageProjectData);

		description.label = guiHierarchyRelatedPageProjectData.descriptionLabel;

		description.SetMaxWidth(200f);

		GUIHierarchyElementRectTransformOrder order = new GUIHierarchyElementRectTransformOrder();
		// The thumbnail is ordered before the title column, which puts it on the leading side of
		// the horizontal row.
		order.elements = order.elements.Concat(new GUIHierarchyElement[]{ projectThumbnailBackground }).ToArray();
		order.elements = order.elements.Concat(new GUIHierarchyElement[]{ titlePadding }).ToArray();
		AddRectTransformOrder(order);

		if(endSeparatorWrapper == null){
			endSeparatorWrapper = manager.CreateGUIHierarchyElement("endSeparatorWrapper", titlePadding.transform);
		}
		endSeparatorWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		endSeparatorWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		endSeparatorWrapper.layoutGroupSettings.padding = new RectOffset(5, 0, 0, 0);
		endSeparatorWrapper.layoutGroupSettings.paddingMirror = true;
		endSeparatorWrapper.layoutGroupSettings.childAlignment = TextAnchor.LowerCenter;
		endSeparatorWrapper.layoutGroupSettings.childAlignmentMirror = true;
		endSeparatorWrapper.layoutGroupSettings.childForceExpandWidth = true;
		endSeparatorWrapper.SetHorizontalLayoutGroup(endSeparatorWrapper.layoutGroupSettings);
		endSeparatorWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// The separator wrapper ignores layout and is placed through its own rect transform data,
		// so it takes no slot in the title column's vertical stack.
		endSeparatorWrapper.layoutElementSettings.ignoreLayout = true;
		endSeparatorWrapper.SetLayoutElement(endSeparatorWrapper.layoutElementSettings);

		if(!endSeparator){
			endSeparator = manager.CreateGUIHierarchyImage("endSeparator", endSeparatorWrapper.rectTransform, "GUI Related Separator");
		}
		endSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// Starts 1 unit tall; OnSkinSizeChange replaces this value whenever the skin size is
		// applied.
		endSeparator.layoutElementSettings.preferredHeight = 1;
		endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);

		if(cornerIconWrapper == null){
			// The corner icon wrapper is a child of the thumbnail and ignores layout, so the 28x28
			// icon and its background sit on top of the image.
			cornerIconWrapper = manager.CreateGUIHierarchyElement("cornerIconWrapper", projectThumbnail.transform);
		}
		cornerIconWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		cornerIconWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		cornerIconWrapper.layoutElementSettings.ignoreLayout = true;
		cornerIconWrapper.SetLayoutElement(cornerIconWrapper.layoutElementSettings);

		if(cornerIconBackground == null){
			cornerIconBackground = manager.CreateGUIHierarchyImage("cornerIconBackground", cornerIconWrapper.transform, "GUI Related Type Background");
		}
		cornerIconBackground.CreateRectTransformData(TextAnchor.LowerLeft, TextAnchor.LowerLeft, new Vector2(28, 28));
		cornerIconBackground.UseRTLPivot(false);

		if(cornerIcon == null){
			// The sprite is picked from the related type only when the icon is created; a type
			// missing from GetSpriteNameByRelatedType passes an empty name.
			cornerIcon = manager.CreateGUIHierarchyImage("cornerIcon", cornerIconWrapper.transform, GetSpriteNameByRelatedType(relatedPageProjectData.relatedStruct.type));
		}
		cornerIcon.CreateRectTransformData(TextAnchor.LowerLeft, TextAnchor.LowerLeft, new Vector2(28, 28));
		cornerIcon.UseRTLPivot(false);

		// Applies kGlobals.skinSize here; Initialize applies manager.desiredSkinSize afterwards.
		OnSkinSizeChange(kGlobals.skinSize);
	}

	/// <summary>
	/// Maps the seven listed related types to sprite names; any other value returns an empty
	/// string.
	/// </summary>
	public virtual string GetSpriteNameByRelatedType(RelatedType relatedType){
		string spriteName = "";
		switch(relatedType){
			case RelatedType.Scene:
				spriteName = "GUI Related Type 3D";
			break;
			case RelatedType.Image:
				spriteName = "GUI Related Type Image";
			break;
			case RelatedType.Video:
				spriteName = "GUI Related Type Video";
			break;
			case RelatedType.Sound:
				spriteName = "GUI Related Type Sound";
			break;
			case RelatedType.Tool:
				spriteName = "GUI Related Type Tool";
			break;
			case RelatedType.Clip:
				spriteName = "GUI Related Type Clip";
			break;
			case RelatedType.Microcurriculum:
				spriteName = "GUI Related Type Microcurriculum";
			break;
		}

		return spriteName;
	}

	/// <summary>
	/// Sets the size of the image aspect ratio.
	/// </summary>
	/// <param name="aspectRatio">Aspect ratio.</param>
	public virtual void SetImageAspectRatio(float aspectRatio){
		// Stores the ratio so that later parameterless calls, from Update's flag and from
		// UpdateProjectImage, keep using it.
		imageAspectRatio = aspectRatio;

		SetImageAspectRatio();
	}

	/// <summary>
	/// Sets the size of the image aspect ratio.
	/// </summary>
	public virtual void SetImageAspectRatio(){
		// Height stays fixed at 70 and width is floor(70 × ratio); a ratio of 1.5 gives a 105x70
		// image inside a 107x72 background, and a ratio of 1 gives 70x70 inside 72x72.
		float height = 70f;
		float width = 70f;

		width = Mathf.Floor(height * imageAspectRatio);

		if(projectThumbnailBackground != null){
			projectThumbnailBackground.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			projectThumbnailBackground.layoutElementSettings.minWidth = width + 2f;
			projectThumbnailBackground.layoutElementSettings.minHeight = height + 2f;
			projectThumbnailBackground.layoutElementSettings.preferredWidth = width + 2f;
			projectThumbnailBackground.layoutElementSettings.preferredHeight = height + 2f;

			projectThumbnailBackground.SetLayoutElement(projectThumbnailBackground.layoutElementSettings);
		}

		if(projectThumbnail != null){
			projectThumbnail.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			projectThumbnail.layoutElementSettings.minWidth = width;
			projectThumbnail.layoutElementSettings.minHeight = height;
			projectThumbnail.layoutElementSettings.preferredWidth = width;
			projectThumbnail.layoutElementSettings.preferredHeight = height;

			projectThumbnail.SetLayoutElement(projectThumbnail.layoutElementSettings);
		}
	}

	/// <summary>
	/// Updates the sprite.
	/// </summary>
	public override void UpdateSprite(){
		base.UpdateSprite();
	}

	/// <summary>
	/// Hides the end separator.
	/// </summary>
	public virtual void HideEndSeparator(){
		// Only deactivates the separator; nothing in this class turns it back on.
		if(endSeparator){
			endSeparator.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the manager for this instance.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager){
		// Stores the manager before the parameterless overload runs the base setup, which may need
		// it.
		manager = _manager;

		SetManager();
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
		base.UpdateAutoLayout();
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

	/// <summary>
	/// Called when the input device's cursor enters this instances's boundries.
	/// </summary>
	/// <param name="eventData">Event data for the input device.</param>
	public override void OnPointerEnter(PointerEventData eventData){
		// Hover changes only for real pointer events; a null event is ignored.
		if(eventData != null){
			SetHoverState(true);
		}
	}

	/// <summary>
	/// Called when the input device's cursor exits this instances's boundries.
	/// </summary>
	/// <param name="eventData">Event data for the input device.</param>
	public override void OnPointerExit(PointerEventData eventData){
		if(eventData != null){
			SetHoverState(false);
		}
	}

	public override void OnSkinSizeChange(float skinSize){
		if(endSeparator != null){
			// The preferred height is floor(s)/s with forcePixelValue set; a skin size of 2 gives
			// 1, and 1.5 gives 1/1.5 ≈ 0.67.
			float flooredSkinSize = Mathf.Floor(skinSize);
			endSeparator.layoutElementSettings.preferredHeight = flooredSkinSize / skinSize;
			endSeparator.layoutElementSettings.forcePixelValue = true;
			endSeparator.SetLayoutElement(endSeparator.layoutElementSettings);
		}
	}
}
