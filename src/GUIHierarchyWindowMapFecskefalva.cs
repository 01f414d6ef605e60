/*
 * Shows a single texture in a right-aligned panel window sized by its content. Awake fixes the
 * window type and alignment, InitializeHierarchy creates the image element in the content wrapper,
 * and SetImage applies the texture at a fixed width with the height scaled to keep the aspect
 * ratio.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowMapFecskefalva : GUIHierarchyWindow {

	public Texture2D texture;

	public GUIHierarchyImage imageElement;
	/// <summary>
	/// Minimum display width in units; the height follows from the texture's proportions.
	/// </summary>
	public int imageWidth = 630;
	
	public override void Awake(){
		base.Awake();

		windowType = WindowType.Panel;
		widthReference = GUIHierarchyWindowSizeReference.Content;
		horizontalAlign = HorizontalAlign.Right;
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

		AddHierarchyElement( imageElement );
	}

	public override void InitializeCustomWindow(){
		base.InitializeCustomWindow();
	}

	/// <summary>
	/// Does nothing when no texture is set, so it can be called again after assigning one.
	/// </summary>
	public void SetImage(){
		if( texture ){
			// SetRawImage, hogy ne kelljen spritetal torodni
			imageElement.SetRawImage( texture );
			// The raw image uses the manager's shared image material.
			imageElement.rawImage.material = manager.imageMaterial;
			imageElement.DoUpdateSprite();

			// imageWidth beallitasa, amit kulso szintrol volna szep befolyasolni
			imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			imageElement.layoutElementSettings.minWidth = imageWidth; 
			// Adding 0.0f makes the division floating point: a 1260 by 900 texture at width 630
			// gets 630 * 900 / 1260 = 450.
			imageElement.layoutElementSettings.minHeight = imageElement.layoutElementSettings.minWidth * (texture.height+0.0f) / texture.width;
			imageElement.SetLayoutElement( imageElement.layoutElementSettings );
		}
	}

	public override void InitializeHierarchy(){
		base.InitializeHierarchy();

		// A fresh image element is made on every hierarchy initialization and filled straight
		// away.
		imageElement = manager.CreateGUIHierarchyImage( "imageElement" , contentWrapper.rectTransform , "EMPTY" );
		SetImage();
	}

	/*
		UPDATE
	*/
	public override void UpdateSprite(){
		base.UpdateSprite();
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
