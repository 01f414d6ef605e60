/*
 * Models one control entry (a button, image or separator) and fills it from JSON in JsonToObject,
 * which also builds popup child entries recursively and loads icon and thumbnail textures. The
 * type, style and visibility read at load are kept in orig fields, so UpdateType, UpdateStyle and
 * UpdateVisible can apply language JSON and fall back to the loaded values when a key is absent.
 * Visibility uses three flags: visible holds the current value, expectedVisible holds the last
 * request, and forceHiddenByLang records a language override, which lets UpdateVisible() restore
 * the request later. SetText, SetState and SetVisible each reset the cached rect, and SetText also
 * decides whether the label fits a fixed-width button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Defines a Control Button's structure and initializes it with loaded JSON data.
/// </summary>
[Serializable]
public class ControlButtonStruct {
    #region Declarations

    // buttons
    [NonSerialized] public string id = "";
    /// <summary>
    /// Holds both the raw text and the displayed text; after right-to-left conversion these two
    /// differ, and CalcButtonFixed measures the displayed one.
    /// </summary>
    public GUITextData label = new GUITextData();
    [NonSerialized] public string infoId = "";
    /// <summary>
    /// Drives most branching: Separator entries skip style, icon and popup loading, and Image
    /// entries load per-id images instead of style icons.
    /// </summary>
    [NonSerialized] public ControlButtonType type = ControlButtonType.None;
    [NonSerialized] public ControlButtonStyle style = ControlButtonStyle.None;
    [NonSerialized] public ControlButtonImageStyle imageStyle = ControlButtonImageStyle.None;
    [NonSerialized] public ControlSeparatorStyle separatorStyle = ControlSeparatorStyle.None;
    [NonSerialized] public int order = 0;
    [NonSerialized] public bool toggle = false;
    [NonSerialized] public bool visible = true;
    /// <summary>
    /// Visibility as read by JsonToObject; UpdateVisible(jsonData, id) falls back to it when
    /// language data has no "visible" key.
    /// </summary>
    private bool origVisible = true;
    [NonSerialized] public bool state = false;
    /// <summary>
    /// Filled only from a "popupButtons" JSON object; each child has isPopupButton set and parent
    /// pointing back here.
    /// </summary>
    [NonSerialized] public ControlButtonStruct[] popupButtons = new ControlButtonStruct[]{};
    [NonSerialized] public ControlButtonStruct parent = null;
    /// <summary>
    /// kConstants.NULLRECT marks the cached rectangle as cleared; ResetRect writes it after any
    /// change to text, state or visibility.
    /// </summary>
    [NonSerialized] public Rect rect = kConstants.NULLRECT;
    [NonSerialized] public bool isPopupButton = false;
    [NonSerialized] public bool isFixed = false;
    [NonSerialized] public bool hasIcon = false;
    /// <summary>
    /// Set only when at least one popup child was built, so an empty "popupButtons" object leaves
    /// it false.
    /// </summary>
    [NonSerialized] public bool hasPopupButtons = false;
    [NonSerialized] public Texture2D iconDisabled = null;
    [NonSerialized] public Texture2D iconEnabled = null;
    [NonSerialized] public Texture2D iconExpand = null;
    [NonSerialized] public Texture2D iconCollapse = null;
    [NonSerialized] public Texture2D thumbnail = null;
    /// <summary>
    /// Must be read before LoadIcons runs, because the expand and collapse textures are loaded only
    /// when this is true.
    /// </summary>
    [NonSerialized] public bool expandable = false;
    [NonSerialized] public bool expanded = false;

    // languages
    [NonSerialized] public string serviceLangId = "";
    /// <summary>
    /// These orig values are written once in JsonToObject and restored by UpdateType and
    /// UpdateStyle when language data omits the key.
    /// </summary>
    private ControlButtonType origType = ControlButtonType.None;
    private ControlButtonStyle origStyle = ControlButtonStyle.None;
    private ControlButtonImageStyle origImageStyle = ControlButtonImageStyle.None;
    public ControlSeparatorStyle origSeparatorStyle = ControlSeparatorStyle.None;
    /// <summary>
    /// True when language data set visible to false; while it is set, SetVisible forces visible to
    /// false whatever is requested.
    /// </summary>
    private bool forceHiddenByLang = false;
    /// <summary>
    /// Set when SetText receives "..." and cleared when language data supplies a "visible" key.
    /// </summary>
    [NonSerialized] public bool forceHidden = false;
    private bool initialized__ControlButtonStruct = false;
    /// <summary>
    /// Records the last visibility passed to SetVisible, even when a language override blocks it,
    /// so UpdateVisible() can reapply it.
    /// </summary>
    private bool expectedVisible = true;

    // private
    ControlButtonType[] buttonTypes = new ControlButtonType[]{
        ControlButtonType.Button,
        ControlButtonType.ButtonFixed,
        ControlButtonType.ButtonStretched,
        ControlButtonType.Image
    };

    #endregion // Declarations

    #region Constructor & Destructor

    //! Constructor with button data.
    public ControlButtonStruct(string _id, string _text, ControlButtonType _type, ControlButtonStyle _style, ControlSeparatorStyle _separatorStyle, int _order, bool _toggle, bool _visible, bool _state, string _infoId) {
        
    }

    // Constructor
    public ControlButtonStruct() {
    }

    #endregion // Constructor & Destructor

    #region Data Loader

    //! Set up button data from JSON.
    public virtual void JsonToObject(string _id, JsonData jsonData) {
        // A null jsonData leaves every field at its current value. Any exception thrown while
        // reading is logged in red, and the fields assigned before the failure keep their new
        // values.
        if (jsonData != null) {
            try {
                id = _id;
                type = ButtonTypeToEnum(kJson.JsonToString(jsonData["type"]));
                origType = type;
                // Separators read only style, order and visible; for them the style string is
                // parsed as a separator style.
                if (type == ControlButtonType.Separator) {
                    separatorStyle = SeparatorStyleToEnum(kJson.JsonToString(jsonData["style"]));
                    origSeparatorStyle = separatorStyle;
                    order = kJson.JsonToInt(jsonData["order"]);
                    visible = kJson.JsonToBoolean(jsonData["visible"]);
                } else {
                    // The same "style" string is parsed twice. For example, "separated" gives
                    // imageStyle Separated and style None, while "related" gives style Related and
                    // imageStyle None.
                    imageStyle = ButtonImageStyleToEnum(kJson.JsonToString(jsonData["style"]));
                    style = ButtonStyleToEnum(kJson.JsonToString(jsonData["style"]));
                    origStyle = style;
                    origImageStyle = imageStyle;
                    // turn into toggle button if related button type
                    toggle = (style == ControlButtonStyle.Related) ? true : kJson.JsonToBoolean(jsonData["toggle"]);
                    order = kJson.JsonToInt(jsonData["order"]);
                    visible = kJson.JsonToBoolean(jsonData["visible"]);
                    // infoId is optional. A failed read is ignored and infoId keeps its previous
                    // value, which is "" on a new instance.
                    try {
                        infoId = kJson.JsonToString(jsonData["infoId"]);
                    } catch (Exception) {
                    }

                    if (kJson.JsonContainsKey(jsonData, "expandable"))
                        expandable = kJson.JsonToBoolean(jsonData["expandable"]);

                    if (kJson.JsonContainsKey(jsonData, "serviceLangId"))
                        serviceLangId = kJson.JsonToString(jsonData["serviceLangId"]);

                    // Icons are loaded before the thumbnail. LoadIcons depends on type, style, id
                    // and expandable, all of which are set above.
                    LoadIcons();
                    LoadThumbnail();

                    // if button has popupButtons, recursively set up all popup buttons
                    if (kJson.JsonContainsKey(jsonData, "popupButtons")) {
                        // Each child is parsed with the same method, so popup entries may have
                        // their own popups at any depth. Children are appended in the enumeration
                        // order of the JSON object.
                        foreach (KeyValuePair<string, JsonData> itm in (JsonData)jsonData["popupButtons"]) {
                            ControlButtonStruct popupControlButton = new ControlButtonStruct();
                            popupControlButton.JsonToObject(itm.Key, itm.Value);
                            popupControlButton.isPopupButton = true;
                            popupControlButton.parent = this;
                            popupButtons = popupButtons.Concat(new[] { popupControlButton }).ToArray();
                        }
                        if (popupButtons.Length > 0)
                            hasPopupButtons = true;
                    }
                }
                // Taken after any popup children are built, so origVisible reflects the "visible"
                // key of this entry alone.
                origVisible = visible;
            } catch (Exception e) {
                Debug.Log("<color=#FF0000>" + e.ToString() + "</color>");
            }
        }
    }

    //! Set button's text
    public virtual void SetText(string _text) {
        // Separators and None-typed entries ignore text.
        if (IsButton()) {
            // The raw text is stored before the right-to-left conversion changes _text.
            label.SetRawText(_text);
            
            if (k.data.IsRightToLeft()) {
                _text = kConverter.TextToRTL(_text, this);
            }
            
            label.SetText(_text);
            // Width is measured on the converted text now held in label, so any RTL conversion is
            // already in place when the fixed or stretched decision is made.
            CalcButtonFixed();
            ResetRect();

            // hide button if text is set to "..."
            if (kUtils.StringsEqual(_text, "...") && type != ControlButtonType.Image) {
                forceHidden = true;
                SetVisible(false);
            }
        }
    }

    //! Set button's visibility
    public virtual void SetVisible(bool _visible) {
        // The request is kept even when the language flag overrides it. For example,
        // SetVisible(true) with forceHiddenByLang set leaves visible false but expectedVisible
        // true.
        expectedVisible = _visible;
        if (forceHiddenByLang) {
            visible = false;
        } else {
            visible = _visible;
        }

        ResetRect();
    }

    public bool IsVisible() {
        return visible;
    }

    //! Set button's state
    public virtual void SetState(bool _state) {
        // Separators keep their state unchanged.
        if (IsButton()) {
            state = _state;
            ResetRect();
        }
    }

    //! Recalculate button's size
    public virtual void ResetRect() {
        // Writing this value discards the stored rectangle so that it no longer reflects the old
        // text, state or visibility.
        rect = kConstants.NULLRECT;
    }

    //! Reload button's icons
    public virtual void ReloadIcons() {
        // Public entry to the private LoadIcons, used by UpdateStyle after the style changes.
        LoadIcons();
    }

    //! Check if this object is a button
    public virtual bool IsButton() {
        // Button, ButtonFixed, ButtonStretched and Image count as buttons; Separator and None do
        // not.
        return Array.IndexOf(buttonTypes, type) > -1;
    }

    //! Check if a button type is contained in the given array of button types
    public virtual bool IsButtonTypeInArray(ControlButtonType controlButtonType, ControlButtonType[] array) {
        // Linear scan by equality; an empty array gives false.
        for (int i = 0; i < array.Length; i++)
            if (controlButtonType == array[i])
                return true;
        return false;
    }

    //! Check if this object is a separator
    public virtual bool IsSeparator() {
        return type == ControlButtonType.Separator;
    }

    #endregion // Data Loader

    //! Get expected visibility
    public bool GetExpectedVisible() {
        return expectedVisible;
    }

    #region Languages

    //! Update button's type from language data
    public virtual void UpdateType(JsonData jsonData) {
        // A missing "type" key reverts to the type loaded from JSON rather than keeping a previous
        // language override.
        if (kJson.JsonContainsKey(jsonData, "type"))
            type = ButtonTypeToEnum(kJson.JsonToString(jsonData["type"]));
        else
            type = origType;
    }

    //! Update button's style from language data
    public virtual void UpdateStyle(JsonData jsonData) {
        if (kJson.JsonContainsKey(jsonData, "style")) {
            // An empty style string keeps the current button style, but the image style is still
            // parsed below and becomes None.
            if (kJson.JsonToString(jsonData["style"]) != "") {
                style = ButtonStyleToEnum(kJson.JsonToString(jsonData["style"]));
            }
            // Parsed even for "", so a language entry with an empty style clears imageStyle.
            imageStyle = ButtonImageStyleToEnum(kJson.JsonToString(jsonData["style"]));
        } else {
            style = origStyle;
            imageStyle = origImageStyle;
        }

        // Icon file names are built from style and imageStyle, so icons are reloaded after every
        // style update.
        ReloadIcons();
    }

    //! Update button's visibility from language data
    public virtual void UpdateVisible(JsonData jsonData, string id) {
        if (kJson.JsonContainsKey(jsonData, "visible")) {
            forceHidden = false;
            // Quiz buttons are hidden when quizzes are unavailable or k.siteLock.hijacked is set,
            // and other-game buttons are hidden when hijacked is set; this overrides the language
            // value. forceHiddenByLang is not changed in this branch.
            if ((style == ControlButtonStyle.QuizGame && (!k.control.IsQuizAvailable() || k.siteLock.hijacked)) || 
                (style == ControlButtonStyle.OtherGame && k.siteLock.hijacked)) {
                visible = false;
                expectedVisible = false;
            } else {
                visible = kJson.JsonToBoolean(jsonData["visible"]);
                // SetVisible then reads this flag. A false language value makes visible and
                // expectedVisible both false, and a true value clears the flag and shows the
                // button.
                forceHiddenByLang = !visible;
                SetVisible(visible);
            }
        } else {
            // Without a "visible" key, the loaded visibility returns, and forceHidden and
            // forceHiddenByLang keep their previous values.
            visible = origVisible;
        }
    }

    public void UpdateVisible() {
        // Drops any language override and applies the last requested visibility. ResetRect is not
        // called here, unlike SetVisible.
        visible = expectedVisible;
        forceHiddenByLang = false;
    }

    #endregion // Languages

    #region Support

    //! Convert button type string to enum
    public virtual ControlButtonType ButtonTypeToEnum(string typeString) {
        ControlButtonType typeEnum = ControlButtonType.None;
        // Matching trims and ignores case, and any unknown or empty string becomes Button. For
        // example, " Fixed " gives ButtonFixed.
        switch (typeString.Trim().ToLower()) {
        case "button":          typeEnum = ControlButtonType.Button; break;
        case "fixed":           typeEnum = ControlButtonType.ButtonFixed; break;
        case "stretched":       typeEnum = ControlButtonType.ButtonStretched; break;
        case "separator":       typeEnum = ControlButtonType.Separator; break;
        case "image":           typeEnum = ControlButtonType.Image; break;
        default:                typeEnum = ControlButtonType.Button; break;
        }

        return typeEnum;
    }

    //! Convert button type enum to string
    public virtual string ButtonTypeToString(ControlButtonType typeEnum) {
        string typeString = "";
        // None and any unlisted value give "button", so ButtonTypeToEnum of the result never
        // returns None.
        switch (typeEnum) {
        case ControlButtonType.Button:              typeString = "button"; break;
        case ControlButtonType.ButtonFixed:         typeString = "fixed"; break;
        case ControlButtonType.ButtonStretched:     typeString = "stretched"; break;
        case ControlButtonType.Separator:           typeString = "separator"; break;
        case ControlButtonType.Image:               typeString = "image"; break;
        default:                                    typeString = "button"; break;
        }

        return typeString;
    }

    //! Convert button style string to enum
    public virtual ControlButtonStyle ButtonStyleToEnum(string styleString) {
        ControlButtonStyle styleEnum = ControlButtonStyle.None;
        // Matching trims and ignores case, and unknown strings such as "normal" give None, which
        // is how image-style values end up with no button style.
        switch (styleString.Trim().ToLower()) {
        case "narranim":          styleEnum = ControlButtonStyle.NarrAnim; break;
        case "narration":         styleEnum = ControlButtonStyle.Narration; break;
        case "animation":         styleEnum = ControlButtonStyle.Animation; break;
        case "quizgame":          styleEnum = ControlButtonStyle.QuizGame; break;
        case "othergame":         styleEnum = ControlButtonStyle.OtherGame; break;
        case "timeline":          styleEnum = ControlButtonStyle.Timeline; break;
        case "walking":           styleEnum = ControlButtonStyle.Walking; break;
        case "globe":             styleEnum = ControlButtonStyle.Globe; break;
        case "related":           styleEnum = ControlButtonStyle.Related; break;
        case "custom":           styleEnum = ControlButtonStyle.Custom; break;
        }

        return styleEnum;
    }

    //! Convert button style enum to string
    public virtual string ButtonStyleToString(ControlButtonStyle styleEnum) {
        string styleString = "";
        // None gives "", which ButtonStyleToEnum maps back to None.
        switch (styleEnum) {
        case ControlButtonStyle.NarrAnim:            styleString = "narranim"; break;
        case ControlButtonStyle.Narration:           styleString = "narration"; break;
        case ControlButtonStyle.Animation:           styleString = "animation"; break;
        case ControlButtonStyle.QuizGame:            styleString = "quizgame"; break;
        case ControlButtonStyle.OtherGame:           styleString = "othergame"; break;
        case ControlButtonStyle.Timeline:            styleString = "timeline"; break;
        case ControlButtonStyle.Walking:             styleString = "walking"; break;
        case ControlButtonStyle.Globe:               styleString = "globe"; break;
        case ControlButtonStyle.Related:             styleString = "related"; break;
        case ControlButtonStyle.Custom:              styleString = "custom"; break;
        }

        return styleString;
    }

    //! Convert image style string to enum
    public virtual ControlButtonImageStyle ButtonImageStyleToEnum(string styleString) {
        ControlButtonImageStyle styleEnum = ControlButtonImageStyle.None;
        // Only "normal" and "separated" are recognised, and every other string gives None.
        if (styleString.Trim().ToLower() == "normal") styleEnum = ControlButtonImageStyle.Normal;
        if (styleString.Trim().ToLower() == "separated") styleEnum = ControlButtonImageStyle.Separated;
        
        return styleEnum;
    }

    //! Convert image style enum to string
    public virtual string ButtonImageStyleToString(ControlButtonImageStyle styleEnum) {
        string styleString = "";
        // None gives "".
        switch (styleEnum) {
        case ControlButtonImageStyle.Normal:        styleString = "normal"; break;
        case ControlButtonImageStyle.Separated:     styleString = "separated"; break;
        }

        return styleString;
    }

    //! Convert separator style string to enum
    public virtual ControlSeparatorStyle SeparatorStyleToEnum(string styleString) {
        ControlSeparatorStyle styleEnum = ControlSeparatorStyle.None;
        // Only "space" and "line" are recognised, and every other string gives None.
        if (styleString.Trim().ToLower() == "space") styleEnum = ControlSeparatorStyle.Space;
        if (styleString.Trim().ToLower() == "line") styleEnum = ControlSeparatorStyle.Line;
        
        return styleEnum;
    }

    //! Convert separator style enum to string
    public virtual string SeparatorStyleToString(ControlSeparatorStyle styleEnum) {
        string styleString = "";
        switch (styleEnum) {
        case ControlSeparatorStyle.Space:        styleString = "space"; break;
        case ControlSeparatorStyle.Line:          styleString = "line"; break;
        // None is written as "space", so a round trip turns None into Space.
        default:                                    styleString = "space"; break;
        }

        return styleString;
    }

    //! Load button's icons
    void LoadIcons() {
        string filename = "";
        SkinStruct skin = kSkinManager.skin;

        // When style is None this block is skipped, and hasIcon and the icon textures keep
        // whatever values they held before.
        if (type != ControlButtonType.Image) {
            if (style != ControlButtonStyle.None) {
                try {
                    // Custom icons are found by button id; the other styles are found by the style
                    // enum name inserted into the file name.
                    if (style == ControlButtonStyle.Custom) {
                        filename = "GUI Images/Control Button Icons/GUI Control Button Icon " + this.id;
                        iconDisabled = (Texture2D)Resources.Load(filename + " Disabled", typeof(Texture2D));
                        iconEnabled = (Texture2D)Resources.Load(filename + " Enabled", typeof(Texture2D));
                    } else if (kService.skinManager.developmentSkin) {
                        filename = "GUI Images/Control Button Icons/" + kService.skinManager.developmentSkinPrefix + "GUI Control Button Icon " + style;
                        iconDisabled = (Texture2D)Resources.Load(filename + " Disabled", typeof(Texture2D));
                        iconEnabled = (Texture2D)Resources.Load(filename + " Enabled", typeof(Texture2D));
                    } else {
                        filename = skin.prefix + "GUI Control Button Icon " + style;
                        iconDisabled = k.skinManager.LoadAsset(filename + " Disabled", typeof(Texture2D)) as Texture2D;
                        iconEnabled = k.skinManager.LoadAsset(filename + " Enabled", typeof(Texture2D)) as Texture2D;
                    }
                } catch (Exception) {}
                // An icon counts only when both the disabled and enabled textures loaded.
                hasIcon = (iconDisabled != null && iconEnabled != null);
            }
            if (expandable) {
                this.iconExpand = k.skinManager.LoadTextureFromSkin("GUI Text Game Window Button Compact");
                this.iconCollapse = k.skinManager.LoadTextureFromSkin("GUI Text Game Window Button Full");
            }
        } else {
            try {
                // This is the fallback path without a skin folder; the skin-specific path below is
                // tried first.
                filename = "GUI Images/Control Button Images/GUI Control Button Image " + this.id;
                string skinPrefix = k.skinManager.GetCurrentSkinBaseId();
                int skinSize = k.skinManager.GetCurrentSkinSize();

                // Outside OnGUI rendering the size folder is always 200. For example, base id B
                // with id intro gives "GUI Images/Control Button Images/B200/GUI Control Button
                // Image intro Disabled".
                if (k.service.UsingOnGUI() == false) {
                    skinSize = 200;
                }
                iconDisabled = (Texture2D)Resources.Load("GUI Images/Control Button Images/" + skinPrefix + skinSize + "/GUI Control Button Image " + this.id + " Disabled", typeof(Texture2D));

                // Unity's object truth test is false for a missing texture, so the generic path is
                // tried for each state separately.
                if (!iconDisabled) {
                    iconDisabled = (Texture2D)Resources.Load(filename + " Disabled", typeof(Texture2D));
                }

                iconEnabled = (Texture2D)Resources.Load("GUI Images/Control Button Images/" + skinPrefix + skinSize + "/GUI Control Button Image " + this.id + " Enabled", typeof(Texture2D));

                if (!iconEnabled) {
                    iconEnabled = (Texture2D)Resources.Load(filename + " Enabled", typeof(Texture2D));
                }
            } catch (Exception e) {
                RenderSharp.Debug.Log(e);
            }
            
            hasIcon = (iconDisabled != null && iconEnabled != null);
        }
    }

    //! Load button's thumbnail
    public virtual void LoadThumbnail() {
        // An empty id has no thumbnail to look up, and the thumbnail field keeps its current
        // value.
        if (kUtils.StringEmpty(id)) return;
        try {
            if (k.dataSource.IsBundleScene()) {
                // Bundle scenes take thumbnails from the first ThumbnailImageData object in the
                // scene, and other scenes load from Resources by id.
                thumbnail = ThumbnailImageData.FindObjectOfType<ThumbnailImageData>().GetThumbnailById(id);
            } else {
                thumbnail = (Texture2D)Resources.Load("GUI Images/Control Button Thumbnails/Thumbnail " + this.id, typeof(Texture2D));
            }

            if (thumbnail) {
                // The target size is 110 by 68 scaled by kGlobals.skinSize and floored. For
                // example, 1.5 gives 165 by 102.
                k.screen.AsyncScaleThumbnail(this, Mathf.FloorToInt(110f * kGlobals.skinSize), Mathf.FloorToInt(68f * kGlobals.skinSize));
            }
        } catch (Exception) {
            // Any failure, including a missing ThumbnailImageData object, leaves the thumbnail
            // null.
            thumbnail = null;
        }
    }

    //! Calculate if button is fixed size or compressable
    void CalcButtonFixed() {
        // Fixed and stretched types decide directly; only the default case (Button) measures
        // content against the style's fixedWidth.
        switch (type) {
        case ControlButtonType.ButtonFixed:
            isFixed = true;
            break;
        case ControlButtonType.ButtonStretched:
        case ControlButtonType.Image: // images don't have labels
            isFixed = false;
            break;
        default:
            GUISkin guiSkin = k.skinManager.GetCurrentGUISkin();
            // Without a current GUI skin, isFixed keeps its previous value.
            if (guiSkin) {
                float width = 0;
                GUIStyle buttonStyle = guiSkin.GetStyle("Control Button Fixed Disabled");
                GUIStyle labelStyle = guiSkin.GetStyle("Control Button Label");
                GUIStyle iconStyle = guiSkin.GetStyle("Control Button Icon");
                GUIStyle expandIconStyle = guiSkin.GetStyle("Control Button Expand Icon");

                // increase font size for text that's too small in japanese, chinese and korean
                int originalFontSize = labelStyle.fontSize;
                // For Japanese, Chinese and Korean, the label font size is raised with
                // kUtils.IncreaseByPercent(…, 20) before measuring, and the style is changed in
                // place on the shared skin.
                if (kData.language.id == "ja" || kData.language.id == "zh" || kData.language.id == "ko") {
                    labelStyle.fontSize = Mathf.RoundToInt(kUtils.IncreaseByPercent(labelStyle.fontSize, 20f));
                    labelStyle.fontStyle = FontStyle.Normal;
                }

                // Width adds button padding, label margins and text width, then the icon and
                // expand-icon widths when present. For example, padding 10+10 and a margined label
                // of 88 give 108.
                width += buttonStyle.padding.left + buttonStyle.padding.right;
                width += Mathf.FloorToInt(labelStyle.margin.left + labelStyle.margin.right + labelStyle.CalcSize(new GUIContent(label.GetText())).x);
                // Measures the texture for the current state; hasIcon guarantees that both
                // textures are non-null.
                if (hasIcon) width += iconStyle.margin.left + iconStyle.margin.right + (state ? iconEnabled.width : iconDisabled.width);
                if (expandable) {
                    // Depends on LoadIcons having loaded the expand and collapse textures, which
                    // it does only for expandable entries that are not images.
                    width += expanded ? iconCollapse.width : iconExpand.width;
                    width += expandIconStyle.padding.horizontal;
                    width += expandIconStyle.margin.horizontal;
                }
                // With a fixedWidth of 120, the 108 from the example above fits, so the button is
                // fixed; a width of 121 would make it compressible.
                isFixed = (width <= buttonStyle.fixedWidth);

                // restore font styles
                labelStyle.fontSize = originalFontSize;
            }
            break;
        }
    }

    #endregion // Support
}
