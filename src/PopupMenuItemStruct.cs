using System;
using LitJson;
using UnityEngine;

/**@brief Structure defining the properties of a popupmenu item.
 */
[Serializable]
public class PopupMenuItemStruct
{
  /**@brief The corresponding text keyword to help find where the text should come from.
   * Currently, customdata keyword for simple text values and popupmenu keyword for multiple
   * values. Default = "".
   */
  public string id = "";
  
  /**@brief The name that appears on the GUI. Used when type is Label, otherwise, this is not used.
   */
  public GUITextData label = new GUITextData();
  
  /**@brief The name that appears on tht GUI. Used for buttons/checkboxes.
   */
  public GUITextData altLabel = new GUITextData();
  
  /// <summary>
  /// Fields marked NonSerialized are not kept by Unity serialization. They are filled at runtime,
  /// mostly by JsonToObject.
  /// </summary>
  [System.NonSerialized]
  public string altText = "...";
  [System.NonSerialized]
  public object data;
  /**@brief The values for the slider minimum. Default = 0.0.
   */
  [System.NonSerialized]
  public float sliderMin = 0;
  /**@brief The values for the slider maximum. Default = 1.0.
   */
  [System.NonSerialized]
  public float sliderMax = 1;
  /**@brief The current values for the slider. Default = 0.0.
   */
  [System.NonSerialized]
  public float sliderValue = 0;
  /**@brief Whether or not the slider item should appear on the GUI. Default = false.
   */
  [System.NonSerialized]
  public bool visible;
  /**@brief Whether or not the slider item should to regonize mouse or touch events. Default = true.
   */
  [System.NonSerialized]
  public bool enabled = true;
  /**@brief The default state of the slider item. Default = false.
   */
  [System.NonSerialized]
  public bool state = false;
  /**@brief Keep track of where the item is for positioning the submenu and detecting mouse / touch events.
   */
  [System.NonSerialized]
  public Rect rect = kConstants.NULLRECT;
  /**@brief Gets set to true if there is a submenu structure defined in the submenu array.
   * This is set by the service at initialization time. Use this to track which item has a submenu when in development mode.
   */
  [System.NonSerialized]
  public bool hasSubmenu = false;
  /**@brief Tracks the order that the items are displayed on the GUI. Started at 0. This is set at initialization time.
   */
  [System.NonSerialized]
  public int order = 0;

  /**@brief The disabled icon.
   */
  public Texture2D iconDisabled;
  /**@brief The enabled icon.
   */
  public Texture2D iconEnabled;
  /// <summary>
  /// RTL icon variants. LoadIcons fills them alongside the normal icons, but SetIcon never changes
  /// them.
  /// </summary>
  public Texture2D iconDisabledRTL;
  public Texture2D iconEnabledRTL;
  
  [System.NonSerialized]
  public PopupMenuItemType type;
  
  /// <summary>
  /// Scratch buffer shared by SetText and SetAltText.
  /// </summary>
  private string tempText;
  /// <summary>
  /// SetState only records the request here. The visible state changes on the next Update, so a
  /// state read in the same frame still returns the old value.
  /// </summary>
  private bool desiredState;

  /** @brief An array defining each submenu item.
   * @sa SubmenuItemStruct
   */
  public SubmenuItemStruct[] submenu = new SubmenuItemStruct[0];
  
  public virtual bool GetState()
  {
    return state;
  }
  
  public virtual void JsonToObject(string _id, JsonData jsonData)
  {
    if (jsonData != null)
    {
      // If a required key ("type", "order", "visible", and for sliders the three slider keys) is
      // missing, the exception skips the rest of the load and only logs an error. Fields assigned
      // before the failing key keep their new values.
      try
      {
        id = _id;
        type = ItemTypeToEnum(kJson.JsonToString(jsonData["type"]));
        order = kJson.JsonToInt(jsonData["order"]);
        visible = kJson.JsonToBoolean(jsonData["visible"]);
        
        if (type == PopupMenuItemType.Slider)
        {
          sliderMin = kJson.JsonToFloat(jsonData["sliderMin"]);
          sliderMax = kJson.JsonToFloat(jsonData["sliderMax"]);
          sliderValue = kJson.JsonToFloat(jsonData["sliderValue"]);
        }

        // LoadIcons must run after id is set, because the asset names are built from id.
        LoadIcons();
        
        // A version that compares lower than minVersion disables the item. SetVisible then keeps
        // it hidden no matter what is asked.
        if (kJson.JsonContainsKey(jsonData, "minVersion"))
        {
          string minVersion = kJson.JsonToString(jsonData["minVersion"]);
          if (kService.self.GetVersionInfo().CompareTo(minVersion) < 0)
          {
            enabled = false;
          }
        }
      }
      catch (Exception)
      {
		    RenderSharp.Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE);
      }
    }
  }

  public virtual string GetText()
  {
    if (label != null)
    {
      return label.GetText();
    }

    return "";
  }
  
  public virtual void SetText(string _text)
  {
    if (label != null)
    {
      tempText = _text;
      
      // The raw text is stored before the RTL conversion, so the unconverted string stays
      // available. If the conversion throws, the error is swallowed and the raw text is displayed
      // instead.
      label.SetRawText(tempText);
      
      if (kService.data.IsRightToLeft() && !kUtils.StringEmpty(tempText))
      {
        try
        {
          GUIStyle _guiStyle = kService.skinManager.GetCurrentGUISkin().GetStyle("Popup Menu Item");
          
          tempText = kConverter.TextToRTL(tempText, _guiStyle.fixedWidth, _guiStyle, (object)this);
        }
        catch (Exception)
        {
        }
      }
      
      label.SetText(tempText);
      
      // Clearing the rect makes the menu lay the item out again with the new text size.
      ResetRect();
    }
  }
  
  public virtual string GetAltText()
  {
    if (altLabel != null)
    {
      return altLabel.GetText();
    }
    
    return "";
  }
  
  public virtual void SetRawText(string _rawText)
  {
    if (label != null)
    {
      label.SetRawText(_rawText);
    }
  }

  public virtual void SetAltText(string _altText)
  {
    if (altLabel != null)
    {
      tempText = _altText;
      
      altLabel.SetRawText(tempText);
      
      if (kService.data.IsRightToLeft() && !kUtils.StringEmpty(tempText))
      {
        // Unlike SetText, this conversion is given no style width and has no try block, so an
        // exception here propagates to the caller.
        tempText = kConverter.TextToRTL(tempText);
      }
      
      altLabel.SetText(tempText);
      
      ResetRect();
    }
  }
  
  public virtual void SetVisible(bool _visible)
  {
    // A disabled item can never be made visible.
    visible = _visible && enabled;
    
    ResetRect();
  }
  
  public virtual void SetState(bool _state)
  {
    desiredState = _state;
    
    ResetRect();
  }

  public virtual void SetSliderValue(float _value)
  {
    if (type == PopupMenuItemType.Slider)
    {
      // The value is stored without clamping to the range from sliderMin to sliderMax.
      sliderValue = _value;
    }
  }
  
  public virtual void SetIcon(Texture2D texture, bool _state)
  {
    if (_state)
    {
      iconEnabled = texture;
    }
    else
    {
      iconDisabled = texture;
    }
  }
  
  public virtual void SetRect(Rect _rect)
  {
    rect = _rect;
  }

  public virtual void ResetRect()
  {
    rect = kConstants.NULLRECT;
  }
  
  public virtual void ReloadIcons()
  {
    LoadIcons();
  }
  
  private PopupMenuItemType ItemTypeToEnum(string typeString)
  {
    PopupMenuItemType itemType = PopupMenuItemType.Common;
    
    // Matching ignores case and surrounding spaces. Any other string, such as "toggle", falls back
    // to Common.
    if (typeString.Trim().ToLower() == "common") itemType = PopupMenuItemType.Common;
    else if (typeString.Trim().ToLower() == "slider") itemType = PopupMenuItemType.Slider;
    
    return itemType;
  }

  public virtual void Update()
  {
    state = desiredState;
  }

  private void LoadIcons()
  {
    try
    {
      string assetPath = "";
      SkinStruct _skin = kSkinManager.skin;
      
      // The icon names follow the pattern "<prefix>GUI Popup Menu Icon <id>" plus " Disabled", "
      // Enabled", " Disabled RTL" or " Enabled RTL". For example, id "share" with the development
      // prefix gives "...GUI Popup Menu Icon share Enabled".
      if (kService.skinManager.developmentSkin)
      {
        assetPath = "GUI Images/Popup Menu Icons/" + kService.skinManager.developmentSkinPrefix + "GUI Popup Menu Icon " + id;
        
        iconDisabled = (Texture2D)Resources.Load(assetPath + " Disabled", typeof(Texture2D));
        iconEnabled = (Texture2D)Resources.Load(assetPath + " Enabled", typeof(Texture2D));
        iconDisabledRTL = (Texture2D)Resources.Load(assetPath + " Disabled RTL", typeof(Texture2D));
        iconEnabledRTL = (Texture2D)Resources.Load(assetPath + " Enabled RTL", typeof(Texture2D));
      }
      else
      {
        assetPath = _skin.prefix + "GUI Popup Menu Icon " + id;
        
        iconDisabled = k.skinManager.LoadAsset(assetPath + " Disabled", typeof(Texture2D)) as Texture2D;
        iconEnabled = k.skinManager.LoadAsset(assetPath + " Enabled", typeof(Texture2D)) as Texture2D;
        iconDisabledRTL = k.skinManager.LoadAsset(assetPath + " Disabled RTL", typeof(Texture2D)) as Texture2D;
        iconEnabledRTL = k.skinManager.LoadAsset(assetPath + " Enabled RTL", typeof(Texture2D)) as Texture2D;
      }
    }
    catch (Exception)
    {
    }
  }
} //PopupMenuItemStruct
