/*
 * Adds a row of language flag buttons to the default layout's tool bar and keeps their state in
 * step with an AlternativeLanguageGUI on the same GameObject. Update drives a staged setup: it
 * looks up the layout and hierarchy manager, takes the tool bar's icon wrapper, builds the buttons
 * once, swaps in per-language icon images once, and from then on copies each language's enabled
 * flag to its button every frame. Buttons are created in languageIconData order, so a button's
 * position in the buttons array is the language index handed back on click.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIHierarchyAlternativeLanguageGUI : GUIHierarchyElement {
	public GUIHierarchyButton[] buttons = new GUIHierarchyButton[0];
	public GUIHierarchyElement flagPivot;
	public GUIHierarchyElement flagWrapper;

	public GUIHierarchyElement toolBarRight;
	public GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;
	public GUIHierarchyManager manager;

	/// <summary>
	/// These two flags keep the one-time steps in Update from repeating.
	/// </summary>
	public bool buttonsCreated = false;
	public bool iconsUpdated = false;

	private AlternativeLanguageGUI alternativeLanguageGUI;

	private void Start () {
		alternativeLanguageGUI = gameObject.GetComponent<AlternativeLanguageGUI>();
	}

	/// <summary>
	/// Nothing happens until the AlternativeLanguageGUI fetched in Start exists, and each later
	/// stage waits for the one before it, so a missing layout or tool bar only postpones setup to a
	/// later frame.
	/// </summary>
	private void Update(){
		if( alternativeLanguageGUI != null ){
			if( guiHierarchyLayoutDefault == null ){
				guiHierarchyLayoutDefault = GameObject.FindObjectOfType<GUIHierarchyLayoutDefault>();
			}
			if( manager == null ){
				manager = GameObject.FindObjectOfType<GUIHierarchyManager>();
			}
			if( guiHierarchyLayoutDefault != null && guiHierarchyLayoutDefault.toolBar != null ){
				if( toolBarRight == null ){
					toolBarRight = guiHierarchyLayoutDefault.toolBar.toolIconsWrapper;
				}
				if( toolBarRight != null ){
					if( buttonsCreated == false ){
						CreateButtons();
						buttonsCreated = true;
					}
					if( buttonsCreated == true ){
						if( iconsUpdated == false ){
							UpdateIcons();
							iconsUpdated = true;
						}
						if( iconsUpdated == true ){
							UpdateIconStates();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs every frame after setup and reads buttons by language index, relying on CreateButtons
	/// having added one button per languageIconData entry in the same order.
	/// </summary>
	private void UpdateIconStates(){
		int i = 0;
		for( i = 0; i < alternativeLanguageGUI.languageIconData.Length; i++ ){
			buttons[ i ].SetActiveState( alternativeLanguageGUI.languageIconData[ i ].enabled );
		}
	}

	private void UpdateIcons(){
		int i = 0;
		for( i = 0; i < alternativeLanguageGUI.languageIconData.Length; i++ ){
			SetIcon( buttons[ i ], alternativeLanguageGUI.languageIconData[ i ].icon, alternativeLanguageGUI.languageIconData[ i ].iconEnabled );
		}
	}

	/// <summary>
	/// Shows the plain icon on the button at once, then gives the button its own image data on a
	/// new child object: normal and hover-normal states use icon, active and hover-active use
	/// iconEnabled, for both left-to-right and right-to-left. Each state gets its own CreateSprite
	/// call. The new object's id is written to button.icon.id and the object becomes
	/// button.icon.imageData. Buttons whose icon or icon image data is unset are left untouched.
	/// </summary>
	private void SetIcon( GUIHierarchyButton button, Texture2D icon, Texture2D iconEnabled ){
		if( button.icon != null && button.icon != null && button.icon.imageData != null ){
			button.icon.image.sprite = manager.CreateSprite( icon );
			GUIHierarchyImageData newImageData = new GameObject( "Icon flag_" + button.name + "_modified" ).AddComponent<GUIHierarchyImageData>();
			newImageData.transform.SetParent( button.transform );
			newImageData.ltr = new GUIHierarchyImageDataStruct();
			newImageData.ltr.normal = new GUIHierarchyImageSpriteStruct();
			newImageData.ltr.active = new GUIHierarchyImageSpriteStruct();
			newImageData.ltr.hoverNormal = new GUIHierarchyImageSpriteStruct();
			newImageData.ltr.hoverActive = new GUIHierarchyImageSpriteStruct();
			newImageData.rtl = new GUIHierarchyImageDataStruct();
			newImageData.rtl.normal = new GUIHierarchyImageSpriteStruct();
			newImageData.rtl.active = new GUIHierarchyImageSpriteStruct();
			newImageData.rtl.hoverNormal = new GUIHierarchyImageSpriteStruct();
			newImageData.rtl.hoverActive = new GUIHierarchyImageSpriteStruct();
			newImageData.ltr.normal.sprite = manager.CreateSprite( icon );
			newImageData.ltr.normal.texture = icon;
			newImageData.ltr.active.sprite = manager.CreateSprite( iconEnabled );
			newImageData.ltr.active.texture = iconEnabled;
			newImageData.ltr.hoverNormal.sprite = manager.CreateSprite( icon );
			newImageData.ltr.hoverNormal.texture = icon;
			newImageData.ltr.hoverActive.sprite = manager.CreateSprite( iconEnabled );
			newImageData.ltr.hoverActive.texture = iconEnabled;
			newImageData.rtl.normal.sprite = manager.CreateSprite( icon );
			newImageData.rtl.normal.texture = icon;
			newImageData.rtl.active.sprite = manager.CreateSprite( iconEnabled );
			newImageData.rtl.active.texture = iconEnabled;
			newImageData.rtl.hoverNormal.sprite = manager.CreateSprite( icon );
			newImageData.rtl.hoverNormal.texture = icon;
			newImageData.rtl.hoverActive.sprite = manager.CreateSprite( iconEnabled );
			newImageData.rtl.hoverActive.texture = iconEnabled;
			newImageData.id = "Icon flag_" + button.name + "_modified";
			button.icon.id = newImageData.id;
			button.icon.imageData = newImageData;
		}
	}

	/// <summary>
	/// The pivot ignores the tool bar's layout so it can be anchored on its own, middle-left with
	/// zero offset; the wrapper inside it is anchored middle-right, lays its children out
	/// horizontally with 8 units of bottom padding, and its content size fitter sizes it to its
	/// preferred width and height, so the row grows with the number of flags. Existing pivot or
	/// wrapper references are reused, but their settings are applied again.
	/// </summary>
	private void CreateButtons(){
		int i = 0;

		if( flagPivot == null ){
			flagPivot = manager.CreateGUIHierarchyElement( "flagPivot", toolBarRight.transform );
		}
		flagPivot.CreateRectTransformData( TextAnchor.MiddleLeft, Vector2.zero );
		flagPivot.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		flagPivot.layoutElementSettings.ignoreLayout = true;
		flagPivot.SetLayoutElement( flagPivot.layoutElementSettings );
		if( flagWrapper == null ){
			flagWrapper = manager.CreateGUIHierarchyElement( "flagWrapper", flagPivot.transform );
		}
		flagWrapper.CreateRectTransformData( TextAnchor.MiddleRight, Vector2.zero );
		flagWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		flagWrapper.layoutGroupSettings.padding = new RectOffset( 0, 0, 0, 8 );
		flagWrapper.layoutGroupSettings.paddingMirror = true;
		flagWrapper.layoutGroupSettings.childForceExpandHeight = true;
		flagWrapper.SetHorizontalLayoutGroup( flagWrapper.layoutGroupSettings );
		flagWrapper.contentSizeFitter = flagWrapper.gameObject.AddComponent<ContentSizeFitter>();
		flagWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		flagWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

		if( alternativeLanguageGUI != null ){
			for( i = 0; i < alternativeLanguageGUI.languageIconData.Length; i++ ){
				buttons = buttons.Concat( new GUIHierarchyButton[]{ CreateButton( alternativeLanguageGUI.languageIconData[ i ].id, flagWrapper.transform ) } ).ToArray();
			}
		}
	}
	
	/// <summary>
	/// Returns null when no manager is set. Otherwise builds a button with no label and the image
	/// id "Icon flag_" plus name, pads its icon 3 units left and 4 right, fixes the icon at 25 by
	/// 25 through both minimum and preferred size, centres it, and makes this GameObject the click
	/// callback target.
	/// </summary>
	virtual public GUIHierarchyButton CreateButton( string name, Transform parent ){
		if( manager ){			
			GUIHierarchyButton button = manager.CreateUIElement( name, parent, null ).gameObject.AddComponent<GUIHierarchyButton>();
			button = manager.SetupGUIHierarchyButton( button, "", "Icon flag_" + name );
			button.SetManager( manager );

			GUIHierarchyElementLayoutGroupSettings iconPadgingSettings = new GUIHierarchyElementLayoutGroupSettings();
			iconPadgingSettings.padding = new RectOffset( 3, 4, 0, 0 );
			iconPadgingSettings.paddingMirror = true;
			button.iconPadding.SetHorizontalLayoutGroup( iconPadgingSettings );

			button.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			button.icon.layoutElementSettings.minWidth = 25.0f;
			button.icon.layoutElementSettings.minHeight = 25.0f;
			button.icon.layoutElementSettings.preferredWidth = 25.0f;
			button.icon.layoutElementSettings.preferredHeight = 25.0f;
			button.icon.SetLayoutElement( button.icon.layoutElementSettings );

			GUIHierarchyElementRectTransformOrder rectTransformOrderSettings = new GUIHierarchyElementRectTransformOrder();
			rectTransformOrderSettings.elements = new GUIHierarchyElement[0];
			rectTransformOrderSettings.elements = rectTransformOrderSettings.elements.Concat( new GUIHierarchyElement[]{ button.icon } ).ToArray();
			button.AddRectTransformOrder( rectTransformOrderSettings );

			GUIHierarchyElementLayoutGroupSettings buttonSettings = new GUIHierarchyElementLayoutGroupSettings();
			buttonSettings.padding = new RectOffset( 0, 0, 0, 0 );
			buttonSettings.childAlignment = TextAnchor.MiddleCenter;
			button.SetHorizontalLayoutGroup( buttonSettings );

			button.SetClickCallbackObject( gameObject );

			return button;
		}
		return null;
	}

	/// <summary>
	/// Expects the pointer event at index 0 and the clicked button at index 1; the matching
	/// position in buttons is passed to SetLanguage, and a button not in the array changes nothing.
	/// </summary>
	virtual public void OnButtonClick( object[] _params ){
		int i = 0;
		PointerEventData eventData = ( PointerEventData )_params[ 0 ];
		GUIHierarchyButton button = ( GUIHierarchyButton )_params[ 1 ];
		for( i = 0; i < buttons.Length; i++ ){
			if( button == buttons[ i ] ){
				alternativeLanguageGUI.SetLanguage( i );
				break;
			}
		}
	}
}
