/*
 * A toggle button placed at a screen corner or centre. It is drawn with OnGUI, or, when OnGUI is
 * not in use, through a GUI hierarchy button created once the layout is ready. Any change to
 * state, whether from a click, DoClick or SetState, is caught by comparing it with lastState in
 * Update or OnGUI. Each change is reported once as the OnCornerButtonClick custom event with this
 * button, id and state. On a skin change, sizes and offsets are rescaled from the values captured
 * in Awake.
 */
using System;
using UnityEngine;

[Serializable]
public class CornerButton : MonoBehaviour {
	public static string version = "1.0.6";
	// #PRAGMA FIELDS BEGIN
	[HideInInspector]
	public string additionalProperties;
	public string id = "";
	public int width = 56;
	public int height = 56;
	public int horizontalOffset = 21;
	public int verticalOffset = 21;
	public HorizontalCornerButtonAlign horizontalAlign;
	public VerticalCornerButtonAlign verticalAlign;
	public Texture2D textureEnabled;
	public Texture2D textureDisabled;
	public Texture2D textureEnabledScalable;
	public Texture2D textureDisabledScalable;
	public bool background = true;
	/// <summary>
	/// When false, a button that is on cannot be turned off by clicking.
	/// </summary>
	public bool deselectable = true;
	public bool state = false;
	/// <summary>
	/// While true, clicks never change state.
	/// </summary>
	public bool disabled = false;
	public bool visible = true;
	// #PRAGMA FIELDS END	
	int lastScreenWidth;
	int lastScreenHeight;
	int lastButtonWidth;
	int lastButtonHeight;
	/// <summary>
	/// The designed sizes captured in Awake, so repeated skin changes scale from them instead of
	/// compounding.
	/// </summary>
	int origButtonWidth;
	int origButtonHeight;
	int origHorizontalOffset;
	int origVerticalOffset;
	int buttonX;
	int buttonY;
	bool lastState;
	/// <summary>
	/// Chosen by SkinSizeMultiply; KeepRatio does nothing while it is unset.
	/// </summary>
	Texture2D textureOn;
	Texture2D textureOff;

    // hierarchy manager components
    private GUIHierarchyManager manager;
    private GUIHierarchyLayoutDefault layoutDefault;

	public virtual void Awake () {
		if (k.events) {
			k.events.AddToReceivers(gameObject, MessageSendingMethod.Broadcast, false);
		}
		origButtonWidth = width;
		origButtonHeight = height;
		origHorizontalOffset = horizontalOffset;
		origVerticalOffset = verticalOffset;
		// Synchronising here keeps the starting state from raising a click event.
		lastState = state;
	}

    private GUIHierarchyCornerButton guiHierarchyCornerButton;
    /// <summary>
    /// Needs manager and layoutDefault set; Update calls it only after both were found and
    /// virtualScreenBase exists.
    /// </summary>
    public virtual void CreateGUIHierarchyCornerButton() {
        RectTransform buttonObject = manager.CreateUIElement("cornerButton_" + id, layoutDefault.GetSideBarCanvas().virtualScreenBase.rectTransform, null);
        guiHierarchyCornerButton = buttonObject.gameObject.AddComponent<GUIHierarchyCornerButton>();
        guiHierarchyCornerButton.SetManager(manager);
        guiHierarchyCornerButton.SetLayoutDefault(layoutDefault);
        guiHierarchyCornerButton.cornerButton = this;
    }

    public virtual void SetVisible (object[] _params) {
		// Only the first element of _params is read and converted to bool.
		visible = Convert.ToBoolean(_params[0]);
	}
	public virtual bool GetVisible () {
		return visible;
	}

	public virtual void SetState (object[] _params) {
		state = Convert.ToBoolean(_params[0]);
	}
	public virtual bool GetState () {
		return state;
	}

	// updates desired button width/ height to keep texture ratio
	void KeepRatio (GUIStyle buttonStyle) {
		if (buttonStyle != null && buttonStyle.normal.background && textureOn) {
			Texture2D texture = buttonStyle.normal.background;
			// width from height at first
			if(height != lastButtonHeight) {
				// Whichever of height or width changed since the last call drives the other,
				// height first. With a 100x50 background and height 56, width becomes 112; integer
				// division truncates the result.
				width = height * texture.width / texture.height;
				lastButtonHeight = height;
			}else if(width != lastButtonWidth) {
				height = width * texture.height / texture.width;
				lastButtonWidth = width;
			}
			// keep borders
			if(texture.height < texture.width) {
				height = Mathf.Clamp(height, 0, textureOn.height);
				width = Mathf.Clamp(width, 0, height * texture.width / texture.height);
			}else {
				width = Mathf.Clamp(width, 0, textureOn.width);
				height = Mathf.Clamp(height, 0, width * texture.height / texture.width);
			}
		}
	}
	// updates sizes etc.
	void SkinSizeMultiply () {
		// Scaling floors each value: with a skin size of 1.5, a width of 56 becomes 84 and an
		// offset of 21 becomes 31.
		width = Mathf.FloorToInt(origButtonWidth * kGlobals.skinSize);
		height = Mathf.FloorToInt(origButtonHeight * kGlobals.skinSize);
		verticalOffset = Mathf.FloorToInt(origVerticalOffset * kGlobals.skinSize);
		horizontalOffset = Mathf.FloorToInt(origHorizontalOffset * kGlobals.skinSize);
		textureOn = textureEnabled;
		textureOff = textureDisabled;
		// replace textures with double size ones
		if (kGlobals.skinSize > 1.0f && textureEnabledScalable && textureDisabledScalable) {
			textureOn = textureEnabledScalable;
			textureOff = textureDisabledScalable;
		}
	}

    private Rect tempRect = new Rect();
	public virtual void Update () {
        // update guiTexture
	    if (GetComponent<GUITexture>()) {
            // When the GUITexture exists, its inset follows the current offsets and size each
            // frame; otherwise one is added and the local scale is zeroed on x and y.
            tempRect = GetComponent<GUITexture>().pixelInset;
            tempRect.x = horizontalOffset;
            tempRect.y = kScreen.rect.top + (kScreen.rect.bottom - kScreen.rect.top - verticalOffset) - height;
            tempRect.width = width;
            tempRect.height = height;
            GetComponent<GUITexture>().pixelInset = tempRect;
		}else {
			transform.localScale = new Vector3(0, 0, 1);
			gameObject.AddComponent<GUITexture>();
		}

	    if (
	        !k.service.UsingOnGUI() &&
            guiHierarchyCornerButton == null
	    ) {
	        // The components are looked up on one frame, and the button is created on a later
	        // frame once the layout's virtual screen exists; a non-null button stops any repeat.
	        if (manager == null || layoutDefault == null) {
	            manager = FindObjectOfType<GUIHierarchyManager>();
                layoutDefault = FindObjectOfType<GUIHierarchyLayoutDefault>();
	        }else {
	            if (layoutDefault.virtualScreenBase != null) {
                    CreateGUIHierarchyCornerButton();
	            }
	        }
	    }

	    
		// handle event
		if (lastState != state) {
			// Updated before raising the event, so each change fires once, whichever of Update or
			// OnGUI sees it first.
			lastState = state;
			// event
			k.events.DoCustomEvent("OnCornerButtonClick", new object[] {this, id, state, null});
		}
	}

	/// <summary>
	/// Uses the same rule as the GUI button: an on button turns off only if deselectable, and a
	/// disabled button never toggles.
	/// </summary>
	public virtual void DoClick () {
		// deselect
		if (state == false || deselectable == true) {
			if (disabled == false) {
				state = !state;
			}
		}
	}

	public virtual void OnGUI () {
		// update asset
		if (visible == true && kGlobals.sceneStarted && k.service.UsingOnGUI()) {
			GUI.skin = kService.skinManager.GetCurrentGUISkin();
			// Writes the clamped offsets back into the fields, keeping the button inside the
			// screen.
			horizontalOffset = Mathf.Clamp(horizontalOffset, 0, kScreen.rect.width - width);
			verticalOffset = Mathf.Clamp(verticalOffset, 0, kScreen.rect.height - height);
			switch (horizontalAlign) {
				case HorizontalCornerButtonAlign.Left:
					buttonX = kScreen.rect.left + horizontalOffset;
					break;
				case HorizontalCornerButtonAlign.Center:
					buttonX = Mathf.FloorToInt(kScreen.rect.left + kScreen.rect.width * 0.5f - width * 0.5f);
					break;
				case HorizontalCornerButtonAlign.Right:
					// Right alignment measures from the right edge: with a screen width of 800, a
					// left of 0, an offset of 21 and a width of 56, x is 723.
					buttonX = kScreen.rect.left + kScreen.rect.width- (horizontalOffset + width);
					break;
			}
			switch (verticalAlign) {
				case VerticalCornerButtonAlign.Top:
					buttonY = kScreen.rect.top + verticalOffset;
					break;
				case VerticalCornerButtonAlign.Center:
					buttonY = Mathf.FloorToInt(kScreen.rect.top + kScreen.rect.height * 0.5f - height * 0.5f);
					break;
				case VerticalCornerButtonAlign.Bottom:
					buttonY = kScreen.rect.top + kScreen.rect.height - (verticalOffset + height);
					break;
			}
			
			// style
			GUIStyle buttonStyle = new GUIStyle();
			Rect frameRect = new Rect(buttonX, buttonY, width, height);
			// Without a background, the button uses an empty style, so only its texture shows.
			if (background) {
				buttonStyle = GUI.skin.GetStyle("Corner Button");
			}
			// ratio
			KeepRatio(buttonStyle);
			// draw
			GUI.BeginGroup(frameRect);
			// The texture follows state, so the on texture is shown while the button is toggled
			// on.
			if (GUI.Button (new Rect (0 , 0, width, height), state ?  textureOn : textureOff, buttonStyle)) {
				if (state == false || deselectable == true) {
					if (disabled == false) {
						state = !state;
					}
				}
			}
			GUI.EndGroup ();
		}
		// handle event
		if (lastState != state) {
			lastState = state;
			// event
			k.events.DoCustomEvent("OnCornerButtonClick", new object[] {this, id, state, null});
		}
	}

	/// <summary>
	/// Rescales only in OnGUI mode, because the sizes are used only by the OnGUI drawing path.
	/// </summary>
	public virtual void OnSkinChanged () {
		if (k.service.UsingOnGUI()) {
			SkinSizeMultiply ();
		}
	}

}
