/*
 * Shows a hint panel beside a 2D or 3D text element, builds its own child hierarchy, places itself
 * on screen and animates open and close. Show(HintStruct) records the hint, selects the parent
 * text, stores its label as pending, queues a close, and when the target changed also queues
 * ApplyPendingLabel and starts a frame countdown to DoShow. Update drives these countdowns:
 * ApplyPendingLabel schedules CalcRect, which sizes the hint around the label, positions it
 * against the text's screen rect and sets screenPosition, and Update then moves the transform
 * there. Open and close requests are queued by names that match this class's object[] overloads,
 * and the animation state moves Opening to Opened and Closing to Closed as each clip ends. Changes
 * in whether the hint is shown are debounced over frames before hint show and hide events are
 * raised.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Debug = BralaVel.Debug;

/// <summary>
/// Also receives Unity pointer click, enter and exit events and forwards them to the manager only
/// while the hint is visible.
/// </summary>
[System.Serializable]
public class GUIHierarchyHint : GUIHierarchyGraphic, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Default duration sent with the open and close clips in every queued Show and Hide request.
    /// </summary>
    public float   transitionDuration   = 0.15f;

    /// <summary>
    /// Show(float) sets Opening and Hide(float) sets Closing; UpdateHintAnimationState advances
    /// each to Opened or Closed once its clip has ended.
    /// </summary>
    public GUIHierarchyHintAnimationState hintAnimationState    = GUIHierarchyHintAnimationState.Closed;

    // Animation Clips
    public AnimationClip    animationClipOpen               = null;
    /// <summary>
    /// Both clips are filled lazily from the manager's asset database by GetAnimationClips, but
    /// only while they are still null.
    /// </summary>
    public AnimationClip    animationClipClose              = null;

    /// <summary>
    /// CalcRect overwrites width with the label's preferred width.
    /// </summary>
    public float            width                           = 20f;
    /// <summary>
    /// CalcRect overwrites height with the label's sizeDelta.y, and UpdateRootLayoutElement
    /// compares the computed rect against it.
    /// </summary>
    public float            height                          = 15f;

    // Debugging
    public bool                 createDebugRect             = false;

    /// <summary>
    /// One-shot request: the next Update runs CalcRect with the current hint and clears it.
    /// </summary>
    public bool                 calcRect                    = false;
    /// <summary>
    /// Frame countdown where -1 means idle; Update calls CalcRect when it reaches 0 and then
    /// decrements. ApplyPendingLabel sets 6, so CalcRect runs on the seventh Update after that.
    /// </summary>
    protected int               calcRectCountdown           = -1;
    /// <summary>
    /// Same countdown pattern for DoShow; Show sets 10, so the open animation is queued on the
    /// eleventh Update.
    /// </summary>
    protected int               doShowCountdown             = -1;

    /// <summary>
    /// Centre of the hint in canvas units, written by CalcRect and by the closing branch of
    /// UpdateHintAnimationState; Update applies it to the transform whenever it differs from
    /// lastScreenPosition.
    /// </summary>
    public Vector3              screenPosition              = new Vector3();
    /// <summary>
    /// Scratch value holding the position Update writes to rectTransform.localPosition.
    /// </summary>
    public Vector3              relativePositionVector3     = new Vector3();
    /// <summary>
    /// Position last applied by Update, used by ScreenPositionChanged to detect movement.
    /// </summary>
    protected Vector3           lastScreenPosition          = new Vector3();
    /// <summary>
    /// The text the hint currently belongs to. Only one of the 2D and 3D fields is set at a time,
    /// and Hide clears all three.
    /// </summary>
    public GUIHierarchyText2D   guiHierarchyText2D          = null;
    public kText2D              text2D                      = null;
    public kText3D              text3D                      = null;

    /// <summary>
    /// The child elements are created in InitializeHierarchy when missing: background under this
    /// object, scrollPanel under background, and label inside the scroll content wrapper.
    /// </summary>
    public GUIHierarchyScrollPanel    scrollPanel               = null;
    public GUIHierarchyImage    background                  = null;
    public GUIHierarchyLabel    label                       = null;

    /// <summary>
    /// These three flags act as 0 or 1 multipliers on the alpha that the SetText and SetBackground
    /// methods apply.
    /// </summary>
    protected bool              isActive                    = true;
    protected bool              isTextEnabled               = true;
    protected bool              isBackgroundEnabled         = true;

    /// <summary>
    /// Target for debug rectangles. CalcRect uses it without a null check, so SetLayoutDefault must
    /// be called before a rect is computed.
    /// </summary>
    protected GUIHierarchyLayoutDefault
                                layoutDefault               = null;

    /// <summary>
    /// Private copy of the hint last accepted by Show(HintStruct). CalcRect and SetMaxWidth read
    /// from it.
    /// </summary>
    protected HintStruct        hint                        = null;
    /// <summary>
    /// Set only once GetAnimationClips has found the asset database, so callers keep retrying until
    /// it exists.
    /// </summary>
    protected bool              animationClipsGot           = false;

    /// <summary>
    /// Screen rect of the parent text, which CalcRect places the hint against.
    /// </summary>
    private Rect                textRect                    = new Rect(0f, 0f, 0f, 0f);
    private bool                hasBackground               = false;
    /// <summary>
    /// Padding in unscaled units, added on every side of the label rect in CalcRect: 10
    /// horizontally and 5 vertically.
    /// </summary>
    private Vector2             hintBorder                  = new Vector2(10f, 5f);
    private bool                backgroundEnabled           = true;
    private Vector2             pixelCorrectionVector       = new Vector2();
    /// <summary>
    /// Request flag read in Update to rebuild the root LayoutElement once.
    /// </summary>
    private bool                updateRootLayoutElement     = false;
    /// <summary>
    /// The -1 sentinel makes the first Update that has a label treat its width as changed.
    /// </summary>
    private float               lastLabellabelPreferredWidth= -1f;

    /// <summary>
    /// Label stored by SetLabel and applied and cleared by ApplyPendingLabel, so each pending label
    /// is applied once.
    /// </summary>
    private GUITextData         pendingLabel                = new GUITextData();

    /// <summary>
    /// Set when a close starts and cleared in Update once the close clip has ended.
    /// </summary>
    private bool                skipShow                    = false;
    /// <summary>
    /// Copy of the last shown hint. Show ignores a hint whose parent matches it, and it is cleared
    /// when the hide event fires, so the same text can show its hint again.
    /// </summary>
    private HintStruct          skipShowHint                = null;

    public override void Awake()
    {
        base.Awake();
        lateUpdateAutoLayoutCountdownStart = 4;
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Compares x and y after rounding to tenths and ignores z. For example, 100.04 and 100.0 both
    /// round to 1000, so nothing changes, while 100.06 gives 1001 and counts as a move.
    /// </summary>
    public virtual bool ScreenPositionChanged()
    {
        if (Mathf.Round(screenPosition.x * 10f) != Mathf.Round(lastScreenPosition.x * 10f))
        {
            return true;
        }
        if (Mathf.Round(screenPosition.y * 10f) != Mathf.Round(lastScreenPosition.y * 10f))
        {
            return true;
        }
        return false;
    }

    public override void LateUpdateAutoLayout()
    {
        base.LateUpdateAutoLayout();
    }

    /// <summary>
    /// Works in screen pixels: takes the label size, multiplies it by the scale factor, pads it by
    /// hintBorder, asks k.textHint.CalcRect to place it against textRect with right-to-left taken
    /// into account, then divides back to canvas units. Nothing is computed while the label height
    /// is 0. Example with scale 2, width 80, height 15: the rect becomes 160 x 30, padding makes it
    /// 200 x 50 with x reduced by 20 and y by 10, and after placement it is divided back, a 200 x
    /// 50 result giving 100 x 25.
    /// </summary>
    public virtual void CalcRect(HintStruct _hint)
    {
        width                           = label.layoutElement.preferredWidth;
        height                          = label.rectTransform.sizeDelta.y;

        if (height > 0)
        {
            rect.width                  = width * manager.GetScaleFactor();
            rect.height                 = height * manager.GetScaleFactor();

            // Without a valid parent, textRect and hasBackground keep their previous values for
            // the placement below.
            if (_hint != null && _hint.parent != null)
            {
                if (_hint.IsParentText2D() && guiHierarchyText2D != null)
                {
                    textRect = guiHierarchyText2D.GetRectForHint();
                    hasBackground = (_hint.parent as kText2D).IsBackgroundVisible();
                    pixelCorrectionVector = k.textHint.pixelCorrection.bgText2D;
                }
                else if (_hint.IsParentText3D())
                {
                    textRect            = (_hint.parent as kText3D).GetScreenRect();
                    // The 3D text rect is shifted down by its own height before it is used for
                    // placement.
                    textRect.y          = textRect.y - textRect.height;
                    hasBackground       = (_hint.parent as kText3D).IsBackgroundVisible();
                    pixelCorrectionVector = k.textHint.pixelCorrection.bgText3D;
                }
            }
            else
            {
                Debug.Log("FAIL (_hint != null && _hint.parent != null)");
            }

            rect.x                      = rect.x - hintBorder.x * manager.GetScaleFactor();
            rect.width                  = rect.width + (hintBorder.x * 2) * manager.GetScaleFactor();
            rect.y                      = rect.y - hintBorder.y * manager.GetScaleFactor();
            rect.height                 = rect.height + (hintBorder.y * 2) * manager.GetScaleFactor();
            rect                        = k.textHint.CalcRect(rect, k.data.IsRightToLeft(), textRect, hasBackground, Vector2.zero, true);

            rect.x                      = rect.x / manager.GetScaleFactor();
            rect.y                      = rect.y / manager.GetScaleFactor();
            rect.width                  = rect.width / manager.GetScaleFactor();
            rect.height                 = rect.height / manager.GetScaleFactor();

            // Each colour is removed before it is added again, so every element carries one green
            // and one red debug rect from the latest calculation.
            layoutDefault.RemoveDebugRect(this, Color.green);
            layoutDefault.AddDebugRect(this, rect, Color.green, 0f);

            layoutDefault.RemoveDebugRect(guiHierarchyText2D, Color.red);
            layoutDefault.AddDebugRect(guiHierarchyText2D, textRect, Color.red, 0f);

            // Update applies this centre to the transform on the next frame, through
            // ScreenPositionChanged.
            screenPosition              = new Vector2(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f);

            UpdateRootLayoutElement();

            layoutDefault.AddDebugRect(this, rect, Color.yellow, 0f);
        }
    }

    /// <summary>
    /// Adds a LayoutElement when there is none, because SetMaxWidth destroys it. minWidth is the
    /// label's preferred width plus 21. minHeight is the padded rect height when that is below the
    /// label height, otherwise height + 10 * skinSize; for example height 15 with skinSize 1 gives
    /// 25.
    /// </summary>
    public virtual void UpdateRootLayoutElement()
    {
        if (layoutElement == null)
        {
            layoutElement = gameObject.AddComponent<LayoutElement>();
        }
        layoutElement.minWidth = label.labelLayoutElement.preferredWidth + 21f;
        if (rect.height < height)
        {
            layoutElement.minHeight = rect.height;
            return;
        }
        layoutElement.minHeight = height + 10f * manager.skinSize;
    }

    /// <summary>
    /// Runs in this order each frame: reposition, one-shot requests, the CalcRect and DoShow
    /// countdowns, label width tracking, close completion, the animation state, the hide countdown,
    /// and finally debouncing of the shown state.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (ScreenPositionChanged())
        {
            relativePositionVector3 = new Vector3(screenPosition.x, screenPosition.y, 0f);

            // On a world-space canvas, the screen point is projected onto the plane of this rect
            // through the canvas camera and z is flattened.
            if (manager.canvas.renderMode == RenderMode.WorldSpace)
            {
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, new Vector2(screenPosition.x, screenPosition.y), manager.canvas.worldCamera, out relativePositionVector3);
                relativePositionVector3.z = 0f;
            }

            rectTransform.localPosition = relativePositionVector3;
            lastScreenPosition = screenPosition;
        }

        if (createDebugRect)
        {
            CreateDebugRect();
            createDebugRect = false;
        }

        if (calcRect)
        {
            CalcRect(hint);
            calcRect = false;
        }

        if (calcRectCountdown > -1)
        {
            if (calcRectCountdown == 0)
            {
                CalcRect(hint);
            }
            calcRectCountdown--;
        }

        if (doShowCountdown > -1)
        {
            if (doShowCountdown == 0)
            {
                DoShow();
            }
            doShowCountdown--;
        }

        // A change in the label's preferred width re-sizes the root LayoutElement in the same
        // frame.
        if (label != null)
        {
            if (lastLabellabelPreferredWidth != label.labelLayoutElement.preferredWidth)
            {
                updateRootLayoutElement = true;
                lastLabellabelPreferredWidth = label.labelLayoutElement.preferredWidth;
            }

            if (updateRootLayoutElement)
            {
                UpdateRootLayoutElement();
                updateRootLayoutElement = false;
            }
        }

        if (skipShow && AnimationClipEnded(animationClipClose))
        {
            skipShow = false;
        }

        UpdateHintAnimationState();

        // The field starts at 0, so the first Update calls Hide, which does nothing while
        // hintShown is false, and leaves it at -1.
        if (hideHintCountdown >= 0)
        {
            if (hideHintCountdown == 0)
            {
                Hide();
            }
            hideHintCountdown--;
        }

        // Counts the Updates in which hintShown differs from the last reported value and raises
        // the event on the eleventh. The counter is reset only when an event is raised.
        if (hintShown != lastHintShown)
        {
            hintShownChange++;

            if (hintShownChange > 10)
            {
                if (hintShown)
                {
                    k.events.DoHintShow(hint);
                }
                else
                {
                    // Clearing this lets Show accept a hint from the same text again.
                    skipShowHint = null;

                    k.events.DoHintHide(hint);
                }
                lastHintShown = hintShown;
                hintShownChange = 0;
            }
        }
    }

    /// <summary>
    /// Re-draws the green debug rect from the current rect, provided a layout is set.
    /// </summary>
    public virtual void CreateDebugRect()
    {
        if (layoutDefault != null)
        {
            layoutDefault.RemoveDebugRect(this, Color.green);
            layoutDefault.AddDebugRect(this, rect, Color.green, 0f);
        }
    }

    /// <summary>
    /// Requires the element to be not yet initialized and the manager with its image data manager
    /// to exist.
    /// </summary>
    public override bool InitializationRequirementsMet()
    {
        if (!initialized && manager != null && manager.imageDataManager != null)
        {
            return true;
        }
        return false;
    }

    public override bool ReadyToInitialize()
    {
        if (InitializationAllowed() && InitializationRequirementsMet())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs once. The open clip is bound to activating the GameObject and the close clip to
    /// deactivating it.
    /// </summary>
    public override void InitializeAnimationStateData()
    {
        if (!animationStateDataInitialized)
        {
            base.InitializeAnimationStateData();

            AddAnimationStateData(animationClipOpen, animationClipClose);

            SetAction(animationClipOpen, GUIHierarchyElementAnimationAction.GameObjectActive);
            SetAction(animationClipClose, GUIHierarchyElementAnimationAction.GameObjectInactive);
        }
    }

    /// <summary>
    /// Both Unity object checks use implicit bool conversion, so destroyed objects count as
    /// missing.
    /// </summary>
    public virtual void GetAnimationClips()
    {
        if (manager && manager.assetDatabase && manager.assetDatabase.animationClips != null)
        {
            if (!animationClipClose)
            {
                animationClipClose = manager.assetDatabase.animationClips.hintClose;
            }

            if (!animationClipOpen)
            {
                animationClipOpen = manager.assetDatabase.animationClips.hintOpen;
            }

            animationClipsGot = true;
        }
    }

    /// <summary>
    /// Registers the three children as both hierarchy elements and graphics, and starts at
    /// visibility 0 so the hint begins hidden.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        AddHierarchyElement(scrollPanel);
        AddHierarchyElement(background);
        AddHierarchyElement(label);

        AddHierarchyGraphic(label);
        AddHierarchyGraphic(background);
        AddHierarchyGraphic(scrollPanel);

        visibility = 0f;
    }

    /// <summary>
    /// The root lays its children out horizontally, centred left with mirroring, and sizes itself
    /// to their preferred size.
    /// </summary>
    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        layoutGroupSettings.childAlignmentMirror = true;
        SetHorizontalLayoutGroup(layoutGroupSettings);

        contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

        {
            if (background == null)
            {
                // The background ignores the root layout but runs its own padded horizontal group
                // that force-expands its child.
                background = manager.CreateGUIHierarchyImage("background", transform, "GUI Hint");
            }

            background.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

            background.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            background.layoutElementSettings.ignoreLayout = true;
            background.SetLayoutElement(background.layoutElementSettings);

            background.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            background.layoutGroupSettings.padding = new RectOffset(5, 5, 1, 1);
            background.layoutGroupSettings.paddingMirror = true;

            background.layoutGroupSettings.childForceExpandWidth = true;
            background.layoutGroupSettings.childForceExpandHeight = true;
            background.SetHorizontalLayoutGroup(background.layoutGroupSettings);

            // The background starts fully transparent, and the alpha setters below raise it later.
            tmpClr = background.image.color;
            tmpClr.a    = 0f;
            background.image.color = tmpClr;

            // Keeps the background enabled even when it is not visible.
            background.SetKeepAlwaysEnabled(true);
        }

        {
            if (!scrollPanel)
            {
                // The scroll panel is placed under the background, so it is laid out by the
                // background's group.
                scrollPanel = manager.CreateGUIHierarchyScrollPanel("scrollPanel", background.transform, GUIHierarchyScrollPanelOrientation.Vertical);
            }
            scrollPanel.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0f, 0f));

            scrollPanel.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            scrollPanel.layoutGroupSettings.childForceExpandHeight = true;
            scrollPanel.SetHorizontalLayoutGroup(scrollPanel.layoutGroupSettings);

            scrollPanel.scrollBarSize = 6;
            scrollPanel.scrollBarImageId = "GUI Vertical ScrollBar";
            scrollPanel.scrollBarHandleImageId = "GUI Vertical ScrollBar Thumb";
            // Drag events from the scroll panel are delegated to this hint's GameObject.
            scrollPanel.SetDragDelegateObject(gameObject);
            // Initialize is called here, before scrollBar is used on the next line.
            scrollPanel.Initialize();
            scrollPanel.scrollBar.SetDisableWhenInvisible(true);

            scrollPanel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            scrollPanel.layoutElementSettings.ignoreLayout = true;
            scrollPanel.SetLayoutElement(scrollPanel.layoutElementSettings);

            {
                // The content wrapper stacks the label vertically with 5 units of padding on each
                // side, and the fitter below grows the wrapper along the scroll axis only.
                scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
                scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
                scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 5, 5);
                scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings.paddingMirror = true;
                scrollPanel.scrollContentRect.contentWrapper.SetVerticalLayoutGroup(scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings);

                scrollPanel.contentSizeFitter = scrollPanel.scrollContentRect.contentWrapper.gameObject.AddComponent<ContentSizeFitter>();
                if (scrollPanel.orientation == GUIHierarchyScrollPanelOrientation.Vertical)
                {
                    scrollPanel.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                }
                if (scrollPanel.orientation == GUIHierarchyScrollPanelOrientation.Horizontal)
                {
                    scrollPanel.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                }
            }
        }

        {
            if (label == null)
            {
                // The label reports text updates back to this hint.
                label = manager.CreateGUIHierarchyLabel("label", scrollPanel.scrollContentRect.contentWrapper.transform, "Hint");
                label.SetTextUpdateCallbackElement(this);
            }
        }
    }

    public virtual void SetHintAnimationState(GUIHierarchyHintAnimationState _state)
    {
        hintAnimationState = _state;
    }

    /// <summary>
    /// Closing finishes by moving the hint to (-10000, -10000), copying that into screenPosition
    /// and reporting a pointer exit with no event data.
    /// </summary>
    public virtual void UpdateHintAnimationState()
    {
        if (hintAnimationState == GUIHierarchyHintAnimationState.Opening)
        {
            if (AnimationClipEnded(animationClipOpen))
            {
                hintAnimationState = GUIHierarchyHintAnimationState.Opened;
            }
        }
        if (hintAnimationState == GUIHierarchyHintAnimationState.Closing)
        {
            if (AnimationClipEnded(animationClipClose))
            {
                hintAnimationState = GUIHierarchyHintAnimationState.Closed;

                rectTransform.localPosition = new Vector3(-10000f, -10000f, 0f);
                // lastScreenPosition is left unchanged, so the next Update sees a move and keeps
                // the parked position.
                screenPosition              = rectTransform.localPosition;

                if (manager != null)
                {
                    manager.RegisterPointerExit(this, null);
                }
            }
        }
    }

    public virtual void SetGUIHierarchyText2D(GUIHierarchyText2D _guiHierarchyText2D)
    {
        guiHierarchyText2D          = _guiHierarchyText2D;
    }

    public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
    {
        layoutDefault               = _layoutDefault;
    }

    /// <summary>
    /// The label is stored only once the label element and its text data exist; otherwise the call
    /// has no effect.
    /// </summary>
    public virtual void SetLabel(GUITextData _hintLabel)
    {
        if (label != null && label.label != null)
        {
            pendingLabel = _hintLabel;
        }
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    /// <summary>
    /// Queued form: params[0] must be a boxed float, or the cast throws.
    /// </summary>
    public virtual void SetMaxWidth(object[] _params)
    {
        SetMaxWidth((float)_params[0]);
    }

    /// <summary>
    /// Reads hint.wrappedMaxWidth, so hint must be set. Locks the label's minimum width to its
    /// preferred width, removes the root LayoutElement and switches the root fitter to MinSize.
    /// UpdateRootLayoutElement adds the LayoutElement back later.
    /// </summary>
    public virtual void SetMaxWidth(float maxWidth)
    {
        if (label != null && label.labelLayoutElement != null)
        {
            label.SetMaxWidth(hint.wrappedMaxWidth);

            if (label.layoutElement == null)
            {
                label.layoutElement = label.gameObject.AddComponent<LayoutElement>();
            }
            label.layoutElement.minWidth = label.layoutElement.preferredWidth;

            if (layoutElement != null)
            {
                Destroy(layoutElement);
            }

            if (contentSizeFitter == null)
            {
                contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
            }
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
        }
    }

    /// <summary>
    /// Re-applies the label's current visibility, which picks up changes to isActive or
    /// isTextEnabled.
    /// </summary>
    public virtual void SetTextAlpha()
    {
        if (label != null)
        {
            SetTextAlpha(label.visibility);
        }
    }

    public virtual void SetTextAlpha(float alpha)
    {
        if (label != null && label.text != null)
        {
            // Example: alpha 0.8 gives 0.8 when active with text enabled, and 0 when either flag
            // is off.
            label.visibility = alpha * ((isActive && isTextEnabled) ? 1f : 0f);
            UpdateImageComponent(label);
        }
    }

    /// <summary>
    /// Reads label.text without a null check, so label and its text must exist.
    /// </summary>
    public virtual void SetTextColor()
    {
        SetTextColor(label.text.color);
    }

    public virtual void SetTextColor(Color color)
    {
        if (label != null && label.text != null)
        {
            label.text.color    = color;
            label.visibility    = color.a * ((isActive && isTextEnabled) ? 1f : 0f);
            UpdateImageComponent(label);
        }
    }

    public virtual void SetBackgroundAlpha()
    {
        if (background != null)
        {
            SetBackgroundAlpha(background.visibility);
        }
    }

    /// <summary>
    /// The background alpha is scaled by 1.5; for example 0.6 becomes 0.9 and 1 becomes 1.5. It is
    /// then zeroed when inactive or when the background is disabled.
    /// </summary>
    public virtual void SetBackgroundAlpha(float alpha)
    {
        if (background != null && background.image != null)
        {
            alpha *= 1.5f * ((isActive && isBackgroundEnabled) ? 1f : 0f);
            background.SetVisibility(alpha);
            UpdateImageComponent(background);
        }
    }

    /// <summary>
    /// Reads background.image without a null check, so the background and its image must exist.
    /// </summary>
    public virtual void SetBackgroundColor()
    {
        SetBackgroundColor(background.image.color);
    }

    public virtual void SetBackgroundColor(Color color)
    {
        if (background != null && background.image != null)
        {
            color.a             = color.a * 1.5f * ((isActive && isBackgroundEnabled) ? 1f : 0f);
            background.image.color = color;
            background.SetVisibility(color.a);
            UpdateImageComponent(background);
        }
    }

    /// <summary>
    /// Enables the image only when visibility is positive and disables it otherwise, writing
    /// enabled only when it would change.
    /// </summary>
    public virtual void UpdateImageComponent(GUIHierarchyImage guiHierarchyImage)
    {
        if (guiHierarchyImage.visibility > 0)
        {
            if (!guiHierarchyImage.image.enabled)
            {
                guiHierarchyImage.image.enabled = true;
            }
        }
        else if (guiHierarchyImage.image.enabled)
        {
            guiHierarchyImage.image.enabled = false;
        }
    }

    /// <summary>
    /// Overload chosen for label arguments. Its body is empty, so label updates leave components as
    /// they are.
    /// </summary>
    public virtual void UpdateImageComponent(GUIHierarchyLabel guiHierarchyLabel)
    {
    }

    /// <summary>
    /// Stores the flag first, so both alpha setters see the new value.
    /// </summary>
    public override void SetActive(bool _active)
    {
        isActive = _active;
        float alpha = _active ? 1f : 0f;
        SetTextAlpha(alpha);
        SetBackgroundAlpha(alpha);
    }

    /// <summary>
    /// These setters have empty bodies and have no effect on this class.
    /// </summary>
    public virtual void SetFontSize(int _fontSize)
    {
    }

    public virtual void SetFontStyle(FontStyle _fontStyle)
    {
    }

    public virtual void SetDepth(float _depth)
    {
    }

    public virtual void SetAlignment(TextAlignment _alignment)
    {
    }

    public virtual void SetFont(Font _font)
    {
    }

    public virtual void SetLineSpacing(float _lineSpacing)
    {
    }

    public virtual void SetFlagTexture(Texture2D texture)
    {

    }

    public virtual void SetBackgroundTexture(Texture2D texture)
    {
    }

    /// <summary>
    /// background and label must already exist.
    /// </summary>
    public virtual void SetLayer(int _layer)
    {
        gameObject.layer = _layer;
        background.gameObject.layer = _layer;
        label.gameObject.layer = _layer;
    }

    /// <summary>
    /// Re-applies full alpha, which the new flag then gates to 1 or 0.
    /// </summary>
    public virtual void SetTextEnabled(bool _enabled)
    {
        isTextEnabled = _enabled;
        SetTextAlpha(1);
    }

    public virtual void SetBackgroundEnabled(bool _enabled)
    {
        isBackgroundEnabled = _enabled;
        SetBackgroundAlpha(1);
    }

    /// <summary>
    /// True only when both hints and their parents are non-null and the parents are the same
    /// object; all other fields are ignored. A null hint therefore never matches, and Show
    /// proceeds.
    /// </summary>
    protected virtual bool HintsIdentical(HintStruct hint1, HintStruct hint2)
    {
        bool                notNull = (hint1 != null && hint1.parent != null && hint2 != null && hint2.parent != null && hint1.parent == hint2.parent);

        return notNull;
    }

    /// <summary>
    /// Queues SetMaxWidth ahead of Show. _hint must be non-null because the description string
    /// reads its wrappedMaxWidth.
    /// </summary>
    public virtual void ShowAndSetWidth(float hintMaxWidth, HintStruct _hint)
    {
        if (!HintsIdentical(skipShowHint, _hint))
        {
            object[] parameters = new object[] { hintMaxWidth, null };

            CreateQueuedAction("SetMaxWidth", parameters, "SetMaxWidth: hintMaxWidth - " + _hint.wrappedMaxWidth);

            Show(_hint);
        }
    }

    /// <summary>
    /// Ignored when the hint's parent matches skipShowHint. Otherwise the method copies the hint,
    /// selects the 2D or 3D parent, stores its label as pending and queues a close first. A changed
    /// target also queues ApplyPendingLabel and starts the 10-frame DoShow countdown.
    /// </summary>
    public virtual void Show(HintStruct _hint)
    {
        if (!HintsIdentical(skipShowHint, _hint))
        {
            hint = new HintStruct(_hint);

            bool            oldText2DHasBeenHidden = false;
            bool            oldText3DHasBeenHidden = false;

            base.Show();

            if (_hint.IsParentText2D())
            {
                text2D          = _hint.parent as kText2D;
                text3D          = null;

                // A flag is set only when the hint moves to a different 2D text.
                if (guiHierarchyText2D != text2D.GetGUIHierarchyText2D())
                {
                    guiHierarchyText2D = text2D.GetGUIHierarchyText2D();
                    oldText2DHasBeenHidden = true;
                }
                SetLabel(text2D.GetHintLabel());
            }
            else if (_hint.IsParentText3D())
            {
                text2D          = null;
                text3D          = null;
                guiHierarchyText2D = null;

                if (text3D != _hint.parent)
                {
                    text3D          = _hint.parent as kText3D;
                    oldText3DHasBeenHidden = true;
                }
                SetLabel(text3D.GetHintLabel());
            }
            ClearEndedActions();

            if (!animationClipsGot)
            {
                GetAnimationClips();
            }

            object[] parameters = null;

            parameters  = new object[] { animationClipClose, transitionDuration, null };
            // The close is queued before the label swap, so the old content animates out before
            // the new label is applied.
            CreateQueuedAction("Hide", parameters, "Hide: clip - " + (animationClipClose != null ? animationClipClose.name : "NULL") + ", transitionDuration - " + transitionDuration);

            if (oldText2DHasBeenHidden || oldText3DHasBeenHidden)
            {
                parameters  = new object[] { };
                CreateQueuedAction("ApplyPendingLabel", parameters, "ApplyPendingLabel");

                doShowCountdown = 10; 
            }
            else
            {
                text2D          = null;
                text3D          = null;
                guiHierarchyText2D = null;
                text3D          = null;
            }

            hintShown       = true;
        }

        // Runs even when the hint was ignored, so the latest hint with a parent always becomes the
        // one to skip.
        if (_hint != null && _hint.parent != null)
        {
            skipShowHint    = new HintStruct(_hint);
        }
    }

    /// <summary>
    /// Queues the open clip and duration for the Show(object[]) overload.
    /// </summary>
    public virtual void DoShow()
    {
        object[] parameters = null;

        parameters  = new object[] { animationClipOpen, transitionDuration, null };
        CreateQueuedAction("Show", parameters, "Show: clip - " + (animationClipOpen != null ? animationClipOpen.name : "NULL") + ", transitionDuration - " + transitionDuration);
    }

    /// <summary>
    /// Starts the 6-frame CalcRect countdown even when no label is pending, so the rect is always
    /// recalculated after the label update.
    /// </summary>
    public virtual void ApplyPendingLabel(object[] _params)
    {
        calcRectCountdown               = 6;
        if (pendingLabel != null)
        {
            label.label                     = pendingLabel;
            label.label.state               = GUITextDataState.Updated;
            label.UpdateText();
            pendingLabel                    = null;
        }
    }

    /// <summary>
    /// Queued form: params[1] must be a boxed float duration.
    /// </summary>
    public virtual void Show(object[] _params)
    {
        AnimationClip   animationClip   = (AnimationClip) _params[0];
        float           transitionDuration = (float) _params[1];

        Show(transitionDuration);
    }

    public override void Show()
    {
        base.Show();

        if (!animationClipsGot)
        {
            GetAnimationClips();
        }
        Show(transitionDuration);
    }

    /// <summary>
    /// Plays the open clip if there is one, enters Opening, marks the hint shown and turns rotation
    /// off through k.control.
    /// </summary>
    public virtual void Show(float transitionDuration)
    {
        if (InTestMode())
        {
            Debug.Log(gameObject.name + " - Show(transitionDuration : float);");
        }

        if (!animationClipsGot)
        {
            GetAnimationClips();
        }

        if (animationClipOpen != null)
        {
            PlayAnimationClip(animationClipOpen, transitionDuration);
        }
        SetHintAnimationState(GUIHierarchyHintAnimationState.Opening);
        hintShown       = true;
        k.control.SetRotating(false);
    }

    public virtual void Hide(object[] _params)
    {
        AnimationClip   animationClip   = (AnimationClip) _params[0];
        float           transitionDuration = (float) _params[1];

        Hide(transitionDuration);
    }

    /// <summary>
    /// Acts only while shown. It clears the target references, queues the close clip and asks
    /// k.textHint to hide immediately.
    /// </summary>
    public virtual void Hide()
    {
        if (hintShown)
        {
            text2D                      = null;
            text3D                      = null;
            guiHierarchyText2D          = null;

            if (!animationClipsGot)
            {
                GetAnimationClips();
            }

            object[] parameters = null;
            parameters = new object[]{ animationClipClose, transitionDuration, null };
            CreateQueuedAction("Hide", parameters, "Hide: clip - " + (animationClipClose != null ? animationClipClose.name : "NULL") + ", transitionDuration - " + transitionDuration);

            k.textHint.HideImmediate();
        }
    }

    /// <summary>
    /// Marks skipShow and Closing and clears hintShown; the Closed state and parking follow once
    /// the clip ends.
    /// </summary>
    public virtual void Hide(float transitionDuration)
    {
        if (hintShown)
        {
            if (InTestMode())
            {
                Debug.Log(gameObject.name + " - Hide(transitionDuration : float);");
            }

            if (!animationClipsGot)
            {
                GetAnimationClips();
            }

            if (animationClipClose != null)
            {
                PlayAnimationClip(animationClipClose, transitionDuration);
            }
            skipShow = true;
            SetHintAnimationState(GUIHierarchyHintAnimationState.Closing);
            hintShown = false;
        }
    }

    /// <summary>
    /// Returning null leaves animation actions without a target element.
    /// </summary>
    public override GUIHierarchyElement GetAnimationActionTarget()
    {
        return null;
    }

    public virtual void OnPointerMoved(object[] _params)
    {

    }

    public virtual void OnClickedAnywhere(object[] _params)
    {

    }

    public virtual void OnText2DClick(object[] _params)
    {
    }

    public virtual void OnText3DClick(object[] _params)
    {
    }

    /// <summary>
    /// A resize hides the hint, because its placement came from the screen rect of the text.
    /// </summary>
    public virtual void OnScreenResize(object[] _params)
    {
        Hide();
    }

    /// <summary>
    /// Pointer events are forwarded only while visibility is positive, so a hidden hint reports
    /// nothing.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (manager != null && visibility > 0f)
        {
            manager.RegisterPointerClick(this, eventData);
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (manager != null && visibility > 0f)
        {
            manager.RegisterPointerEnter(this, eventData);
        }
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (manager != null && visibility > 0f)
        {
            manager.RegisterPointerExit(this, eventData);
        }
    }

    /// <summary>
    /// With a 2D target, the element must be a child of that text. Otherwise the result is whether
    /// the mouse is over any 3D text.
    /// </summary>
    public virtual bool ClickedOnSameText(GUIHierarchyElement hierarchyElement)
    {
        if (guiHierarchyText2D != null)
        {
            return (IsChildOf(hierarchyElement, guiHierarchyText2D));
        }
        else
        {
            return k.textManager.IsMouseOverText3D();
        }
    }

    /// <summary>
    /// Applies only with a 2D target. A scroll outside the hint and outside its text starts a
    /// 10-frame hide.
    /// </summary>
    public virtual void OnHierarchyElementScroll(GUIHierarchyElement hierarchyElement, PointerEventData eventData)
    {
        if (!IsConcealed())
        {
            if (guiHierarchyText2D != null)
            {
                bool        hierarchyElementIsParent;
                hierarchyElementIsParent = (guiHierarchyText2D != null && IsChildOf(hierarchyElement, guiHierarchyText2D));
                if (!(rectTransform == hierarchyElement.rectTransform || hierarchyElementIsParent || IsChildOf(hierarchyElement, this) || ClickedOnSameText(hierarchyElement)))
                {
                    hideHintCountdown = 10;
                }
            }
        }
    }

    /// <summary>
    /// A click on the 2D text's own hint element always counts toward hiding. Any hide starts only
    /// once the action queue has ended, so clicks during a transition are ignored.
    /// </summary>
    public virtual void OnHierarchyElementClick(GUIHierarchyElement hierarchyElement, PointerEventData eventData)
    {
        if (!IsConcealed())
        {
            if (guiHierarchyText2D != null)
            {
                bool                isHint3DBackground;
                isHint3DBackground = (hierarchyElement.transform == guiHierarchyText2D.hint.transform);
                if ((!(rectTransform == hierarchyElement.rectTransform || IsChildOf(hierarchyElement, this) || ClickedOnSameText(hierarchyElement)) || isHint3DBackground) && IsActionQueueEnded())
                {
                    hideHintCountdown = 10;
                }
            }
        }
    }

    /// <summary>
    /// Only an opened hint reacts. A press outside it starts the hide countdown when both mouse and
    /// touch are free apart from over 2D or 3D text.
    /// </summary>
    public virtual void OnHierarchyElementPointerDown(GUIHierarchyElement hierarchyElement, PointerEventData eventData)
    {
        if (!IsConcealed())
        {
            if (hintAnimationState == GUIHierarchyHintAnimationState.Opened && !(rectTransform == hierarchyElement.rectTransform || IsChildOf(hierarchyElement, this)))
            {
                if (k.input.IsMouseFree(new FreeExclude[] { FreeExclude.Text3D, FreeExclude.Text2D }) && (k.input.IsTouchFree(new FreeExclude[] { FreeExclude.Text3D, FreeExclude.Text2D })))
                {
                    hideHintCountdown = 10;
                }
            }
        }
    }

    private bool    hintShown               = false;
    private bool    lastHintShown           = false;
    private int     hintShownChange         = 0;
    /// <summary>
    /// Same countdown pattern as the others: Hide runs at 0 and -1 means idle.
    /// </summary>
    private int     hideHintCountdown       = 0;

    /// <summary>
    /// For example, 10 hides on the eleventh Update, and -1 cancels a pending hide.
    /// </summary>
    public void SetHideHintCountdown(int _hideHintCountdown)
    {
        hideHintCountdown = _hideHintCountdown;
    }

    /// <summary>
    /// Scratch colour used to zero the background alpha during hierarchy setup.
    /// </summary>
    private Color   tmpClr                  = new Color();
}
