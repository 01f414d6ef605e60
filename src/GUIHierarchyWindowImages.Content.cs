/*
 * Shows one image inside an images window and works out a size for it that fits the screen. Each
 * frame, Update first recomputes the target width and height from the texture, the parent window's
 * scale and outer sizes, and the screen. It then loads the texture into the image element, but
 * only while no sprite is assigned. RefreshImage clears the sprite so the next load runs again.
 * Sizing does nothing until the parent window has been passed in through
 * SetGUIHierarchyWindowImages.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;

[System.Serializable]
public class GUIHierarchyWindowImagesContent: GUIHierarchyWindowContent{
	/// <summary>
	/// Supplies the texture; both sizing and loading skip while contentData.image is null.
	/// </summary>
	public WindowImageStruct contentData;
	public GUIHierarchyElement layoutContainer;
    public GUIHierarchyImage image;
    /// <summary>
    /// Width over height of the texture, set each time the texture is loaded.
    /// </summary>
    public float imageAspectRatio;
	protected int headerHeight;
	protected GUIHierarchyElementLayoutGroupSettings headerLayoutGroupSettings;
	protected string headerImageId = "";
	/// <summary>
	/// Screen size in skin units: screen pixels divided by kGlobals.skinSize.
	/// </summary>
	protected Vector2 virtualRectSize = Vector2.zero;
    protected Sprite tempSprite;
	protected GUIHierarchyWindowImages guiHierarchyWindowImages;
	protected float contentOuterWidth;
	protected float contentOuterHeight;
    protected float imageWidth;
    protected float imageHeight;
    protected float lastImageWidth;
    protected float lastImageHeight;
	protected float imageSizeRatio;

    public override void Awake(){
		base.Awake();
	}	

	public override void Start(){
		base.Start();
	}
	
	public override void Update(){

		base.Update();

        UpdateImageSize();
		UpdateImage();

	}
	
	/// <summary>
	/// Stores its result in imageWidth and imageHeight without applying it here. It starts from the
	/// texture's own size and multiplies by imageScale when that is positive. It then shrinks to
	/// the screen height and afterwards to the screen width, keeping the aspect ratio each time.
	/// Example: an 800x400 texture (ratio 2) with no scale on a 600x500 virtual screen and outer
	/// sizes of 40 keeps height 400. Width 800 then exceeds 600, so width becomes 560 and height
	/// 280.
	/// </summary>
	public virtual void UpdateImageSize(){

        if(guiHierarchyWindowImages != null && contentData.image != null){

			contentOuterWidth = guiHierarchyWindowImages.GetContentOuterWidth();
			contentOuterHeight = guiHierarchyWindowImages.GetContentOuterHeight();
			// Adding 0.0f makes the division floating point; integer division would turn 800/300
			// into 2.
			imageSizeRatio = (contentData.image.width + 0.0f) / (contentData.image.height + 0.0f);
			virtualRectSize = new Vector2(
				(kScreen.rect.width + 0.0f) / kGlobals.skinSize,
                (kScreen.rect.height + 0.0f) / kGlobals.skinSize
            );


            imageWidth = contentData.image.width;
            imageHeight = contentData.image.height;

			if(guiHierarchyWindowImages.windowImages.imageScale > 0.0f){
				imageWidth = imageWidth * guiHierarchyWindowImages.windowImages.imageScale;
				imageHeight = imageHeight * guiHierarchyWindowImages.windowImages.imageScale;
			}

			// The test uses the full virtual height, but the new height subtracts the window's
			// outer height, so the fitted image leaves room for the window around it.
			if(virtualRectSize.y < imageHeight ){
				imageHeight = virtualRectSize.y-contentOuterHeight;
				imageWidth = imageHeight * imageSizeRatio;
			}
			
            // Runs after the height fit and can only shrink the size further, so a wide image that
            // already fits vertically is still clamped to the screen width.
            if(virtualRectSize.x < imageWidth){
				imageWidth = virtualRectSize.x-contentOuterWidth;
                imageHeight = imageWidth / imageSizeRatio;
			}

        }

    }

    /// <summary>
    /// Clearing the sprite is what lets UpdateImage reload, since UpdateImage does nothing while a
    /// sprite is set.
    /// </summary>
    public virtual void RefreshImage(){
		if(image != null && image.image != null){
			image.image.sprite = null;
		}

		UpdateImage();
	}

    public virtual void UpdateImage(){

        // The null-sprite test makes this a one-time load: Update calls it every frame, but it
        // only works before the first load or after RefreshImage.
        if(image != null && image.image != null && image.image.sprite == null && contentData.image != null){
            
            // A RenderTexture is shown as a raw image with the manager's image material; any other
            // texture goes through manager.SetupImage as a Texture2D.
            if(contentData.image.GetType() != typeof(RenderTexture)){
                manager.SetupImage(image, (Texture2D)contentData.image);
            }else{
                image.SetRawImage(contentData.image);
                image.rawImage.material = manager.imageMaterial;
            }

            image.DoUpdateSprite();

            imageAspectRatio = (contentData.image.width + 0.0f) / (contentData.image.height + 0.0f);

        }	

    }
	
	/// <summary>
	/// True only until initialized is set, so ReadyToInitialize stops passing after the first
	/// initialization.
	/// </summary>
	public override bool InitializationRequirementsMet(){
		return !initialized;
	}

	public override bool ReadyToInitialize(){
		return InitializationAllowed() && InitializationRequirementsMet();
	}

    /// <summary>
    /// Registers the image as a hierarchy element and as a graphic of this content after the base
    /// initialization.
    /// </summary>
    public override void Initialize(){
        
        base.Initialize();
		
		AddHierarchyElement(image);
		AddHierarchyGraphic(image);
	}

	/// <summary>
	/// Lays children out horizontally and centered. It creates the image element only if none is
	/// assigned, then gives it a preferred size of 400x300.
	/// </summary>
	public override void InitializeHierarchy(){

		base.InitializeHierarchy();

		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		layoutGroupSettings.childAlignmentMirror = true;

		SetHorizontalLayoutGroup(layoutGroupSettings);

        if(image == null){
            image = manager.CreateGUIHierarchyImage("image", rectTransform, "");
        }

		image.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		image.layoutElementSettings.preferredWidth = 400;
		image.layoutElementSettings.preferredHeight = 300;
		image.SetLayoutElement(image.layoutElementSettings);

	}
	
	/// <summary>
	/// Stores the manager before the parameterless overload runs, so base.SetManager sees it.
	/// </summary>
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
