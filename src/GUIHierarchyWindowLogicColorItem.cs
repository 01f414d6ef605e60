/*
 * Shows one entry of a group: a Button item is a labelled button, and an Image item shows the
 * texture the window gets from its WindowLogicColor. Each frame Update sets button visibility from
 * itemData.state, refreshes the image when the LogicColor seen colour changes or updateImage is
 * set, and keeps the label equal to itemData.label. A click on its own button refreshes the image
 * and forwards the group and item data to the window's ButtonClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowLogicColorItem : GUIHierarchyElement {

	// nem kell buttongroup, mert csinalok nekik kozos mindetvilasztos esemenykezelest

	// button itemData.label alapjan
	public GUIHierarchyButton itemButton;

	// kep
	public GUIHierarchyImage itemImage;
	/// <summary>
	/// Texture and sprite from the most recent image refresh.
	/// </summary>
	public Texture2D itemTexture;
	public Sprite itemSprite;

	/// <summary>
	/// Last seen colour applied; a differing seen colour triggers a refresh.
	/// </summary>
	public Color itemColor;

	// az adat maga
	public WindowLogicColorGroupData groupData;
	public WindowLogicColorItemData itemData;

	/// <summary>
	/// One-shot request: Update refreshes the image once and clears it.
	/// </summary>
	public bool updateImage = false;

	// a panel, aminek a child-je, hogy el lehessen neki kuldeni a layout es minden egyebet
	public GUIHierarchyWindowContent hierarchWindowContent;
	public GUIHierarchyWindowLogicColor guiHierarchyWindowLogicColor;

	/// <summary>
	/// Found lazily by Image items; the search repeats each frame while no LogicColor exists.
	/// </summary>
	public LogicColor logic;

	
	
	public override void Awake(){
		base.Awake();
	}
	
	public override void Start(){
		base.Start();
	}

	public override void Update(){
		base.Update();

		if( itemButton != null ){
			if( itemData != null ){
				// Full visibility when state is true, half (0.5) when false.
				itemButton.visibility = (itemData.state ? 1 : 0.5f);
			}
		}
		
		if( itemData.type == WindowLogicColorItemType.Image ){
			if( logic == null ){
				logic = Object.FindObjectOfType<LogicColor>();
			}
			if(	logic != null ){
				if( itemColor != logic.GetSeenColor() ){
					// The image is refreshed before the new colour is stored, so it happens once
					// per colour change.
					UpdateImage();
					itemColor = logic.GetSeenColor();
				}
			}
		}
		if( updateImage ){
			UpdateImage();
			updateImage = false;
		}
		
		// textLabel updatom, hogy episen mar mi van az itemData-ban
		if(  itemData != null && 
			itemButton != null && 
			itemButton.label != null && 
			itemButton.label.label != null && 
			itemData.label != itemButton.label.label.GetText() ){
			
			itemButton.label.label.SetText( itemData.label );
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

		AddHierarchyElement( itemButton );
		AddHierarchyElement( itemImage );
	}

	public override void InitializeHierarchy(){
		base.InitializeHierarchy();

		// Image items get 10 units of top padding (RectOffset left, right, top, bottom = 0, 0, 10,
		// 0); others use default settings.
		if( itemData.type == WindowLogicColorItemType.Image ){
			layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			layoutGroupSettings.padding = new RectOffset( 0 , 0, 10 , 0 );
			layoutGroupSettings.paddingMirror = true;
			SetVerticalLayoutGroup( layoutGroupSettings );
		}
		else{
			layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			SetVerticalLayoutGroup( layoutGroupSettings );
		}
		
		// Only Button items get a button; its label starts as itemData.label and is kept in sync
		// by Update.
		if( itemData.type == WindowLogicColorItemType.Button ){
			itemButton = manager.CreateGUIHierarchyButton( "itemButton" , rectTransform , "" , "" );
			itemButton.SetClickCallbackObject( gameObject );
			
			itemButton.label = manager.CreateGUIHierarchyLabel( "textLabel_"+itemData.label , itemButton.rectTransform , "label" );
			itemButton.label.fontData.alignment = TextAnchor.MiddleCenter;
			itemButton.label.SetOriginalFontData();
			itemButton.label.UseCustomFontData();
			itemButton.label.label.SetText( itemData.label );

			itemButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			itemButton.layoutGroupSettings.padding = new RectOffset( 10 , 10 , 5 , 5 );
			itemButton.layoutGroupSettings.paddingMirror = true;
			itemButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
			itemButton.layoutGroupSettings.childAlignmentMirror = true;
			itemButton.layoutGroupSettings.childForceExpandWidth = true;
			itemButton.SetHorizontalLayoutGroup( itemButton.layoutGroupSettings );
		}

		if( itemData.type == WindowLogicColorItemType.Image ){
			itemImage = manager.CreateGUIHierarchyImage( "itemImage" , rectTransform , "GUI Window Button Highlight" );
			
			itemImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			// The image keeps at least 100 by 65 units.
			itemImage.layoutElementSettings.minWidth = 100; 
			itemImage.layoutElementSettings.minHeight = 65;
			itemImage.SetLayoutElement( itemImage.layoutElementSettings );

			// Needs the window reference, so SetGUIHierarchyWindowLogicColor must have run before
			// this; without a texture the image stays unset.
			itemTexture = guiHierarchyWindowLogicColor.GetImageTexture();
			if( itemTexture != null ){
				manager.SetupImage( itemImage, itemTexture );
			}
		}
	}

	public virtual void UpdateImage(){
		itemTexture = guiHierarchyWindowLogicColor.GetImageTexture();
		// Button items have no itemImage, so for them this does nothing.
		if( itemTexture != null && itemImage != null ){
			manager.SetupImage( itemImage, itemTexture );
			itemSprite = itemImage.image.sprite;
		}
	}

	/*
		DATA
	*/
	public virtual void SetData( WindowLogicColorGroupData _groupData ){
		groupData = _groupData;
	}

	public virtual void SetData( WindowLogicColorItemData _itemData ){
		itemData = _itemData;
	}

	public virtual void SetGUIHierarchyWindowLogicColor( GUIHierarchyWindowLogicColor _guiHierarchyWindowLogicColor ){
		guiHierarchyWindowLogicColor = _guiHierarchyWindowLogicColor;
	}

	public virtual void OnButtonClick( System.Object[] _params ){
		// The first parameter is cast to PointerEventData and the second to the clicked button;
		// clicks from other buttons are ignored.
		PointerEventData _eventData = (PointerEventData) _params[0];
		GUIHierarchyButton _element = (GUIHierarchyButton) _params[1];

		if( itemButton == _element ){
			// The image is refreshed before the click is forwarded.
			UpdateImage();

			guiHierarchyWindowLogicColor.ButtonClick( groupData, itemData );
		}
	}

	public virtual void SetWindowContent( GUIHierarchyWindowContent _hierarchWindowContent ){
		hierarchWindowContent = _hierarchWindowContent;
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

}
