/*
 * Builds and runs a toolbar made of a close button, optional bundle-history back and forward
 * buttons, a masked title and a row of tool buttons. InitializeHierarchy creates or reuses each
 * child and sets up its layout. Initialize then builds the tool buttons and registers every child,
 * once the tool-button data reports it is initialized. Each frame, Update runs one-shot inspector
 * flags, forwards Update to the buttons, turns a pending quit click into a quit request, resizes
 * the title mask and fades its shadow. It also syncs the bundle buttons with history availability
 * and recomputes the largest usable skin size. Clicks arrive through OnButtonClick with the event
 * data and the clicked button.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The pointer interfaces let the Unity event system report hover, press and click on the bar
/// itself, and each one is passed on to the manager.
/// </summary>
[Serializable()]public class GUIHierarchyToolBar : GUIHierarchyElement, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// The tool icons shown on the right, in the order they were added; sibling order on screen
    /// comes from each icon's iconOrder instead.
    /// </summary>
    [SerializeField]public GUIHierarchyIcon[] buttons                             = new GUIHierarchyIcon[0];
    /// <summary>
    /// Wide keeps everything on one row; Narrow makes the bar taller and pads the left and right
    /// content apart so the icons get their own strip (see UpdateToolBarDisplayMode).
    /// </summary>
    [SerializeField]public GUIHierarchyToolBarDisplayMode toolBarDisplayMode;
    [SerializeField]public AnimationClip animationClipOpen;
    [SerializeField]public AnimationClip animationClipClose;
    [SerializeField]public GUIHierarchyButton closeButton;
    [SerializeField]public GUIHierarchyImage background;
    [SerializeField]public GUIHierarchyElement contentLeft;
    [SerializeField]public GUIHierarchyElement contentRight;
    [SerializeField]public GUIHierarchyElement toolIconsWrapper;
    [SerializeField]public GUIHierarchyMask titleMask;
    [SerializeField]public GUIHierarchyImage titleShadow;
    [SerializeField]public GUIHierarchyLabel title;
    [SerializeField]public GUIHierarchyElement titleWrapper;
    [SerializeField]public GUIHierarchyButton bundleButtonBack;
    [SerializeField]public GUIHierarchyButton bundleButtonForward;

    [SerializeField]public float transitionDuration                     = 1.0f;

    /// <summary>
    /// These four flags are one-shot triggers: setting one, for example in the inspector, runs its
    /// action on the next Update and the flag is then cleared.
    /// </summary>
    [SerializeField]public bool initializeButtons;
    [SerializeField]public bool getTitleText;
    [SerializeField]public bool show;
    [SerializeField]public bool hide;

    /// <summary>
    /// Set by OnPointerEnter and cleared by OnPointerExit; GetHoverState and IsMouseOver both read
    /// it.
    /// </summary>
    protected bool hoverState;
    protected bool animationClipsGot;
    protected GUIHierarchyLayoutDefault layoutDefault;
    protected GUIHierarchyToolButton tempToolButton;
    /// <summary>
    /// minimumTitleWidth, minimumScreenWidth and iconWrapperWidth are refreshed each frame by
    /// UpdateMaximumSkinSize.
    /// </summary>
    protected float minimumTitleWidth;
    protected float minimumScreenWidth;
    protected float iconWrapperWidth;
    protected float layoutWidth;
    /// <summary>
    /// Share of the close button's width that the title must keep at minimum; with 0.5 and a
    /// 48-unit close button the title keeps at least 24 units.
    /// </summary>
    protected float minimumTitleScale = 0.5f;
    /// <summary>
    /// Holds 3 until UpdateMaximumSkinSize has the close button, title mask and icon wrapper it
    /// needs to compute a real value.
    /// </summary>
    protected float maximumSkinSize = 3f;
    /// <summary>
    /// Set by a close-button click and handled in the next Update, so the quit coroutine starts
    /// from the frame loop and not inside the click callback.
    /// </summary>
    protected bool quitRequest;
    protected bool modifyContentRightPadding = true;

    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
        base.Start();
    }
    public override void Update()
    {
        base.Update();

        // Each flag is cleared only after its action has run.
        if(initializeButtons)
        {
            InitializeButtons();
            initializeButtons = false;
        }

        if(getTitleText)
        {
            GetTitleText();
            getTitleText = false;
        }

        if(show)
        {
            Show();
            show = false;
        }

        if(hide)
        {
            Hide();
            hide = false;
        }

        // Null slots are skipped so that a destroyed or missing icon does not stop the others from
        // updating.
        for(int q1 = 0; q1 < buttons.Length; q1++)
        {
            if(buttons[q1])
            {
                buttons[q1].Update();
            }
        }

        if(quitRequest)
        {
            // The request goes to the service as a coroutine tagged with the toolbar exit-button
            // reason. The flag is cleared at once, so a single click starts one request.
            StartCoroutine(k.service.ApplicationQuitRequest(ApplicationQuitEvent.ToolBarExitButton));
            quitRequest = false;
        }

        // Runs every frame, hidden or not, so the title width and shadow follow any change in the
        // bar's size.
        UpdateTitleMask();

        //also update bundle button enabled state even when hidden

        if(k.service.HasRenderPlayer() && bundleButtonBack != null && bundleButtonForward != null)
        {
            // The active state is written only when it differs from the history availability,
            // which avoids redundant updates each frame.
            if(bundleButtonBack.GetActiveState() != k.toolBar.BundleHistoryBackAvailable())
            {
                bundleButtonBack.SetActiveState(k.toolBar.BundleHistoryBackAvailable());
            }
            if(bundleButtonForward.GetActiveState() != k.toolBar.BundleHistoryForwardAvailable())
            {
                bundleButtonForward.SetActiveState(k.toolBar.BundleHistoryForwardAvailable());
            }
            // The two bundle buttons appear and disappear as a pair. Both are hidden when neither
            // direction is available, and both are shown when at least one is, with the
            // unavailable one inactive.
            if(!k.toolBar.BundleHistoryBackAvailable() && !k.toolBar.BundleHistoryForwardAvailable())
            {
                if(bundleButtonBack.gameObject.activeSelf)
                {
                    bundleButtonBack.gameObject.SetActive(false);
                }

                if(bundleButtonForward.gameObject.activeSelf)
                {
                    bundleButtonForward.gameObject.SetActive(false);
                }
            }
            else             {
                if(bundleButtonBack.gameObject.activeSelf == false)
                {
                    bundleButtonBack.gameObject.SetActive(true);
                }

                if(bundleButtonForward.gameObject.activeSelf == false)
                {
                    bundleButtonForward.gameObject.SetActive(true);
                }
            }
        }

        UpdateMaximumSkinSize();
    }
    /// <summary>
    /// Works out the largest skin size at which the close button, a minimum title and the icon row
    /// still fit on screen. Example: close button 48, minimumTitleScale 0.5, icon wrapper 200 gives
    /// 48 + 24 + 200 = 272; on a 1080-wide screen maximumSkinSize is about 3.97. layoutWidth is the
    /// screen width divided by the manager's desired skin size.
    /// </summary>
    public virtual void UpdateMaximumSkinSize()
    {
        if(toolIconsWrapper != null)
        {
            iconWrapperWidth = toolIconsWrapper.rectTransform.rect.width;
            layoutWidth = (float)Screen.width / manager.desiredSkinSize;
            if(titleMask != null && closeButton != null && toolIconsWrapper != null)
            {
                minimumTitleWidth = closeButton.rectTransform.rect.width * minimumTitleScale;
                minimumScreenWidth = (closeButton.rectTransform.rect.width + minimumTitleWidth) + iconWrapperWidth;
                maximumSkinSize = Screen.width / minimumScreenWidth;
            }
        }
    }
    /// <summary>
    /// Takes the title from the toolbar data and sets it both as formatted and as raw text. It then
    /// re-runs the label's auto layout so the new width is measured; UpdateTitleMask and the shadow
    /// fade both read that width.
    /// </summary>
    public virtual void GetTitleText()
    {
        if(title && k.toolBar)
        {
            title.label.SetText(k.toolBar.GetTitleText());
            title.label.SetRawText(k.toolBar.GetTitleText());
            title.UpdateAutoLayout();
        }
    }
    public override void Show()
    {
        base.Show();

        // Clips are fetched lazily here so Show still has something to play when
        // InitializeHierarchy ran before the asset database had them.
        if(animationClipsGot == false)
        {
            GetAnimationClips();
        }

        PlayAnimationClip(animationClipOpen, transitionDuration);
    }
    /// <summary>
    /// Hide does not call a base Hide; it only plays the close clip over transitionDuration.
    /// </summary>
    public virtual void Hide()
    {
        PlayAnimationClip(animationClipClose, transitionDuration);
    }
    /// <summary>
    /// Initialization waits until this bar has not been initialized yet and the shared tool-button
    /// data exists and reports itself initialized, because InitializeButtons reads that data.
    /// </summary>
    public override bool InitializationRequirementsMet()
    {
        return(initialized == false && k.toolButtons != null && k.toolButtons.IsInitialized());
    }
    public override bool ReadyToInitialize()
    {
        return(InitializationAllowed() && InitializationRequirementsMet());
    }
    /// <summary>
    /// The flag check makes sure the open and close clips are added to the animation state data
    /// only once, however often this is called.
    /// </summary>
    public override void InitializeAnimationStateData()
    {
        if(animationStateDataInitialized == false)
        {
            base.InitializeAnimationStateData();
            AddAnimationStateData(animationClipOpen, animationClipClose);
        }
    }
    /// <summary>
    /// Precondition: SetLayoutDefault must already have been called, since InitializeButtons passes
    /// the buttons to layoutDefault. Every entry in buttons must be a GUIHierarchyToolButton here,
    /// or the cast in the loop below throws.
    /// </summary>
    public override void Initialize()
    {
	base.Initialize();
        InitializeButtons();
        // Children are registered as hierarchy elements so that the base class includes them in
        // its updates; bundle buttons may still be null when no render player exists.
        AddHierarchyElement(closeButton);
        AddHierarchyElement(bundleButtonBack);
        AddHierarchyElement(bundleButtonForward);
        AddHierarchyElement(background);
        AddHierarchyElement(contentLeft);
        AddHierarchyElement(contentRight);
        AddHierarchyElement(toolIconsWrapper);
        AddHierarchyElement(titleMask);
        AddHierarchyElement(titleShadow);
        AddHierarchyElement(title);
        AddHierarchyElement(titleWrapper);
        for(int q1 = 0; q1 < buttons.Length; q1++)
        {
            tempToolButton = (GUIHierarchyToolButton)(buttons[q1]);
            AddHierarchyElement(tempToolButton);
            // A slider exists only on slider-type buttons that were allowed one in CreateButton,
            // so it is registered only when present.
            if(tempToolButton.slider)
            {
                AddHierarchyElement(tempToolButton.slider);
            }
        }
// Runs last, after all children are registered, and only adds the open and close clips the first
// time.
InitializeAnimationStateData();
    }
    /// <summary>
    /// Fills only the clips that are still unassigned, so clips set in the inspector are kept. If
    /// the manager, its asset database or its clip table is missing, nothing changes.
    /// </summary>
    public virtual void GetAnimationClips()
    {
        if(manager && manager.assetDatabase && manager.assetDatabase.animationClips != null)
        {
            if(!animationClipClose)
            {
                animationClipClose = manager.assetDatabase.animationClips.toolBarClose;
            }
            if(!animationClipOpen)
            {
                animationClipOpen = manager.assetDatabase.animationClips.toolBarOpen;
            }
        }
    }
    /// <summary>
    /// Builds the child tree: a background that ignores layout, contentLeft holding the close
    /// button, the optional bundle buttons and the title mask, and contentRight holding the icon
    /// wrapper. Each child is reused when already assigned and created through the manager
    /// otherwise, and then its layout settings are always rebuilt.
    /// </summary>
    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
        GetAnimationClips();
        SetDynamicRectTransform(true);
        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // 48 is the same minimum height that UpdateToolBarDisplayMode restores in Wide mode;
        // Narrow raises it to 68.
        layoutElementSettings.minHeight = 48f;
        SetLayoutElement(layoutElementSettings);
        // The bar's height grows to its content's minimum size while its width is left to the
        // parent layout.
        contentSizeFitter = gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
        contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.MinSize;
        contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
        if(!background)
        {
            background = manager.CreateGUIHierarchyImage("background", transform, "GUI Tool Bar");
        }
        // Ignoring layout lets the background stretch behind both content groups without taking a
        // slot in the horizontal layout.
        background.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        background.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        background.layoutElementSettings.ignoreLayout = true;
        background.SetLayoutElement(background.layoutElementSettings);
        if(!contentLeft)
        {
            contentLeft = manager.CreateGUIHierarchyElement("contentLeft", transform);
        }
        contentLeft.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        contentLeft.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        // Top and bottom padding equal the background sprite's visual border, so the content sits
        // inside the drawn frame; UpdateAutoLayout re-applies this when the layout updates.
        contentLeft.layoutGroupSettings.padding = new RectOffset(0, 0, background.imageData.GetVisualBorder().top, background.imageData.GetVisualBorder().bottom);
        contentLeft.layoutGroupSettings.paddingMirror = true;
        contentLeft.layoutGroupSettings.childAlignmentMirror = true;
        contentLeft.SetHorizontalLayoutGroup(contentLeft.layoutGroupSettings);
        contentLeft.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0f, 0f));
        if(!contentRight)
        {
            contentRight = manager.CreateGUIHierarchyElement("contentRight", transform);
        }
        contentRight.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0f, 0f));
        contentRight.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        contentRight.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        contentRight.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        contentRight.layoutGroupSettings.paddingMirror = true;
        contentRight.layoutGroupSettings.childAlignmentMirror = true;
        contentRight.SetHorizontalLayoutGroup(contentRight.layoutGroupSettings);
        if(!toolIconsWrapper)
        {
            toolIconsWrapper = manager.CreateGUIHierarchyElement("toolIconsWrapper", contentRight.transform);
        }
        toolIconsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.MiddleLeft, Vector2.zero);
        toolIconsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // The icon row gets 5 units on the left, 10 on the right and 4 between icons. The right
        // value is also subtracted when UpdateToolBarDisplayMode sizes a slider in Narrow mode.
        toolIconsWrapper.layoutGroupSettings.padding = new RectOffset(5, 10, 0, 0);
        toolIconsWrapper.layoutGroupSettings.paddingMirror = true;
        toolIconsWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        toolIconsWrapper.layoutGroupSettings.childForceExpandHeight = true;
        toolIconsWrapper.layoutGroupSettings.spacing = 4f;
        toolIconsWrapper.SetHorizontalLayoutGroup(toolIconsWrapper.layoutGroupSettings);
        // This assignment replaces the contentSizeFitter field, so afterwards it refers to the
        // icon wrapper's fitter and not the one added to this object above. The wrapper's width
        // follows the preferred size of its icons.
        contentSizeFitter = toolIconsWrapper.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
        contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
        if(!closeButton)
        {
            closeButton = manager.CreateGUIHierarchyButton("closeButton", contentLeft.transform, "", "GUI Title Icon");
        }
        // Clicks on this button are sent to this object, where OnButtonClick receives them.
        closeButton.SetClickCallbackObject(gameObject);
        closeButton.layoutGroupSettings                                          = new GUIHierarchyElementLayoutGroupSettings();
        closeButton.layoutGroupSettings.childForceExpandHeight                   = true;
        closeButton.SetHorizontalLayoutGroup(closeButton.layoutGroupSettings);
        closeButton.iconPadding.layoutGroupSettings                              = new GUIHierarchyElementLayoutGroupSettings();
        closeButton.iconPadding.layoutGroupSettings.padding                      = new RectOffset(10, 10, 0, 0);
        closeButton.iconPadding.layoutGroupSettings.paddingMirror                = true;
        closeButton.iconPadding.SetHorizontalLayoutGroup(closeButton.iconPadding.layoutGroupSettings);
        closeButton.icon.layoutElementSettings                                   = new GUIHierarchyElementLayoutElementSettings();
        // Min and preferred sizes both equal the icon sprite's size, so the layout neither shrinks
        // nor stretches the icon.
        closeButton.icon.layoutElementSettings.minWidth                          = closeButton.icon.imageData.GetWidth();
        closeButton.icon.layoutElementSettings.minHeight                         = closeButton.icon.imageData.GetHeight();
        closeButton.icon.layoutElementSettings.preferredWidth                    = closeButton.icon.imageData.GetWidth();
        closeButton.icon.layoutElementSettings.preferredHeight                   = closeButton.icon.imageData.GetHeight();
        closeButton.icon.SetLayoutElement(closeButton.icon.layoutElementSettings);
        // Bundle history buttons exist only when a render player is present; otherwise both fields
        // may stay null, and Update and UpdateTitleMask check for that.
        if(k.service.HasRenderPlayer())
        {
            if(!bundleButtonBack)
            {
                bundleButtonBack = manager.CreateGUIHierarchyButton("bundleButtonBack", contentLeft.transform, "", "GUI Tool Bar Button Back");
            }
            bundleButtonBack.SetClickCallbackObject(gameObject);
            bundleButtonBack.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            bundleButtonBack.layoutGroupSettings.childForceExpandHeight = true;
            bundleButtonBack.SetHorizontalLayoutGroup(bundleButtonBack.layoutGroupSettings);
            // Initialize is called before iconPadding and icon are configured, and the lines below
            // depend on those parts.
            bundleButtonBack.Initialize();
            bundleButtonBack.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            bundleButtonBack.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
            bundleButtonBack.iconPadding.layoutGroupSettings.paddingMirror = true;
            bundleButtonBack.iconPadding.SetHorizontalLayoutGroup(bundleButtonBack.iconPadding.layoutGroupSettings);
            bundleButtonBack.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            bundleButtonBack.icon.layoutElementSettings.minWidth = bundleButtonBack.icon.imageData.GetWidth();
            bundleButtonBack.icon.layoutElementSettings.minHeight = bundleButtonBack.icon.imageData.GetHeight();
            bundleButtonBack.icon.layoutElementSettings.preferredWidth = bundleButtonBack.icon.imageData.GetWidth();
            bundleButtonBack.icon.layoutElementSettings.preferredHeight = bundleButtonBack.icon.imageData.GetHeight();
            bundleButtonBack.icon.SetLayoutElement(bundleButtonBack.icon.layoutElementSettings);
            if(!bundleButtonForward)
            {
                bundleButtonForward = manager.CreateGUIHierarchyButton("bundleButtonForward", contentLeft.transform, "", "GUI Tool Bar Button Forward");
            }
            bundleButtonForward.SetClickCallbackObject(gameObject);
            bundleButtonForward.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            bundleButtonForward.layoutGroupSettings.childForceExpandHeight = true;
            bundleButtonForward.SetHorizontalLayoutGroup(bundleButtonForward.layoutGroupSettings);
            bundleButtonForward.Initialize();
            bundleButtonForward.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            // Only the forward button gets right padding (10), which separates the pair from the
            // title mask.
            bundleButtonForward.iconPadding.layoutGroupSettings.padding = new RectOffset(0, 10, 0, 0);
            bundleButtonForward.iconPadding.layoutGroupSettings.paddingMirror = true;
            bundleButtonForward.iconPadding.SetHorizontalLayoutGroup(bundleButtonForward.iconPadding.layoutGroupSettings);
            bundleButtonForward.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            bundleButtonForward.icon.layoutElementSettings.minWidth = bundleButtonForward.icon.imageData.GetWidth();
            bundleButtonForward.icon.layoutElementSettings.minHeight = bundleButtonForward.icon.imageData.GetHeight();
            bundleButtonForward.icon.layoutElementSettings.preferredWidth = bundleButtonForward.icon.imageData.GetWidth();
            bundleButtonForward.icon.layoutElementSettings.preferredHeight = bundleButtonForward.icon.imageData.GetHeight();
            bundleButtonForward.icon.SetLayoutElement(bundleButtonForward.icon.layoutElementSettings);
        }
        if(!titleMask)
        {
            titleMask = manager.CreateGUIHierarchyMask("titleMask", contentLeft.transform);
        }
        titleMask.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        titleMask.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        titleMask.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        titleMask.layoutGroupSettings.paddingMirror = true;
        titleMask.layoutGroupSettings.childForceExpandWidth = false;
        titleMask.layoutGroupSettings.childAlignmentMirror = true;
        titleMask.SetHorizontalLayoutGroup(titleMask.layoutGroupSettings);
        titleMask.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // 400 is only a start value; UpdateTitleMask overwrites the preferred width every frame
        // with the space left after the other left-side elements.
        titleMask.layoutElementSettings.preferredWidth = 400f;
        titleMask.layoutElementSettings.flexibleHeight = 1f;
        titleMask.SetLayoutElement(titleMask.layoutElementSettings);
        titleMask.contentSizeFitter = titleMask.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
        titleMask.contentSizeFitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.Unconstrained;
        // Horizontal PreferredSize lets the mask's width follow the preferred width that
        // UpdateTitleMask writes.
        titleMask.contentSizeFitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
        if(!titleShadow)
        {
            titleShadow = manager.CreateGUIHierarchyImage("titleShadow", titleMask.transform, "GUI Tool Bar Shadow");
        }
        // The shadow is anchored to the mask's right edge with a width of 48 and ignores layout;
        // its fade is set through the canvas group by UpdateTitleMask.
        titleShadow.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(48f, 0f));
        titleShadow.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        titleShadow.layoutElementSettings.ignoreLayout = true;
        titleShadow.SetLayoutElement(titleShadow.layoutElementSettings);
        // An existing CanvasGroup is reused and one is added only if none is present, so repeated
        // runs do not stack components.
        titleShadow.canvasGroup = titleShadow.gameObject.GetComponent<CanvasGroup>();
        if(titleShadow.canvasGroup == null)
        {
            titleShadow.canvasGroup = titleShadow.gameObject.AddComponent<CanvasGroup>();
        }
        if(titleWrapper == null)
        {
            titleWrapper = manager.CreateGUIHierarchyElement("titleWrapper", titleMask.transform);
        }
        titleWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        titleWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        titleWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        titleWrapper.layoutGroupSettings.childAlignmentMirror = true;
        titleWrapper.layoutGroupSettings.childForceExpandWidth = true;
        titleWrapper.SetHorizontalLayoutGroup(titleWrapper.layoutGroupSettings);
        titleWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // Taken out of the mask's layout so the title can be wider than the mask; the mask then
        // crops it, and the shadow marks the cropped edge.
        titleWrapper.layoutElementSettings.ignoreLayout = true;
        titleWrapper.SetLayoutElement(titleWrapper.layoutElementSettings);
        if(!title)
        {
            title = manager.CreateGUIHierarchyLabel("title", titleWrapper.transform, "Tool Bar Title Label");
        }
        // The label data comes from the shared text data manager, which lets GetTitleText and
        // language changes update the same object.
        title.label = k.guiTextDataManager.toolBar.title;
        if(closeButton && title)
        {
            // The order lists the close button, back, forward and then the title mask, which is
            // the left-to-right order of contentLeft.
            GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
            rectTransformOrder.elements = new GUIHierarchyElement[0];
            rectTransformOrder.elements = (rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{closeButton})).ToArray();
            rectTransformOrder.elements = (rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{bundleButtonBack})).ToArray();
            rectTransformOrder.elements = (rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{bundleButtonForward})).ToArray();
            rectTransformOrder.elements = (rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{titleMask})).ToArray();
            AddRectTransformOrder(rectTransformOrder);
        }
    }
    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }
    /// <summary>
    /// Stores the manager and then runs the parameterless overload, which passes it on to every
    /// button.
    /// </summary>
    public override void SetManager(GUIHierarchyManager _manager)
    {
        manager = _manager;
        SetManager();
    }
    public virtual bool GetHoverState()
    {
        return(hoverState);
    }
    public virtual void SetHoverState(bool _hoverState)
    {
        hoverState = _hoverState;
    }
    public override void SetManager()
    {
        base.SetManager();
        if(manager)
        {
            // Entries are not null-checked here, so every slot in buttons must be filled when a
            // manager is set.
            for(int q1 = 0; q1 < buttons.Length; q1++)
            {
                buttons[q1].SetManager(manager);
            }
        }
    }
    public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
    {
        layoutDefault = _layoutDefault;
    }
    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }
    public virtual void BeforeUpdateAutoLayout()
    {
    }
    /// <summary>
    /// BeforeUpdateAutoLayout runs first as an empty hook for subclasses. After the base layout
    /// pass, the vertical padding of both content groups is reset to the background's visual
    /// border, because the border can change with the sprite. Note that this also overwrites any
    /// Narrow-mode extra padding set by UpdateToolBarDisplayMode.
    /// </summary>
    public override void UpdateAutoLayout()
    {
        BeforeUpdateAutoLayout();
        base.UpdateAutoLayout();
        if(contentLeft != null)
        {
            contentLeft.layoutGroupSettings.padding = new RectOffset(0, 0, background.imageData.GetVisualBorder().top, background.imageData.GetVisualBorder().bottom);
            contentLeft.SetHorizontalLayoutGroup(contentLeft.layoutGroupSettings);
        }
        if(contentRight != null)
        {
            contentRight.layoutGroupSettings.padding = new RectOffset(0, 0, background.imageData.GetVisualBorder().top, background.imageData.GetVisualBorder().bottom);
            contentRight.SetHorizontalLayoutGroup(contentRight.layoutGroupSettings);
        }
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
    /// Rebuilds the icon list from scratch, one button for each entry in the tool-button data, in
    /// that data's order. It then sorts siblings by iconOrder and lets layoutDefault place the
    /// icons. Finally it records the buttons in a rect-transform order. Calling it again creates
    /// new buttons rather than reusing the earlier ones.
    /// </summary>
    public virtual void InitializeButtons()
    {
        buttons = new GUIHierarchyIcon[0];
        for(int q1 = 0; q1 < kToolButtons.buttons.Length; q1++)
        {
            AddButton(kToolButtons.buttons[q1]);
        }
        UpdateIconSiblingIndex();
        layoutDefault.UpdateIconPositions(buttons, this);
        GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
        rectTransformOrder.elements = new GUIHierarchyElement[0];
        for(int q1 = 0; q1 < buttons.Length; q1++)
        {
            rectTransformOrder.elements = (rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{buttons[q1]})).ToArray();
        }
        AddRectTransformOrder(rectTransformOrder);
    }
    /// <summary>
    /// Linear search by the button data's id; returns the first match, or null when none matches.
    /// Every entry is cast, so each must be a GUIHierarchyToolButton.
    /// </summary>
    public virtual GUIHierarchyToolButton GetButton(string id)
    {
        for(int q1 = 0; q1 < buttons.Length; q1++)
        {
            if((((GUIHierarchyToolButton)(buttons[q1])).toolButtonStruct.id == id))
            {
                return((GUIHierarchyToolButton)(buttons[q1]));
            }
        }
        return(null);
    }
    /// <summary>
    /// Each call copies the array with one more element, so adding n buttons costs about n squared
    /// copies; the lists here are short. If CreateButton returns null without a manager, a null
    /// slot is stored.
    /// </summary>
    public virtual void AddButton(ToolButtonStruct _toolButtonStruct)
    {
        buttons = (buttons.Concat(new GUIHierarchyIcon[]{CreateButton(_toolButtonStruct)})).ToArray();
    }
    public virtual GUIHierarchyToolButton CreateButton(ToolButtonStruct _toolButtonStruct)
    {
        // Names take the form "button_<index>(<id>)". The index is the current count, formatted by
        // manager.GetIndex with the argument 2.
        return(CreateButton(("button_" + manager.GetIndex(buttons.Length, 2) + "(" + _toolButtonStruct.id + ")"), toolIconsWrapper.transform, _toolButtonStruct));
    }
    /// <summary>
    /// Returns null when no manager is set. Otherwise it creates a UI element under parent and
    /// attaches a tool button carrying the data's id and order. The manager then dresses it with
    /// the tool-button sprites, whose icon sprite name ends in the id. Finally it adds an optional
    /// slider and the button's own layout.
    /// </summary>
    public virtual GUIHierarchyToolButton CreateButton(string name, Transform parent, ToolButtonStruct _toolButtonStruct)
    {
        if(manager)
        {
            GUIHierarchyToolButton guiHierarchyToolButton = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyToolButton>();
            guiHierarchyToolButton.toolButtonStruct = _toolButtonStruct;
            guiHierarchyToolButton.iconId = _toolButtonStruct.id;
            guiHierarchyToolButton.iconOrder = _toolButtonStruct.order;
            guiHierarchyToolButton = (GUIHierarchyToolButton)(manager.SetupGUIHierarchyButton(guiHierarchyToolButton, "GUI Tool Button", ("GUI Tool Button Icon " + guiHierarchyToolButton.toolButtonStruct.id)));
            guiHierarchyToolButton.SetManager(manager);
            // This writes the toolbar's own layoutGroupSettings field, which is used here as
            // scratch space for the icon padding (3 left, 4 right).
            layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            layoutGroupSettings.padding = new RectOffset(3, 4, 0, 0);
            layoutGroupSettings.paddingMirror = true;
            guiHierarchyToolButton.iconPadding.SetHorizontalLayoutGroup(layoutGroupSettings);
            GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
            rectTransformOrder.elements = new GUIHierarchyElement[0];
            rectTransformOrder.elements = (rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{guiHierarchyToolButton.icon})).ToArray();
            guiHierarchyToolButton.AddRectTransformOrder(rectTransformOrder);
            // Defaults to true. For slider-type buttons the "controls/volumeSlider" entry of the
            // init data, when present, decides whether a slider is built; when the key is absent a
            // slider is always added.
            bool addSliders = true;
            if(guiHierarchyToolButton.toolButtonStruct.type == ToolButtonType.Slider)
            {
                if(kJson.JsonContainsKey(kData.dbinit, "controls/volumeSlider"))
                {
                    addSliders = kJson.JsonToBool(kJson.JsonGetData(kData.dbinit, "controls/volumeSlider"));
                }
                if(addSliders)
                {
                    // The slider is 86 units wide and as tall as the thumb sprite, and the thumb
                    // width is passed as the last argument. In Narrow mode,
                    // UpdateToolBarDisplayMode may shrink its preferred width down to 30.
                    guiHierarchyToolButton.slider = manager.CreateGUIHierarchySlider(("toolButtonSlider" + guiHierarchyToolButton.toolButtonStruct.id), guiHierarchyToolButton.transform, new Vector2(86, manager.GetImageData("GUI Tool Bar Slider Thumb").GetHeight()), manager.GetImageData("GUI Tool Bar Slider Thumb").GetWidth());
                    // Only the button whose id is exactly "Volume" gets a right-to-left slider
                    // with updateSliderValues switched off.
                    if(guiHierarchyToolButton.toolButtonStruct.id == "Volume")
                    {
                        guiHierarchyToolButton.slider.useRTLDirection = true;
                        guiHierarchyToolButton.slider.updateSliderValues = false;
                    }
                }
            }
            GUIHierarchyElementLayoutGroupSettings guiHierarchyElementLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
// Both operands are bool, so & gives the same truth value as &&. Buttons that actually carry a
// slider get 6 units of right padding so the slider does not touch the next icon.
if(guiHierarchyToolButton.toolButtonStruct.type == ToolButtonType.Slider &        addSliders)
{
    guiHierarchyElementLayoutGroupSettings.padding = new RectOffset(0, 6, 0, 0);
    guiHierarchyElementLayoutGroupSettings.paddingMirror = true;
}
else             {
    guiHierarchyElementLayoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
}
guiHierarchyElementLayoutGroupSettings.childAlignment                       = TextAnchor.MiddleCenter;
            guiHierarchyToolButton.SetHorizontalLayoutGroup(guiHierarchyElementLayoutGroupSettings);
            guiHierarchyToolButton.SetLayoutDefault(layoutDefault);
            return(guiHierarchyToolButton);
        }
        return(null);
    }
    /// <summary>
    /// Unlike AddButton, this adds an existing icon, moves it under the icon wrapper and re-sorts
    /// at once. It does not add the icon to a rect-transform order.
    /// </summary>
    public virtual void AddIcon(GUIHierarchyIcon icon)
    {
        buttons = (buttons.Concat(new GUIHierarchyIcon[]{icon})).ToArray();
        icon.SetParent(toolIconsWrapper.rectTransform);
        UpdateIconSiblingIndex();
    }
    /// <summary>
    /// Every icon's sibling position is set from its iconOrder, so the on-screen order follows
    /// iconOrder and not the position in the array.
    /// </summary>
    public virtual void UpdateIconSiblingIndex()
    {
        for(int q1 = 0; q1 < buttons.Length; q1++)
        {
            buttons[q1].SetSiblingIndex(buttons[q1].iconOrder);
        }
    }
    /// <summary>
    /// Matches by iconId and not by reference, so every icon sharing that id is dropped. Only the
    /// array changes here: the icon's GameObject is neither destroyed nor moved.
    /// </summary>
    public virtual void RemoveIcon(GUIHierarchyIcon icon)
    {
        GUIHierarchyIcon[] remainingButtons = new GUIHierarchyIcon[0];
        for(int q1 = 0; q1 < buttons.Length; q1++)
        {
            if(buttons[q1].iconId != icon.iconId)
            {
                remainingButtons = (remainingButtons.Concat(new GUIHierarchyIcon[]{buttons[q1]})).ToArray();
            }
        }
        buttons = remainingButtons;
    }
    private float shadowLerpSpeed = 10f;
    /// <summary>
    /// Narrow is chosen only in portrait (screen width below height) when the bar is narrower than
    /// the icon row plus the title's preferred width; landscape is always Wide. Each setting is
    /// written only when it differs from the current one, so repeated calls do not re-apply
    /// layouts.
    /// </summary>
    public virtual void UpdateToolBarDisplayMode()
    {
        if(Screen.width < Screen.height)
        {
            if(rectTransform.rect.width < toolIconsWrapper.rectTransform.rect.width + title.labelLayoutElement.preferredWidth)
            {
                toolBarDisplayMode = GUIHierarchyToolBarDisplayMode.Narrow;
            }
            else             {
                toolBarDisplayMode = GUIHierarchyToolBarDisplayMode.Wide;
            }
        }
        else         {
            toolBarDisplayMode = GUIHierarchyToolBarDisplayMode.Wide;
        }
        if(layoutElementSettings != null)
        {
            switch(toolBarDisplayMode)
            {
                case GUIHierarchyToolBarDisplayMode.Wide:
                    if(layoutElementSettings.minHeight != 48f)
                    {
                        layoutElementSettings.minHeight = 48f;
                        SetLayoutElement(layoutElementSettings);
                    }
                    if(contentLeft.layoutGroupSettings.padding.bottom != background.imageData.GetVisualBorder().bottom)
                    {
                        contentLeft.layoutGroupSettings.padding.bottom = background.imageData.GetVisualBorder().bottom;
                        contentLeft.SetHorizontalLayoutGroup(contentLeft.layoutGroupSettings);
                    }
                    if(contentRight.layoutGroupSettings.padding.top != background.imageData.GetVisualBorder().top)
                    {
                        contentRight.layoutGroupSettings.padding.top = background.imageData.GetVisualBorder().top;
                        contentRight.SetHorizontalLayoutGroup(contentRight.layoutGroupSettings);
                    }
                    break;
                case GUIHierarchyToolBarDisplayMode.Narrow:
                    // In Narrow mode the bar is 20 taller than in Wide mode. The extra 28 under
                    // contentLeft and above contentRight pushes the title row up and the icon row
                    // down, so they stop sharing one line.
                    if(layoutElementSettings.minHeight != 68f)
                    {
                        layoutElementSettings.minHeight = 68f;
                        SetLayoutElement(layoutElementSettings);
                    }
                    if(contentLeft.layoutGroupSettings.padding.bottom != (background.imageData.GetVisualBorder().bottom + 28))
                    {
                        contentLeft.layoutGroupSettings.padding.bottom = (background.imageData.GetVisualBorder().bottom + 28);
                        contentLeft.SetHorizontalLayoutGroup(contentLeft.layoutGroupSettings);
                    }
                    if(contentRight.layoutGroupSettings.padding.top != (background.imageData.GetVisualBorder().top + 28))
                    {
                        contentRight.layoutGroupSettings.padding.top = (background.imageData.GetVisualBorder().top + 28);
                        contentRight.SetHorizontalLayoutGroup(contentRight.layoutGroupSettings);
                    }
                    // Adds up the widths of the active tool buttons, using the outermost part that
                    // exists: the visual border, then the padding, then the icon.
                    float fixButtonsWidth = 0f;
                    for(int q1 = 0; q1 < buttons.Length; q1++)
                    {
                        tempToolButton = buttons[q1] as GUIHierarchyToolButton;
                        if(tempToolButton != null && tempToolButton.gameObject.activeSelf)
                        {
                            if(tempToolButton.iconVisualBorder != null)
                            {
                                fixButtonsWidth = fixButtonsWidth + tempToolButton.iconVisualBorder.rectTransform.rect.width;
                            }
                            else if(tempToolButton.iconPadding != null)
                            {
                                fixButtonsWidth = fixButtonsWidth + tempToolButton.iconPadding.rectTransform.rect.width;
                            }
                            else if(tempToolButton.icon != null)
                            {
                                fixButtonsWidth = fixButtonsWidth + tempToolButton.icon.rectTransform.rect.width;
                            }
                        }
                    }
                    // Space left for a slider: bar width minus the button widths minus the
                    // wrapper's right padding. The value is clamped to at least 30 and at most the
                    // slider's own width. Example: 360 − 250 − 10 = 100, clamped to a slider width
                    // of 86, gives 86. With a 280-wide bar the 20 left is raised to 30.
                    float requiredSliderWidth = (rectTransform.rect.width - fixButtonsWidth) - toolIconsWrapper.layoutGroupSettings.padding.right;
                    float usedSliderWidth = 30f;
                    for(int q1 = 0; q1 < buttons.Length; q1++)
                    {
                        tempToolButton = buttons[q1] as GUIHierarchyToolButton;
                        if(tempToolButton != null &&         tempToolButton.slider != null)
                        {
                            usedSliderWidth = Mathf.Max(requiredSliderWidth, 30f);
                            usedSliderWidth = Mathf.Min(usedSliderWidth, tempToolButton.slider.size.x);
                            if(tempToolButton.slider != null && tempToolButton.slider.layoutElementSettings.preferredWidth != usedSliderWidth)
                            {
                                tempToolButton.slider.layoutElementSettings.preferredWidth = usedSliderWidth;
                                tempToolButton.slider.SetLayoutElement(tempToolButton.slider.layoutElementSettings);
                            }
                            // Only the first button that has a slider is resized; the break skips
                            // any later ones.
                            break;
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Gives the title mask whatever width the bar has left after the close button and any visible
    /// bundle buttons. In Wide mode the icon row is subtracted too; in Narrow mode it sits on its
    /// own row. The result is kept even by lowering odd values by one (for example 301 becomes 300)
    /// and is never negative.
    /// </summary>
    public virtual void UpdateTitleMask()
    {
        if(titleMask && toolIconsWrapper && closeButton)
        {
            float leftContentWidth;
        float rightShadowScale;
            leftContentWidth = rectTransform.rect.width;
            leftContentWidth = leftContentWidth - closeButton.rectTransform.rect.width;
            if(toolBarDisplayMode == GUIHierarchyToolBarDisplayMode.Wide)
            {
                leftContentWidth = leftContentWidth - toolIconsWrapper.rectTransform.rect.width;
            }
            if(bundleButtonBack != null && bundleButtonBack.gameObject.activeSelf)
            {
                leftContentWidth = leftContentWidth - bundleButtonBack.rectTransform.rect.width;
            }
            if(bundleButtonForward != null && bundleButtonForward.gameObject.activeSelf)
            {
                leftContentWidth = leftContentWidth - bundleButtonForward.rectTransform.rect.width;
            }
            if((leftContentWidth % 2f) != 0f)
            {
                leftContentWidth--;
            }
            if(titleMask.layoutElement.preferredWidth != leftContentWidth)
            {
                titleMask.layoutElement.preferredWidth = Mathf.Max(0f, leftContentWidth);
            }
            if(titleShadow)
            {
                // The shadow's target visibility is how far the title overflows the mask, measured
                // in shadow widths and clamped to 0..1. Example: title 476, mask 452, shadow 48
                // gives 0.5. Lerping by deltaTime × 10 (about a sixth of the gap per frame at 60
                // fps) fades it instead of jumping.
                rightShadowScale = ((title.labelLayoutElement.preferredWidth - titleMask.rectTransform.rect.width) + 0f) / titleShadow.rectTransform.rect.width;
                titleShadow.SetVisibility(Mathf.Lerp(titleShadow.visibility, Mathf.Clamp(rightShadowScale, 0f, 1f), (Time.deltaTime * shadowLerpSpeed)));
            }
        }
    }
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        SetHoverState(true);
        if(manager != null)
        {
            manager.RegisterPointerEnter(this, eventData);
        }
    }
    public virtual void OnPointerExit(PointerEventData eventData)
    {
        SetHoverState(false);
        if(manager != null)
        {
            manager.RegisterPointerExit(this, eventData);
        }
    }
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if(manager != null)
        {
            manager.RegisterPointerClick(this, eventData);
        }
    }
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // Unlike the other pointer handlers, this one does not check manager for null.
        manager.RegisterPointerDown(this, eventData);
    }
    /// <summary>
    /// The first parameter is the pointer event and the second is the clicked button. The close
    /// button only sets quitRequest, and Update starts the quit request on the next frame. The
    /// bundle buttons send load-previous and load-next messages to the render player right away.
    /// </summary>
    public virtual void OnButtonClick(object[] _params)
    {
        PointerEventData eventData = (PointerEventData)(_params[0]);
        GUIHierarchyButton button = (GUIHierarchyButton)(_params[1]);
        if(button == closeButton)
        {
            quitRequest = true;
        }
        if(button == bundleButtonBack)
        {
            k.service.SendMessageToRenderPlayer("LoadPreviousBundle");
        }
        if(button == bundleButtonForward)
        {
            k.service.SendMessageToRenderPlayer("LoadNextBundle");
        }
    }
    /// <summary>
    /// Gives the same value as GetHoverState: whether the pointer is currently over the bar.
    /// </summary>
    public virtual bool IsMouseOver()
    {
        return(hoverState);
    }
    public virtual void OnReady()
    {
    }
    /// <summary>
    /// The old and new language names are read but only the title is refreshed, through
    /// GetTitleText, whatever the languages are.
    /// </summary>
    public virtual void OnLanguageChanged(object[] _params)
    {
        string oldLanguage = (string)(_params[0]);
        string newLanguage = (string)(_params[1]);
        GetTitleText();
    }
}
