using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#region SettingsPageStructs
/// <summary>
/// One settings entry read from JSON. It holds a label, a type (toggle, slider or none), slider
/// range and value, toggle icons and a cached rect. The methods that change the label, visibility,
/// state or extra icon also put rect back to kConstants.NULLRECT, so a new rect has to be given
/// through SetRect.
/// </summary>
[System.Serializable]
public class SettingStruct {
	public string id = "";
	public GUITextData label = new GUITextData();
	public SettingType type;
	public object data;
	public bool enabled = true;
	
	public Texture2D iconEnabled;
	public Texture2D iconDisabled;
	public Texture2D iconAdditional;
	
	public int order;
	public bool visible;
	public bool state;

	public float sliderMin;
	public float sliderMax = 1;
	public float sliderValue;
	
	public Rect rect = kConstants.NULLRECT;
	/// <summary>
	/// Not serialized. SettingsGroupStruct.JsonToObject assigns it when it creates the setting, and
	/// the no-argument CheckResources reads it.
	/// </summary>
	[System.NonSerialized]
	public SettingsGroupStruct group;

	/// <summary>
	/// Does nothing when jsonData is null, and id also stays unchanged then. If any read throws,
	/// parsing stops there and an error is logged, but the fields assigned before the throw keep
	/// their new values.
	/// </summary>
	public virtual void JsonToObject(string _id, LitJson.JsonData jsonData) {
		if (jsonData != null) {
			try {
				// id is assigned before type handling because LoadIcons reads it to detect
				// language entries.
				id = _id;

				type = SettingTypeToEnum(kJson.JsonToString(jsonData["type"]));
				order = kJson.JsonToInt(jsonData["order"]);
				// visible is taken straight from JSON and does not pass through SetVisible, so a
				// disabled entry can still start out visible here.
				visible = kJson.JsonToBoolean(jsonData["visible"]);

				if (type == SettingType.Slider) {
					sliderMin = kJson.JsonToFloat(jsonData["sliderMin"]);
					sliderMax = kJson.JsonToFloat(jsonData["sliderMax"]);
					sliderValue = kJson.JsonToFloat(jsonData["sliderValue"]);
				} else if (type == SettingType.Toggle) {
					LoadIcons();
				}
				
				if(kJson.JsonContainsKey(jsonData, "minVersion")){
					string _version = kJson.JsonToString(jsonData["minVersion"]);
					
					// If the running version compares lower than minVersion, the entry is
					// disabled. After that, SetVisible can never make it visible.
					if(kService.self.GetVersionInfo().CompareTo(_version) < 0){
						enabled = false;
					}
				}
			} catch (System.Exception) {
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE);
			}
		}
	}
	
	public virtual void SetText(string _text,int contentWidth) {
		// Right-to-left conversion is skipped for empty text.
		if (kService.data.IsRightToLeft() && !kUtils.StringEmpty(_text)) {
			_text = kConverter.TextToRTL(_text);
		}
		
		if (label != null) {
			label.SetText(_text);
		} else {
			RenderSharp.Debug.Log("!label - " + id);
		}
		ResetRect();
	}
	public virtual string GetText() {
		return label.GetText();
	}
	
	public virtual void SetVisible(bool _visible) {
		// Visibility needs both the request and enabled. For example, SetVisible(true) on an entry
		// disabled by minVersion leaves visible false.
		visible = _visible && enabled;
		ResetRect();
	}
	public virtual void SetState(bool _state) {
		state = _state;
		ResetRect();
	}
	public virtual void SetAdditionalIcon(Texture2D _icon) {
		iconAdditional = _icon;
		ResetRect();
	}
	
	
	/// <summary>
	/// Ignored unless type is Slider. Both overloads only store values.
	/// </summary>
	public virtual void SetSliderValue(float _value, float _minimum, float _maximum) {
		if (type == SettingType.Slider) {
			sliderValue = _value;
			sliderMin = _minimum;
			sliderMax = _maximum;
		}
	}
	
	public virtual void SetSliderValue(float _value) {
		if (type == SettingType.Slider) {
			sliderValue = _value;
		}
	}
	
	public virtual void SetRect(Rect _rect) {
		rect = _rect;
	}
	
	public virtual void ResetRect() {
		rect = kConstants.NULLRECT;
	}

	public virtual void SetDefaultIcons() {
		LoadIcons();
	}

	public virtual void ReloadIcons() {
		LoadIcons();
	}

	/// <summary>
	/// Trims and lowercases before comparing, so " Slider " maps to Slider. Any other string gives
	/// None.
	/// </summary>
	private SettingType SettingTypeToEnum(string typeString) {
		SettingType type = SettingType.None;
		typeString.Trim().ToLower();

		if (typeString.Trim().ToLower() == "toggle") {
			type = SettingType.Toggle;
		}
		if (typeString.Trim().ToLower() == "slider") {
			type = SettingType.Slider;
		}
		return type;
	}

	private void LoadIcons() {
		try {
			string path = "";
            SkinStruct _skin = kSkinManager.skin;
            
            //check if need to add a ' Narrated' suffix
            string addTextToPath = "";
            // Language entries get the " Narrated" suffix when narration exists for the rest of
            // the id. For example, "Languages_French" checks the folder "French".
            if(id.IndexOf("Languages_") > -1){
                string folder = id.Replace("Languages_","");

                if(k.audioListener.HasNarration(folder)){
                    addTextToPath = " Narrated";
                }
            }
			
			// With the development skin, icons come from Resources and the suffix is applied only
			// to the disabled icon.
			if (kService.skinManager.developmentSkin) {
				path = "GUI Images/Settings Icons/" + kService.skinManager.developmentSkinPrefix + "GUI Settings Toggle Icon";
				iconDisabled = Resources.Load(path + " Disabled" + addTextToPath, typeof(Texture2D)) as Texture2D;
				iconEnabled = Resources.Load(path + " Enabled", typeof(Texture2D)) as Texture2D;
			} else {
                // Otherwise the plain skin icons are loaded first, and the suffixed ones override
                // them only when a suffix exists and the asset loaded.
                path = _skin.prefix + "GUI Settings Toggle Icon";
				iconDisabled = k.skinManager.LoadAsset(path + " Disabled", typeof(Texture2D)) as Texture2D;
				iconEnabled = k.skinManager.LoadAsset(path + " Enabled", typeof(Texture2D)) as Texture2D;
                
                Texture2D _iconDisabledCustom =  k.skinManager.LoadAsset(path + " Disabled" + addTextToPath, typeof(Texture2D)) as Texture2D ;
                Texture2D _iconEnabledCustom = k.skinManager.LoadAsset(path + " Enabled" + addTextToPath, typeof(Texture2D)) as Texture2D ;
                
                if (addTextToPath != "") {
                    // A UnityEngine.Object tests false when it is null or destroyed, so a missing
                    // narrated variant keeps the plain icon.
                    if(_iconDisabledCustom) iconDisabled = _iconDisabledCustom; 
                    if(_iconEnabledCustom) iconEnabled = _iconEnabledCustom; 
                }
            }
		} catch (System.Exception) {
		}
	}
	
	public virtual void CheckResources() {
		CheckResources(group);
	}
	
	/// <summary>
	/// Applies only to toggles in a non-null group whose settingsPage exists. It asks the page for
	/// icons when either icon is missing, and for text when the label still reads "...".
	/// </summary>
	public virtual void CheckResources(SettingsGroupStruct group) {
		if (type == SettingType.Toggle && group != null) {
			if (iconDisabled == null || iconEnabled == null) {
				if (group.settingsPage) group.settingsPage.UpdateIcons(this);
			}

			if (label != null) {
				if (label.GetText() == "..." && group.settingsPage) {
					group.settingsPage.UpdateTexts(this);
				}
			} else {
				RenderSharp.Debug.Log("!label - " + id);
			}
		}
	}
}

/// <summary>
/// A group of settings parsed from JSON. Only settingsPage is serialized; the other fields are
/// rebuilt from JSON.
/// </summary>
[System.Serializable]
public class SettingsGroupStruct {
	
	[System.NonSerialized]
	public string id = "";
	[System.NonSerialized]
	public GUITextData label = new GUITextData();
	[System.NonSerialized]
	public int order;
	[System.NonSerialized]
	public bool visible;
	[System.NonSerialized]
	public bool enabled = true;
	[System.NonSerialized]
	public SettingStruct[] settings = new SettingStruct[] { };
	
	public kSettingsPage settingsPage;
	
	public virtual void JsonToObject(string _id, LitJson.JsonData jsonData) {
		if (jsonData != null) {
			try {
				id = _id;

				order = kJson.JsonToInt(jsonData["order"]);
				visible = kJson.JsonToBoolean(jsonData["visible"]);

				// add settings
				if (kJson.JsonContainsKey(jsonData, "settings")) {
					// Each entry under "settings" becomes a SettingStruct whose id is its key and
					// whose group is this group. Concat plus ToArray builds a new array for each
					// item, keeps JSON order and adds to any settings already present.
					foreach (KeyValuePair<string, LitJson.JsonData> _setting in jsonData["settings"]) {
						SettingStruct _tmpSetting = new SettingStruct();
						_tmpSetting.JsonToObject(_setting.Key, _setting.Value);
						_tmpSetting.group = this;
						settings = settings.Concat(new SettingStruct[] {_tmpSetting}).ToArray();
					}
				}

				// The minVersion check still runs when a child setting fails to parse, because
				// each setting catches its own errors.
				if(kJson.JsonContainsKey(jsonData, "minVersion")){
					string _version = kJson.JsonToString(jsonData["minVersion"]);
					
					if(kService.self.GetVersionInfo().CompareTo(_version) < 0){
						enabled = false;
					}
				}
			} catch (System.Exception) {
				RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE);
			}
		}
	}
	
	public virtual void SetText(string _text,int contentWidth) {
		if (kService.data.IsRightToLeft() && !kUtils.StringEmpty(_text)) {
			_text = kConverter.TextToRTL(_text);
		}
		if (label != null) {
			label.SetText(_text);
		} else {
			RenderSharp.Debug.Log("!label - " + id);
		}
	}

	public virtual void SetVisible(bool _visible) {
		// Uses the same rule as SettingStruct.SetVisible: only an enabled group can become
		// visible.
		visible = _visible && enabled;
	}
	
	public virtual void CheckResources() {
		if (label != null) {
			if (label.GetText() == "..." && settingsPage) {
				settingsPage.UpdateTexts(this);
			}
		} else {
			RenderSharp.Debug.Log("!label - " + id);
		}

		// Passes this group explicitly, so each setting is checked against this group rather than
		// its own group field.
		foreach (SettingStruct setting in settings) {
			setting.CheckResources(this);
		}
	}
}
#endregion
