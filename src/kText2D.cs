/*
 * Shows a text label on screen, anchored either to a world-space point or to a fixed screen
 * corner, with a background, an optional selection frame, and flag, hint and link icons around it.
 * Start copies the inspector values into the original* and last* fields, instantiates one GUI
 * object per piece from prefabs, and applies textures, borders and colours. Each LateUpdate picks
 * the camera, runs DoPositionAndFadeDistance to place every piece and work out its alpha,
 * re-applies any inspector field that differs from its last* copy, refreshes which pieces are
 * enabled, and advances the show/hide fade. Once a GUIHierarchyText2D is attached, most setters
 * send their value to it instead of to the legacy GUIText and GUITexture components. Showing and
 * hiding go through SetActive, which either fades or switches at once.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Linq;
using LitJson;


[AddComponentMenu("Teltatix Assets NG/Text Elements/Text2D/Text2D")]
[Serializable]
public class kText2D : kAsset
{
    public TextAlignment alignment = TextAlignment.Center;
    public bool background = true;
    public Color backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.50f);
    /// <summary>
    /// Applied in Start only when backgroundTexture is set. Without a custom texture, a border
    /// built from kConstants and scaled by skin size is used instead.
    /// </summary>
    public RectSideOffset backgroundBorder = new RectSideOffset(0, 0, 0, 0);
    public Texture2D backgroundTexture;
    public Texture2D backgroundSelectedNormal;
    public Texture2D backgroundSelectedWrong;
    /// <summary>
    /// Used for the selection frame only when backgroundTexture is set. Otherwise
    /// AttachSelectionComponent uses 20 pixels per side, scaled by kGlobals.skinSize.
    /// </summary>
    public RectSideOffset backgroundSelectedBorder = new RectSideOffset(20, 20, 20, 20);
    public TextModeExclusion excludedFrom;
    public FontStyle fontStyle = FontStyle.Normal;
    /// <summary>
    /// The attribute keeps scene data saved under the field name "fixed". When true, the position
    /// comes from screen alignment and fixedOffset rather than from the transform, and the
    /// camera-distance and visibility fades are skipped.
    /// </summary>
    [FormerlySerializedAs("fixed")] public bool isFixed = false;
    /// <summary>
    /// With HorizontalAlign.None the label goes to the left side, or to the right side when the
    /// data reports a right-to-left language. Vertical None is treated like Top.
    /// </summary>
    public HorizontalAlign fixedHorzAlign;
    public VerticalAlign fixedVertAlign;
    public bool hideOnEdges;
    public kHint customHint;
    public float hintUptime;
    public bool ignoreRightToLeft = false;
    public int jsonDataIndex;
    /// <summary>
    /// Turns on clamping to the screen margins. The clamp only runs for non-fixed text that has a
    /// first line assigned.
    /// </summary>
    public bool stuck = false;
    /// <summary>
    /// When set, the offset from this transform to visibilityObject is the visibility vector.
    /// Otherwise visibilityPoint itself is used as that offset, not as an absolute position.
    /// </summary>
    public Transform visibilityObject;
    public Vector3 visibilityPoint;
    public float visibilityOffset = 0.0f;
    public int xmlParentIndex;
    public int xmlChildIndex;
    public bool ignoreGlobalSettings = false;
    protected kCameraControl currentCamera;
    protected GUIText guiTextComponent;
    protected GUITexture guiBackgroundComponent;
    protected GUITexture guiSelectionComponent;
    protected GUITexture guiFlagComponent;
    protected GUITexture guiHintComponent;
    protected GUITexture guiLinkComponent;
    /// <summary>
    /// Set at the end of DoPositionAndFadeDistance when the final text alpha is 0.001 or less.
    /// While it is true, UpdateGUIEnabledState disables every legacy piece.
    /// </summary>
    protected bool isFaded = false;
    protected TextLanguageMode languageMode;
    protected int lastFontSize;
    protected FontStyle lastFontStyle;
    protected float lastLineSpacing;
    protected bool lastVisible = false;
    protected TextHiddenState hidden;
    protected TextSelectedState selected;
    protected TextMode mode;
    protected int originalFontSize;
    protected float originalOffsetX;
    protected float originalOffsetY;
    protected float originalHintMaxWidth;
    protected Color originalBackgroundColor;
    protected Color originalTextColor;
    protected bool originalVisible;
    /// <summary>
    /// A single save slot. StoreVisible pushes the previous originalVisible into it, and
    /// RestoreVisible pulls it back, so only one level of nesting survives.
    /// </summary>
    protected bool storedVisible;
    protected bool originalBackground;
    protected bool originalBackgroundTextureColored;
    protected Texture originalBackgroundTexture;
    protected bool isStuck = false;
    protected int overlapOrderPosition;
    protected Text2DFadeState fadeState = Text2DFadeState.None;
    protected float fadeProgress = 0.0f;
    /// <summary>
    /// The endpoints that UpdateFade interpolates between to produce alphaFadeFactor during a show
    /// or hide fade.
    /// </summary>
    protected float fadeAlphaFrom;
    protected float fadeAlphaTo;
    /// <summary>
    /// Holds the text before right-to-left conversion. The label stores this text, while only the
    /// GUIText receives the converted form.
    /// </summary>
    protected string tempText;
    protected GUIHierarchyText2D guiHierarchyText2D;
    protected bool hasLink;
    protected kText2D[] order;
    protected Rect guiBackgroundComponentPixelInset;
    protected Color currentTextColor;
    /// <summary>
    /// When true, the built-in margin clamp is skipped, and the screen position given to
    /// SetStuckPosition is used whenever isStuck is set.
    /// </summary>
    protected bool externalStuckHandling = false;
    protected Vector3 stuckScreenPosition;
    protected Vector3 screenPosition;
    /// <summary>
    /// Scratch values reused inside single methods. They carry nothing from one call to the next.
    /// </summary>
    protected Color tempColor;
    protected Vector3 tempVec3;
    protected float angleToCamera = 0.0f;
    /// <summary>
    /// Shared by DoPositionAndFadeDistance and IsVisibleOnCamera, and refreshed from the camera
    /// manager at the start of each. The variable of the same name in LateUpdate is a separate
    /// local.
    /// </summary>
    private TransitionStruct currentTransition;
    private bool lastBackground;
    /// <summary>
    /// The value SetActiveComponents receives when doSetActiveComponentsCountdown reaches zero in
    /// LateUpdate.
    /// </summary>
    private bool setActiveComponentsValue;
    
    public virtual void Start()
    {
        // All setup is skipped outside play mode, so in the editor no GUI objects are created and
        // the fields keep their inspector values.
        if (Application.isPlaying)
        {
            // Initial settings
            originalFontSize = fontSize;
            // The snapshot is taken before any setter runs, because later setters and
            // SkinSizeMultiply compute from these values. Taking it after scaling would make the
            // scale apply twice.
            originalBackgroundColor = backgroundColor;
            originalTextColor = textColor;
            originalVisible = visible;
            originalBackground = background;
            originalOffsetX = fixedOffset.x;
            originalOffsetY = fixedOffset.y;
            originalPadding = padding;
            originalHintMaxWidth = hintMaxWidth;

            lastAlignment = alignment;
            lastFontSize = fontSize;
            lastFontStyle = fontStyle;
            lastLineSpacing = lineSpacing;
            lastVisible = visible;
            lastBackground = background;

            // The five GUI objects must exist before the texture, colour and alignment setters
            // below, because those setters do nothing on a missing component.
            CreateGUIText();
            CreateGUIBackground();
            CreateGUIFlag();
            CreateGUIHint();
            CreateGUILink();

            if (backgroundTexture)
            {
                originalBackgroundTexture = backgroundTexture;
                SetBackgroundTexture(backgroundTexture);
                SetBorder(guiBackgroundComponent, backgroundBorder);
            }
            else
            {
                // With no custom texture, the colour decides which shared resource texture is
                // used. originalBackgroundTextureColored records that choice so
                // ResetBackgroundTexture can pick the same texture again.
                if (kService.textManager.IsBackgroundColored(backgroundColor))
                {
                    originalBackgroundTextureColored = true;
                    SetBackgroundTexture(kService.textManager.text2DResources.backgroundColored);
                }
                else
                {
                    originalBackgroundTextureColored = false;
                    SetBackgroundTexture(kService.textManager.text2DResources.backgroundGrey);
                }
                // Each default border side is the kConstants value times kGlobals.skinSize,
                // rounded down. SetBorder may shrink it further for small font sizes.
                SetBorder(guiBackgroundComponent, new RectSideOffset(Mathf.FloorToInt(kConstants.TEXT2D_BG_BORDER_LEFT * kGlobals.skinSize), Mathf.FloorToInt(kConstants.TEXT2D_BG_BORDER_RIGHT * kGlobals.skinSize), Mathf.FloorToInt(kConstants.TEXT2D_BG_BORDER_TOP * kGlobals.skinSize), Mathf.FloorToInt(kConstants.TEXT2D_BG_BORDER_BOTTOM * kGlobals.skinSize)));
            }
            SetTextColor(textColor);
            // SetHintColor halves the colour passed in and SetLinkColor multiplies it by 0.5. Both
            // pieces therefore start at half this grey, and DoPositionAndFadeDistance later
            // overwrites their alpha every frame.
            SetHintColor(new Color(0.92156863f, 0.92156863f, 0.92156863f, 1));
            SetLinkColor(new Color(0.92156863f, 0.92156863f, 0.92156863f, 1));
            SetBackgroundColor(backgroundColor);
            SetAlignment(alignment);
            SetLineSpacing(lineSpacing);
            SetVisible(visible);
            // The label starts hidden at once. fadeState becomes FadedOut, the game object and all
            // pieces are deactivated, and SetMode resets the language, selection and hidden state.
            // Something must call SetActive(true) to show the label.
            SetActive(false, true);
            // SetText runs only for a non-empty inspector text. An empty text leaves the
            // background flags as they were captured above.
            if (text != "")
            {
                SetText(text);
            }
            // Lines whose base has no game object are bound to this object. Null entries in the
            // array are skipped.
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i] != null)
                {
                    if (lines[i].lineBase.gameObject == null)
                    {
                        lines[i].lineBase.gameObject = this.gameObject;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The order matters. Positioning runs first, using the camera chosen here. Dirty inspector
    /// fields are applied next, then enabled state is refreshed, then the fade advances. UpdateFade
    /// reassigns currentCamera to the manager's current camera, so after this method the field no
    /// longer holds any transition override made here.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (Application.isPlaying)
        {
            currentCamera = k.cameraManager.GetCurrentCamera();
            // Fix current camera if text object is not on it while fading
            if (k.cameraManager.IsFading())
            {
                // During a camera fade, if the object's layer is in the culling mask of only one
                // of the two cameras, that camera is used, so the label keeps tracking the view it
                // actually appears in. If both or neither camera sees the layer, the manager's
                // current camera stays.
                TransitionStruct currentTransition = k.cameraManager.GetCurrentTransition();

                if (currentTransition != null)
                {
                    bool fromVisible = currentTransition.fromCamera != null && k.cameraManager.IsLayerOnLayerMask(gameObject.layer, currentTransition.fromCamera.GetComponent<Camera>().cullingMask);
                    bool toVisible = currentTransition.toCamera != null && k.cameraManager.IsLayerOnLayerMask(gameObject.layer, currentTransition.toCamera.GetComponent<Camera>().cullingMask);
                    if (fromVisible != toVisible)
                    {
                        if (fromVisible)
                        {
                            currentCamera = currentTransition.fromCamera;
                        }
                        else if (toVisible)
                        {
                            currentCamera = currentTransition.toCamera;
                        }
                    }
                }
            }

            DoPositionAndFadeDistance();
            // Each check compares a public field with its last applied copy. An inspector or
            // script change to the field is therefore applied on the next frame even if no setter
            // was called.
            if (lastAlignment != alignment)
            {
                SetAlignment(alignment);
            }
            if (lastFontSize != fontSize)
            {
                SetFontSize(fontSize);
            }
            if (lastFontStyle != fontStyle)
            {
                SetFontStyle(fontStyle);
            }
            if (lastLineSpacing != lineSpacing)
            {
                SetLineSpacing(lineSpacing);
            }
            if (lastVisible != visible)
            {
                SetVisible(visible);
            }

            // Keeps the background's opacity in proportion to the text's. For example, with
            // original background alpha 0.5 and original text alpha 1, the multiplier is 0.5, so
            // text alpha 0.6 gives background alpha 0.3. If the original text alpha was 0, the
            // original background alpha is used as the multiplier directly.
            if (useBackgroundAlphaModifier)
            {
                var backgroundAlphaMultiplier = 1f;
                if (originalTextColor.a > 0)
                {
                    backgroundAlphaMultiplier = originalBackgroundColor.a * 1f / (originalTextColor.a * 1f);
                }
                else
                {
                    backgroundAlphaMultiplier = originalBackgroundColor.a;
                }
                backgroundColor.a = textColor.a * backgroundAlphaMultiplier;
            }
            
            UpdateGUIEnabledState();

            UpdateFade();

            // The hierarchy label is refreshed only when the background flag changes, and
            // lastBackground is tracked only while a hierarchy object is attached.
            if (guiHierarchyText2D != null)
            {
                if (background != lastBackground)
                {
                    guiHierarchyText2D.UpdateLabel();
                    lastBackground = background;
                }
            }

            // FadeIn sets the countdown to 2. This LateUpdate turns it into 1, the next into 0,
            // and the third calls SetActiveComponents, which resets it to -1 before the decrement
            // makes it -2. Any negative value means nothing is pending.
            if (doSetActiveComponentsCountdown >= 0)
            {
                if (doSetActiveComponentsCountdown == 0)
                {
                    SetActiveComponents(setActiveComponentsValue);
                }
                doSetActiveComponentsCountdown--;
            }
        }
    }

    /////////////////////
    //                 //
    // PUBLIC SETTINGS //
    //                 //
    /////////////////////

    public virtual void SetBackgroundAlphaModifier(bool _state)
    {
        // Only LateUpdate reads this flag, when it rescales backgroundColor.a from textColor.a.
        useBackgroundAlphaModifier = _state;
    }

    public virtual void AttachSelectionComponent(Texture2D texture)
    {
        // The selection piece comes from the text manager rather than from a prefab. If none is
        // returned, the method does nothing and the label stays without a selection frame.
        guiSelectionComponent = kService.textManager.GetGUISelectionComponent();
        if (guiSelectionComponent)
        {
            guiSelectionComponent.gameObject.layer = gameObject.layer;
            guiSelectionComponent.texture = texture;
            SetPixelInset(guiSelectionComponent, texture);
            if (backgroundTexture)
            {
                // With a custom background, the inspector's selected border is copied into a new
                // RectSideOffset. Otherwise 20 pixels per side are scaled by skin size. SetBorder
                // may then shrink either one for small fonts.
                SetBorder(guiSelectionComponent, new RectSideOffset(backgroundSelectedBorder.left, backgroundSelectedBorder.right, backgroundSelectedBorder.top, backgroundSelectedBorder.bottom));
            }
            else
            {
                SetBorder(guiSelectionComponent, new RectSideOffset(Mathf.FloorToInt(20 * kGlobals.skinSize), Mathf.FloorToInt(20 * kGlobals.skinSize), Mathf.FloorToInt(20 * kGlobals.skinSize), Mathf.FloorToInt(20 * kGlobals.skinSize)));
            }
            // Running LateUpdate here places and colours the new piece at once, so it does not
            // appear for a frame at the position of its previous use. The piece is activated only
            // when this object is active in the hierarchy and OnGUI rendering is in use.
            LateUpdate();
            guiSelectionComponent.gameObject.SetActive(gameObject.activeInHierarchy && k.service.UsingOnGUI());
            UpdateGUIEnabledState();
        }
    }

    public virtual void DetachSelectionComponent()
    {
        if (guiSelectionComponent)
        {
            // The piece is moved to viewport (-1, -1), made fully transparent, stripped of its
            // texture, disabled and deactivated. Clearing the field then makes
            // DoPositionAndFadeDistance and SetSelectionAlpha skip it.
            guiSelectionComponent.transform.position = new Vector3(-1, -1, 0);
            tempColor = guiSelectionComponent.color;
            tempColor.a = 0;
            guiSelectionComponent.color = tempColor;
            guiSelectionComponent.texture = null;
            guiSelectionComponent.enabled = false;
            guiSelectionComponent.gameObject.SetActive(false);
            guiSelectionComponent = null;
        }
    }

    public virtual void SetText(string _text)
    {
        SetText(_text, true);
    }

    public virtual void SetText(string _text, bool _useRTLCache)
    {
        // When the label does not load from a data file and the inspector text is non-empty, that
        // text replaces the argument. Calls with other text then have no visible effect.
        if (!loadFromDataFile)
        {
            if (!string.IsNullOrEmpty(text))
            {
                _text = text;
            }
        }

        tempText = _text;

        label.SetRawText(tempText);

        // Empty text turns off both the background and its saved original. A later non-empty text
        // restores the background only if the export window has this text selected, since
        // originalBackground stays false.
        if (kUtils.StringEmpty(tempText))
        {
            background = false;
            originalBackground = false;
        }
        else
        {
            if (k.windowExerciseExport.IsTextSelected(this))
            {
                background = true;
            }
            else
            {
                background = originalBackground;
            }
        }

        // Right-to-Left languages
        if (k.data.IsRightToLeft(languageMode) && !ignoreRightToLeft)
        {
            // Right-to-left conversion is applied only to the string sent to the GUIText
            // component. The label keeps the unconverted text. With _useRTLCache the overload that
            // also takes this game object is called.
            if (_useRTLCache)
            {
                _text = kConverter.TextToRTL(_text, this.gameObject);
            }
            else
            {
                _text = kConverter.TextToRTL(_text);
            }
        }

        if (guiTextComponent)
        {
            guiTextComponent.text = _text;
        }

        // Re-applying visibility updates the lines, which are shown only while the label's text is
        // non-empty.
        SetVisible(visible);


        label.SetNewText(tempText);
        if (guiHierarchyText2D != null && guiHierarchyText2D.textButton != null && guiHierarchyText2D.textButton.label != null)
        {
            guiHierarchyText2D.UpdateLabel();
        }
    }

    public virtual string GetText()
    {
        // Returns an empty string instead of throwing when no label exists.
        if (label != null)
        {
            return label.GetText();
        }
        else
        {
            return "";
        }
    }
    #region + hintLabel +
    protected GUITextData hintLabel = new GUITextData();

    public virtual GUITextData GetHintLabel()
    {
        return hintLabel;
    }
    #endregion

    public virtual Vector3 GetScreenPosition()
    {
        return screenPosition;
    }

    public virtual string GetRawText()
    {
        if (label != null)
        {
            // For data-file text the raw text is preferred. The processed text is the fallback
            // when the raw text is empty, and the only source for inspector-driven text.
            if (loadFromDataFile)
            {
                if (label.GetRawText() != "")
                {
                    return label.GetRawText();
                }
                else
                {
                    return label.GetText();
                }
            }
            else
            {
                return label.GetText();
            }
        }
        else
        {
            return "";
        }
    }

    public virtual void SetHint(string _hint)
    {
        // Both the local hint label and an attached hierarchy object receive the new hint.
        if (hintLabel != null)
        {
            hintLabel.SetNewText(_hint);
        }
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetHint(_hint);
        }
    }

    public virtual string GetHint()
    {
        string returnValue = hintLabel.GetText();
        // Falls back to the raw hint text when the processed text is empty.
        if (returnValue == "")
        {
            returnValue = hintLabel.GetRawText();
        }
        return returnValue;
    }

    public virtual bool HasText()
    {
        return hintLabel != null && label.HasText();
    }

    public virtual bool HasHint()
    {
        return hintLabel != null && hintLabel.HasText();
    }

    public virtual void SetMode(TextMode _mode)
    {
        // Every mode change resets the language to primary and clears selection, which detaches
        // any selection frame. Only Default and ExtraVisible keep the text itself visible. mode is
        // assigned last, so anything these calls read still sees the previous mode.
        SetLanguageMode(TextLanguageMode.Primary);
        SetSelectedState(TextSelectedState.None);
        if (_mode == TextMode.Default || _mode == TextMode.ExtraVisible)
        {
            SetHiddenState(TextHiddenState.Visible);
        }
        else
        {
            SetHiddenState(TextHiddenState.Hidden);
        }
        mode = _mode;
    }

    public virtual TextMode GetMode()
    {
        return mode;
    }

    public virtual void SetLanguageMode(TextLanguageMode _languageMode)
    {
        // Only Primary and Secondary change the flag texture, using each language's small flag.
        // Any other value is still stored as the language mode.
        switch (_languageMode)
        {
            case TextLanguageMode.Primary:
                SetFlagTexture(kData.language.flags.small);
                break;
            case TextLanguageMode.Secondary:
                SetFlagTexture(kData.secondaryLanguage.flags.small);
                break;
        }
        languageMode = _languageMode;

        if (guiHierarchyText2D)
        {
            guiHierarchyText2D.SetLanguageMode(_languageMode);
        }
    }

    public virtual TextLanguageMode GetLanguageMode()
    {
        return languageMode;
    }

    public virtual Color GetCurrentTextColor()
    {
        return currentTextColor;
    }

    public virtual void SetSelectedState(TextSelectedState state)
    {
        switch (state)
        {
            // The selection textures come from the text manager's shared resources, not from this
            // component's backgroundSelectedNormal or backgroundSelectedWrong fields. The state is
            // stored again after the switch, so a value outside the three cases is kept without
            // touching the selection piece.
            case TextSelectedState.None:
                DetachSelectionComponent();
                selected = state;
                break;
            case TextSelectedState.Normal:
                AttachSelectionComponent(kService.textManager.text2DResources.backgroundSelectedNormal);
                selected = state;
                break;
            case TextSelectedState.Wrong:
                AttachSelectionComponent(kService.textManager.text2DResources.backgroundSelectedWrong);
                selected = state;
                break;
        }
        selected = state;

        if (guiHierarchyText2D)
        {
            guiHierarchyText2D.SetSelectedState(state);
        }
    }

    public virtual TextSelectedState GetSelectedState()
    {
        return selected;
    }

    public virtual void SetHiddenState(TextHiddenState state)
    {
        switch (state)
        {
            // Visible enables the text only when the visible flag is also set. Hidden always
            // disables it. Any other value changes neither the components nor the hidden field.
            case TextHiddenState.Visible:
                if (guiTextComponent)
                {
                    guiTextComponent.enabled = visible;
                }
                if (guiHierarchyText2D != null)
                {
                    guiHierarchyText2D.SetTextEnabled(visible);
                }
                hidden = state;
                break;
            case TextHiddenState.Hidden:
                if (guiTextComponent)
                {
                    guiTextComponent.enabled = false;
                }
                if (guiHierarchyText2D != null)
                {
                    guiHierarchyText2D.SetTextEnabled(false);
                }
                hidden = state;
                break;
        }
    }

    public virtual TextHiddenState GetHiddenState()
    {
        return hidden;
    }

    public void SetUpdatePosition(bool _updatePosition, int delay)
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetUpdatePosition(_updatePosition, delay);
        }
    }

    public virtual void SetActive(bool _active)
    {
        SetActive(_active, false);
    }

    public virtual void SetActive(bool _active, bool setImmediately)
    {
        // Activating first runs a full LateUpdate, so position and alpha are current before
        // anything is shown.
        if (_active)
        {
            LateUpdate();
        }
        // If a fade is already running, the change is forced to be immediate. Interrupting a fade
        // therefore snaps straight to the requested end state instead of starting a new fade.
        if (fadeState == Text2DFadeState.FadingIn || fadeState == Text2DFadeState.FadingOut)
        {
            setImmediately = true;
        }

        if (setImmediately)
        {
            // The immediate path restores the object's own layer, clears fade progress and sets
            // alphaFadeFactor to 1 before activating or deactivating every piece.
            SetComponentsLayer(gameObject.layer);
            fadeProgress = 0;
            alphaFadeFactor = 1f;
            if (_active)
            {
                fadeState = Text2DFadeState.FadedIn;
            }
            else
            {
                fadeState = Text2DFadeState.FadedOut;
            }

            if (_active)
            {
                SetActiveComponents(true);
            }
            else
            {
                SetActiveComponents(false);
            }
        }
        else
        {
            // FadeIn starts only from FadedOut or None, and FadeOut only from FadedIn or None. A
            // request in the state already reached leaves the fade untouched.
            if (_active)
            {
                FadeIn();
            }
            else
            {
                FadeOut();
            }
        }

        // Deactivation always re-applies the current mode. That clears selection and the secondary
        // language, so the label comes back in its default state.
        if (_active == false)
        {
            SetMode(mode);
        }

        UpdateGUIEnabledState();
    }


    public virtual void SetVisible(bool _visible, bool withLines)
    {
        // lastVisible is updated too, so LateUpdate does not apply the same value again next
        // frame.
        visible = _visible;
        lastVisible = _visible;

        if (withLines)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i])
                {
                    lines[i].SetVisible(!kUtils.StringEmpty(label.GetText()) && _visible);
                }
            }
        }
        
        // Enabled state is refreshed here only under OnGUI rendering. Otherwise the next
        // LateUpdate refreshes it.
        if(k.service.UsingOnGUI())
        {
            UpdateGUIEnabledState();
        }
    }

    public virtual void SetVisible(bool _visible)
    {
        SetVisible(_visible, true);
    }

    public virtual GUIText GetGUITextComponent()
    {
        return guiTextComponent;
    }

    public virtual GUITexture GetGUIBackgroundComponent()
    {
        return guiBackgroundComponent;
    }

    public virtual GUITexture GetGUISelectionComponent()
    {
        return guiSelectionComponent;
    }

    public virtual GUITexture GetGUIFlagComponent()
    {
        return guiFlagComponent;
    }

    public virtual GUITexture GetGUIHintComponent()
    {
        return guiHintComponent;
    }

    public virtual GUITexture GetGUILinkComponent()
    {
        return guiLinkComponent;
    }

    public virtual void SetFontSize(int _fontSize)
    {
        fontSize = _fontSize;
        lastFontSize = _fontSize;

        if (guiHierarchyText2D != null)
        {
            // An attached hierarchy object receives the size with the skin scale removed. For
            // example, fontSize 30 with skinSize 1.5 sends 20. The legacy GUIText receives the
            // scaled size directly.
            guiHierarchyText2D.SetFontSize(Mathf.FloorToInt(_fontSize / kGlobals.skinSize));
        }
        else
        {
            if (guiTextComponent)
            {
                guiTextComponent.fontSize = _fontSize;
            }
        }
    }

    public virtual void SetFontStyle(FontStyle _fontStyle)
    {
        if (guiTextComponent)
        {
            guiTextComponent.fontStyle = _fontStyle;
        }
        fontStyle = _fontStyle;
        lastFontStyle = _fontStyle;
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetFontStyle(_fontStyle);
        }
    }

    public virtual void SetRelativeFontSize(int relativeFontSize)
    {
        // Treats relativeFontSize as a percentage of the original size, then applies the skin
        // scale. For example, an original size of 20 at 150 percent with skinSize 1 gives
        // round(30) = 30.
        SetFontSize(Mathf.RoundToInt(originalFontSize * 0.01f * relativeFontSize * kGlobals.skinSize));
    }

    public virtual int GetOriginalFontSize()
    {
        return originalFontSize;
    }

    public virtual Color GetOriginalBackgroundColor()
    {
        return originalBackgroundColor;
    }

    public virtual Color GetOriginalTextColor()
    {
        return originalTextColor;
    }

    public virtual bool GetStoredVisible()
    {
        // Returns originalVisible, which StoreVisible overwrites with the current visible flag.
        return originalVisible;
    }

    public virtual void StoreVisible()
    {
        // Order matters: the old value is saved before being overwritten, so RestoreVisible can
        // bring it back.
        storedVisible = originalVisible;
        originalVisible = visible;
    }

    public virtual void RestoreVisible()
    {
        originalVisible = storedVisible;
    }

    public virtual bool GetOriginalBackground()
    {
        return originalBackground;
    }

    public virtual kCameraControl GetCurrentCamera()
    {
        return currentCamera;
    }

    /// <summary>
    /// Gets the screen rect (bounding box surrounding background and text).
    /// </summary>
    public virtual Rect GetScreenRect()
    {
        // Sources are tried in priority order: the hierarchy rect, then the background when it is
        // visible, then the text alone, then an empty rect.
        Rect rect = new Rect(0,0,0,0);
        if (guiHierarchyText2D != null)
        {
            rect = guiHierarchyText2D.GetRect();
        }
        else if (IsBackgroundVisible() && guiBackgroundComponent)
        {
            rect = guiBackgroundComponent.GetScreenRect();
        }
        else if (guiTextComponent)
        {
            rect = guiTextComponent.GetScreenRect();
        }
        else
        {
            rect = new Rect(0, 0, 0, 0);
        }
        return rect;
    }

    public virtual Rect GetScreenRectWithIcons()
    {
        Rect rect = new Rect(0, 0, 0, 0);
        // This method does not consult the hierarchy object. Flag and link widths extend the rect
        // to the left, and the hint width extends it to the right. For example, a background at x
        // 100 with width 200 and an enabled 32-pixel flag gives x 68 with width 232.
        if (IsBackgroundVisible() && guiBackgroundComponent)
        {
            rect = guiBackgroundComponent.GetScreenRect();
        }
        else if (guiTextComponent)
        {
            rect = guiTextComponent.GetScreenRect();
        }
        // Add possible width of flag
        if (guiFlagComponent != null && guiFlagComponent.enabled)
        {
            rect = new Rect(rect.xMin - guiFlagComponent.pixelInset.width, rect.yMin, rect.width + guiFlagComponent.pixelInset.width, rect.height);
        }
        // Add possible width of link
        if (guiLinkComponent != null && guiLinkComponent.enabled)
        {
            rect = new Rect(rect.xMin - guiLinkComponent.pixelInset.width, rect.yMin, rect.width + guiLinkComponent.pixelInset.width, rect.height);
        }
        // Add possible width of hint
        if (guiHintComponent != null && guiHintComponent.enabled)
        {
            rect.width = rect.width + guiHintComponent.pixelInset.width;
        }
        return rect;
    }

    #region + text2DResources +

    public virtual void UpdateTextures()
    {
        // Only labels without a custom background swap textures. The local variable here, not the
        // field, holds the choice. Selection in the export window forces the grey texture even for
        // coloured backgrounds.
        if (!backgroundTexture)
        {
            Texture2D backgroundTexture = null;
            if (k.textManager.IsBackgroundColored(backgroundColor) && !k.windowExerciseExport.IsTextSelected(this))
            {
                backgroundTexture = k.textManager.text2DResources.backgroundColored;
            }
            else
            {
                backgroundTexture = k.textManager.text2DResources.backgroundGrey;
            }
            if (backgroundTexture)
            {
                SetBackgroundTexture(backgroundTexture);
            }
        }
        // Re-applying the current selection state reloads the selection texture. For Normal and
        // Wrong this fetches a selection piece from the text manager again.
        SetSelectedState(selected);

        Texture2D hintTexture = k.textManager.text2DResources.hintTexture;
        if (hintTexture && guiHintComponent)
        {
            guiHintComponent.texture = hintTexture;
            SetPixelInset(guiHintComponent, hintTexture);
        }

        Texture2D linkTexture = k.textManager.text2DResources.GetLinkTexture();
        if (linkTexture && guiLinkComponent)
        {
            guiLinkComponent.texture = linkTexture;
            SetPixelInset(guiLinkComponent, linkTexture);
        }
    }

    public virtual void UpdateFont()
    {
        SetFont(kSkinManager.skin.fontRegular);
    }
    #endregion

    public virtual bool IsBackgroundVisible()
    {
        // The background counts as visible only when the label is visible and it is switched on,
        // the mode is not Default, or the text is selected.
        return visible && (background || mode != TextMode.Default || selected != TextSelectedState.None);
    }

    public virtual bool IsTranslatable()
    {
        // The flag shows only when all four conditions hold: the text is translatable, it comes
        // from a data file, the two language ids differ, and the mode is not Game.
        return translatable && loadFromDataFile && kService.data.languageId != kService.data.secondaryLanguageId && mode != TextMode.Game;
    }

    public virtual bool IsStuck()
    {
        return isStuck;
    }

    public virtual void SetExternalStuckHandling(bool _externalStuckHandling)
    {
        externalStuckHandling = _externalStuckHandling;
    }

    public virtual void SetStuckPosition(Vector3 _stuckPosition, bool _isStruck)
    {
        // The screen position is used by DoPositionAndFadeDistance only while
        // externalStuckHandling is on and isStuck is true.
        stuckScreenPosition = _stuckPosition;
        isStuck = _isStruck;
    }

    public virtual Vector3 GetStuckPosition()
    { 
        // Returns the world-space point computed when the label was last clamped, not the screen
        // position passed to SetStuckPosition.
        return stuckPosition;
    }

    public virtual void SkinSizeMultiply()
    {
        // Everything is recomputed from the original* values, so repeated calls do not compound.
        // For example, an original size of 20 with kGlobals.fontSize 100 and skinSize 1.5 gives
        // round(30) = 30.
        SetFontSize((Mathf.RoundToInt(originalFontSize * 0.01f * kGlobals.fontSize * kGlobals.skinSize)));
        hintMaxWidth = originalHintMaxWidth;
        // The hint width is scaled only for OnGUI rendering. Padding and the default border are
        // rescaled only when there is no custom background texture.
        if (k.service.UsingOnGUI())
        {
            hintMaxWidth *= kGlobals.skinSize;
        }
        fixedOffset.x = originalOffsetX * kGlobals.skinSize;
        fixedOffset.y = originalOffsetY * kGlobals.skinSize;
        if (!backgroundTexture)
        {
            padding.left = Mathf.FloorToInt(originalPadding.left * kGlobals.skinSize);
            padding.right = Mathf.FloorToInt(originalPadding.right * kGlobals.skinSize);
            padding.top = Mathf.FloorToInt(originalPadding.top * kGlobals.skinSize);
            padding.bottom = Mathf.FloorToInt(originalPadding.bottom * kGlobals.skinSize);
            SetBorder(guiBackgroundComponent, new RectSideOffset(Mathf.FloorToInt(kConstants.TEXT2D_BG_BORDER_LEFT * kGlobals.skinSize), Mathf.FloorToInt(kConstants.TEXT2D_BG_BORDER_RIGHT * kGlobals.skinSize), Mathf.FloorToInt(kConstants.TEXT2D_BG_BORDER_TOP * kGlobals.skinSize), Mathf.FloorToInt(kConstants.TEXT2D_BG_BORDER_BOTTOM * kGlobals.skinSize)));
        }
    }

    public virtual string GetTranslationId()
    {
        return translationId;
    }

    public virtual void SetTranslationId(string _text)
    {
        translationId = _text;
    }

    public virtual void CheckLinks()
    {
        // hasLink decides whether the link icon can be enabled, and shifts the flag further out by
        // 1.2 link widths.
        hasLink = k.links.HasLink(translationId);
    }

    #region + overriddenFixedPositioning +

    private HorizontalAlign overriddenFixedHorzAlign;
    private VerticalAlign overriddenFixedVertAlign;
    private bool overrideFixedPositioning;
    private Vector2 fixedPosition;
    private Rect textRect;

    public virtual void OverrideFixedPositioning(HorizontalAlign _fixedHorzAlign, VerticalAlign _fixedVertAlign)
    {
        // While the override is on, the virtual-screen branch of DoPositionAndFadeDistance anchors
        // the label left by fixedOffset.x and bottom by fixedOffset.y, whatever the configured
        // aligns are.
        overriddenFixedHorzAlign = _fixedHorzAlign;
        overriddenFixedVertAlign = _fixedVertAlign;
        overrideFixedPositioning = true;
    }

    
    #endregion

    public virtual Rect GetGUITextComponentScreenRect()
    {
        // There is no null check here. DoPositionAndFadeDistance calls this only after confirming
        // the text component exists.
        return guiTextComponent.GetScreenRect();
    }

    /////////////
    //         //
    // METHODS //
    //         //
    /////////////

    /////////////////////////////////////////////////////////////////////////////////
    //                                                                             //
    /////////////////////////////////////////////////////////////////////////////////

    // Set text position (keeping the screen space position) and fade distance factor to also have a value before they are rendered
    private void DoPositionAndFadeDistance()
    {
        // For switch transitions that fade through a solid colour or texture, the label follows
        // the outgoing camera until smoothTime reaches 0.5 and the incoming camera afterwards,
        // matching the moment the view changes behind the fade.
        currentTransition = k.cameraManager.GetCurrentTransition();
        if (currentTransition != null && currentTransition.transitionType == TransitionType.Switch && currentTransition.fadingStruct != null)
        {
            if (currentTransition.fadingStruct.method == FadingMethod.SolidColor || currentTransition.fadingStruct.method == FadingMethod.Texture)
            {
                // Halfway here
                if (currentTransition.smoothTime < 0.5f)
                {
                    currentCamera = currentTransition.fromCamera;
                }
                else
                {
                    currentCamera = currentTransition.toCamera;
                }
            }
        }

        int i = 0;
        var viewportPoint = new Vector3();

        // Without the text component, the background component and a camera, nothing runs.
        // Position, alpha and isFaded then keep their previous values.
        if (guiTextComponent && guiBackgroundComponent && currentCamera)
        { 
            bool isRightToLeft = k.data.IsRightToLeft(languageMode);
            var vectorToVisibilityPoint = visibilityObject ? visibilityObject.position - transform.position : visibilityPoint;

            // Get sizes, positions and depth
            textRect = guiHierarchyText2D != null ? GetScreenRect() : GetGUITextComponentScreenRect();
            // The pixel inset is relative to the viewport point where the piece sits, so the rect
            // is re-centred on zero. Background padding is added only for the legacy path, since
            // the hierarchy rect already covers it.
            if (IsBackgroundVisible() && guiHierarchyText2D == null)
            {
                if (backgroundTexture)
                {
                    // With a custom texture the padding plus 13 and 5 pixels is added. For
                    // example, text 100x20 with padding 8, 8, 8, 9 gives 129x42, with x = -64.5 +
                    // 1 - 8 + 8 = -63.5 and y = -21 - 0.5 + 8 - 9 = -22.5.
                    textRect.width = textRect.width + (13 + padding.left + padding.right);
                    textRect.height = textRect.height + (5 + padding.top + padding.bottom);
                    textRect.x = -(textRect.width * 0.5f) + 1f - (padding.left) + padding.right;
                    textRect.y = -(textRect.height * 0.5f) - 0.5f + (padding.top) - padding.bottom;
                }
                else
                {
                    // Without a custom texture, 30 and 23 skin-scaled pixels are added. At
                    // skinSize 1, text 100x20 becomes 130x43 with x -64 and y -22.5.
                    textRect.width = textRect.width + 30 * kGlobals.skinSize;
                    textRect.height = textRect.height + 23 * kGlobals.skinSize;
                    textRect.x = -(textRect.width * 0.5f) + 1;
                    textRect.y = -(textRect.height * 0.5f) - 1;
                }
            }
            else
            {
                textRect.x = -(textRect.width * 0.5f);
                textRect.y = -(textRect.height * 0.5f);
            }
            if (hidden != TextHiddenState.Visible)
            {
                // Text in a hidden state gets a placeholder box of fixed size, whatever its real
                // text measures.
                textRect.width = kConstants.TEXTGAME_HIDDEN_TEXT_WIDTH * kGlobals.skinSize;
                textRect.height = kConstants.TEXTGAME_HIDDEN_TEXT_HEIGHT * kGlobals.skinSize;
                textRect.x = -(textRect.width * 0.5f) + 1;
                textRect.y = -(textRect.height * 0.5f) - 1;
            }

            if (isFixed)
            {
                Vector2 desiredPixelPosition = Vector2.zero;
                if (fixedAlignTo == FixedAlignTo.VirtualScreen)
                {
                    HorizontalAlign fixedHorzAlign = overrideFixedPositioning ? overriddenFixedHorzAlign : this.fixedHorzAlign;
                    VerticalAlign fixedVertAlign = overrideFixedPositioning ? overriddenFixedVertAlign : this.fixedVertAlign;

                    // Horizontal alignment
                    if (overrideFixedPositioning || fixedHorzAlign == HorizontalAlign.None && !k.data.IsRightToLeft() || fixedHorzAlign == HorizontalAlign.Left)
                    {
                        // desiredPixelPosition is the rect's top-left corner, counted from the top
                        // of the screen. For Center, x is half the screen width minus half the
                        // rect width, which centres the label. For Right, the rect's right edge
                        // lands fixedOffset.x from the screen's right edge.
                        desiredPixelPosition.x = fixedOffset.x;
                    }
                    else if (fixedHorzAlign == HorizontalAlign.Center)
                    {
                        desiredPixelPosition.x = Screen.width * 0.5f - (textRect.width) * 0.5f;
                    }
                    else if (fixedHorzAlign == HorizontalAlign.Right || fixedHorzAlign == HorizontalAlign.None && k.data.IsRightToLeft())
                    {
                        desiredPixelPosition.x = Screen.width - (textRect.width + fixedOffset.x);
                    }

                    // Vertical alignment
                    if (overrideFixedPositioning)
                    {
                        // Converting back later gives Screen.height - (y - textRect.y). For
                        // example, top alignment with offset 10 and rect height 40 puts the centre
                        // at Screen.height - 30, so the rect's top edge sits 10 pixels below the
                        // screen top.
                        desiredPixelPosition.y = Screen.height - (textRect.height + fixedOffset.y);
                    } 
                    else if (fixedVertAlign == VerticalAlign.Top || fixedVertAlign == VerticalAlign.None)
                    {
                        desiredPixelPosition.y = fixedOffset.y;
                    }
                    else if (fixedVertAlign == VerticalAlign.Center)
                    {
                        desiredPixelPosition.y = Screen.height * 0.5f - (textRect.height) * 0.5f;
                    }
                    else if (fixedVertAlign == VerticalAlign.Bottom)
                    {
                        desiredPixelPosition.y = (Screen.height - (textRect.height + fixedOffset.y));
                    }
                }
                else // FixedAlignTo.Screen
                {
                    // Horizontal alignment
                    if (fixedHorzAlign == HorizontalAlign.None && !k.data.IsRightToLeft() || fixedHorzAlign == HorizontalAlign.Left)
                    {
                        // The Screen branch measures against the kScreen.rect edges instead of the
                        // full screen, and does not read the positioning override.
                        desiredPixelPosition.x = kScreen.rect.Left(Mathf.FloorToInt(fixedOffset.x));
                    }
                    else if (fixedHorzAlign == HorizontalAlign.Center)
                    {
                        desiredPixelPosition.x = kScreen.rect.HorzCenter(Mathf.FloorToInt(textRect.width));
                    }
                    else if (fixedHorzAlign == HorizontalAlign.Right || fixedHorzAlign == HorizontalAlign.None && k.data.IsRightToLeft())
                    {
                        desiredPixelPosition.x = kScreen.rect.Right(Mathf.FloorToInt(textRect.width + fixedOffset.x));
                    }

                    // Vertical alignment
                    if (fixedVertAlign == VerticalAlign.None || fixedVertAlign == VerticalAlign.Top)
                    {
                        desiredPixelPosition.y = kScreen.rect.Top(Mathf.FloorToInt(fixedOffset.y));
                    }
                    else if (fixedVertAlign == VerticalAlign.Center)
                    {
                        desiredPixelPosition.y = kScreen.rect.VertCenter(Mathf.FloorToInt((textRect.height) * 0.5f));
                    }
                    else if (fixedVertAlign == VerticalAlign.Bottom)
                    {
                        desiredPixelPosition.y = kScreen.rect.Bottom(Mathf.FloorToInt(textRect.height + fixedOffset.y));
                    }
                }

                // A translatable label anchored on the flag's side (left, or None, for
                // left-to-right; right, or None, for right-to-left) moves inward by the flag width
                // plus 15 pixels so the flag stays on screen. A hinted label anchored on the other
                // side moves the opposite way. With a 32-pixel flag, a left-anchored centre moves
                // 47 pixels right.
                var flagOffsetX = 0f;
                var flagOffsetY = 0f;
                if (isRightToLeft)
                {
                    if (IsTranslatable() && (fixedHorzAlign == HorizontalAlign.Right || fixedHorzAlign == HorizontalAlign.None))
                    {
                        flagOffsetX = guiFlagComponent.pixelInset.width + 15;
                    }
                    else if (HasHint() && fixedHorzAlign == HorizontalAlign.Left)
                    {
                        flagOffsetX = -(guiHintComponent.pixelInset.width + 15);
                    }
                    // In right-to-left mode the shift is subtracted, mirroring the left-to-right
                    // case. flagOffsetY is always 0 here.
                    viewportPoint = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(new Vector3(desiredPixelPosition.x - textRect.x - flagOffsetX, Screen.height - (desiredPixelPosition.y - textRect.y + flagOffsetY), 0));
                }
                else
                {
                    if (IsTranslatable() && (fixedHorzAlign == HorizontalAlign.Left || fixedHorzAlign == HorizontalAlign.None))
                    {
                        flagOffsetX = guiFlagComponent.pixelInset.width + 15;
                    }
                    else if (HasHint() && fixedHorzAlign == HorizontalAlign.Right)
                    {
                        flagOffsetX = -(guiHintComponent.pixelInset.width + 15);
                    }
                    viewportPoint = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(new Vector3(desiredPixelPosition.x - textRect.x + flagOffsetX, Screen.height - (desiredPixelPosition.y - textRect.y + flagOffsetY), 0));
                }
            }
            else
            {
                // For world-anchored text the viewport z is the depth in front of the camera. The
                // alpha step treats z at or below 0 as behind the camera.
                viewportPoint = currentCamera.GetComponent<Camera>().WorldToViewportPoint(transform.position);
            }

            screenPosition = currentCamera.GetComponent<Camera>().ViewportToScreenPoint(viewportPoint);

            if (stuck)
            {
                // The clamp needs an existing first line, because the lines' average screen
                // position is what the label slides toward when it is pushed inside the margins.
                if (lines.Length > 0 && lines[0])
                {
                    if (!isFixed)
                    {
                        if (!externalStuckHandling)
                        {
                            Vector2 interpolationScale = new Vector2(0, 0);

                            var prevScreenPosition = screenPosition;
                            var baseLineScreenPosition = currentCamera.GetComponent<Camera>().WorldToScreenPoint(kUtils.AveragePosition(lines));
                            var center = kUtils.AveragePosition(lines);
                            // Left and right margins include half the label width and, when the
                            // link icon is enabled, its width, so the whole label stays inside.
                            // Only these two margins are scaled by kGlobals.skinSize. The top and
                            // bottom margins below are used as given.
                            var stuckMarginLeft = kScreen.rect.left + stuckMargins.left * kGlobals.skinSize + textRect.width * 0.5f + (guiLinkComponent != null && guiLinkComponent.enabled ? guiLinkComponent.pixelInset.width : 0);
                            var stuckMarginRight = kScreen.rect.right - stuckMargins.right * kGlobals.skinSize - textRect.width * 0.5f - (guiLinkComponent != null && guiLinkComponent.enabled ? guiLinkComponent.pixelInset.width : 0);

                            isStuck = false;
                            if (screenPosition.x < stuckMarginLeft)
                            {
                                screenPosition.x = stuckMarginLeft;
                                // When clamped, y moves toward the baseline by the share of the
                                // way the clamp moved x. For example, label x -50, left margin 70
                                // and baseline x 250 give (50 + 70) / (50 + 250) = 0.4, so y moves
                                // 40 percent of the way to the baseline's y.
                                interpolationScale.x = (-prevScreenPosition.x + stuckMarginLeft) / (-prevScreenPosition.x + baseLineScreenPosition.x);
                                screenPosition.y = Mathf.Lerp(screenPosition.y, baseLineScreenPosition.y, interpolationScale.x);
                                prevScreenPosition = screenPosition;
                                isStuck = true;
                            }
                            else if (screenPosition.x > stuckMarginRight)
                            {
                                screenPosition.x = stuckMarginRight;
                                interpolationScale.x = (prevScreenPosition.x - stuckMarginRight) / (prevScreenPosition.x - baseLineScreenPosition.x);
                                screenPosition.y = Mathf.Lerp(screenPosition.y, baseLineScreenPosition.y, interpolationScale.x);
                                prevScreenPosition = screenPosition;
                                isStuck = true;
                            }

                            // The vertical clamp works the same way, starting from the position
                            // left by any horizontal clamp, and moves x toward the baseline
                            // instead.
                            var stuckMarginTop = kUtils.ReverseY(kScreen.rect.top + stuckMargins.top + textRect.height * 0.5f);
                            var stuckMarginBottom = kUtils.ReverseY(kScreen.rect.bottom - stuckMargins.bottom - textRect.height * 0.5f);
                            if (screenPosition.y > stuckMarginTop)
                            {
                                screenPosition.y = stuckMarginTop;
                                interpolationScale.y = (-prevScreenPosition.y + stuckMarginTop) / (-prevScreenPosition.y + baseLineScreenPosition.y);
                                screenPosition.x = Mathf.Lerp(screenPosition.x, baseLineScreenPosition.x, interpolationScale.y);
                                isStuck = true;
                            }
                            else if (screenPosition.y < stuckMarginBottom)
                            {
                                screenPosition.y = stuckMarginBottom;
                                interpolationScale.y = (prevScreenPosition.y - stuckMarginBottom) / (prevScreenPosition.y - baseLineScreenPosition.y);
                                screenPosition.x = Mathf.Lerp(screenPosition.x, baseLineScreenPosition.x, interpolationScale.y);
                                isStuck = true;
                            }

                            if (isStuck)
                            {
                                // The clamped screen point goes back through viewport space to a
                                // world point. It keeps the depth carried in screenPosition.z,
                                // which is what GetStuckPosition returns.
                                viewportPoint = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(screenPosition);
                                stuckPosition = currentCamera.GetComponent<Camera>().ViewportToWorldPoint(viewportPoint);
                            }
                        }

                        if (externalStuckHandling && isStuck)
                        {
                            // External handling overrides the position only while isStuck is true,
                            // and only SetStuckPosition sets it on this path.
                            screenPosition = stuckScreenPosition;

                            viewportPoint = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(stuckScreenPosition);
                            stuckPosition = currentCamera.GetComponent<Camera>().ViewportToWorldPoint(viewportPoint);
                        }
                    }
                }
            }

            // Set position and depth
            guiTextComponent.transform.position = viewportPoint;
            // Legacy GUI elements are placed by their transform in viewport coordinates. The pixel
            // inset set from textRect then spans the label around that point.
            guiBackgroundComponent.transform.position = viewportPoint;
            guiBackgroundComponent.pixelInset = textRect;
            if (guiSelectionComponent)
            {
                guiSelectionComponent.transform.position = viewportPoint;
                guiSelectionComponent.pixelInset = textRect;
            }
            guiHintComponent.transform.position = viewportPoint;

            if (isRightToLeft)
            {
                // In right-to-left mode the flag sits right of the label, past the link icon when
                // there is one, and the hint sits on the left. The left-to-right branch mirrors
                // this. All icons sit 2 skin-scaled pixels below the centre, and hidden text uses
                // the placeholder width.
                guiFlagComponent.transform.position = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(new Vector2(screenPosition.x + (textRect.width * 0.5f + (hasLink ? guiLinkComponent.pixelInset.width * 1.2f : 0f) + guiFlagComponent.pixelInset.width * 0.5f), screenPosition.y - 2f * kGlobals.skinSize));
                guiHintComponent.transform.position = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(new Vector2(screenPosition.x - ((hidden == TextHiddenState.Hidden ? kConstants.TEXTGAME_HIDDEN_TEXT_WIDTH * kGlobals.skinSize : textRect.width) * 0.5f + (guiHintComponent.pixelInset.width * 0.5f + 4f * kGlobals.skinSize)), screenPosition.y - 2f * kGlobals.skinSize));
                guiLinkComponent.transform.position = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(new Vector2(screenPosition.x + ((hidden == TextHiddenState.Hidden ? kConstants.TEXTGAME_HIDDEN_TEXT_WIDTH * kGlobals.skinSize : textRect.width) * 0.5f + guiLinkComponent.pixelInset.width * (background || selected != TextSelectedState.None ? 0.5f : 0.75f)), screenPosition.y - 2f * kGlobals.skinSize));
            }
            else
            {
                guiFlagComponent.transform.position = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(new Vector2(screenPosition.x - (textRect.width * 0.5f + (hasLink ? guiLinkComponent.pixelInset.width * 1.2f : 0f) + guiFlagComponent.pixelInset.width * 0.5f), screenPosition.y - 2f * kGlobals.skinSize));
                guiHintComponent.transform.position = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(new Vector2(screenPosition.x + ((hidden == TextHiddenState.Hidden ? kConstants.TEXTGAME_HIDDEN_TEXT_WIDTH * kGlobals.skinSize : textRect.width) * 0.5f + (guiHintComponent.pixelInset.width - 4f * kGlobals.skinSize)), screenPosition.y - 2f * kGlobals.skinSize));
                guiLinkComponent.transform.position = currentCamera.GetComponent<Camera>().ScreenToViewportPoint(new Vector2(screenPosition.x - ((hidden == TextHiddenState.Hidden ? kConstants.TEXTGAME_HIDDEN_TEXT_WIDTH * kGlobals.skinSize : textRect.width) * 0.5f + guiLinkComponent.pixelInset.width * (background || selected != TextSelectedState.None ? 0.5f : 0.75f)), screenPosition.y - 2f * kGlobals.skinSize));
            }

            // distance1 is the camera distance, fixed to a tiny constant for screen-fixed text.
            // distance2 is the visibility point's distance to the camera. distance3 is the length
            // of the visibility vector.
            float distance1 = isFixed ? 0.0001f : Vector3.Distance(transform.position, currentCamera.transform.position);
            float distance2 = Vector3.Distance(transform.position + vectorToVisibilityPoint, currentCamera.transform.position);
            float distance3 = Vector3.Distance(transform.position, transform.position + vectorToVisibilityPoint);

            if (updateMaxVisibleAngle)
            {
                // Field of view times aspect ratio. For example, 60 degrees on a 16:9 screen gives
                // about 106.7. The angle measured from the camera's forward axis is compared
                // against this whole value.
                maxVisibleAngle = currentCamera.GetComponent<Camera>().fieldOfView * ((((float)Screen.width + 0) / (float)Screen.height));
            }

            // The largest angle over the text and its active lines is kept, so a line end far
            // outside the view hides the whole label.
            angleToCamera = Vector3.Angle(currentCamera.transform.forward, transform.position - currentCamera.transform.position);
            for (i = 0; i < lines.Length; i++)
            {
                if (lines[i] != null && lines[i].gameObject.activeInHierarchy)
                {
                    angleToCamera = Mathf.Max(angleToCamera, Vector3.Angle(currentCamera.transform.forward, lines[i].transform.position - currentCamera.transform.position));
                }
            }

            // The offset is added before the alpha comparisons, so a positive value keeps the
            // label visible a little longer as the camera passes the visibility point.
            distance2 += visibilityOffset;

            tempVec3 = guiTextComponent.transform.localPosition;
            // Each piece's z is derived from the camera distance, so nearer labels get a larger z
            // than farther ones. The small offsets keep a fixed order inside one label: background
            // below, then text, then icons, then selection.
            tempVec3.z = -distance1;
            guiTextComponent.transform.localPosition = tempVec3;
            if (guiHierarchyText2D != null)
            {
                guiHierarchyText2D.SetDepth(-distance1);
            }

            tempVec3 = guiBackgroundComponent.transform.localPosition;
            tempVec3.z = - distance1 - 0.001f;
            guiBackgroundComponent.transform.localPosition = tempVec3;
            if (guiSelectionComponent)
            {
                tempVec3 = guiSelectionComponent.transform.localPosition;
                tempVec3.z = - distance1 + 0.001f;
                guiSelectionComponent.transform.localPosition = tempVec3;
            }
            tempVec3 = guiFlagComponent.transform.localPosition;
            tempVec3.z = -distance1 + 0.0001f;
            guiFlagComponent.transform.localPosition = tempVec3;
            tempVec3 = guiHintComponent.transform.localPosition;
            tempVec3.z = -distance1 + 0.0001f;
            guiHintComponent.transform.localPosition = tempVec3;
            tempVec3 = guiLinkComponent.transform.localPosition;
            tempVec3.z = -distance1 + 0.0001f;
            guiLinkComponent.transform.localPosition = tempVec3;

            // Set alphas
            currentTextColor = textColor;
            // A local copy is coloured here, so the inspector background colour keeps its full
            // alpha for the next frame.
            Color backgroundColor = this.backgroundColor;
            var stuckAlpha = 1f;
            if (isFixed)
            {
                currentTextColor.a = textColor.a;
                backgroundColor.a = this.backgroundColor.a;
            }
            else
            {
                if (viewportPoint.z <= 0 || angleToCamera > maxVisibleAngle)
                {
                    currentTextColor.a = 0;
                    backgroundColor.a = 0;
                }
                else
                {
                    // Text shows fully when the camera is on the far side of the visibility point,
                    // and vanishes once the point is no nearer to the camera than the text. In
                    // between, alpha ramps. For example, distance3 2, distance2 11, distance1 10.9
                    // and fadeSpeed 4 give alpha × (0.1 / 2) × 4 = 0.2 × alpha. With no visibility
                    // vector, distance3 is 0 and the ramp branch is never reached.
                    if (distance1 <= distance2 - distance3)
                    {
                        currentTextColor.a = textColor.a;
                        backgroundColor.a = this.backgroundColor.a;
                    }
                    else
                    {
                        if (distance1 >= distance2)
                        {
                            currentTextColor.a = 0;
                            backgroundColor.a = 0;
                        }
                        else
                        {
                            currentTextColor.a = Mathf.Clamp(textColor.a / distance3 * (distance2 - distance1) * fadeSpeed, 0, textColor.a);
                            backgroundColor.a = Mathf.Clamp(this.backgroundColor.a / distance3 * (distance2 - distance1) * fadeSpeed, 0, this.backgroundColor.a);
                        }
                    }
                    // A bound of 0 disables that side. Below the inner bound alpha is 0, then it
                    // rises over the next 20 percent of it. Above the outer bound alpha is 0, and
                    // inside it alpha falls over the last 40 percent. For example, inner 10 at
                    // distance 11 halves alpha, and outer 50 at distance 40 also halves it.
                    if (fadeDistance.inner > 0 || fadeDistance.outer > 0)
                    {
                        float fadeRangeInner = fadeDistance.inner * 0.2f;
                        float fadeRangeOuter = fadeDistance.outer * 0.4f;
                        if ((fadeDistance.outer > 0 && distance1 > fadeDistance.outer) || (fadeDistance.inner > 0 && distance1 < fadeDistance.inner))
                        {
                            currentTextColor.a = 0;
                            backgroundColor.a = 0;
                        }
                        else if (distance1 > fadeDistance.inner && distance1 < fadeDistance.inner + fadeRangeInner && fadeDistance.inner > 0)
                        {
                            currentTextColor.a = (currentTextColor.a / fadeRangeInner) * (distance1 - fadeDistance.inner);
                            backgroundColor.a = (backgroundColor.a / fadeRangeInner) * (distance1 - fadeDistance.inner);
                        }
                        else if (distance1 < fadeDistance.outer && distance1 > fadeDistance.outer - fadeRangeOuter && fadeDistance.outer > 0)
                        {
                            currentTextColor.a = (currentTextColor.a / fadeRangeOuter) * (fadeDistance.outer - distance1);
                            backgroundColor.a = (backgroundColor.a / fadeRangeOuter) * (fadeDistance.outer - distance1);
                        }
                    }
                    if (hideOnEdges)
                    {
                        // The four values are the pixel distances to the left, right, top and
                        // bottom screen edges. Within 30 pixels of the nearest edge, alpha is
                        // scaled through kUtils.NormalizeMinMax over the 0–30 range.
                        var position = new[] { screenPosition.x, Screen.width - screenPosition.x, Screen.height - screenPosition.y, screenPosition.y }.Concat(new float[]{}).ToArray();
                        var closestEdge = kUtils.GetMinimumValue(position);
                        var fallOffRange = 30f;
                        if (closestEdge < fallOffRange)
                        {
                            stuckAlpha = kUtils.NormalizeMinMax(closestEdge, 0, fallOffRange);
                        }
                    }
                }
            }
            currentTextColor.a = currentTextColor.a * stuckAlpha;
            backgroundColor.a = backgroundColor.a * stuckAlpha;

            // Alpha overrides for lines that are stuck and for General Settings
            if (stuck)
            {
                // Stuck labels also take the first line's stuck overrun alpha, so they follow that
                // line's fade.
                if (lines.Length > 0 && lines[0])
                {
                    if (!isFixed)
                    {
                        currentTextColor.a = currentTextColor.a * lines[0].GetStuckOverRunAlpha();
                        backgroundColor.a = backgroundColor.a * lines[0].GetStuckOverRunAlpha();
                    }
                }
            }

            // The show/hide fade factor affects alpha only under OnGUI rendering.
            if (k.service.UsingOnGUI())
            {
                currentTextColor.a = currentTextColor.a * alphaFadeFactor;
                backgroundColor.a = backgroundColor.a * alphaFadeFactor;
            }

            SetTextColor(currentTextColor);
            SetBackgroundColor(backgroundColor);
            // Lines take the text's alpha, and the selection, flag, hint and link take half of it.
            // isFaded, computed from the same alpha, feeds the next UpdateGUIEnabledState.
            SetLinesAlpha(currentTextColor.a);
            SetSelectionAlpha(currentTextColor.a * 0.5f);
            SetFlagAlpha(currentTextColor.a * 0.5f);
            SetHintAlpha(currentTextColor.a * 0.5f);
            SetLinkAlpha(currentTextColor.a * 0.5f);
            isFaded = !(currentTextColor.a > 0.001f);
        }
    }

    /////////////////////////////
    //                         //
    // TEXT & BACKGROUND STUFF //
    //                         //
    /////////////////////////////

    private void CreateGUIText()
    {
        // The prefab is loaded from Resources by path and handed to kService.temporary.Attach with
        // this object's name. The text starts disabled, and UpdateGUIEnabledState decides when it
        // appears. An error is logged if the object or its GUIText is missing.
        var newTextObject = Instantiate((GameObject)Resources.Load("Prefabs/Text2D/Text2D Text", typeof(GameObject)));
        if (newTextObject)
        {
            newTextObject.name = "Text (" + gameObject.name + ")";
            newTextObject.layer = gameObject.layer;
            kService.temporary.Attach(newTextObject, gameObject.name);
            guiTextComponent = newTextObject.GetComponent<GUIText>();
            guiTextComponent.text = label.GetText();
            guiTextComponent.alignment = alignment;
            guiTextComponent.fontSize = fontSize;
            guiTextComponent.fontStyle = fontStyle;
            guiTextComponent.lineSpacing = lineSpacing;
            guiTextComponent.enabled = false;
        }
        if (!newTextObject || !guiTextComponent)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_TEXT2D_TEXT_CREATE_FAILED, this);
        }
    }

    private void CreateGUIBackground()
    {
        GameObject newBackgroundObject = null;
        string objectName = "";

        // Built the same way as the text: the background starts disabled, and a creation failure
        // is logged.
        newBackgroundObject = Instantiate((GameObject)Resources.Load("Prefabs/Text2D/Text2D Background", typeof(GameObject)));
        objectName = "Background";

        if (newBackgroundObject)
        {
            newBackgroundObject.name = objectName + " (" + gameObject.name + ")";
            newBackgroundObject.layer = gameObject.layer;
            kService.temporary.Attach(newBackgroundObject, gameObject.name);
            guiBackgroundComponent = newBackgroundObject.GetComponent<GUITexture>();
            guiBackgroundComponent.enabled = false;
        }
        if (!newBackgroundObject || !guiBackgroundComponent)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_TEXT2D_BACKGROUND_CREATE_FAILED, this);
        }
    }

    private void CreateGUIFlag()
    {
        // The flag starts disabled and without a texture, and SetLanguageMode assigns its image.
        var newFlagObject = Instantiate((GameObject)Resources.Load("Prefabs/Text2D/Text2D Flag", typeof(GameObject)));
        if (newFlagObject)
        {
            newFlagObject.name = "Flag (" + gameObject.name + ")";
            newFlagObject.layer = gameObject.layer;
            kService.temporary.Attach(newFlagObject, gameObject.name);
            guiFlagComponent = newFlagObject.GetComponent<GUITexture>();
            guiFlagComponent.enabled = false;
        }
        if (!newFlagObject || !guiFlagComponent)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_TEXT2D_FLAG_CREATE_FAILED, this);
        }
    }

    private void CreateGUIHint()
    {
        // Like the other pieces, the hint starts disabled. UpdateTextures gives it the shared hint
        // texture and its size.
        var newHintObject = Instantiate((GameObject)Resources.Load("Prefabs/Text2D/Text2D Hint", typeof(GameObject)));
        if (newHintObject)
        {
            newHintObject.name = "Hint (" + gameObject.name + ")";
            newHintObject.layer = gameObject.layer;
            kService.temporary.Attach(newHintObject, gameObject.name);
            guiHintComponent = newHintObject.GetComponent<GUITexture>();
            guiHintComponent.enabled = false;
        }
        if (!newHintObject || !guiHintComponent)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_TEXT2D_HINT_CREATE_FAILED, this);
        }
    }

    private void CreateGUILink()
    {
        // The link piece is attached through k.temporary and starts disabled.
        // UpdateGUIEnabledState enables it only when a link exists and links are globally visible.
        var newLinkObject = Instantiate((GameObject)Resources.Load("Prefabs/Text2D/Text2D Link", typeof(GameObject)));
        if (newLinkObject)
        {
            newLinkObject.name = "Link (" + gameObject.name + ")";
            newLinkObject.layer = gameObject.layer;
            k.temporary.Attach(newLinkObject, gameObject.name);
            guiLinkComponent = newLinkObject.GetComponent<GUITexture>();
            guiLinkComponent.enabled = false;
        }
    }

    private void UpdateGUIEnabledState()
    {
        // Every legacy piece also requires isFaded to be false. The selection frame follows the
        // same rule as the background, and the hint is also held back on animated cameras unless
        // hintShowWhenAnimated is set.
        bool textVisible = visible && hidden == TextHiddenState.Visible && !isFaded;
        bool backgroundVisible = IsBackgroundVisible() && !isFaded;
        bool selectionVisible = IsBackgroundVisible() && !isFaded;
        bool translatableVisible = visible && IsTranslatable() && !isFaded;
        bool hintVisible = visible && HasHint() && !isFaded && IsHintShowingAtCurrentCamera();

        if (guiHierarchyText2D != null)
        {
            // The hierarchy object gets plain on/off flags without the visible and isFaded checks,
            // since alpha and activation handle those for it.
            guiHierarchyText2D.SetTextEnabled(hidden == TextHiddenState.Visible);
            guiHierarchyText2D.SetBackgroundEnabled(background || mode != TextMode.Default || selected != TextSelectedState.None);
            guiHierarchyText2D.SetSelectionEnabled(background || mode != TextMode.Default || selected != TextSelectedState.None);
            guiHierarchyText2D.SetFlagEnabled(IsTranslatable());
            guiHierarchyText2D.SetHintEnabled(HasHint() && IsHintShowingAtCurrentCamera());
        }

        if (guiTextComponent)
        {
            guiTextComponent.enabled = textVisible;
        }
        if (guiBackgroundComponent)
        {
            guiBackgroundComponent.enabled = backgroundVisible;
        }
        if (guiSelectionComponent)
        {
            guiSelectionComponent.enabled = selectionVisible;
        }
        if (guiFlagComponent)
        {
            guiFlagComponent.enabled = translatableVisible;
        }
        if (guiHintComponent)
        {
            guiHintComponent.enabled = hintVisible;
        }
        if (guiLinkComponent)
        {
            guiLinkComponent.enabled = visible && hasLink && k.links.GetVisible() && guiLinkComponent.gameObject.activeInHierarchy && !isFaded && kGlobals.relatedVisible;
        }
    }

    public virtual void SetNonTextComponentsVisible(bool _state)
    {
        // Only the flag, hint and link objects are switched. The text, background and selection
        // keep their state.
        if (guiFlagComponent)
        {
            guiFlagComponent.gameObject.SetActive(_state);
        }
        if (guiHintComponent)
        {
            guiHintComponent.gameObject.SetActive(_state);
        }
        if (guiLinkComponent)
        {
            guiLinkComponent.gameObject.SetActive(_state);
        }
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetNonTextComponentsVisible(_state);
        }
    }

    public virtual void SetBackgroundTexture(Texture2D texture)
    {
        // The hierarchy object takes the texture as is. The legacy component is also resized to
        // the texture, centred on its position, and a null texture clears it without resizing.
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetBackgroundTexture(texture);
        }
        else
        {
            if (guiBackgroundComponent)
            {
                guiBackgroundComponent.texture = texture;
                if (texture)
                {
                    SetPixelInset(guiBackgroundComponent, texture);
                }
            }
        }
    }

    public virtual void ResetBackgroundTexture()
    {
        // Reverts to the Start-time custom texture, or to the shared coloured or grey texture
        // chosen in Start. It writes only to the legacy background component.
        var backgroundTexture = originalBackgroundTexture;
        if (backgroundTexture == null)
        {
            if (originalBackgroundTextureColored)
            {
                backgroundTexture = k.textManager.text2DResources.backgroundColored;
            }
            else
            {
                backgroundTexture = k.textManager.text2DResources.backgroundGrey;
            }
        }
        if (guiBackgroundComponent)
        {
            guiBackgroundComponent.texture = backgroundTexture;
            if (backgroundTexture)
            {
                SetPixelInset(guiBackgroundComponent, backgroundTexture as Texture2D);
            }
        }
    }

    public virtual void SetTextColor(Color color)
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetTextColor(color);
        }
        else if (guiTextComponent && guiTextComponent.material.color != color)
        {
            guiTextComponent.material.color = color;
        }
    }

    public virtual void SetBackgroundColor(Color color)
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetBackgroundColor(color);
        }
        else if (guiBackgroundComponent && guiBackgroundComponent.color != color)
        {
            guiBackgroundComponent.color = color;
        }
    }

    protected virtual void SetHintColor(Color color)
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetHintColor(color);
        }
        else if (guiHintComponent && guiHintComponent.color != color / 2)
        {
            guiHintComponent.color = color / 2;
        }
    }

    private void SetLinkColor(Color color)
    {
        // The link colour goes only to the legacy component, at half strength.
        if (guiLinkComponent)
        {
            guiLinkComponent.color = color * 0.5f;
        }
    }

    protected virtual void SetLinesAlpha(float alpha)
    {
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i])
            {
                // Both the line itself and its symbols receive the same alpha.
                lines[i].SetLineAlpha(alpha);
                lines[i].SetSymbolsAlpha(alpha);
            }
        }
    }

    public virtual void SetSelectionAlpha(float alpha)
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetSelectionAlpha(alpha);
        }
        else
        {
            if (guiSelectionComponent)
            {
                tempColor = guiSelectionComponent.color;
                tempColor.a = alpha;
                guiSelectionComponent.color = tempColor;
            }
        }
    }

    private void SetFlagAlpha(float alpha)
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetFlagAlpha(alpha);
        }
        else if (guiFlagComponent && guiFlagComponent.color.a != alpha)
        {
            tempColor = guiFlagComponent.color;
            tempColor.a = alpha;
            guiFlagComponent.color = tempColor;
        }
    }

    protected virtual void SetHintAlpha(float alpha)
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetHintAlpha(alpha);
        }
        else if (guiHintComponent && guiHintComponent.color.a != alpha)
        {
            tempColor = guiHintComponent.color;
            tempColor.a = alpha;
            guiHintComponent.color = tempColor;
        }
    }

    private void SetLinkAlpha(float alpha)
    {
        // Unlike the other alpha setters, both the hierarchy object and the legacy link piece are
        // updated.
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetLinkAlpha(alpha);
        }
        if (guiLinkComponent)
        {
            tempColor = guiLinkComponent.color;
            tempColor.a = alpha;
            guiLinkComponent.color = tempColor;
        }
    }

    private void SetAlignment(TextAlignment _alignment)
    {
        // The last* copy is updated together with the field so LateUpdate does not apply the same
        // value again. SetLineSpacing follows the same pattern.
        alignment = _alignment;
        lastAlignment = _alignment;
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetAlignment(_alignment);
        }
        else
        {
            if (guiTextComponent)
            {
                guiTextComponent.alignment = _alignment;
            }
        }
    }

    private void SetLineSpacing(float _lineSpacing)
    {
        lineSpacing = _lineSpacing;
        lastLineSpacing = _lineSpacing;
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetLineSpacing(_lineSpacing);
        }
        else
        {
            if (guiTextComponent)
            {
                guiTextComponent.lineSpacing = _lineSpacing;
            }
        }
    }

    private void SetFlagTexture(Texture2D texture)
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetFlagTexture(texture);
        }
        else
        {
            // A null texture leaves the legacy flag unchanged. The hierarchy object receives it
            // anyway.
            if (guiFlagComponent && texture)
            {
                guiFlagComponent.texture = texture;
                SetPixelInset(guiFlagComponent, texture);
            }
        }
    }

    private void SetPixelInset(GUITexture _guiTexture, Texture2D texture)
    {
        if (_guiTexture && texture)
        {
        // Centres the texture on the piece's position using integer halves. A texture 33 pixels
        // wide gives x -16 with width 33, so the extra pixel falls on the right.
        _guiTexture.pixelInset = new Rect((float)(-(texture.width) / 2), (float)(-(texture.height) / 2), (float)texture.width, (float)texture.height);
        }
    }

    private void SetBorder(GUITexture _guiTexture, RectSideOffset border)
    {
        float f = 1;
        // Uniform borders shrink in proportion to small fonts when there is no custom background.
        // For example, fontSize 12 at skinSize 1 gives f 0.8, so a 20-pixel border becomes 16. The
        // check reads this component's own backgroundTexture, also when bordering the selection
        // piece.
        if (backgroundTexture == null && border.left == border.right && border.left == border.top && border.left == border.bottom && fontSize < 15 * kGlobals.skinSize)
        {
            f = fontSize / 1f / (15f * kGlobals.skinSize);
        }
        if (_guiTexture)
        {
            _guiTexture.border = new RectOffset((int)Mathf.Floor(border.left * f), (int)Mathf.Floor(border.right * f), (int)Mathf.Floor(border.top * f), (int)Mathf.Floor(border.bottom * f));
        }
    }

    private void SetFont(Font _font)
    {
        if (guiHierarchyText2D)
        {
            guiHierarchyText2D.SetFont(_font);
        }
        else if (guiTextComponent && _font)
        {
            // The font's material is assigned along with the font so the GUIText renders with it.
            // A null font is ignored on the legacy path.
            guiTextComponent.font = _font;
            guiTextComponent.material = _font.material;
        }
    }
    private bool IsHintShowingAtCurrentCamera()
    {
        var isShowing = true;
        // Reads the manager's current camera directly, not the currentCamera field. The hint is
        // hidden on animated cameras unless hintShowWhenAnimated allows it.
        var currentCamera = kService.cameraManager.GetCurrentCamera();
        if (currentCamera && currentCamera.HasFlag(CameraFlag.Animated) && !hintShowWhenAnimated)
        {
            isShowing = false;
        }
        return isShowing;
    }

    ///////////////////////
    //                   //
    // SHOW & HIDE STUFF //
    //                   //
    ///////////////////////

    private void FadeOut()
    {
        // Starts from the text's current material alpha, which already includes distance fades.
        // For example, 0.8 fades to 0. Running DoPositionAndFadeDistance immediately applies the
        // reset factor this frame.
        if (fadeState == Text2DFadeState.FadedIn || fadeState == Text2DFadeState.None)
        {
            fadeProgress = 0;
            if (guiTextComponent)
            {
                fadeAlphaFrom = guiTextComponent.material.color.a;
            }
            fadeAlphaTo = 0;
            fadeState = Text2DFadeState.FadingOut;
            alphaFadeFactor = 1f;
            DoPositionAndFadeDistance();
        }
    }

    private void FadeIn()
    {
        // alphaFadeFactor starts at 0, so the positioning pass here yields zero alpha and nothing
        // flashes. The game object is activated so LateUpdate runs, and the pieces themselves are
        // activated through the countdown three LateUpdates later.
        if (fadeState == Text2DFadeState.FadedOut || fadeState == Text2DFadeState.None)
        {
            fadeProgress = 0;
            fadeAlphaFrom = 0;
            fadeAlphaTo = 1;
            fadeState = Text2DFadeState.FadingIn;
            alphaFadeFactor = 0f;
            DoPositionAndFadeDistance();
            
            gameObject.SetActive(true);
            doSetActiveComponentsCountdown = 2;
            setActiveComponentsValue = true;
        }
    }
    /// <summary>
    /// -1, or any negative value, means no delayed activation is pending.
    /// </summary>
    int doSetActiveComponentsCountdown = -1;

    private void SetActiveComponents(bool _active)
    {
        gameObject.SetActive(_active);
        // Any direct call cancels a pending delayed activation, so a later countdown cannot undo a
        // deactivation made here.
        doSetActiveComponentsCountdown = -1;
        if (guiTextComponent)
        {
            guiTextComponent.gameObject.SetActive(_active);
        }
        if (guiBackgroundComponent)
        {
            guiBackgroundComponent.gameObject.SetActive(_active);
        }
        if (guiSelectionComponent)
        {
            guiSelectionComponent.gameObject.SetActive(_active);
        }
        if (guiFlagComponent)
        {
            guiFlagComponent.gameObject.SetActive(_active);
        }
        if (guiHintComponent)
        {
            guiHintComponent.gameObject.SetActive(_active);
        }
        if (guiLinkComponent)
        {
            guiLinkComponent.gameObject.SetActive(_active);
        }
        
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetActive(_active);
        }
    }

    private void SetComponentsLayer(int _layer)
    {
        if (guiTextComponent)
        {
            guiTextComponent.gameObject.layer = _layer;
        }
        if (guiBackgroundComponent)
        {
            guiBackgroundComponent.gameObject.layer = _layer;
        }
        if (guiSelectionComponent)
        {
            guiSelectionComponent.gameObject.layer = _layer;
        }
        if (guiFlagComponent)
        {
            guiFlagComponent.gameObject.layer = _layer;
        }
        if (guiHintComponent)
        {
            guiHintComponent.gameObject.layer = _layer;
        }
        if (guiLinkComponent)
        {
            guiLinkComponent.gameObject.layer = _layer;
        }

        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.SetLayer(_layer);
        }
    }

    /// <summary>
    /// Accessor method for the background pixel inset
    /// </summary>
    /// <returns>The GUI texture pixel inset.</returns>
    public virtual Rect GetGUITexturePixelInset()
    {
        // Under OnGUI the legacy background inset is returned and cached. Otherwise the hierarchy
        // rect is re-centred, so for example 200x50 gives x -100 and y -25. With neither source an
        // empty rect is returned.
        if (k.service.UsingOnGUI())
        {
            if (guiBackgroundComponent != null)
            {
                guiBackgroundComponentPixelInset = guiBackgroundComponent.pixelInset;
                return guiBackgroundComponent.pixelInset;
            }
        }
        else
        {
            if (guiHierarchyText2D != null)
            {
                guiBackgroundComponentPixelInset = guiHierarchyText2D.GetRect();
                guiBackgroundComponentPixelInset.x = guiBackgroundComponentPixelInset.width * -0.5f;
                guiBackgroundComponentPixelInset.y = guiBackgroundComponentPixelInset.height * -0.5f;
                return guiBackgroundComponentPixelInset;
            }
        }
        return new Rect(0, 0, 0, 0);
    }

    #region + worldspace display +

    public virtual void TransferToWorldSpace()
    {
        // Without a hierarchy object, neither transfer has any effect.
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.TransferToWorldSpace();
        }
    }

    public virtual void TransferToOverlay()
    {
        if (guiHierarchyText2D != null)
        {
            guiHierarchyText2D.TransferToOverlay();
        }
    }

    public virtual void SetGUIHierarchyText2D(GUIHierarchyText2D _guiHierarchyText2D)
    {
        // Once set, the colour, alignment, font, texture and alpha setters send their values to
        // this object instead of the legacy components.
        guiHierarchyText2D = _guiHierarchyText2D;
    }

    public virtual GUIHierarchyText2D GetGUIHierarchyText2D()
    {
        return guiHierarchyText2D;
    }
    #endregion

    ///////////////////////
    //                   //
    // UPDATERS & FIXERS //
    //                   //
    ///////////////////////

    private void UpdateFade()
    {
        // Progress uses the text manager's fadeSpeed, not this component's field. With a manager
        // speed of 4 a fade lasts about a quarter second. Mathf.Lerp clamps, so the factor stays
        // between the two endpoints.
        currentCamera = k.cameraManager.GetCurrentCamera();

        if (fadeState == Text2DFadeState.FadingIn || fadeState == Text2DFadeState.FadingOut)
        {
            fadeProgress += Time.deltaTime * k.textManager.fadeSpeed;
            alphaFadeFactor = Mathf.Lerp(fadeAlphaFrom, fadeAlphaTo, fadeProgress);
            
            if (currentCamera)
            {
                int layer = 0;
                // While fading, all pieces move to the lowest layer in the current camera's
                // culling mask, so they render on that camera even if the object's own layer is
                // not in it. If no camera exists the layers stay.
                for (int i = 0; i < 32; i++)
                {
                    if (kUtils.IsLayerInLayerMask(i, currentCamera.GetComponent<Camera>().cullingMask))
                    {
                        layer = i;
                        break;
                    }
                }
                SetComponentsLayer(layer);
            }
            // A finished fade-out deactivates everything, including this game object, so
            // LateUpdate stops until the label is shown again. The original layer is restored in
            // both directions.
            if (fadeProgress >= 1f)
            {
                if (fadeState == Text2DFadeState.FadingOut)
                {
                    SetActiveComponents(false);
                }
                if (fadeState == Text2DFadeState.FadingOut)
                {
                    fadeState = Text2DFadeState.FadedOut;
                }
                else if (fadeState == Text2DFadeState.FadingIn)
                {
                    fadeState = Text2DFadeState.FadedIn;
                }
                else
                {
                    fadeState = Text2DFadeState.None;
                }
                fadeProgress = 0.0f;
                alphaFadeFactor = 1;
                SetComponentsLayer(gameObject.layer);
            }
        }
        else
        {
            alphaFadeFactor = 1;
        }
    }

    public virtual void SetTextLayer(TextLayer _textLayer)
    {
        textLayer = _textLayer;
        // The text layer is stored and passed to every line. IsVisibleOnCamera defers to it once
        // set.
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].SetTextLayer(_textLayer);
        }
    }

    private TextLayer textLayer;

    private int layerMask;

    public virtual bool IsVisibleOnCamera(kCameraControl _cameraControl)
    {
        if (textLayer != null)
        {
            return textLayer.IsVisibleOnCamera(_cameraControl);
        }

        // A null camera counts as not visible. Without a text layer, the camera's culling mask
        // decides, and a running transition's non-zero layer mask replaces it.
        if (_cameraControl == null)
        {
            return false;
        }
        layerMask = _cameraControl.GetComponent<Camera>().cullingMask;
        currentTransition = k.cameraManager.GetCurrentTransition();
        if (currentTransition != null && currentTransition.layerMask != 0)
        {
            layerMask = currentTransition.layerMask;
        }
        if (_cameraControl != null && kUtils.IsLayerInLayerMask(gameObject.layer, layerMask))
        {
            return true;
        }
        return false;
    }

    public virtual void OnDrawGizmos()
    {
        // Draw icon
        Gizmos.DrawIcon(transform.position, "Gizmo Text Object");
    }

    public virtual void OnDrawGizmosSelected()
    {
        // Gizmos appear only when a visibility vector exists. The purple line shows it, and the
        // black lines connect the label to each of its lines.
        var vectorToVisibilityPoint = visibilityObject ? visibilityObject.position - transform.position : visibilityPoint;
        if (vectorToVisibilityPoint != Vector3.zero)
        {
            // Visibility point
            Gizmos.color = new Color(0.603921568f, 0.301960784f, 0.858823529f);
            Gizmos.DrawLine(transform.position, transform.position + vectorToVisibilityPoint);
            Gizmos.DrawIcon(transform.position + vectorToVisibilityPoint, "Gizmo Visibility Point");

            // Lines
            Gizmos.color = new Color(0, 0, 0, 1);
            for (int i = 0; i < lines.Length; i++)
            {
                Gizmos.DrawLine(transform.position, lines[i].transform.position);
            }
        }
    }

    /// <summary>
    /// The initial values match the field defaults so the first frame detects no spurious change
    /// before Start overwrites them.
    /// </summary>
    protected TextAlignment lastAlignment = TextAlignment.Center;

    /// <summary>
    /// Captured in Start and scaled by SkinSizeMultiply into padding, for labels without a custom
    /// background texture.
    /// </summary>
    protected RectSideOffset originalPadding = new RectSideOffset(0,0,0,0);

    #region + text2D.xml support +

    public string text = "";

    /// <summary>
    /// Holds both the raw and the processed text. GetText, GetRawText and the empty-text checks all
    /// read from it.
    /// </summary>
    public GUITextData label = new GUITextData();

    public Color textColor = new Color(1f, 1f, 1f, 1f);

    protected string rawText = "";

    public bool translatable = true;

    public bool visible = true;

    #endregion

    #region + gameObject.xml support +

    protected Vector3 stuckPosition = Vector3.zero;

    #endregion

    #region + skins support +

    protected float alphaMultiplierByOverlap = 1;

    protected float overlapFadeStart = 0.75f;

    #endregion

    #region + .ktrack support +

    /// <summary>
    /// Stays at 1 outside show/hide fades. It multiplies alpha only under OnGUI rendering.
    /// </summary>
    protected float alphaFadeFactor = 1.0f;

    #endregion

    #region + JSON support +

    public DataType dataType = DataType.XML;

    public string jsonDataGroupId = "";

    public string jsonDataId = "";

    /// <summary>
    /// When false, a non-empty inspector text overrides every SetText call, and GetRawText returns
    /// the processed text.
    /// </summary>
    public bool loadFromDataFile = true;

    #endregion

    #region + animatedHints +

    public bool hintShowWhenAnimated = true;

    public string hint = "";

    public float hintMaxWidth = 350f;

    #endregion

    #region + UIntegration +

    protected string translationId = "";

    #endregion

    #region + specialEffects +

    public float lineSpacing = 0.95f;

    public int fontSize = 20;

    /// <summary>
    /// Scales only the ramp near the visibility point. The show/hide fade uses the text manager's
    /// speed instead.
    /// </summary>
    public float fadeSpeed = 4f;
    #endregion

    #region + functionality +

    public kLine[] lines = new kLine[0];

    /// <summary>
    /// Added to the background size only with a custom texture. SkinSizeMultiply rescales it only
    /// without one.
    /// </summary>
    public RectSideOffset padding = new RectSideOffset(8, 8, 8, 9);

    public RectSideOffset stuckMargins = new RectSideOffset(20, 20, 10, 10);

    public float stuckFadeout = 0.1f;

    public FixedAlignTo fixedAlignTo = FixedAlignTo.VirtualScreen;

    public Vector2 fixedOffset = Vector2.zero;

    /// <summary>
    /// Inner and outer camera-distance bounds. A value of 0 disables that bound, and fixed text
    /// ignores both.
    /// </summary>
    public FadeDistanceStruct fadeDistance = new FadeDistanceStruct();

    protected bool useBackgroundAlphaModifier = true;

    /// <summary>
    /// While true, maxVisibleAngle is recomputed every frame from the camera, so the default of 40
    /// applies only when this is turned off.
    /// </summary>
    protected bool updateMaxVisibleAngle = true;

    protected float maxVisibleAngle = 40.0f;

    #endregion
}
