/*
 * Holds one submenu entry's identity, text labels, flags and left/right icon textures, each icon
 * in an enabled and a disabled variant. JsonToObject fills id, type, order and visibility from
 * JSON, then loads icons. Icon asset names are built from the skin prefix, or from a Resources
 * path in development skin mode, plus the id. When a specific texture is not found, the default
 * icon name is loaded instead. Setters that change what is drawn clear rect to NULLRECT, so any
 * cached layout has to be computed again.
 */
using System;
using UnityEngine;
using LitJson;

// ----------------------------------------------
// General information.
[System.Serializable]
public class SubmenuItemStruct{
	/// <summary>
	/// Besides identifying the item, id is part of every specific icon asset name, and for language
	/// items it carries the language code after "Languages_".
	/// </summary>
	[System.NonSerialized]
	public String id = "";
	
	[System.NonSerialized]
	public System.Object data;
	
	/// <summary>
	/// Text is set through SetText; the label keeps both the raw text and the possibly converted
	/// display text.
	/// </summary>
	public GUITextData label = new GUITextData();
	public GUITextData altLabel = new GUITextData();
	
	// ----------------------------------------------
	// Dynamic.
	// enabled: Determines if the user can interact with this item and
	// if it'll appear on the menu.
	[System.NonSerialized]
	public Boolean enabled = true;
	
	// visible: Determines if the item will be rendered on the screen.
	[System.NonSerialized]
	public Boolean visible;
	
	// state: The state value is interpreted by the submenu, for example for a checkbox submenu item,
	// the state controls if the checkbox will be rendered as checked or unchecked.
	[System.NonSerialized]
	public Boolean state = false;
	[System.NonSerialized]
	public Boolean iconLeftState = false;
	[System.NonSerialized]
	public Texture2D iconLeftDisabled;
	[System.NonSerialized]
	public Texture2D iconLeftEnabled;
	[System.NonSerialized]
	public Boolean iconRightState = false;
	[System.NonSerialized]
	public Texture2D iconRightDisabled;
	[System.NonSerialized]
	public Texture2D iconRightEnabled;
	
	/// <summary>
	/// Parsed by ItemTypeToEnum; DoubleIcon is the one type for which right icons are loaded and
	/// the left icon name gets a " Left" suffix.
	/// </summary>
	[System.NonSerialized]
	public SubmenuItemType type;
	
	/// <summary>
	/// NULLRECT marks "no cached layout"; SetRect stores a computed rect, and ResetRect clears it.
	/// </summary>
	[System.NonSerialized]
	public Rect rect = kConstants.NULLRECT;
	
	[System.NonSerialized]
	public PopupMenuItemStruct parent;
	
	[System.NonSerialized]
	public Int32 order = 0;
	
	/// <summary>
	/// Scratch value shared by SetText and SetAltText while turning raw text into display text.
	/// </summary>
	private String tempText;
	
	
	// ----------------------------------------------
	// Functions.
	
	public virtual void JsonToObject(String _id, JsonData jsonData){
		// A null jsonData leaves the item untouched.
		if(jsonData != null){
			// Any exception, such as a missing key, is logged as a missing-key error; fields
			// assigned before the failure keep their new values, and the rest keep their defaults.
			try{
				
				this.id = _id;
				
				this.type = ItemTypeToEnum(kJson.JsonToString(jsonData["type"]));
				this.order = kJson.JsonToInt(jsonData["order"]);
				this.visible = kJson.JsonToBoolean(jsonData["visible"]);
				
				// Must run after type is assigned, because the right icons and the " Left" name
				// suffix depend on it.
				LoadIcons();
				
				// minVersion is optional. For example, if the current version info compares below
				// "2.0", enabled becomes false, and SetVisible can then never make the item
				// visible.
				if(kJson.JsonContainsKey(jsonData, "minVersion")){
					var version = kJson.JsonToString(jsonData["minVersion"]);
					if(kService.self.GetVersionInfo().CompareTo(version) < 0){
						this.enabled = false;
					}
				}
				
			}catch(Exception e){
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE);
			}
		}
	}
	
	/// <summary>
	/// _state chooses the slot: true replaces the enabled texture, false replaces the disabled one.
	/// The cached rect is not cleared.
	/// </summary>
	public virtual void SetIconLeft(Texture2D texture, Boolean _state){
		if(_state){
			this.iconLeftEnabled = texture;
		}else{
			this.iconLeftDisabled = texture;
		}
	}
	
	public virtual void SetIconRight(Texture2D texture, Boolean _state){
		if(_state){
			this.iconRightEnabled = texture;
		}else{
			this.iconRightDisabled = texture;
		}
	}
	
	/// <summary>
	/// Replaces the icons with the skin's default icon whatever the id is. For an id like
	/// "Languages_xx" whose code "xx" has narration, only the left disabled name gains " Narrated",
	/// giving "...Icon Default Disabled Narrated".
	/// </summary>
	public virtual void SetDefaultIcons(){
		String assetName = "";
		SkinStruct skin = kSkinManager.skin;
		
		String decoration = "";
		
		// If it's a submenu for Selecting Languages, we need to check if
		// the Submenu item has narration
		if(this.id.IndexOf("Languages_") > -1){
			// Replace removes every occurrence of the prefix, not just the leading one.
			var code = this.id.Replace("Languages_", "");
			if(k.audioListener.HasNarration(code)){
				decoration = " Narrated";
			}
		}
		
		// Exceptions are swallowed, so icons assigned before a failure stay in place and the rest
		// keep their old textures.
		try{
			// Check Development Mode
			if(kService.skinManager.developmentSkin){
				assetName = "GUI Images/Submenu Icons/" + kService.skinManager.developmentSkinPrefix + "GUI Submenu Icon Default";
				
				this.iconLeftDisabled = Resources.Load(assetName + " Disabled" + decoration, typeof(Texture2D)) as Texture2D;
				this.iconLeftEnabled = Resources.Load(assetName + " Enabled", typeof(Texture2D)) as Texture2D;
				
				if(type == SubmenuItemType.DoubleIcon){
					this.iconRightDisabled = Resources.Load(assetName + " Disabled", typeof(Texture2D)) as Texture2D;
					this.iconRightEnabled = Resources.Load(assetName + " Enabled", typeof(Texture2D)) as Texture2D;
				}
				
			}else{
				
				assetName = skin.prefix + "GUI Submenu Icon Default";
				
				this.iconLeftDisabled = k.skinManager.LoadAsset(assetName + " Disabled" + decoration, typeof(Texture2D)) as Texture2D;
				this.iconLeftEnabled = k.skinManager.LoadAsset(assetName + " Enabled", typeof(Texture2D)) as Texture2D;
				
				if(type == SubmenuItemType.DoubleIcon){
					this.iconRightDisabled = k.skinManager.LoadAsset(assetName + " Disabled", typeof(Texture2D)) as Texture2D;
					this.iconRightEnabled = k.skinManager.LoadAsset(assetName + " Enabled", typeof(Texture2D)) as Texture2D;
				}
				
			}
		}catch(Exception e){
		}
	}
	
	/// <summary>
	/// Returns an empty string when there is no label.
	/// </summary>
	public virtual String GetText(){
		if(this.label != null){
			return this.label.GetText();
		}
		
		return "";
	}
	
	/// <summary>
	/// The raw text is stored unchanged. For a right-to-left language and non-empty text, the
	/// display text is converted using the "Submenu Item" style's fixed width. If the style lookup
	/// or the conversion throws, the unconverted text is displayed.
	/// </summary>
	public virtual void SetText(String _text){
		this.tempText = _text;
		this.label.SetRawText(this.tempText);
		
		// Check if this is a right to left language
		if(kService.data.IsRightToLeft() && !kUtils.StringEmpty(_text)){
			
			try{
				var skin = kService.skinManager.GetCurrentGUISkin();
				var style = skin.GetStyle("Submenu Item");
				this.tempText = kConverter.TextToRTL(_text, style.fixedWidth, style, this);
			}catch(Exception e){
			}
			
		}
		
		this.label.SetText(this.tempText);
		this.ResetRect();
	}
	
	public virtual String GetAltText(){
		if(this.altLabel != null){
			return this.altLabel.GetText();
		}
		
		return "";
	}
	
	/// <summary>
	/// Unlike SetText, the conversion gets no width or style and is not wrapped in try/catch, so an
	/// exception from it reaches the caller.
	/// </summary>
	public virtual void SetAltText(String _altText){
		this.tempText = _altText;
		this.altLabel.SetRawText(this.tempText);
		
		if(kService.data.IsRightToLeft() && !kUtils.StringEmpty(_altText)){
			this.tempText = kConverter.TextToRTL(_altText);
		}
		
		this.altLabel.SetText(this.tempText);
		this.ResetRect();
	}
	
	public virtual void SetVisible(Boolean _visible){
		// An item with enabled false stays hidden whatever _visible is.
		this.visible = _visible && this.enabled;
		this.ResetRect();
	}
	
	public virtual void SetState(Boolean _state){
		this.state = _state;
		this.ResetRect();
	}
	
	public virtual void SetIconLeftState(Boolean _state){
		this.iconLeftState = _state;
		this.ResetRect();
	}
	
	public virtual void SetIconRightState(Boolean _state){
		this.iconRightState = _state;
		this.ResetRect();
	}
	
	/// <summary>
	/// The only setter that does not clear rect; it is how a computed layout is cached.
	/// </summary>
	public virtual void SetRect(Rect _rect){
		this.rect = _rect;
	}
	
	public virtual void ResetRect(){
		this.rect = kConstants.NULLRECT;
	}

	/// <summary>
	/// Reruns the id-based lookup, which overwrites textures set by SetDefaultIcons, SetIconLeft or
	/// SetIconRight.
	/// </summary>
	public virtual void ReloadIcons(){
		LoadIcons();
	}
	
	private SubmenuItemType ItemTypeToEnum(String typeString){
		SubmenuItemType result = SubmenuItemType.None;
		// The match is trimmed and case-insensitive, so " DoubleIcon " yields DoubleIcon; unknown
		// or empty strings yield None. A null string throws, and JsonToObject catches that.
		if(typeString.Trim().ToLower() == "common"){
			result = SubmenuItemType.Common;
		}
		if(typeString.Trim().ToLower() == "doubleicon"){
			result = SubmenuItemType.DoubleIcon;
		}
		if(typeString.Trim().ToLower() == "doublesizedicon"){
			result = SubmenuItemType.DoubleSizedIcon;
		}
		
		return result;
	}
	
	private void LoadIcons(){
		LoadIconsLeft();
		if(this.type == SubmenuItemType.DoubleIcon){
			LoadIconsRight();
		}
	}
	
	/// <summary>
	/// For example, with skin prefix "P", id "Save" and type Common, the disabled icon tries "PGUI
	/// Submenu Icon Save Disabled" and falls back to "PGUI Submenu Icon Default Disabled". The
	/// enabled and disabled variants fall back independently of each other.
	/// </summary>
	private void LoadIconsLeft(){
		try{
			String assetName = "";
			String assetNameDefault = "";
			
			var skin = kSkinManager.skin;
			
			// Check if we are in development Mode
			if(kService.skinManager.developmentSkin){
				
				// Load icons directly from resources instead of Skin
				assetName = "GUI Images/Submenu Icons/" + kService.skinManager.developmentSkinPrefix;
				assetNameDefault = assetName + "GUI Submenu Icon Default";
				
				if(this.type == SubmenuItemType.DoubleIcon){
					assetName = assetName + "GUI Submenu Icon " + this.id + " Left";
				}else{
					assetName = assetName + "GUI Submenu Icon " + this.id;
				}
				
				// Check if character image exist
				this.iconLeftDisabled = Resources.Load(assetName + " Disabled", typeof(Texture2D)) as Texture2D;
				
				// If the character image does not exist, load the default icon
				if(!this.iconLeftDisabled){
					this.iconLeftDisabled = Resources.Load(assetNameDefault + " Disabled", typeof(Texture2D)) as Texture2D;
				}
				
				this.iconLeftEnabled = Resources.Load(assetName + " Enabled", typeof(Texture2D)) as Texture2D;
				if(!this.iconLeftEnabled){
					this.iconLeftEnabled = Resources.Load(assetNameDefault + " Enabled", typeof(Texture2D)) as Texture2D;
				}
				
			}else{
				
				// Load Icons from skin
				assetName = skin.prefix;
				assetNameDefault = assetName + "GUI Submenu Icon Default";
				
				if(this.type == SubmenuItemType.DoubleIcon){
					assetName = assetName + "GUI Submenu Icon " + this.id + " Left";
				}else{
					assetName = assetName + "GUI Submenu Icon " + this.id;
				}
				
				// Check if character image exist
				this.iconLeftDisabled = k.skinManager.LoadAsset(assetName + " Disabled", typeof(Texture2D)) as Texture2D;
				
				// If the character image does not exist, load the default icon
				if(!this.iconLeftDisabled){
					this.iconLeftDisabled = k.skinManager.LoadAsset(assetNameDefault + " Disabled", typeof(Texture2D)) as Texture2D;
				}
				
				this.iconLeftEnabled = k.skinManager.LoadAsset(assetName + " Enabled", typeof(Texture2D)) as Texture2D;
				if(!this.iconLeftEnabled){
					this.iconLeftEnabled = k.skinManager.LoadAsset(assetNameDefault + " Enabled", typeof(Texture2D)) as Texture2D;
				}
				
			}
			
		}catch(Exception e){
		}
	}
	
	/// <summary>
	/// Mirrors LoadIconsLeft for the right slot. Since LoadIcons calls it only for DoubleIcon
	/// items, the names it builds carry the " Right" suffix.
	/// </summary>
	private void LoadIconsRight(){
		try{
			String assetName = "";
			String assetNameDefault = "";
			
			SkinStruct skin = kSkinManager.skin;
			
			// Check if we are in development Mode
			if(kService.skinManager.developmentSkin){
				
				// Load icons directly from resources instead of Skin
				assetName = "GUI Images/Submenu Icons/" + kService.skinManager.developmentSkinPrefix;
				assetNameDefault = assetName + "GUI Submenu Icon Default";
				
				if(this.type == SubmenuItemType.DoubleIcon){
					assetName = assetName + "GUI Submenu Icon " + this.id + " Right";
				}else{
					assetName = assetName + "GUI Submenu Icon " + this.id;
				}
				
				// Check if image exist
				this.iconRightDisabled = Resources.Load(assetName + " Disabled", typeof(Texture2D)) as Texture2D;
				
				// If the image does not exist, load the default icon
				if(!this.iconRightDisabled){
					this.iconRightDisabled = Resources.Load(assetNameDefault + " Disabled", typeof(Texture2D)) as Texture2D;
				}
				
				this.iconRightEnabled = Resources.Load(assetName + " Enabled", typeof(Texture2D)) as Texture2D;
				if(!this.iconRightEnabled){
					this.iconRightEnabled = Resources.Load(assetNameDefault + " Enabled", typeof(Texture2D)) as Texture2D;
				}
				
			}else{
				
				// Load Icons from skin
				assetName = skin.prefix;
				assetNameDefault = assetName + "GUI Submenu Icon Default";
				
				if(this.type == SubmenuItemType.DoubleIcon){
					assetName = assetName + "GUI Submenu Icon " + this.id + " Right";
				}else{
					assetName = assetName + "GUI Submenu Icon " + this.id;
				}
				
				// Check if character image exist
				this.iconRightDisabled = k.skinManager.LoadAsset(assetName + " Disabled", typeof(Texture2D)) as Texture2D;
				
				// If the character image does not exist, load the default icon
				if(!this.iconRightDisabled){
					this.iconRightDisabled = k.skinManager.LoadAsset(assetNameDefault + " Disabled", typeof(Texture2D)) as Texture2D;
				}
				
				this.iconRightEnabled = k.skinManager.LoadAsset(assetName + " Enabled", typeof(Texture2D)) as Texture2D;
				if(!this.iconRightEnabled){
					this.iconRightEnabled = k.skinManager.LoadAsset(assetNameDefault + " Enabled", typeof(Texture2D)) as Texture2D;
				}
				
			}
			
		}catch(Exception e){
		}
	}
	
}
