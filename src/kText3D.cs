/*
 * Displays a TextMesh label in world space and manages everything drawn around it. That covers a
 * background mesh drawn each frame, shadow and bend shader values, camera facing, distance-based
 * and timed fading, and three child marker objects (flag, hint, link) placed beside the text.
 * Awake clones the background material; Start records the inspector values as original and
 * last-applied copies, creates the markers, pushes colors and shader state into the materials,
 * then calls SetActive(false), which begins a fade-out. Update picks the camera, resizes facing
 * unbent text for the screen and applies any hidden-state change that waited for a fade;
 * LateUpdate fades by distance, re-applies public fields whose value differs from their
 * last-applied copy, draws the background and advances the timed fade. Whenever text, size or
 * visibility changes, the BoxCollider is removed and re-added, and its size then drives the
 * background mesh, the marker positions and GetScreenRect.
 */
using UnityEngine;

[AddComponentMenu("Teltatix Assets NG/Text Elements/Text3D/Text3D")]
[RequireComponent(typeof(TextMesh))]
[RequireComponent(typeof(MeshRenderer))]
[System.Serializable]
public class kText3D : kAsset
{
    /// <summary>
    /// Fill color sent to the background material as _FColor. While useBackgroundAlphaModifier is
    /// on, LateUpdate rewrites its alpha every frame from the text alpha, so a change to this alpha
    /// alone is replaced on the next frame.
    /// </summary>
    public Color backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Offsets, grow amounts and tessellation used by CreateBackgroundMesh and DoDrawBackground.
    /// Building a mesh clamps its tesselation value to 0..100 in place, so an out-of-range
    /// inspector value is changed.
    /// </summary>
    public Text3DBackroundStruct backgroundSettings = new Text3DBackroundStruct();
    /// <summary>
    /// The data type that this Text3D uses for it’s data.
    /// </summary>
    public DataType dataType = DataType.XML;
    /// <summary>
    /// Whether a background is drawn for this text. SetText overwrites it on every call: false for
    /// empty text, true while k.windowExerciseExport.IsTextSelected returns true for this text,
    /// otherwise the value captured in Start.
    /// </summary>
    public bool background = false;
    /// <summary>
    /// The bend factor.
    /// </summary>
    public float bendValue = 0f;
    /// <summary>
    /// Inner and outer camera distances read by DoFadeDistance; a value of zero or less turns off
    /// that side of the fade.
    /// </summary>
    public FadeDistanceStruct fadeDistance = new FadeDistanceStruct();
    /// <summary>
    /// Only the AllModes value is checked in this class, where it keeps the text's own collider
    /// disabled; the marker colliders don't look at it.
    /// </summary>
    public TextModeExclusion excludedFrom = TextModeExclusion.None;
    /// <summary>
    /// Turns on DoFacing. Combined with a bendValue of exactly 0 it also makes Has2DBehavior true,
    /// which enables transition-camera tracking in LateUpdate and per-frame resizing in
    /// ResizeTextMesh.
    /// </summary>
    public bool facing = false;
    /// <summary>
    /// When set, DoFacing also moves the text around its parent toward the camera and orients it
    /// relative to the parent, so a parent transform is needed.
    /// </summary>
    public bool facingParented = false;
    public bool facingYAxisOnly = false;
    /// <summary>
    /// DoFacing runs from Update when this is Update and from LateUpdate when it is LateUpdate;
    /// with any other value facing has no effect even if facing is true.
    /// </summary>
    public UpdateIn facingUpdateIn;
    public kHint customHint;
    /// <summary>
    /// The hint text.
    /// </summary>
    public string hint = "";
    public float hintMaxWidth = 350f;
    public float hintUptime = 0f;
    /// <summary>
    /// When false, the hint marker and its collider are switched off while the current camera has
    /// the Animated flag.
    /// </summary>
    public bool hintShowWhenAnimated = true;
    /// <summary>
    /// Skips only the right-to-left text conversion in SetText; markers are still placed on the
    /// right-to-left side because the position methods don't read this flag.
    /// </summary>
    public bool ignoreRightToLeft = false;
    /// <summary>
    /// Copied to the collider when AddCollider creates it and when LateUpdate sees the field differ
    /// from lastIsTrigger.
    /// </summary>
    public bool isTrigger = false;
    public string jsonDataGroupId = "";
    public string jsonDataId = "";
    public int jsonDataIndex;
    /// <summary>
    /// Loads text from data file.
    /// </summary>
    public bool loadFromDataFile = true;
    /// <summary>
    /// Child line objects: SetVisible with withLines passes visibility to them, DoFadeDistance
    /// passes the text alpha to their lines and symbols, and SetTextLayer passes the layer on.
    /// </summary>
    public kLine[] lines = new kLine[0];
    /// <summary>
    /// The text color that the Text3D uses.
    /// </summary>
    public Color textColor = Color.white;
    public Color shadowColor = Color.black;
    /// <summary>
    /// Expressed relative to text size: SetShadowOffset multiplies each component by characterSize
    /// times fontSize over 100 before sending it to the shader.
    /// </summary>
    public Vector3 shadowOffset = new Vector3(0.4f, 0.4f, 0f);
    public bool shadow = false;
    /// <summary>
    /// Input to IsTranslatable, which in turn decides whether the flag marker is active and whether
    /// ResizeTextMesh shifts the flag by its own width.
    /// </summary>
    public bool translatable = true;
    public bool visible = true;
    public int xmlParentIndex;
    public int xmlChildIndex;
    public bool ignoreGlobalSettings = false;
    /// <summary>
    /// The last* fields hold the value each public field had when last applied. LateUpdate compares
    /// them to catch edits made in the inspector or by other scripts, and each setter refreshes its
    /// copy so a change is applied once.
    /// </summary>
    private Vector3 lastShadowOffset = Vector3.zero;
    /// <summary>
    /// Text exactly as passed to SetText, before right-to-left conversion and &amp;nbsp;
    /// replacement; textMeshText holds the converted string that is displayed and measured.
    /// </summary>
    private string rawText = "";
    /// <summary>
    /// Multiplier from 0 to 1 applied to every alpha in DoFadeDistance. UpdateFade drives it during
    /// a timed fade and holds it at 1 otherwise.
    /// </summary>
    private float alphaFadeFactor = 1f;
    /// <summary>
    /// Per-instance copy made in Awake, so border, fill and color changes on one text don't reach
    /// other texts loaded from the same resource.
    /// </summary>
    private Material backgroundMaterial;
    /// <summary>
    /// Built by AddCollider from the collider size and destroyed together with the collider in
    /// RemoveCollider; while null, DoDrawBackground draws nothing.
    /// </summary>
    private Mesh backgroundMesh;
    /// <summary>
    /// Camera used for facing, distance fading and resizing. Update sets it from the camera manager
    /// when no transition runs; during a transition it keeps its last value unless LateUpdate picks
    /// a transition camera for 2D behavior.
    /// </summary>
    private kCameraControl currentCamera;
    /// <summary>
    /// Set by DoFadeDistance when the final text alpha is 0.001 or less; while true, the text
    /// collider and all three marker colliders are disabled.
    /// </summary>
    private bool isFaded = false;
    private TextLanguageMode languageMode = TextLanguageMode.Primary;
    private float lastBendValue = 0f;
    private bool lastIsTrigger = false;
    private bool lastShadow = false;
    private bool lastVisible = false;
    /// <summary>
    /// Separate from visible: SetMode sets this one and the public flag sets the other, and the
    /// renderer is enabled only when both allow it.
    /// </summary>
    private TextHiddenState hidden = TextHiddenState.Visible;
    private TextSelectedState selected = TextSelectedState.None;
    /// <summary>
    /// Stored by SetMode after its side effects; any value other than Visible makes
    /// IsBackgroundVisible true, and Game mode makes IsTranslatable false.
    /// </summary>
    private TextMode mode = TextMode.Visible;
    /// <summary>
    /// Base size for SetRelativeFontSize and ResizeTextMesh, captured from the TextMesh in Start
    /// and replaceable through SetOriginalFontSize.
    /// </summary>
    private int originalFontSize = 0;
    private bool originalBackground = false;
    private Color originalBackgroundColor;
    private Color originalTextColor;
    private bool originalVisible = false;
    private bool originalShadow = false;
    private float originalHintMaxWidth;
    private TextMesh textMesh;
    private bool originalBackgroundTextureColored = false;
    /// <summary>
    /// While this stays null, ResetBackgroundTexture falls back to the colored or grey resource
    /// according to originalBackgroundTextureColored.
    /// </summary>
    private Texture originalBackgroundTexture = null;
    /// <summary>
    /// While this is not None, SetHiddenState doesn't apply its state but stores it in
    /// delayHiddenStateSetState, and Update applies it after the fade ends.
    /// </summary>
    private Text3DFadeState fadeState = Text3DFadeState.None;
    private float fadeProgress = 0f;
    /// <summary>
    /// Start and end values for the Lerp in UpdateFade; the result becomes alphaFadeFactor.
    /// </summary>
    private float fadeAlphaFrom = 0f;
    private float fadeAlphaTo = 0f;
    /// <summary>
    /// Refreshed only by CheckLinks. When true, UpdateFlagPosition pushes the flag further from the
    /// text by the link marker's width plus a gap, so the link sits between text and flag.
    /// </summary>
    private bool hasLink = false;
    private bool delayHiddenStateSetByFade = false;
    private TextHiddenState delayHiddenStateSetState;
    private GameObject flagObject;
    private GameObject hintObject;
    private GameObject linkObject;
    private GUITextData hintLabel = new GUITextData();
    private Vector3 originalHintScale;
    private Vector3 originalLinkScale;
    private Vector3 originalFlagScale;
    /// <summary>
    /// Scratch vector reused by many methods for scales, angles and positions; each method assigns
    /// it before reading it.
    /// </summary>
    private Vector3 tempPos = Vector3.zero;
    private Color tempColor;
    private string textMeshText = "";
    private string translationId = "";
    /// <summary>
    /// World-space height covered by fontSize pixels at the text's distance, computed in
    /// ResizeTextMesh.
    /// </summary>
    private float viewRectCompensation = 1f;
    /// <summary>
    /// World-space height of the whole screen at the text's distance from the camera, computed in
    /// ResizeTextMesh.
    /// </summary>
    private float worldScreenHeight = 1f;
    /// <summary>
    /// Set and cleared by Unity's OnBecameVisible and OnBecameInvisible messages for this object's
    /// renderer.
    /// </summary>
    private bool visibleForCamera = false;
    /// <summary>
    /// When true, LateUpdate derives the background alpha from the text alpha each frame;
    /// SetBackgroundAlphaModifier switches it.
    /// </summary>
    private bool useBackgroundAlphaModifier = true;
    /// <summary>
    /// When assigned, IsVisibleOnCamera asks it instead of testing this object's layer against the
    /// camera's culling mask.
    /// </summary>
    private TextLayer textLayer;
    public virtual void Awake()
    {
        this.textMesh = GetComponent<TextMesh>();
        // Loads the background material template and clones it; Start and the setters configure
        // this clone, so Awake has to run before them.
        this.backgroundMaterial = Instantiate((Material)Resources.Load("Materials/Text3D Background", typeof(Material)));
    }
    /// <summary>
    /// Records inspector values before any setter changes them, creates the markers, then pushes
    /// every visual property into the materials. The original* values recorded here back the
    /// GetOriginal methods, SetOriginalShadow and the background alpha ratio in LateUpdate.
    /// </summary>
    public virtual void Start()
    {
        if (this.textMesh)
        {
            this.originalFontSize = this.textMesh.fontSize;
        }
        this.originalVisible = this.visible;
        this.originalBackground = this.background;
        this.originalBackgroundColor = this.backgroundColor;
        this.originalTextColor = this.textColor;
        this.originalHintMaxWidth = this.hintMaxWidth;
        this.originalShadow = this.shadow;
        // Remembers whether the starting color counts as colored, so ResetBackgroundTexture can
        // choose the matching texture later.
        this.originalBackgroundTextureColored = k.textManager.IsBackgroundColored(this.backgroundColor);
        this.lastBendValue = this.bendValue;
        this.lastIsTrigger = this.isTrigger;
        this.lastShadow = this.shadow;
        this.lastShadowOffset = this.shadowOffset;
        this.lastVisible = this.visible;
        // The markers must exist before the setters below, since SetShadow and SetShadowColor
        // write to the hint marker's material.
        this.CreateFlagObject();
        this.CreateHintObject();
        this.CreateLinkObject();
        if (k.textManager.IsBackgroundColored(this.backgroundColor))
        {
            this.SetBackgroundTexture(k.textManager.text3DResources.backgroundColored);
        }
        else
        {
            this.SetBackgroundTexture(k.textManager.text3DResources.backgroundGrey);
        }
        this.SetShadow(this.shadow);
        this.SetShadowColor(this.shadowColor);
        this.SetTextColor(this.textColor);
        // Hint and link are tinted light grey; SetHintColor and SetLinkColor halve the RGB
        // channels, so their materials end at about 0.46 per channel.
        this.SetHintColor(new Color(0.92156863f, 0.92156863f, 0.92156863f, 1f));
        this.SetLinkColor(new Color(0.92156863f, 0.92156863f, 0.92156863f, 1f));
        this.SetBackgroundColor(this.backgroundColor);
        this.SetBendValue(this.bendValue);
        this.SetVisible(this.visible);
        // Starts a fade-out from the current alpha and re-applies the current mode, which resets
        // the language to primary and clears the selection.
        this.SetActive(false);
    }
    public virtual void LateUpdate()
    {
        // For facing, unbent text, a camera transition replaces the camera chosen by Update with
        // the interpolated camera while flying, or with the camera being faded from or to, so
        // facing and resizing follow what is on screen.
        if (this.Has2DBehavior())
        {
            if (k.cameraManager.IsFlying() && k.cameraManager.GetCurrentTransition().flyingStruct.interpolatedCamera != null)
            {
                this.currentCamera = k.cameraManager.GetCurrentTransition().flyingStruct.interpolatedCamera;
            }
            if (k.cameraManager.IsFading())
            {
                // Once the transition has faded out, the destination camera is used; before that
                // the source camera is.
                if (k.cameraManager.GetCurrentTransition().fadedOut && k.cameraManager.GetCurrentTransition().fadingStruct.toCamera != null)
                {
                    this.currentCamera = k.cameraManager.GetCurrentTransition().fadingStruct.toCamera;
                }
                else if (k.cameraManager.GetCurrentTransition().fadingStruct.fromCamera != null)
                {
                    this.currentCamera = k.cameraManager.GetCurrentTransition().fadingStruct.fromCamera;
                }
            }
        }
        // Uses the alphaFadeFactor computed by UpdateFade at the end of the previous LateUpdate,
        // so the timed fade reaches the materials one frame later.
        this.DoFadeDistance();
        if (this.facing && this.facingUpdateIn == UpdateIn.LateUpdate)
        {
            this.DoFacing();
        }
        this.UpdateHintPosition();
        // Each block below compares a public field with its last-applied copy and calls the setter
        // only on a difference; the setter refreshes the copy.
        if (this.lastBendValue != this.bendValue)
        {
            this.SetBendValue(this.bendValue);
        }
        if (this.lastIsTrigger != this.isTrigger)
        {
            this.SetIsTrigger(this.isTrigger);
        }
        if (this.lastShadow != this.shadow)
        {
            this.SetShadow(this.shadow);
        }
        if (this.lastShadowOffset != this.shadowOffset)
        {
            this.SetShadowOffset(this.shadowOffset);
        }
        if (this.lastVisible != this.visible)
        {
            this.SetVisible(this.visible);
        }
        // Graphics.DrawMesh draws only for the current frame, so the background has to be
        // submitted every LateUpdate while it is visible.
        if (this.IsBackgroundVisible())
        {
            this.DoDrawBackground();
        }
        if (this.useBackgroundAlphaModifier)
        {
            // Keeps background alpha in the same ratio to text alpha as at Start. Example: an
            // original background alpha of 0.5 and an original text alpha of 1 give 0.5 times the
            // current text alpha, so a text alpha of 0.6 yields a background alpha of 0.3.
            this.backgroundColor.a = this.textColor.a * (this.originalBackgroundColor.a * 1f / (this.originalTextColor.a * 1f));
        }
        // Runs after the change checks so this frame's visibility, trigger and isFaded values
        // decide which colliders and markers are enabled.
        this.UpdateColliderEnabledState();
        // A completed fade-out deactivates the GameObject here, after which Update and LateUpdate
        // stop running for it.
        this.UpdateFade();
    }
    public virtual void Update()
    {
        // The camera manager's current camera is taken only while no transition exists.
        if (k.cameraManager.GetCurrentTransition() == null)
        {
            this.currentCamera = k.cameraManager.GetCurrentCamera();
        }
        // Does nothing unless Has2DBehavior holds, a TextMesh exists and the current camera has a
        // target.
        this.ResizeTextMesh();
        if (this.facing && this.facingUpdateIn == UpdateIn.Update)
        {
            this.DoFacing();
        }
        // A hidden state requested during a fade is applied once fadeState is back to None; only
        // the last request is kept.
        if (this.fadeState == Text3DFadeState.None && this.delayHiddenStateSetByFade)
        {
            this.SetHiddenState(this.delayHiddenStateSetState);
            this.delayHiddenStateSetByFade = false;
        }
    }
    /// <summary>
    /// Turning this off leaves backgroundColor alpha at whatever value it has instead of deriving
    /// it from the text alpha each frame.
    /// </summary>
    public virtual void SetBackgroundAlphaModifier(bool _state)
    {
        this.useBackgroundAlphaModifier = _state;
    }
    public virtual void SetText(string _text)
    {
        this.SetText(_text, true);
    }
    public virtual void SetText(string _text, bool _useRTLCache)
    {
        if (this.textMesh)
        {
            // rawText is stored before any conversion; GetRawText returns this while GetText
            // returns the displayed form.
            this.rawText = _text;
            // The background flag is recomputed on every call, so a background switched on or off
            // directly is overwritten here.
            if (kUtils.StringEmpty(_text))
            {
                this.background = false;
            }
            else if (k.windowExerciseExport.IsTextSelected(this))
            {
                this.background = true;
            }
            else
            {
                this.background = this.originalBackground;
            }
            if (k.data.IsRightToLeft(this.languageMode) && !this.ignoreRightToLeft)
            {
                // With the cache option the GameObject and the source text are passed as extra
                // arguments to the converter; without it only the text is passed.
                if (_useRTLCache)
                {
                    _text = kConverter.TextToRTL(_text, new object[] { this.gameObject, _text });
                }
                else
                {
                    _text = kConverter.TextToRTL(_text);
                }
            }
            // &nbsp; is replaced after the right-to-left conversion, so the converter receives the
            // entity text unchanged.
            _text = _text.Replace("&nbsp;", " ");
            this.textMeshText = _text;
            this.textMesh.text = _text;
            // The collider is rebuilt first because the marker positions below read its new size
            // through CalcColliderSize.
            this.UpdateCollider();
            this.UpdateFlagPosition();
            this.UpdateLinkPosition();
            this.UpdateHintPosition();
        }
    }
    public virtual GUITextData GetHintLabel()
    {
        return this.hintLabel;
    }
    public virtual string GetText()
    {
        return this.textMeshText;
    }
    public virtual string GetRawText()
    {
        return this.rawText;
    }
    public virtual bool HasText()
    {
        // Without a TextMesh there is no text; otherwise the displayed string is checked, not
        // rawText.
        if (!this.textMesh)
        {
            return false;
        }
        return !(kUtils.StringEmpty(this.textMeshText));
    }
    public virtual void SetHint(string _hint)
    {
        // The hint field changes only together with the label; UpdateHintPosition reads the field
        // and skips positioning while it is an empty string.
        if (this.hintLabel != null)
        {
            this.hintLabel.SetNewText(_hint);
            this.hint = _hint;
        }
    }
    public virtual string GetHint()
    {
        string result = "";
        if (this.hintLabel != null)
        {
            result = this.hintLabel.GetText();
        }
        return result;
    }
    public virtual bool HasHint()
    {
        // UpdateColliderEnabledState uses this to decide whether the hint marker is active.
        return (this.hintLabel != null && this.hintLabel.HasText());
    }
    public virtual TextMesh GetTextMesh()
    {
        return this.textMesh;
    }
    public virtual void SetMode(TextMode _mode)
    {
        // Every mode change resets the language to primary and clears the selection before the
        // hidden state is chosen.
        this.SetLanguageMode(TextLanguageMode.Primary);
        this.SetSelectedState(TextSelectedState.None);
        // Visible and ExtraVisible show the renderer; every other mode hides it. During a fade the
        // hidden change is queued, but the mode is stored immediately.
        if (_mode == TextMode.Visible || _mode == TextMode.ExtraVisible)
        {
            this.SetHiddenState(TextHiddenState.Visible);
        }
        else
        {
            this.SetHiddenState(TextHiddenState.Hidden);
        }
        this.mode = _mode;
    }
    public virtual TextMode GetMode()
    {
        return this.mode;
    }
    public virtual void SetLanguageMode(TextLanguageMode _languageMode)
    {
        // Swaps the flag to the large flag of the chosen language; any other value only stores the
        // mode. The mode also drives right-to-left handling in SetText and marker placement, but
        // text already set isn't converted again here.
        switch (_languageMode)
        {
            case TextLanguageMode.Primary:
                this.SetFlagTexture(kData.language.flags.large);
                break;
            case TextLanguageMode.Secondary:
                this.SetFlagTexture(kData.secondaryLanguage.flags.large);
                break;
        }
        this.languageMode = _languageMode;
    }
    public virtual TextLanguageMode GetLanguageMode()
    {
        return this.languageMode;
    }
    public virtual void SetSelectedState(TextSelectedState state)
    {
        // Selection shows as a border texture on the background material; without that material
        // the state isn't stored, though markers are still repositioned.
        if (this.backgroundMaterial)
        {
            switch (state)
            {
                case TextSelectedState.None:
                    this.backgroundMaterial.SetTexture("_Border", null);
                    this.selected = state;
                    break;
                case TextSelectedState.Normal:
                    this.backgroundMaterial.SetTexture("_Border", kService.textManager.text3DResources.backgroundSelectedNormal);
                    this.selected = state;
                    break;
                case TextSelectedState.Wrong:
                    this.backgroundMaterial.SetTexture("_Border", kService.textManager.text3DResources.backgroundSelectedWrong);
                    this.selected = state;
                    break;
            }
        }
        this.UpdateFlagPosition();
        this.UpdateLinkPosition();
        this.UpdateHintPosition();
    }
    public virtual TextSelectedState GetSelectedState()
    {
        return this.selected;
    }
    public virtual void SetHiddenState(TextHiddenState state)
    {
        // The state applies only when no fade runs; otherwise the request waits in
        // delayHiddenStateSetState for Update.
        if (this.fadeState == Text3DFadeState.None)
        {
            switch (state)
            {
                case TextHiddenState.Visible:
                    if (GetComponent<Renderer>())
                    {
                        // Showing still respects the public visible flag, so a change to Visible
                        // leaves the renderer off while visible is false.
                        GetComponent<Renderer>().enabled = this.visible;
                    }
                    this.hidden = state;
                    break;
                case TextHiddenState.Hidden:
                    if (GetComponent<Renderer>())
                    {
                        GetComponent<Renderer>().enabled = false;
                    }
                    this.hidden = state;
                    break;
            }
            this.UpdateFlagPosition();
            this.UpdateLinkPosition();
            this.UpdateHintPosition();
            // Marker positions and the background mesh use CalcColliderSize, which returns a small
            // placeholder size while not Visible, so both are rebuilt after a state change.
            this.UpdateCollider();
        }
        else
        {
            this.delayHiddenStateSetByFade = true;
            this.delayHiddenStateSetState = state;
        }
    }
    public virtual TextHiddenState GetHiddenState()
    {
        return this.hidden;
    }
    public virtual bool GetStoredVisible()
    {
        // originalVisible starts as the value from Start; StoreVisible replaces it with the
        // current flag.
        return this.originalVisible;
    }
    public virtual void StoreVisible()
    {
        this.originalVisible = this.visible;
    }
    public virtual void OnBecameVisible()
    {
        this.visibleForCamera = true;
    }
    public virtual void OnBecameInvisible()
    {
        this.visibleForCamera = false;
    }
    public virtual bool IsVisibleForCamera()
    {
        Transform camTransform = k.cameraManager.GetCurrentCamera().transform;
        // Requires the renderer to be seen by some camera and the dot product of the text's
        // forward axis with the camera-to-text vector to be positive, that is, the text's forward
        // axis points away from the camera manager's current camera.
        return this.visibleForCamera && Vector3.Dot(transform.forward, transform.position - camTransform.position) > 0;
    }
    private void FadeOut()
    {
        this.fadeProgress = 0f;
        // The fade starts from the TextMesh color's alpha; the factor is set to 1 and applied
        // right away, and the GameObject stays active until UpdateFade completes the fade.
        this.fadeAlphaFrom = this.textMesh.color.a;
        this.fadeAlphaTo = 0f;
        this.fadeState = Text3DFadeState.FadingOut;
        this.alphaFadeFactor = 1f;
        this.DoFadeDistance();
    }
    private void FadeIn()
    {
        this.fadeProgress = 0f;
        this.fadeAlphaFrom = 0f;
        this.fadeAlphaTo = 1f;
        this.fadeState = Text3DFadeState.FadingIn;
        // The factor is set to 0 and applied before the GameObject is activated, so the first
        // rendered frame shows nothing instead of full alpha.
        this.alphaFadeFactor = 0f;
        this.DoFadeDistance();
        this.gameObject.SetActive(true);
    }
    private void UpdateFade()
    {
        if (this.fadeState == Text3DFadeState.FadingIn || this.fadeState == Text3DFadeState.FadingOut)
        {
            // Progress grows by deltaTime times the manager's fadeSpeed; with fadeSpeed 2 a fade
            // takes 0.5 seconds, and a fade-out from 1 to 0 gives a factor of 0.75 at progress
            // 0.25.
            this.fadeProgress += Time.deltaTime * k.textManager.fadeSpeed;
            this.alphaFadeFactor = Mathf.Lerp(this.fadeAlphaFrom, this.fadeAlphaTo, this.fadeProgress);
            if (this.fadeProgress >= 1)
            {
                // A finished fade-out deactivates the GameObject; both directions end with state
                // None, progress 0 and factor 1.
                if (this.fadeState == Text3DFadeState.FadingOut)
                {
                    this.gameObject.SetActive(false);
                }
                this.fadeState = Text3DFadeState.None;
                this.fadeProgress = 0f;
                this.alphaFadeFactor = 1f;
            }
        }
        else
        {
            this.alphaFadeFactor = 1f;
        }
    }
    public virtual void SetActive(bool _active)
    {
        this.SetActive(_active, false);
    }
    public virtual void SetActive(bool _active, bool setImmediately)
    {
        if (_active)
        {
            // When activating, one Update and LateUpdate run at once so camera, size, facing and
            // colors are current before the text appears.
            this.Update();
            this.LateUpdate();
        }
        // The immediate path switches the GameObject directly and cancels any fade in progress.
        if (setImmediately)
        {
            this.gameObject.SetActive(_active);
            this.fadeProgress = 0f;
            this.alphaFadeFactor = 1f;
            this.fadeState = Text3DFadeState.None;
        }
        else if (_active)
        {
            this.FadeIn();
        }
        else
        {
            this.FadeOut();
        }
        if (!_active)
        {
            // Deactivating re-applies the current mode, which resets language to primary, clears
            // the selection and sets the hidden state.
            this.SetMode(this.mode);
        }
        if (_active)
        {
            // Markers are placed after the collider rebuild because they read its size;
            // UpdateCollider only rebuilds while the object is active in the hierarchy.
            this.UpdateCollider();
            this.UpdateFlagPosition();
            this.UpdateLinkPosition();
            this.UpdateHintPosition();
        }
        // Runs for both directions so colliders and markers match the new state.
        this.UpdateColliderEnabledState();
    }
    public virtual void SetVisible(bool _visible, bool withLines)
    {
        if (GetComponent<Renderer>())
        {
            // The renderer needs both the flag and a Visible hidden state.
            GetComponent<Renderer>().enabled = _visible && this.hidden == TextHiddenState.Visible;
        }
        this.visible = _visible;
        // lastVisible is refreshed so LateUpdate doesn't apply the same value again.
        this.lastVisible = _visible;
        // Lines are updated only on request; null entries are skipped.
        if (withLines)
        {
            for (int i = 0; i < this.lines.Length; i++)
            {
                if (this.lines[i])
                {
                    this.lines[i].SetVisible(_visible);
                }
            }
        }
        this.UpdateColliderEnabledState();
    }
    public virtual void SetVisible(bool _visible)
    {
        this.SetVisible(_visible, false);
    }
    public virtual void SetNonTextComponentsVisible(bool _state)
    {
        // Forces the three markers on or off. UpdateColliderEnabledState, which LateUpdate calls
        // each frame, sets their active state again from its own rules, so this holds until that
        // call.
        if (this.flagObject)
        {
            this.flagObject.SetActive(_state);
            this.flagObject.GetComponent<Collider>().enabled = _state;
        }
        if (this.hintObject)
        {
            this.hintObject.SetActive(_state);
            this.hintObject.GetComponent<Collider>().enabled = _state;
        }
        if (this.linkObject)
        {
            this.linkObject.SetActive(_state);
            this.linkObject.GetComponent<Collider>().enabled = _state;
        }
    }
    public virtual void SetFontSize(int _fontSize)
    {
        // Unlike SetRelativeFontSize this doesn't rebuild the collider or move markers;
        // ResizeTextMesh also replaces fontSize each frame while Has2DBehavior holds.
        if (this.textMesh)
        {
            this.textMesh.fontSize = _fontSize;
        }
    }
    public virtual void SetRelativeFontSize(int relativeFontSize)
    {
        if (this.textMesh)
        {
            // The argument is a percentage of originalFontSize: an original of 40 and a relative
            // size of 150 give RoundToInt(0.4 × 150) = 60.
            this.textMesh.fontSize = Mathf.RoundToInt((this.originalFontSize * 0.01f) * relativeFontSize);
            this.UpdateCollider();
            this.UpdateFlagPosition();
            this.UpdateLinkPosition();
            this.UpdateHintPosition();
        }
    }
    public virtual int GetOriginalFontSize()
    {
        return this.originalFontSize;
    }
    public virtual void SetOriginalFontSize(int _fontSize)
    {
        this.originalFontSize = _fontSize;
    }
    public virtual Color GetOriginalBackgroundColor()
    {
        return this.originalBackgroundColor;
    }
    public virtual Color GetOriginalTextColor()
    {
        return this.originalTextColor;
    }
    public virtual bool GetOriginalBackground()
    {
        return this.originalBackground;
    }
    public virtual void UpdateCollider()
    {
        // Removing and re-adding lets a new BoxCollider fit the current renderer bounds and
        // rebuilds the background mesh; nothing happens while the object is inactive in the
        // hierarchy.
        if (this.gameObject.activeInHierarchy)
        {
            this.RemoveCollider();
            this.AddCollider();
        }
    }
    public virtual GameObject GetFlagObject()
    {
        return this.flagObject;
    }
    public virtual GameObject GetHintObject()
    {
        return this.hintObject;
    }
    public virtual GameObject GetLinkObject()
    {
        return this.linkObject;
    }
    public virtual Rect GetScreenRect()
    {
        // Stays a zero rect when there is no current camera or no collider.
        Rect rect = new Rect(0, 0, 0, 0);
        kCameraControl cam = kService.cameraManager.GetCurrentCamera();
        if (cam && GetComponent<Collider>())
        {
            Vector3 colliderSize = CalcColliderSize();
            Vector3 position = transform.position;
            Quaternion rotation = transform.rotation;
            float halfWidth = colliderSize.x * 0.5f;
            float halfHeight = colliderSize.y * 0.5f;
            float anchorXPos = 0f;
            // A left-anchored text extends to the right of its pivot, so the box center is shifted
            // by half the width along transform.right; right-anchored text is shifted the other
            // way, centered text not at all.
            switch (this.textMesh.anchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    anchorXPos = halfWidth;
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    anchorXPos = 0f;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    anchorXPos = -halfWidth;
                    break;
            }
            // Each corner is scaled by the value GetObjectParentsScale returns, rotated with the
            // text and projected to screen pixels; the rect spans the minimum and maximum of the
            // four projections.
            Vector3 p1_scaled = Vector3.Scale(new Vector3(-halfWidth, halfHeight, 0), kUtils.GetObjectParentsScale(transform));
            Vector3 p1 = cam.GetComponent<Camera>().WorldToScreenPoint(position + transform.right * anchorXPos + rotation * p1_scaled);
            Vector3 p2_scaled = Vector3.Scale(new Vector3(-halfWidth, -halfHeight, 0), kUtils.GetObjectParentsScale(transform));
            Vector3 p2 = cam.GetComponent<Camera>().WorldToScreenPoint(position + transform.right * anchorXPos + rotation * p2_scaled);
            Vector3 p3_scaled = Vector3.Scale(new Vector3(halfWidth, halfHeight, 0), kUtils.GetObjectParentsScale(transform));
            Vector3 p3 = cam.GetComponent<Camera>().WorldToScreenPoint(position + transform.right * anchorXPos + rotation * p3_scaled);
            Vector3 p4_scaled = Vector3.Scale(new Vector3(halfWidth, -halfHeight, 0), kUtils.GetObjectParentsScale(transform));
            Vector3 p4 = cam.GetComponent<Camera>().WorldToScreenPoint(position + transform.right * anchorXPos + rotation * p4_scaled);
            float[] xPositions = new float[] { p1.x, p2.x, p3.x, p4.x };
            float[] yPositions = new float[] { p1.y, p2.y, p3.y, p4.y };
            rect.x = kUtils.GetMinimumValue(xPositions);
            // rect.y is the top edge in screen coordinates, whose y axis points up, and height is
            // measured downward from it.
            rect.y = kUtils.GetMaximumValue(yPositions);
            rect.width = kUtils.GetMaximumValue(xPositions) - rect.x;
            rect.height = rect.y - kUtils.GetMinimumValue(yPositions);
        }
        return rect;
    }
    /// <summary>
    /// Updates the textures when changing important text3D related resources like materials & textures.
    /// </summary>
    public virtual void UpdateTextures()
    {
        Texture2D backgroundTexture;
        // Chooses the fill by the current background color, and leaves the fill unchanged if that
        // resource is missing.
        if (kService.textManager.IsBackgroundColored(this.backgroundColor))
        {
            backgroundTexture = kService.textManager.text3DResources.backgroundColored;
        }
        else
        {
            backgroundTexture = kService.textManager.text3DResources.backgroundGrey;
        }
        if (backgroundTexture)
        {
            this.SetBackgroundTexture(backgroundTexture);
        }
        // Update selection border texture
        this.SetSelectedState(this.selected);
        // Hint and link textures are replaced only when the resource provides one.
        Texture2D hintTexture = k.textManager.text3DResources.hintTexture;
        if (hintTexture)
        {
            this.SetHintTexture(hintTexture);
        }
        Texture2D linkTexture = k.textManager.text3DResources.GetLinkTexture();
        if (linkTexture)
        {
            this.SetLinkTexture(linkTexture);
        }
    }
    /// <summary>
    /// Updates the font when called to make text fonts show correctly.
    /// </summary>
    public virtual void UpdateFont()
    {
        // SetFont replaces the renderer material with the font's material and then re-applies
        // shader, colors, bend and visibility.
        this.SetFont(kSkinManager.skin.fontRegular);
    }
    /// <summary>
    /// Determines whether this instance's background is visible.
    /// </summary>
    /// <returns><c>true</c> if this instance background visible; otherwise, <c>false</c>.</returns>
    public virtual bool IsBackgroundVisible()
    {
        // Drawn only while visible and when at least one holds: the background flag, a mode other
        // than Visible, or any selection. A Hidden mode therefore still shows a background at the
        // placeholder size.
        return this.visible && (this.background || this.mode != TextMode.Visible || this.selected != TextSelectedState.None);
    }
    /// <summary>
    /// Determines whether this instance is translatable.
    /// </summary>
    /// <returns><c>true</c> if this instance is translatable; otherwise, <c>false</c>.</returns>
    public virtual bool IsTranslatable()
    {
        // False for Game mode, for text not loaded from a data file, and whenever the primary and
        // secondary language ids match.
        return (this.translatable && loadFromDataFile && kService.data.languageId != kService.data.secondaryLanguageId && this.mode != TextMode.Game);
    }
    /// <summary>
    /// Scales the hint max width by the skin size.
    /// </summary>
    public virtual void SkinSizeMultiply()
    {
        if (k.service.UsingOnGUI())
        {
            // Scales from the value captured in Start, so repeated calls don't compound: 350 with
            // skinSize 1.5 gives 525 each time. Applies only when OnGUI is in use.
            this.hintMaxWidth = this.originalHintMaxWidth * kGlobals.skinSize;
        }
    }
    /// <summary>
    /// Gets the translation identifier.
    /// </summary>
    /// <returns>The translation identifier.</returns>
    public virtual string GetTranslationId()
    {
        return this.translationId;
    }
    /// <summary>
    /// Sets the translation identifier.
    /// </summary>
    /// <param name="_text">_text.</param>
    public virtual void SetTranslationId(string _text)
    {
        // Setting the id doesn't refresh hasLink; CheckLinks must be called afterward for the link
        // marker to follow.
        this.translationId = _text;
    }
    /// <summary>
    /// Determines whether the text has a link for its translation id.
    /// </summary>
    public virtual void CheckLinks()
    {
        this.hasLink = k.links.HasLink(this.translationId);
    }
    private void CreateFlagObject()
    {
        this.flagObject = Instantiate((GameObject)Resources.Load("Prefabs/Text3D/Text3D Flag", typeof(GameObject)));
        // tempPos keeps the prefab's unmodified scale as the fallback for axes where this
        // transform's own scale is zero.
        this.tempPos = this.flagObject.transform.localScale;
        if (this.flagObject && this.textMesh)
        {
            this.flagObject.name = "Flag";
            this.flagObject.layer = gameObject.layer;
            this.flagObject.transform.parent = gameObject.transform;
            this.flagObject.transform.position = Vector3.zero;
            this.flagObject.transform.rotation = Quaternion.identity;
            this.flagObject.transform.localPosition = Vector3.zero;
            this.flagObject.transform.localRotation = Quaternion.identity;
            // Grows the flag with the text size: characterSize times fontSize divided by
            // TEXT3D_FLAG_SCALE_MODIFIER.
            this.flagObject.transform.localScale = this.flagObject.transform.localScale * (this.textMesh.characterSize * this.textMesh.fontSize / kConstants.TEXT3D_FLAG_SCALE_MODIFIER);
            // With a parent, the scale is multiplied by GetObjectParentsScale of the parent,
            // divided axis by axis by this transform's local scale, then multiplied by its local y
            // scale. If that call returns (2,2,2) and own scale is (0.5,0.5,0.5), a scale of 1
            // becomes 2, then 4, then 2. originalFlagScale is set only here.
            if (transform.parent)
            {
                this.flagObject.transform.localScale = Vector3.Scale(this.flagObject.transform.localScale, kUtils.GetObjectParentsScale(transform.parent));
                if (transform.localScale.x != 0f)
                {
                    this.tempPos.x = this.flagObject.transform.localScale.x / transform.localScale.x;
                }
                if (transform.localScale.y != 0f)
                {
                    this.tempPos.y = this.flagObject.transform.localScale.y / transform.localScale.y;
                }
                if (transform.localScale.z != 0f)
                {
                    this.tempPos.z = this.flagObject.transform.localScale.z / transform.localScale.z;
                }
                this.flagObject.transform.localScale = this.tempPos;
                this.flagObject.transform.localScale = this.flagObject.transform.localScale * transform.localScale.y;
                this.originalFlagScale = this.flagObject.transform.localScale;
            }
            // Markers start inactive and without a collider; UpdateColliderEnabledState decides
            // when they show.
            this.flagObject.SetActive(false);
            this.flagObject.GetComponent<Collider>().enabled = false;
        }
        if (!this.flagObject)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_TEXT3D_FLAG_CREATE_FAILED, this);
        }
    }
    private void CreateHintObject()
    {
        // Same setup as the flag, except the parent compensation comes first and the text-size
        // factor characterSize times fontSize over 6 comes last, both only with a parent:
        // characterSize 0.1 and fontSize 30 multiply by 0.5.
        this.hintObject = Instantiate((GameObject)Resources.Load("Prefabs/Text3D/Text3D Hint", typeof(GameObject)));
        if (this.hintObject)
        {
            this.hintObject.name = "Hint";
            this.hintObject.layer = gameObject.layer;
            this.hintObject.transform.parent = gameObject.transform;
            this.hintObject.transform.position = Vector3.zero;
            this.hintObject.transform.rotation = Quaternion.identity;
            this.hintObject.transform.localPosition = Vector3.zero;
            this.hintObject.transform.localRotation = Quaternion.identity;
            this.tempPos = this.hintObject.transform.localScale;
            if (transform.parent)
            {
                this.hintObject.transform.localScale = Vector3.Scale(this.hintObject.transform.localScale, kUtils.GetObjectParentsScale(transform.parent));
                if (transform.localScale.x != 0f)
                {
                    this.tempPos.x = this.hintObject.transform.localScale.x / transform.localScale.x;
                }
                if (transform.localScale.y != 0f)
                {
                    this.tempPos.y = this.hintObject.transform.localScale.y / transform.localScale.y;
                }
                if (transform.localScale.z != 0f)
                {
                    this.tempPos.z = this.hintObject.transform.localScale.z / transform.localScale.z;
                }
                this.hintObject.transform.localScale = this.tempPos;
                this.hintObject.transform.localScale = this.hintObject.transform.localScale * transform.localScale.y;
                this.hintObject.transform.localScale = this.hintObject.transform.localScale * (this.textMesh.characterSize * this.textMesh.fontSize * (1f / 6f));
                this.originalHintScale = this.hintObject.transform.localScale;
            }
            this.hintObject.SetActive(false);
            this.hintObject.GetComponent<Collider>().enabled = false;
        }
        if (!this.hintObject)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_TEXT3D_HINT_CREATE_FAILED, this);
        }
    }
    private void CreateLinkObject()
    {
        // Same setup as the hint, with a text-size factor of characterSize times fontSize over 8,
        // applied only when there is a parent.
        this.linkObject = Instantiate((GameObject)Resources.Load("Prefabs/Text3D/Text3D Link", typeof(GameObject)));
        if (this.linkObject)
        {
            this.linkObject.name = "Link";
            this.linkObject.layer = gameObject.layer;
            this.linkObject.transform.parent = gameObject.transform;
            this.linkObject.transform.position = Vector3.zero;
            this.linkObject.transform.rotation = Quaternion.identity;
            this.linkObject.transform.localPosition = Vector3.zero;
            this.linkObject.transform.localRotation = Quaternion.identity;
            this.tempPos = this.linkObject.transform.localScale;
            if (transform.parent)
            {
                this.linkObject.transform.localScale = Vector3.Scale(this.linkObject.transform.localScale, kUtils.GetObjectParentsScale(transform.parent));
                if (transform.localScale.x != 0f)
                {
                    this.tempPos.x = this.linkObject.transform.localScale.x / transform.localScale.x;
                }
                if (transform.localScale.y != 0f)
                {
                    this.tempPos.y = this.linkObject.transform.localScale.y / transform.localScale.y;
                }
                if (transform.localScale.z != 0f)
                {
                    this.tempPos.z = this.linkObject.transform.localScale.z / transform.localScale.z;
                }
                this.linkObject.transform.localScale = this.tempPos;
                this.linkObject.transform.localScale = this.linkObject.transform.localScale * transform.localScale.y;
                this.linkObject.transform.localScale = this.linkObject.transform.localScale * (this.textMesh.characterSize * this.textMesh.fontSize * (1f / 8f));
                this.originalLinkScale = this.linkObject.transform.localScale;
            }
            this.linkObject.SetActive(false);
            this.linkObject.GetComponent<Collider>().enabled = false;
        }
        if (!this.linkObject)
        {
            RenderSharp.Debug.LogError(kLogMessages.ERR_TEXT3D_HINT_CREATE_FAILED, this);
        }
    }
    private void DoFadeDistance()
    {
        // Works on copies of the public colors, so the stored colors keep their alpha and only the
        // materials receive faded values.
        Color c = this.textColor;
        Color sc = this.shadowColor;
        Color bc = this.backgroundColor;
        if (this.currentCamera)
        {
            // Distance fading applies only with a camera and at least one positive distance.
            if (this.fadeDistance.inner > 0f || this.fadeDistance.outer > 0f)
            {
                // Alpha ramps up over 20% of the inner distance beyond it and down over the last
                // 40% before the outer distance. With inner 10, alpha is 0 below 10 and at 11 is
                // scaled by (11-10)/2 = 0.5; with outer 50 the band is 30 to 50 and at 40 the
                // scale is (50-40)/20 = 0.5.
                float innerOffset = this.fadeDistance.inner * 0.2f;
                float outerOffset = this.fadeDistance.outer * 0.4f;
                float distance = Vector3.Distance(transform.position, this.currentCamera.transform.position);
                if ((this.fadeDistance.outer > 0 && distance > this.fadeDistance.outer) || (this.fadeDistance.inner > 0 && distance < this.fadeDistance.inner))
                {
                    c.a = 0f;
                    sc.a = 0f;
                    bc.a = 0f;
                }
                else if (distance > this.fadeDistance.inner && distance < this.fadeDistance.inner + innerOffset && this.fadeDistance.inner > 0)
                {
                    float tempDistance = distance - this.fadeDistance.inner;
                    c.a = c.a / innerOffset * tempDistance;
                    sc.a = sc.a / innerOffset * tempDistance;
                    bc.a = bc.a / innerOffset * tempDistance;
                }
                else if (distance < this.fadeDistance.outer && distance > this.fadeDistance.outer - outerOffset && this.fadeDistance.outer > 0)
                {
                    float tempDistance = this.fadeDistance.outer - distance;
                    c.a = c.a / outerOffset * tempDistance;
                    sc.a = sc.a / outerOffset * tempDistance;
                    bc.a = bc.a / outerOffset * tempDistance;
                }
            }
        }
        // The timed fade multiplies on top of the distance fade.
        c.a = c.a * this.alphaFadeFactor;
        sc.a = sc.a * this.alphaFadeFactor;
        bc.a = bc.a * this.alphaFadeFactor;
        this.SetTextColor(c);
        this.SetShadowColor(sc);
        this.SetBackgroundColor(bc);
        // Lines and all three markers take the text alpha so they fade together with it.
        this.SetLinesAlpha(c.a);
        this.SetFlagAlpha(c.a);
        this.SetHintAlpha(c.a);
        this.SetLinkAlpha(c.a);
        // Alpha of 0.001 or less counts as faded, which disables colliders and markers in
        // UpdateColliderEnabledState.
        this.isFaded = !(c.a > 0.001f);
    }
    private void DoFacing()
    {
        if (this.currentCamera)
        {
            if (this.facingParented)
            {
                // Keeps the current distance to the parent but puts the text on the line from the
                // parent toward the camera by setting localPosition to that direction times the
                // distance.
                Vector3 dir = this.currentCamera.transform.position - transform.parent.position;
                transform.localPosition = dir.normalized * Vector3.Distance(transform.position, transform.parent.position);
            }
            if (this.facingParented)
            {
                // Looks from the camera toward the parent, using the camera's up direction.
                transform.rotation = Quaternion.LookRotation(transform.parent.position - this.currentCamera.transform.position, this.currentCamera.transform.rotation * Vector3.up);
            }
            else
            {
                // Without the parented option the text turns to the camera's forward direction
                // rather than toward the camera position, so such texts stay parallel to the view
                // plane; the Y-axis-only option keeps the look target at the text's own height.
                Vector3 lookPosition = transform.position + this.currentCamera.transform.rotation * Vector3.forward;
                if (this.facingYAxisOnly)
                {
                    lookPosition.y = transform.position.y;
                }
                transform.LookAt(lookPosition, this.currentCamera.transform.rotation * Vector3.up);
            }
        }
    }
    private void DoDrawBackground()
    {
        // Needs the TextMesh, collider, background mesh and cloned material; without any of them
        // nothing is drawn this frame.
        if (this.textMesh && GetComponent<Collider>() && this.backgroundMesh && this.backgroundMaterial)
        {
            float lineCount = kUtils.GetLineCount(this.textMeshText) * 1f;
            Vector3 finalColliderSize = Vector3.Scale(this.CalcColliderSize(Mathf.FloorToInt(lineCount)), kUtils.GetObjectParentsScale(transform));
            // With offsetXYRelativeToTextSize the offset is measured in line heights: a collider
            // height of 3 over 2 lines turns an offset of (0.5, 0) into (0.75, 0).
            Vector2 offset = (this.backgroundSettings.offsetXYRelativeToTextSize) ? Vector2.Scale(this.backgroundSettings.offsetXY, new Vector2(finalColliderSize.y / lineCount, finalColliderSize.y / lineCount)) : this.backgroundSettings.offsetXY;
            this.backgroundMaterial.SetFloat("_ShaderOffsetZ", this.backgroundSettings.shaderOffsetZ);
            float anchorXPos = 0f;
            // The mesh is built centered, so it is shifted by half the width along transform.right
            // to match the text anchor, as in GetScreenRect.
            switch (this.textMesh.anchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    anchorXPos = finalColliderSize.x * 0.5f;
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    anchorXPos = 0f;
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    anchorXPos = -finalColliderSize.x * 0.5f;
                    break;
            }
            // Position combines the anchor shift, the XY offset along right and up, and offsetZ
            // along forward; the mesh is drawn with the text's rotation on its layer.
            Graphics.DrawMesh(
                     this.backgroundMesh,
                     transform.position + (offset.x + anchorXPos) * transform.right + offset.y * transform.up + this.backgroundSettings.offsetZ * transform.forward,
                     transform.rotation,
                     this.backgroundMaterial,
                     gameObject.layer);
        }
    }
    /// <summary>
    /// Sets the background texture.
    /// </summary>
    /// <param name="texture">Texture.</param>
    public virtual void SetBackgroundTexture(Texture2D texture)
    {
        if (this.backgroundMaterial)
        {
            // The fill texture goes to the _Fill slot; the border texture is set separately by
            // SetSelectedState.
            this.backgroundMaterial.SetTexture("_Fill", texture);
        }
    }
    /// <summary>
    /// Resets the background texture.
    /// </summary>
    public virtual void ResetBackgroundTexture()
    {
        // An explicit original texture wins; otherwise the resource matching the color type at
        // Start is used.
        Texture texture = this.originalBackgroundTexture;
        if (texture == null)
        {
            if (this.originalBackgroundTextureColored)
            {
                texture = k.textManager.text3DResources.backgroundColored;
            }
            else
            {
                texture = k.textManager.text3DResources.backgroundGrey;
            }
        }
        if (this.backgroundMaterial)
        {
            this.backgroundMaterial.SetTexture("_Fill", texture);
        }
    }
    private void SetBendValue(float _bendValue)
    {
        // Without a renderer material nothing is applied and bendValue and lastBendValue stay
        // unchanged, so a change detected in LateUpdate is tried again each frame.
        if (GetComponent<Renderer>() && GetComponent<Renderer>().material)
        {
            GetComponent<Renderer>().material.SetFloat("_value", _bendValue);
            // The background mesh is built with the parent scale already applied and drawn
            // unscaled, so its bend is divided by the x scale: scale 2 and bend 0.4 give 0.2. A
            // zero x scale counts as 1.
            Vector3 temp = kUtils.GetObjectParentsScale(transform);
            if (temp.x == 0f)
            {
                temp.x = 1f;
            }
            if (this.backgroundMaterial)
            {
                this.backgroundMaterial.SetFloat("_value", (1 / temp.x) * _bendValue);
            }
            // Markers sit on the same curve as the text, so they move whenever the bend changes.
            this.UpdateFlagPosition();
            this.UpdateLinkPosition();
            this.UpdateHintPosition();
            this.bendValue = _bendValue;
            this.lastBendValue = _bendValue;
        }
    }
    public virtual void SetShaderType(Text3DShaderType shaderType)
    {
        // Each case sets three shaders, for text, hint marker and background; the third case uses
        // its own text and background shaders with the normal hint shader.
        if (this.textMesh && GetComponent<Renderer>() && GetComponent<Renderer>().material)
        {
            switch (shaderType)
            {
                case Text3DShaderType.Normal:
                    GetComponent<Renderer>().material.shader = Shader.Find("Hidden/QUANOVEX/Text3DNormal");
                    this.hintObject.GetComponent<Renderer>().material.shader = Shader.Find("Hidden/QUANOVEX/Text3DHintNormal");
                    this.backgroundMaterial.shader = Shader.Find("Hidden/QUANOVEX/Text3DBackground");
                    break;
                case Text3DShaderType.Shadowed:
                    GetComponent<Renderer>().material.shader = Shader.Find("Hidden/QUANOVEX/Text3DShadowed");
                    this.hintObject.GetComponent<Renderer>().material.shader = Shader.Find("Hidden/QUANOVEX/Text3DHintShadowed");
                    this.backgroundMaterial.shader = Shader.Find("Hidden/QUANOVEX/Text3DBackground");
                    break;
                case Text3DShaderType.NormalAlwaysOnTop:
                    GetComponent<Renderer>().material.shader = Shader.Find("Hidden/QUANOVEX/Text 2.5D Normal");
                    this.hintObject.GetComponent<Renderer>().material.shader = Shader.Find("Hidden/QUANOVEX/Text3DHintNormal");
                    this.backgroundMaterial.shader = Shader.Find("Hidden/QUANOVEX/Text 2.5D Background");
                    break;
            }
        }
    }
    public virtual bool GetOriginalShadow()
    {
        return this.originalShadow;
    }
    public virtual bool GetShadow()
    {
        return this.shadow;
    }
    public virtual void SetShadow(bool _shadow)
    {
        // The shader is switched first and the offset sent afterward, so the new shader receives
        // the current offset.
        this.SetShaderType((_shadow) ? Text3DShaderType.Shadowed : Text3DShaderType.Normal);
        this.lastShadow = _shadow;
        this.shadow = _shadow;
        this.SetShadowOffset(this.shadowOffset);
    }
    public virtual void SetOriginalShadow()
    {
        // Restores the shadow setting captured in Start, keeping the current offset.
        this.SetShaderType((this.originalShadow) ? Text3DShaderType.Shadowed : Text3DShaderType.Normal);
        this.lastShadow = this.originalShadow;
        this.shadow = this.originalShadow;
        this.SetShadowOffset(this.shadowOffset);
    }
    private void SetShadowOffset(Vector3 _shadowOffset)
    {
        if (this.shadow && this.textMesh)
        {
            // Example: offset (0.4, 0.4, 0) with characterSize 0.1 and fontSize 50 scales by 0.05
            // and gives (-0.02, 0, 0.02, 0); x and z are negated and y goes into the third
            // component. The hint marker receives the same vector.
            Vector4 offsetV4 = new Vector4((-_shadowOffset.x * this.textMesh.characterSize * this.textMesh.fontSize) / 100f, (-_shadowOffset.z * this.textMesh.characterSize * this.textMesh.fontSize) / 100f, (_shadowOffset.y * this.textMesh.characterSize * this.textMesh.fontSize) / 100f, 0f);
            GetComponent<Renderer>().material.SetVector("_Offset", offsetV4);
            hintObject.GetComponent<Renderer>().material.SetVector("_ShadowOffset", offsetV4);
        }
        // Stored even while shadow is off, so it is sent when the shadow is switched on.
        this.lastShadowOffset = _shadowOffset;
        this.shadowOffset = _shadowOffset;
    }
    private void SetTextColor(Color color)
    {
        if (GetComponent<Renderer>() && GetComponent<Renderer>().material)
        {
            GetComponent<Renderer>().material.color = color;
        }
        if (this.backgroundMaterial)
        {
            // Alpha need to be modified else white background color will show when text alpha is 0
            Color t = this.backgroundMaterial.GetColor("_BColor");
            // With no selection the border color alpha is zero; with a selection it follows the
            // text alpha, so the border fades with the text.
            if (this.selected == TextSelectedState.None)
            {
                t.a = 0;
            }
            else
            {
                t.a = color.a;
            }
            this.backgroundMaterial.SetColor("_BColor", t);
        }
    }
    private void SetShadowColor(Color color)
    {
        if (GetComponent<Renderer>() && GetComponent<Renderer>().material)
        {
            GetComponent<Renderer>().material.SetColor("_Shadow", color);
        }
        // The hint marker shares the shadow color.
        this.hintObject.GetComponent<Renderer>().material.SetColor("_Shadow", color);
    }
    private void SetBackgroundColor(Color color)
    {
        if (this.backgroundMaterial)
        {
            this.backgroundMaterial.SetColor("_FColor", color);
        }
    }
    private void SetHintColor(Color color)
    {
        if (this.hintObject && this.hintObject.GetComponent<Renderer>() && this.hintObject.GetComponent<Renderer>().material)
        {
            // Hint RGB is halved while alpha passes through unchanged.
            this.hintObject.GetComponent<Renderer>().material.color = new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f, color.a);
        }
    }
    private void SetLinkColor(Color color)
    {
        if (this.linkObject && this.linkObject.GetComponent<Renderer>() && this.linkObject.GetComponent<Renderer>().material)
        {
            this.linkObject.GetComponent<Renderer>().material.color = new Color(color.r * 0.5f, color.g * 0.5f, color.b * 0.5f, color.a);
        }
    }
    private void SetLinesAlpha(float alpha)
    {
        for (int i = 0; i < this.lines.Length; i++)
        {
            if (this.lines[i])
            {
                // Line and symbol alpha both follow the text alpha; null entries are skipped.
                this.lines[i].SetLineAlpha(alpha);
                this.lines[i].SetSymbolsAlpha(alpha);
            }
        }
    }
    private void SetFlagAlpha(float alpha)
    {
        if (this.flagObject && this.flagObject.GetComponent<Renderer>() && this.flagObject.GetComponent<Renderer>().material)
        {
            // Only alpha is replaced; the material's RGB stays as set by the color or texture
            // setters.
            this.tempColor = this.flagObject.GetComponent<Renderer>().material.color;
            this.tempColor.a = alpha;
            this.flagObject.GetComponent<Renderer>().material.color = this.tempColor;
        }
    }
    private void SetHintAlpha(float alpha)
    {
        if (this.hintObject && this.hintObject.GetComponent<Renderer>() && this.hintObject.GetComponent<Renderer>().material)
        {
            this.tempColor = this.hintObject.GetComponent<Renderer>().material.color;
            this.tempColor.a = alpha;
            this.hintObject.GetComponent<Renderer>().material.color = this.tempColor;
        }
    }
    private void SetLinkAlpha(float alpha)
    {
        if (this.linkObject && this.linkObject.GetComponent<Renderer>() && this.linkObject.GetComponent<Renderer>().material)
        {
            this.tempColor = this.linkObject.GetComponent<Renderer>().material.color;
            this.tempColor.a = alpha;
            this.linkObject.GetComponent<Renderer>().material.color = this.tempColor;
        }
    }
    private void SetFlagTexture(Texture2D texture)
    {
        if (this.flagObject && this.flagObject.GetComponent<Renderer>() && this.flagObject.GetComponent<Renderer>().material)
        {
            this.flagObject.GetComponent<Renderer>().material.mainTexture = texture;
        }
    }
    private void SetHintTexture(Texture2D texture)
    {
        if (this.hintObject && this.hintObject.GetComponent<Renderer>() && this.hintObject.GetComponent<Renderer>().material)
        {
            this.hintObject.GetComponent<Renderer>().material.mainTexture = texture;
        }
    }
    private void SetLinkTexture(Texture2D texture)
    {
        if (this.linkObject && this.linkObject.GetComponent<Renderer>() && this.linkObject.GetComponent<Renderer>().material)
        {
            this.linkObject.GetComponent<Renderer>().material.mainTexture = texture;
            // Changing the link texture also recolors it to half the text color's RGB while
            // keeping its current alpha.
            this.linkObject.GetComponent<Renderer>().material.color = new Color(this.textColor.r * 0.5f, this.textColor.g * 0.5f, this.textColor.b * 0.5f, this.linkObject.GetComponent<Renderer>().material.color.a);
        }
    }
    private void SetIsTrigger(bool _isTrigger)
    {
        if (GetComponent<Collider>())
        {
            GetComponent<Collider>().isTrigger = _isTrigger;
        }
        // Stored even without a collider, so AddCollider applies it when the collider is created.
        this.lastIsTrigger = _isTrigger;
        this.isTrigger = _isTrigger;
    }
    private void SetFont(Font _font)
    {
        if (this.textMesh && _font)
        {
            this.textMesh.font = _font;
            // The font's material replaces the renderer material, losing the shader and properties
            // set before; RefreshShader sets them again.
            this.textMesh.GetComponent<Renderer>().material = _font.material;
            this.RefreshShader();
        }
    }
    private void RefreshShader()
    {
        // SetShadow comes first because it chooses the shader that the following color, bend and
        // visibility values are written to.
        this.SetShadow(this.shadow);
        this.SetShadowColor(this.shadowColor);
        this.SetTextColor(this.textColor);
        this.SetBackgroundColor(this.backgroundColor);
        this.SetBendValue(this.bendValue);
        this.SetVisible(this.visible);
    }
    private void AddCollider()
    {
        // Adds a collider only when none exists, so RemoveCollider has to run first for a rebuild.
        if (!GetComponent<Collider>())
        {
            // Unity sizes a newly added BoxCollider to the renderer bounds, and CalcColliderSize
            // reads the text size from that box.
            gameObject.AddComponent<BoxCollider>();
            this.GetComponent<Collider>().isTrigger = this.isTrigger;
            this.tempPos = (GetComponent<Collider>() as BoxCollider).center;
            // The center y is halved: a center of (0, 0.4, 0) becomes (0, 0.2, 0).
            this.tempPos.y = (GetComponent<Collider>() as BoxCollider).center.y * 0.5f;
            (GetComponent<Collider>() as BoxCollider).center = this.tempPos;
            // The background mesh is built once per collider from its size scaled by
            // GetObjectParentsScale and lives until the next RemoveCollider.
            Vector3 finalColliderSize = Vector3.Scale(this.CalcColliderSize(), kUtils.GetObjectParentsScale(transform));
            this.backgroundMesh = this.CreateBackgroundMesh(finalColliderSize);
        }
    }
    private void RemoveCollider()
    {
        if (GetComponent<Collider>())
        {
            // DestroyImmediate removes the collider at once, so the AddCollider that follows in
            // UpdateCollider no longer finds it; the background mesh is freed with it.
            DestroyImmediate(GetComponent<Collider>());
            DestroyImmediate(this.backgroundMesh);
            this.backgroundMesh = null;
        }
    }
    private void UpdateColliderEnabledState()
    {
        if (GetComponent<Collider>())
        {
            // The text's own collider needs visible, active in hierarchy, not faded and not
            // excluded from all modes.
            GetComponent<Collider>().enabled = this.visible && this.gameObject.activeInHierarchy && !this.isFaded && this.excludedFrom != TextModeExclusion.AllModes;
        }
        if (this.flagObject && this.flagObject.GetComponent<Collider>())
        {
            // The flag shows only for translatable text, and each marker's active state then
            // copies its collider's enabled state.
            this.flagObject.GetComponent<Collider>().enabled = this.visible && this.IsTranslatable() && this.gameObject.activeInHierarchy && !this.isFaded;
            this.flagObject.SetActive(this.flagObject.GetComponent<Collider>().enabled);
        }
        if (this.hintObject && this.hintObject.GetComponent<Collider>())
        {
            // The hint also needs a label with text and, for animated cameras,
            // hintShowWhenAnimated.
            this.hintObject.GetComponent<Collider>().enabled = this.visible && this.HasHint() && this.gameObject.activeInHierarchy && !isFaded && this.IsHintShowingAtCurrentCamera();
            this.hintObject.SetActive(this.hintObject.GetComponent<Collider>().enabled);
        }
        if (this.linkObject && this.linkObject.GetComponent<Collider>())
        {
            // The link also needs hasLink and k.links.GetVisible().
            this.linkObject.GetComponent<Collider>().enabled = this.visible && this.hasLink && k.links.GetVisible() && this.gameObject.activeInHierarchy && !this.isFaded;
            this.linkObject.SetActive(this.linkObject.GetComponent<Collider>().enabled);
        }
    }
    /// <summary>
    /// Calculates the size of the collider, but also accounts for the text height.
    /// </summary>
    /// <returns>The collider size.</returns>
    public virtual Vector3 CalcColliderSize(int lineCount)
    {
        Vector3 result = Vector3.zero;
        // While not Visible the size is a placeholder with width twice the height, which is
        // characterSize times fontSize over 11: 0.1 and 55 give (1, 0.5, 0).
        if (this.hidden != TextHiddenState.Visible)
        {
            float tempFontSize = this.textMesh.characterSize * this.textMesh.fontSize / 11f;
            result = new Vector3(tempFontSize * 2f, tempFontSize, 0f);
        }
        else if (this.textMesh && GetComponent<Collider>() && lineCount > 0)
        {
            // Visible text takes the BoxCollider size and removes a third of one line height from
            // y: a height of 3 over 3 lines becomes 3 - 1 × 0.333 = 2.001. A line count of zero or
            // no collider leaves a zero vector.
            result = (GetComponent<Collider>() as BoxCollider).size;
            result.y = result.y - (result.y * (1f / (lineCount * 1f))) * 0.333f;
        }
        return result;
    }
    public virtual Vector3 CalcColliderSize()
    {
        // Counts lines in the displayed text, not in rawText.
        return this.CalcColliderSize(kUtils.GetLineCount(this.textMeshText));
    }

    ///<summary>
    /// Updates the position of the flag object.
    /// For right-to-left languages the flag is placed on the other side of the text.
    /// </summary>
    private void UpdateFlagPosition()
    {
        if (GetComponent<Collider>() && this.flagObject && this.flagObject.GetComponent<Collider>())
        {
            BoxCollider tempFlagCollider = this.flagObject.GetComponent<Collider>() as BoxCollider;
            BoxCollider tempLinkCollider = this.linkObject.GetComponent<Collider>() as BoxCollider;
            Vector2 finalPosition = Vector2.zero;
            Vector2 bendPosition = Vector2.zero;
            bool isRtl = k.data.IsRightToLeft(this.languageMode);
            float lineCount = kUtils.GetLineCount(this.textMeshText);
            Vector2 size = CalcColliderSize();
            // The gap is 0.3 of one line height, taken from the reduced collider height divided by
            // the line count.
            float offset = (size.y / lineCount) * 0.3f;
            // The flag's center goes beyond the leading edge of the text, left of it for
            // left-to-right languages and right of it for right-to-left, measured from the pivot
            // by anchor, plus the link width and another gap when hasLink.
            switch (this.textMesh.anchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    if (isRtl)
                    {
                        finalPosition.x = (size.x + (tempFlagCollider.size.x * this.flagObject.transform.localScale.x) * 0.5f) + offset + (!this.hasLink ? 0 : tempLinkCollider.size.x * this.linkObject.transform.localScale.x + offset);
                    }
                    else
                    {
                        finalPosition.x = -offset - (tempFlagCollider.size.x * this.flagObject.transform.localScale.x) * 0.5f - (!this.hasLink ? 0 : tempLinkCollider.size.x * this.linkObject.transform.localScale.x + offset);
                    }
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    if (isRtl)
                    {
                        finalPosition.x = (size.x * 0.5f) + (tempFlagCollider.size.x * this.flagObject.transform.localScale.x * 0.5f) + offset + (!this.hasLink ? 0 : tempLinkCollider.size.x * this.linkObject.transform.localScale.x + offset);
                    }
                    else
                    {
                        finalPosition.x = -(size.x * 0.5f) - (tempFlagCollider.size.x * this.flagObject.transform.localScale.x * 0.5f) - offset - (!this.hasLink ? 0 : tempLinkCollider.size.x * this.linkObject.transform.localScale.x + offset);
                    }
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    if (isRtl)
                    {
                        finalPosition.x = (tempFlagCollider.size.x * this.flagObject.transform.localScale.x * 0.5f) + offset + (!this.hasLink ? 0 : tempLinkCollider.size.x * this.linkObject.transform.localScale.x + offset);
                    }
                    else
                    {
                        finalPosition.x = -size.x - (tempFlagCollider.size.x * this.flagObject.transform.localScale.x * 0.5f) - offset - (!this.hasLink ? 0 : tempLinkCollider.size.x * this.linkObject.transform.localScale.x + offset);
                    }
                    break;
            }
            // Markers follow the bent text's curve: depth grows by x² × bend / 20 and x is pulled
            // toward the pivot by x² × |bend| / 30. With x = -2 and bend 0.3, depth becomes 0.06
            // and x becomes -1.96. bendPosition, at 90% of the original x, is a second point on
            // the same curve.
            bendPosition.x = finalPosition.x * 0.9f;
            finalPosition.y = finalPosition.y + (Mathf.Pow(finalPosition.x, 2f) * this.bendValue / 20f);
            finalPosition.x = finalPosition.x - (finalPosition.x / Mathf.Abs(finalPosition.x) * Mathf.Pow(finalPosition.x, 2f) * Mathf.Abs(this.bendValue / 30f));
            bendPosition.y = bendPosition.y + (Mathf.Pow(bendPosition.x, 2f) * this.bendValue / 20f);
            bendPosition.x = bendPosition.x - (bendPosition.x / Mathf.Abs(bendPosition.x) * Mathf.Pow(bendPosition.x, 2f) * Mathf.Abs(this.bendValue / 30f));
            this.tempPos = this.flagObject.transform.localEulerAngles;
            // Yaw is 90 degrees minus the slope angle between the two curve points, with Asin's
            // radians scaled to degrees; it is negated for negative bend and again for
            // right-to-left. With bend 0 both points share one depth, Asin gives 90 degrees and
            // the yaw is 0.
            if (this.bendValue >= 0f)
            {
                this.tempPos.y = 90f - 57.29578f * Mathf.Asin(Mathf.Abs(finalPosition.x - bendPosition.x) / Vector2.Distance(finalPosition, bendPosition));
                if (isRtl)
                {
                    this.tempPos.y = this.tempPos.y * -1f;
                }
            }
            else
            {
                this.tempPos.y = -(90f - 57.29578f * Mathf.Asin(Mathf.Abs(finalPosition.x - bendPosition.x) / Vector2.Distance(finalPosition, bendPosition)));
                if (isRtl)
                {
                    this.tempPos.y = this.tempPos.y * -1f;
                }
            }
            this.flagObject.transform.localEulerAngles = this.tempPos;
            this.tempPos = this.flagObject.transform.localPosition;
            // The curve depth is written to local z; local y keeps its value.
            this.tempPos.x = finalPosition.x;
            this.tempPos.z = finalPosition.y;
            this.flagObject.transform.localPosition = this.tempPos;
        }
    }
    private void UpdateLinkPosition()
    {
        // Same placement and curve as the flag, but directly next to the text without room for
        // another marker.
        if (GetComponent<Collider>() && linkObject && linkObject.GetComponent<Collider>())
        {
            BoxCollider tempLinkCollider = linkObject.GetComponent<Collider>() as BoxCollider;
            Vector2 finalPosition = Vector2.zero;
            Vector2 bendPosition = Vector2.zero;
            bool isRtl = kService.data.IsRightToLeft(this.languageMode);
            float lineCount = kUtils.GetLineCount(this.textMeshText);
            Vector2 size = CalcColliderSize();
            float offset = (size.y / lineCount) * 0.3f;
            switch (this.textMesh.anchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    if (isRtl)
                    {
                        finalPosition.x = size.x + (tempLinkCollider.size.x * linkObject.transform.localScale.x) * 0.5f + offset;
                    }
                    else
                    {
                        finalPosition.x = -(tempLinkCollider.size.x * linkObject.transform.localScale.x) * 0.5f - offset;
                    }
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    if (isRtl)
                    {
                        finalPosition.x = (size.x * 0.5f) + (tempLinkCollider.size.x * linkObject.transform.localScale.x * 0.5f) + offset;
                    }
                    else
                    {
                        finalPosition.x = -(size.x * 0.5f) - (tempLinkCollider.size.x * linkObject.transform.localScale.x * 0.5f) - offset;
                    }
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    if (isRtl)
                    {
                        finalPosition.x = (tempLinkCollider.size.x * linkObject.transform.localScale.x * 0.5f) + offset;
                    }
                    else
                    {
                        finalPosition.x = -size.x - (tempLinkCollider.size.x * linkObject.transform.localScale.x * 0.5f) - offset;
                    }
                    break;
            }
            bendPosition.x = finalPosition.x * 0.9f;
            finalPosition.y = finalPosition.y + Mathf.Pow(finalPosition.x, 2f) * this.bendValue / 20f;
            finalPosition.x = finalPosition.x - (finalPosition.x / Mathf.Abs(finalPosition.x) * Mathf.Pow(finalPosition.x, 2f) * Mathf.Abs(this.bendValue / 30f));
            bendPosition.y = bendPosition.y + (Mathf.Pow(bendPosition.x, 2f) * this.bendValue / 20f);
            bendPosition.x = bendPosition.x - (bendPosition.x / Mathf.Abs(bendPosition.x) * Mathf.Pow(bendPosition.x, 2f) * Mathf.Abs(this.bendValue / 30f));
            this.tempPos = linkObject.transform.localEulerAngles;
            if (this.bendValue >= 0f)
            {
                this.tempPos.y = 90f - 57.29578f * Mathf.Asin(Mathf.Abs(finalPosition.x - bendPosition.x) / Vector2.Distance(finalPosition, bendPosition));
                if (isRtl)
                {
                    this.tempPos.y = this.tempPos.y * -1f;
                }
            }
            else
            {
                this.tempPos.y = -(90f - 57.29578f * Mathf.Asin(Mathf.Abs(finalPosition.x - bendPosition.x) / Vector2.Distance(finalPosition, bendPosition)));
                if (isRtl)
                {
                    this.tempPos.y = this.tempPos.y * -1f;
                }
            }
            linkObject.transform.localEulerAngles = this.tempPos;
            this.tempPos = linkObject.transform.localPosition;
            this.tempPos.x = finalPosition.x;
            this.tempPos.z = finalPosition.y;
            linkObject.transform.localPosition = this.tempPos;
        }
    }
    private void UpdateHintPosition()
    {
        // Skips while the hint field is an empty string. The hint sits at the trailing edge: right
        // of the text for left-to-right languages and left of it for right-to-left.
        if (this.hint != "" && GetComponent<Collider>() && this.hintObject && this.hintObject.GetComponent<Collider>())
        {
            BoxCollider tempHintCollider = this.hintObject.GetComponent<Collider>() as BoxCollider;
            Vector2 finalPosition = Vector2.zero;
            Vector2 bendPosition = Vector2.zero;
            bool isRtl = kService.data.IsRightToLeft(this.languageMode);
            float lineCount = kUtils.GetLineCount(this.textMeshText);
            Vector2 size = CalcColliderSize();
            // The hint gap is half a line height, and 0.4 of the hint's scaled width is added on
            // the left-to-right side.
            float offset = (size.y / lineCount) * 0.5f;
            switch (this.textMesh.anchor)
            {
                case TextAnchor.LowerLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.UpperLeft:
                    if (isRtl)
                    {
                        finalPosition.x = -offset;
                    }
                    else
                    {
                        finalPosition.x = size.x + (tempHintCollider.size.x * this.hintObject.transform.localScale.x) * 0.4f + offset;
                    }
                    break;
                case TextAnchor.LowerCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.UpperCenter:
                    if (isRtl)
                    {
                        finalPosition.x = -size.x * 0.5f - offset;
                    }
                    else
                    {
                        finalPosition.x = size.x * 0.5f + (tempHintCollider.size.x * this.hintObject.transform.localScale.x) * 0.4f + offset;
                    }
                    break;
                case TextAnchor.LowerRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.UpperRight:
                    if (isRtl)
                    {
                        finalPosition.x = -size.x - offset;
                    }
                    else
                    {
                        finalPosition.x = (tempHintCollider.size.x * this.hintObject.transform.localScale.x) * 0.4f + offset;
                    }
                    break;
            }
            bendPosition.x = finalPosition.x * 0.9f;
            finalPosition.y = finalPosition.y + Mathf.Pow(finalPosition.x, 2f) * this.bendValue / 20f;
            finalPosition.x = finalPosition.x - (finalPosition.x / Mathf.Abs(finalPosition.x) * Mathf.Pow(finalPosition.x, 2f) * Mathf.Abs(this.bendValue / 30f));
            bendPosition.y = bendPosition.y + (Mathf.Pow(bendPosition.x, 2f) * this.bendValue / 20f);
            bendPosition.x = bendPosition.x - (bendPosition.x / Mathf.Abs(bendPosition.x) * Mathf.Pow(bendPosition.x, 2f) * Mathf.Abs(this.bendValue / 30f));
            this.tempPos = this.hintObject.transform.localEulerAngles;
            // The yaw signs are the reverse of the flag's and link's, because the hint sits on the
            // opposite side of the curve.
            if (this.bendValue >= 0f)
            {
                this.tempPos.y = -(90f - 57.29578f * Mathf.Asin(Mathf.Abs(finalPosition.x - bendPosition.x) / Vector2.Distance(finalPosition, bendPosition)));
                if (isRtl)
                {
                    this.tempPos.y = this.tempPos.y * -1f;
                }
            }
            else
            {
                this.tempPos.y = 90f - 57.29578f * Mathf.Asin(Mathf.Abs(finalPosition.x - bendPosition.x) / Vector2.Distance(finalPosition, bendPosition));
                if (isRtl)
                {
                    this.tempPos.y = this.tempPos.y * -1f;
                }
            }
            this.hintObject.transform.localEulerAngles = this.tempPos;
            this.tempPos = this.hintObject.transform.localPosition;
            this.tempPos.x = finalPosition.x;
            this.tempPos.z = finalPosition.y;
            this.hintObject.transform.localPosition = this.tempPos;
        }
    }
    private bool IsHintShowingAtCurrentCamera()
    {
        bool result = true;
        kCameraControl cam = kService.cameraManager.GetCurrentCamera();
        // Hides the hint only when the current camera has the Animated flag and
        // hintShowWhenAnimated is false; without a camera the hint counts as showing.
        if (cam && cam.HasFlag(CameraFlag.Animated) && !this.hintShowWhenAnimated)
        {
            result = false;
        }
        return result;
    }
    /// <summary>
    /// Builds a grid of 4 rows by tesselation + 4 columns: outer border edge, background edge,
    /// evenly spaced inner columns, background edge and outer border edge across, with the same
    /// border and background split from top to bottom. UVs of 0, 0.5 and 1 place the texture's
    /// corners on the border.
    /// </summary>
    private Mesh CreateBackgroundMesh(Vector3 size)
    {
        Vector2 backgroundGrow = new Vector2();
        Vector2 borderGrow = new Vector2();
        // The clamp writes back into backgroundSettings.
        this.backgroundSettings.tesselation = Mathf.Clamp(this.backgroundSettings.tesselation, 0, 100);
        // Auto tessellation adds one inner column per character of the longest line, up to 40.
        int tesselation = this.backgroundSettings.autoTesselation ? Mathf.Clamp(kUtils.GetLongestLineLength(this.textMeshText), 0, 40) : this.backgroundSettings.tesselation;
        Mesh temp = new Mesh();
        // Sizes follow the column count: with tesselation 2 there are 6 columns, 24 vertices, 15
        // quads, 30 triangles and 90 indices.
        Vector3[] vertices = new Vector3[16 + (tesselation * 4)];
        Vector2[] uvs = new Vector2[16 + (tesselation * 4)];
        int[] trisVertices = new int[(18 + (tesselation * 6)) * 3];
        int j = 0;
        // With growRelativeToTextSize the grow amounts are in line heights: a height of 4 over 2
        // lines turns a grow of (0.2, 0.1) into (0.4, 0.2).
        if (this.backgroundSettings.growRelativeToTextSize)
        {
            float lineCount = kUtils.GetLineCount(this.textMeshText) * 1f;
            backgroundGrow = Vector2.Scale(this.backgroundSettings.growBackground, new Vector2(size.y / lineCount, size.y / lineCount));
            borderGrow = Vector2.Scale(this.backgroundSettings.growBorder, new Vector2(size.y / lineCount, size.y / lineCount));
        }
        else
        {
            backgroundGrow = this.backgroundSettings.growBackground;
            borderGrow = this.backgroundSettings.growBorder;
        }
        // Z1 -------
        vertices[0] = new Vector3(-size.x / 2f - backgroundGrow.x - borderGrow.x, size.y / 2f + backgroundGrow.y + borderGrow.y, 0f);
        // Columns 0 and 1 are the outer border edge and the background edge on the left; each
        // column holds four rows from the top of the border down.
        vertices[1] = new Vector3(-size.x / 2f - backgroundGrow.x - borderGrow.x, size.y / 2f + backgroundGrow.y, 0f);
        vertices[2] = new Vector3(-size.x / 2f - backgroundGrow.x - borderGrow.x, -size.y / 2f - backgroundGrow.y, 0f);
        vertices[3] = new Vector3(-size.x / 2f - backgroundGrow.x - borderGrow.x, -size.y / 2f - backgroundGrow.y - borderGrow.y, 0f);
        vertices[4] = new Vector3(-size.x / 2f - backgroundGrow.x, size.y / 2f + backgroundGrow.y + borderGrow.y, 0f);
        vertices[5] = new Vector3(-size.x / 2f - backgroundGrow.x, size.y / 2f + backgroundGrow.y, 0f);
        vertices[6] = new Vector3(-size.x / 2f - backgroundGrow.x, -size.y / 2f - backgroundGrow.y, 0f);
        vertices[7] = new Vector3(-size.x / 2f - backgroundGrow.x, -size.y / 2f - backgroundGrow.y - borderGrow.y, 0f);
        // Z2 -------
        float tessSize = (size.x + (backgroundGrow.x * 2f)) / (tesselation + 1);
        // Inner columns are spaced by the background width over tesselation + 1; the last one
        // lands on the right background edge, which the block below writes again with the same x.
        for (int i = 0; i < tesselation + 1; i++)
        {
            vertices[((i + 1) * 4) + 4] = new Vector3(-size.x / 2f - backgroundGrow.x + tessSize * (i + 1), size.y / 2f + backgroundGrow.y + borderGrow.y, 0f);
            vertices[((i + 1) * 4) + 5] = new Vector3(-size.x / 2f - backgroundGrow.x + tessSize * (i + 1), size.y / 2f + backgroundGrow.y, 0f);
            vertices[((i + 1) * 4) + 6] = new Vector3(-size.x / 2f - backgroundGrow.x + tessSize * (i + 1), -size.y / 2f - backgroundGrow.y, 0f);
            vertices[((i + 1) * 4) + 7] = new Vector3(-size.x / 2f - backgroundGrow.x + tessSize * (i + 1), -size.y / 2f - backgroundGrow.y - borderGrow.y, 0f);
        }
        // Z3 -------
        vertices[vertices.Length - 8] = new Vector3(size.x / 2f + backgroundGrow.x, size.y / 2f + backgroundGrow.y + borderGrow.y, 0f);
        vertices[vertices.Length - 7] = new Vector3(size.x / 2f + backgroundGrow.x, size.y / 2f + backgroundGrow.y, 0f);
        vertices[vertices.Length - 6] = new Vector3(size.x / 2f + backgroundGrow.x, -size.y / 2f - backgroundGrow.y, 0f);
        vertices[vertices.Length - 5] = new Vector3(size.x / 2f + backgroundGrow.x, -size.y / 2f - backgroundGrow.y - borderGrow.y, 0f);
        vertices[vertices.Length - 4] = new Vector3(size.x / 2f + backgroundGrow.x + borderGrow.x, size.y / 2f + backgroundGrow.y + borderGrow.y, 0f);
        vertices[vertices.Length - 3] = new Vector3(size.x / 2f + backgroundGrow.x + borderGrow.x, size.y / 2f + backgroundGrow.y, 0f);
        vertices[vertices.Length - 2] = new Vector3(size.x / 2f + backgroundGrow.x + borderGrow.x, -size.y / 2f - backgroundGrow.y, 0f);
        vertices[vertices.Length - 1] = new Vector3(size.x / 2f + backgroundGrow.x + borderGrow.x, -size.y / 2f - backgroundGrow.y - borderGrow.y, 0f);
        // Z1 -------
        uvs[0] = new Vector2(0f, 1f);
        // Both inner rows and every inner column use 0.5, so the fill area samples the texture's
        // center while the border strips get its outer halves.
        uvs[1] = new Vector2(0f, 0.5f);
        uvs[2] = new Vector2(0f, 0.5f);
        uvs[3] = new Vector2(0f, 0f);
        uvs[4] = new Vector2(0.5f, 1f);
        uvs[5] = new Vector2(0.5f, 0.5f);
        uvs[6] = new Vector2(0.5f, 0.5f);
        uvs[7] = new Vector2(0.5f, 0f);
        // Z2 -------
        for (int i = 0; i < tesselation + 1; i++)
        {
            uvs[((i + 1) * 4) + 4] = new Vector2(0.5f, 1f);
            uvs[((i + 1) * 4) + 5] = new Vector2(0.5f, 0.5f);
            uvs[((i + 1) * 4) + 6] = new Vector2(0.5f, 0.5f);
            uvs[((i + 1) * 4) + 7] = new Vector2(0.5f, 0f);
        }
        // Z3 -------
        uvs[uvs.Length - 8] = new Vector2(0.5f, 1f);
        uvs[uvs.Length - 7] = new Vector2(0.5f, 0.5f);
        uvs[uvs.Length - 6] = new Vector2(0.5f, 0.5f);
        uvs[uvs.Length - 5] = new Vector2(0.5f, 0f);
        uvs[uvs.Length - 4] = new Vector2(1f, 1f);
        uvs[uvs.Length - 3] = new Vector2(1f, 0.5f);
        uvs[uvs.Length - 2] = new Vector2(1f, 0.5f);
        uvs[uvs.Length - 1] = new Vector2(1f, 0f);
        j = 0;
        // The first three quads join column 0 to column 1, one per gap between rows.
        for (int i = 0; i < 3; i++)
        {
            j = i * 6;
            trisVertices[j] = i;
            trisVertices[j + 1] = i + 4;
            trisVertices[j + 2] = i + 1;
            trisVertices[j + 3] = i + 4;
            trisVertices[j + 4] = i + 5;
            trisVertices[j + 5] = i + 1;
        }
        // Z2 -------
        j = 0;
        // For the remaining quads, i / 3 picks the left column and i % 3 the row gap; adding
        // floor(i / 3) to i skips from the last row of one column to the first of the next.
        // Example: i = 3 uses vertices 4, 8, 5 and 8, 9, 5.
        for (int i = 3; i < (tesselation + 1) * 3 + 6; i++)
        {
            j = i * 6;
            trisVertices[j] = i + Mathf.FloorToInt(i / 3);
            trisVertices[j + 1] = i + 4 + Mathf.FloorToInt(i / 3);
            trisVertices[j + 2] = i + 1 + Mathf.FloorToInt(i / 3);
            trisVertices[j + 3] = i + 4 + Mathf.FloorToInt(i / 3);
            trisVertices[j + 4] = i + 5 + Mathf.FloorToInt(i / 3);
            trisVertices[j + 5] = i + 1 + Mathf.FloorToInt(i / 3);
        }
        // The returned mesh is held in backgroundMesh until RemoveCollider destroys it.
        temp.Clear();
        temp.vertices = vertices;
        temp.uv = uvs;
        temp.triangles = trisVertices;
        temp.RecalculateNormals();
        return temp;
    }
    /// <summary>
    /// Determines whether this instance has 2d behavior.
    /// </summary>
    /// <returns><c>true</c> if this instance has 2d behavior; otherwise, <c>false</c>.</returns>
    public virtual bool Has2DBehavior()
    {
        // Exactly zero bend is required; any bend turns off transition-camera tracking and
        // per-frame resizing.
        return this.facing && this.bendValue == 0;
    }
    /// <summary>
    /// Resizes the text mesh relative to the distance to the current camera.
    /// </summary>
    private void ResizeTextMesh()
    {
        float temp = 0f;
        if (this.textMesh && this.Has2DBehavior() && this.currentCamera != null && this.currentCamera.target != null)
        {
            // Projects the bottom and top screen edges at the text's distance and measures between
            // them, giving the world height the screen covers at that depth.
            this.worldScreenHeight = Vector3.Distance(this.currentCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, 0, Vector3.Distance(this.currentCamera.transform.position, transform.position))), this.currentCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, this.currentCamera.GetComponent<Camera>().pixelHeight, Vector3.Distance(this.currentCamera.transform.position, transform.position))));
            // Example: an original size of 20 with skinSize 1 gives FloorToInt(28) = 28.
            this.textMesh.fontSize = Mathf.FloorToInt(this.originalFontSize * kGlobals.skinSize * 1.4f);
            this.viewRectCompensation = (this.worldScreenHeight * this.textMesh.fontSize) / Screen.height;
            // fontSize cancels out: characterSize = worldScreenHeight × 10 / Screen.height ×
            // 0.71428573, so 10 world units of screen height at the text's depth on a 1000-pixel
            // screen give about 0.0714, keeping the on-screen size steady as the camera moves.
            this.textMesh.characterSize = (this.viewRectCompensation / (this.textMesh.fontSize / 10f)) * 0.71428573f;
            // Marker scale follows the text: 28 × 0.0714 × 0.15 ≈ 0.3.
            temp = this.textMesh.fontSize * this.textMesh.characterSize * 0.15f;
            this.hintObject.transform.localScale = new Vector3(temp, temp, temp);
            this.tempPos = this.flagObject.transform.localPosition;
            this.flagObject.transform.localScale = new Vector3(temp, temp, temp);
            if (GetComponent<Collider>() != null)
            {
                this.tempPos.x = (GetComponent<Collider>() as BoxCollider).size.x * -0.5f - (temp * 0.75f);
            }

            temp = this.textMesh.fontSize * this.textMesh.characterSize * 0.15f;
            this.linkObject.transform.localScale = new Vector3(temp, temp, temp);
            if ((GetComponent<Collider>() != null))
            {
                // tempPos.x is computed twice; the second value, which also subtracts the flag
                // width when the text is translatable, is the one written to the flag.
                this.tempPos.x = (GetComponent<Collider>() as BoxCollider).size.x * -0.5f - (temp * 0.75f) - (this.IsTranslatable() ? this.flagObject.transform.localScale.x : 0f);
            }
            this.flagObject.transform.localPosition = this.tempPos;
            // The collider, background mesh and marker positions are rebuilt every frame while
            // this path runs.
            this.UpdateCollider();
        }
    }

    /// <summary>
    /// Sets the layer of the text3D, and all its child text3Ds
    /// </summary>
    /// <param name="_textLayer">The text layer.</param>
    public virtual void SetTextLayer(TextLayer _textLayer)
    {
        // IsVisibleOnCamera uses the stored layer, and each line receives the same layer.
        this.textLayer = _textLayer;
        for (int i = 0; i < this.lines.Length; i++)
        {
            this.lines[i].SetTextLayer(_textLayer);
        }
    }
    public virtual bool IsVisibleOnCamera(kCameraControl _cameraControl)
    {
        if (this.textLayer != null)
        {
            return this.textLayer.IsVisibleOnCamera(_cameraControl);
        }
        else if (_cameraControl != null && kUtils.IsLayerInLayerMask(gameObject.layer, _cameraControl.GetComponent<Camera>().cullingMask))
        {
            return true;
        }
        return false;
    }
}
