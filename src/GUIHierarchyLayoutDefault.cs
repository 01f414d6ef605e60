/*
 * Builds the default screen layout for the GUI hierarchy and keeps it in step with the global
 * state flags every frame. During initialization, InitializeHierarchy creates the virtual screen,
 * the control and tool bars, the side bars, the pages, the popup menu and the draw tool, plus
 * wrapper elements for labels, hints and overlays; when separateCanvases is set it moves groups of
 * them onto generated canvases. Each Update runs a fixed chain of steps driven by kGlobals: page
 * id, full screen, text and window visibility, and camera fades. LateUpdate recomputes the virtual
 * screen rectangle from the bar heights and any visible side page, then copies it onto every
 * generated canvas. Methods that take an object[] unpack their arguments and either forward them
 * to typed methods or set flags that the next Update reads.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;

[System.Serializable]
public class GUIHierarchyLayoutDefault : GUIHierarchyElement
{
    /// <summary>
    /// Holds debug and test toggles. Within this class only pingNewWindow is read, and it is passed
    /// to every window wrapper created in CreateGUIHierarchyWindow.
    /// </summary>
    public GUIHierarchyLayoutDefaultEditorStruct editor = new GUIHierarchyLayoutDefaultEditorStruct();
    /// <summary>
    /// Filled by UpdateLayoutAppearanceSettings. InitializeHierarchy reads it to decide whether the
    /// side bars and the popup menu are built at all.
    /// </summary>
    public GUIHierarchyLayoutDefaultAppearanceSettings appearanceSettings = new GUIHierarchyLayoutDefaultAppearanceSettings();
        
    /// <summary>
    /// One-shot request: the next Update starts the screenshot coroutine on k.imageDrop and clears
    /// the flag, so the screenshot is taken once per set.
    /// </summary>
    public bool doScreenShot;
    /// <summary>
    /// When true, InitializeHierarchy moves element groups onto their own generated canvases. When
    /// false, windowCanvas, sideBarCanvas and the other canvas data fields stay null, and the code
    /// that checks them falls back to virtualScreenBase.
    /// </summary>
    public bool separateCanvases = true;
    /// <summary>
    /// When assigned, UpdateVirtualScreenBase copies this transform's offsets, size and position
    /// instead of deriving the area from the tool bar and control bar heights.
    /// </summary>
    public RectTransform virtualScreenBaseReference;
    public GUIHierarchyElement virtualScreenBase;
    public GUIHierarchyVirtualScreen virtualScreen;
    public GUIHierarchyWaterMarkWrapper waterMarkWrapper;
    public GUIHierarchyControlIcon waterMarkLogo;
    public GUIHierarchyElement controlAndToolBarWrapper;
    public GUIHierarchyControlBar controlBar;
    public GUIHierarchyToolBar toolBar;
    public GUIHierarchyElement pagesWrapper;
    public GUIHierarchySettingsPage settingsPage;
    public GUIHierarchyRelatedPage relatedPage;
    public GUIHierarchyInfoPage infoPage;
    public GUIHierarchyHelpPage helpPage;
    public GUIHierarchyMenu3DSearchPage menu3DSearchPage;
    /// <summary>
    /// Every page built by the Create*Page methods is appended here. UpdateVirtualScreen reads it
    /// to find how much width a visible side page takes, and UpdateCurrentPage reads it to sync the
    /// tool buttons.
    /// </summary>
    public GUIHierarchyPage[] pages = new GUIHierarchyPage[0];
    public kCustomWindow [] customWindows = new kCustomWindow[0];
    public GUIHierarchyWindowEventPopupMenu guiHierarchyEventPopupMenu;
    public GUIHierarchyWindowDataFilterPopupMenu guiHierarchyDataFilterPopupMenu;
    /// <summary>
    /// Replaced in Start by a scene search, then appended to by AddGUIHierarchyWindow whenever a
    /// custom window gets a wrapper.
    /// </summary>
    public GUIHierarchyWindow[] guiHierarchyWindows = new GUIHierarchyWindow[0];
    public GUIHierarchyPopupMenu popupMenu;
    public GUIHierarchyWindowDrawTool drawTool;
    public GUIHierarchyJoystickManager joystickManager;
    public GUIHierarchyThumbnailManager thumbnailManager;
    public kText2D [] text2Ds = new kText2D[0];
    public GUIHierarchyText2D [] guiHierarchyText2Ds = new GUIHierarchyText2D[0];
    public GUIHierarchyElement popupMenuWrapper;
    public Canvas text2DCanvas;
    public GUIHierarchyWorldSpaceCanvasHandler overlayCanvasWorldSpaceCanvasHandler;
    public GUIHierarchyWorldSpaceCanvasHandler text2DCanvasWorldSpaceCanvasHandler;
    public GUIHierarchyElement text2DWrapper;
    public GUIHierarchyElement text2DWorldSpaceWrapper;
    public GUIHierarchyElement inactiveText2DWrapper;
    public CanvasGroup inactiveText2DWrapperCanvasGroup;
    public GUIHierarchyElement hintWrapper;
    public GUIHierarchyElement drawToolImageWrapper;
    public GUIHierarchyElement overlayUIWrapper;
    public CanvasGroup drawToolImageCanvasGroup;
    public GUIHierarchyImage drawToolImage;
    public RenderTexture drawToolRenderTexture;
    public CanvasGroup text2DWrapperCanvasGroup;
    public CanvasGroup hintWrapperCanvasGroup;
    public GUIHierarchyElement text2DMirrorWrapper;
    public CanvasGroup text2DMirrorWrapperCanvasGroup;
    public CanvasGroup windowWrapperCanvasGroup;
    public CanvasGroup sideBarCanvasGroup;
    public GUIHierarchyElement customUIWrapper;
    public GUIHierarchySideBar sideBarLeft;
    public GUIHierarchySideBar sideBarRight;
    /// <summary>
    /// The requested full screen state. Update compares it with lastFullScreen, so writing it from
    /// outside (the inspector, OnFullScreen or SetFullScreen) is picked up next frame as a user
    /// preference when not in VR headset mode.
    /// </summary>
    public bool fullScreen = true;
    /// <summary>
    /// Derived from kGlobals.pageId in UpdatePageType. A change against lastPageType hides the old
    /// page and shows the new one.
    /// </summary>
    public PageType pageType;
    /// <summary>
    /// Windows created before the virtual screen or the window canvas existed. Each Update retries
    /// them until the window canvas exists, then the list is emptied. A window missing several
    /// references is listed once per missing reference.
    /// </summary>
    protected GUIHierarchyWindow [] missingReferenceGUIHierarchyWindows = new GUIHierarchyWindow [0];
    public GUIHierarchyHint guiHierarchyHint;
    /// <summary>
    /// At zero or below, SetWindowAlpha jumps straight to the target. Above zero, UpdateWindowAlpha
    /// moves the interpolation factor on by this amount per second.
    /// </summary>
    public float windowAlphaChangeSpeed;
    public CameraFadeImageManager cameraFadeImageManager;
    public GUIHierarchyLayoutDefaultIconPositionSettings[] iconPositionSettings = new GUIHierarchyLayoutDefaultIconPositionSettings[0];
    /// <summary>
    /// Target alpha for the window canvas group. currentWindowAlpha moves from originalWindowAlpha
    /// toward it as windowAlphaInterpolation rises from 0 to 1.
    /// </summary>
    protected float desiredWindowAlpha = 1.0f;
    protected float currentWindowAlpha = 1.0f;
    /// <summary>
    /// The last kGlobals.fullScreen value that UpdateFullscreen acted on. A mismatch means the
    /// global was changed elsewhere and the bars must be shown or hidden.
    /// </summary>
    protected bool globalsFullscreen = true;
    protected float windowAlphaInterpolation;
    protected float originalWindowAlpha;
    protected GUIHierarchyPage currentPage;
    protected bool lastFullScreen;
    protected PageType lastPageType;
    protected string lastPageId;
    /// <summary>
    /// Horizontal space, in canvas units, taken by a visible page that is docked away from the
    /// reading-start edge. The virtual screen is narrowed by this amount.
    /// </summary>
    protected float pageOffsetSize;
    protected GUIHierarchyElementDebugRectData[] debugRects = new GUIHierarchyElementDebugRectData[0];
    /// <summary>
    /// Guards InitializeLayout so it runs once, on the first Update after the service reports it is
    /// initialized.
    /// </summary>
    protected bool layoutInitialized;
    protected InputInterface inputInterface;
    /// <summary>
    /// The virtual screen edges in screen pixels, measured from the left edge and from the top
    /// edge, handed to k.screen each LateUpdate.
    /// </summary>
    protected RectOffset virtualScreenRectOffset;
    /// <summary>
    /// Canvas data for the generated canvases. These are assigned only in the separateCanvases
    /// branch of InitializeHierarchy, so every reader must allow for null.
    /// </summary>
    protected GUIHierarchyCanvasData pageCanvas;
    protected GUIHierarchyCanvasData text2DCanvasData;
    protected GUIHierarchyCanvasData overlayCanvasData;
    protected GUIHierarchyCanvasData worldSpaceCanvasData;
    protected GUIHierarchyCanvasData sideBarCanvas;
    protected GUIHierarchyCanvasData customUICanvas;
    protected GUIHierarchyCanvasData toolBarControlBarCanvas;
    protected GUIHierarchyCanvasData windowCanvas;

    protected GUIHierarchyToolButton tempToolButton;
    protected GUIHierarchyControlIcon tempControlIcon;
    protected Vector3 text2DScreenPosition;
    protected GUIHierarchyText2D text2DAtThisDepth;
    protected bool orderChange;
    protected bool text2DAdded;
    /// <summary>
    /// Labels currently shown, in the order UpdateText2DActivation built them. Indexes into this
    /// array are what the depth order and intersection arrays store.
    /// </summary>
    protected GUIHierarchyText2D [] activeText2Ds = new GUIHierarchyText2D[0];
    protected GUIHierarchyText2D [] tempActiveText2Ds = new GUIHierarchyText2D[0];
    protected GUIHierarchyText2D [] inactiveText2Ds = new GUIHierarchyText2D[0];
    protected GUIHierarchyText2D [] tempInactiveText2Ds = new GUIHierarchyText2D[0];
    protected GUIHierarchyText2D [] allText2Ds = new GUIHierarchyText2D[0];
    /// <summary>
    /// Pending activation and deactivation requests from RegisterText2DActive. They are applied and
    /// cleared in the next UpdateText2DActivation.
    /// </summary>
    protected GUIHierarchyText2D[] text2DToActivate = new GUIHierarchyText2D[0];
    protected GUIHierarchyText2D[] text2DToDeactivate = new GUIHierarchyText2D[0];
	/// <summary>
	/// Found once in InitializeLayout. Fade screens created later are not seen by
	/// UpdateFadeScreens.
	/// </summary>
	protected FadeScreen [] fadeScreens = new FadeScreen[0];
    /// <summary>
    /// Derived each frame in UpdateFadeScreens from camera fade screens and transitions, then
    /// subtracted from the label alpha in UpdateText2DWrapperCanvasGroups.
    /// </summary>
    protected float currentFadeScreenAlpha;
	protected kLine [] lines = new kLine[0];
    protected GUIHierarchyVirtualScreenLink [] allGUIHierarchyVirtualScreenLinks = new GUIHierarchyVirtualScreenLink[0];
    /// <summary>
    /// The alpha last pushed to all lines. It starts at 0, so an UpdateLinesAlpha(0) call before
    /// any other value changes nothing.
    /// </summary>
    protected float linesAlpha;
    /// <summary>
    /// A snapshot taken in Awake and not refreshed by this class. GetWorldCanvasGroups filters it
    /// down to world-space canvases.
    /// </summary>
    protected Canvas [] allCanvases = new Canvas[0];
    /// <summary>
    /// CanvasGroups on world-space canvases. If any of them is both raycast-blocking and
    /// interactable, UpdateWorldCanvases hides the virtual screen.
    /// </summary>
    protected CanvasGroup [] worldCanvasGroups = new CanvasGroup[0];
    /// <summary>
    /// A snapshot taken in Awake. GetCurrentAnimationPlayer returns the first enabled entry.
    /// </summary>
    private kAnimationPlayer [] allAnimationPlayers = new kAnimationPlayer[0];
    protected TransitionStruct currentCameraTransition;

    protected GUIHierarchyElementDebugLineData[] newDebugLines;

    /// <summary>
    /// Combines the user choice with the drawing, screenshot, stereo view and animation player
    /// states. UpdateFullscreenSettings turns it into the final fullScreen value.
    /// </summary>
    public GUIHierarchyLayoutDefaultFullScreenSettings fullScreenSettings = new GUIHierarchyLayoutDefaultFullScreenSettings();

    /// <summary>
    /// True while kGlobals.vr or kGlobals.split is set. It is refreshed in
    /// UpdateText2DWrapperCanvasGroups, so other readers see that method's latest result.
    /// </summary>
    bool vrMode;

    /// <summary>
    /// Base multiplier for the label canvas group before the fade screen is subtracted and the
    /// global text fade is applied.
    /// </summary>
    private float text2DAlpha = 1.0f;
    private kAnimationPlayer currentAnimationPlayer;
    
    /// <summary>
    /// One-shot show requests. UpdateShowItem shows each flagged item and clears its flag in the
    /// same frame.
    /// </summary>
    public GUIHierarchyLayoutDefaultShowItemData showItem = new GUIHierarchyLayoutDefaultShowItemData();

    bool gotActiveWorldCanvas;
    CanvasGroup tempCanvasGroup;
    /// <summary>
    /// Counts Update frames, not seconds. When it reaches zero, SetFullScreen is called with
    /// delayedSetFullScreenValue.
    /// </summary>
    int delayedSetFullScreenCountdown;
    bool delayedSetFullScreenValue;

    public bool showWaterMarkLogo = true;

    GUIHierarchyWorldSpaceCanvasHandler worldSpaceCanvasHandler;
    /// <summary>
    /// Layer given to every canvas GameObject that CreateCanvasData generates.
    /// </summary>
    private int constructionLayer = 5;
    private Vector2 tempVec2;

    /// <summary>
    /// A pending SetFullScreenUI request. setFullScreenTime counts down in seconds using
    /// fixedDeltaTime, and only the latest request is kept.
    /// </summary>
    private bool setFullScreen;
    private float setFullScreenTime;

    /// <summary>
    /// One-shot request: the next Update moves this label onto the world-space wrapper and clears
    /// the field.
    /// </summary>
    public GUIHierarchyText2D transferToWorldSpace;

    /// <summary>
    /// The last frame delta seen while timeScale was exactly 1. Countdowns that use it keep running
    /// at the normal rate even when time is scaled or paused.
    /// </summary>
    public float fixedDeltaTime;

    /// <summary>
    /// The element most recently passed to SetMouseOver, kept for inspection.
    /// </summary>
    public GUIHierarchyElement DEBUGhierarchyElement;

    public override void Awake()
    {
        base.Awake();
        
        // Aligns fullScreen with lastFullScreen (false by default), so the first Update finds no
        // difference and does not record the serialized value as a user preference.
        fullScreen = lastFullScreen;

        virtualScreenRectOffset = new RectOffset(0, 0, 0, 0);

        // Starts from the current global, so UpdateFullscreen reacts only to later changes.
        globalsFullscreen = kGlobals.fullScreen;

        // Both searches run once here. Objects created after Awake are not included unless these
        // arrays are rebuilt.
        allAnimationPlayers = FindObjectsOfType<kAnimationPlayer>();
        allCanvases = FindObjectsOfType<Canvas>();
        GetWorldCanvasGroups();
    }

    /// <summary>
    /// Rebuilds worldCanvasGroups from allCanvases, keeping the CanvasGroup of each world-space
    /// canvas. Canvases in other render modes, and world-space canvases without a CanvasGroup, are
    /// skipped.
    /// </summary>
    public virtual void GetWorldCanvasGroups()
    {
        int i = 0;

        worldCanvasGroups = new CanvasGroup[0];

        for(i = 0; i < allCanvases.Length; i++)
        {
            if(allCanvases[i].renderMode == RenderMode.WorldSpace)
            {
                tempCanvasGroup = allCanvases[i].gameObject.GetComponent<CanvasGroup>();
                
                if(tempCanvasGroup != null)
                {
                    // Appends by building a new array, so with n matches the list is copied n
                    // times. That is acceptable because this runs only at startup.
                    worldCanvasGroups = worldCanvasGroups.Concat(new CanvasGroup[]{ tempCanvasGroup }).ToArray();
                }
            }
        }
    }

    public override void Start()
    {
        base.Start();

        // Replaces guiHierarchyWindows with every active GUIHierarchyWindow found in the scene at
        // this point.
        GetGUIHierarchyWindows();

        if(text2DCanvas)
        {    
            // Registers the scene's label canvas with the manager under the id "text2D", so the
            // manager can treat it like its own canvases.
            manager.AddCanvasData(text2DCanvas, "text2D");
        }
        
        // Adds this GameObject to the event receivers; the object[]-taking handlers in this class
        // are the entry points for those events.
        k.events.AddToReceivers(gameObject);
    }

    /// <summary>
    /// Runs after every Update, so the virtual screen rectangle reflects bar and page sizes set
    /// during this frame.
    /// </summary>
    public virtual void LateUpdate()
    {
        UpdateVirtualScreen();
    }

	/// <summary>
	/// Each frame sets the virtual screen's visibility to 0 when any world canvas group blocks
	/// raycasts and is interactable, and to 1 otherwise. This overrides the 0 that
	/// CreateVirtualScreen gives it.
	/// </summary>
	public virtual void UpdateWorldCanvases()
    {
        int i = 0;
        if(virtualScreen != null)
        {
            gotActiveWorldCanvas = false;
            for(i = 0; i < worldCanvasGroups.Length; i++)
            {
                if(worldCanvasGroups[i].blocksRaycasts && worldCanvasGroups[i].interactable)
                {
                    gotActiveWorldCanvas = true;
                    virtualScreen.visibility = 0.0f;
                    break;
                }
            }
            if(!gotActiveWorldCanvas)
            {
                virtualScreen.visibility = 1.0f;
            }
        }
    }

    public override void Update()
    {
        base.Update();

        
        // Frames with scaled or zero time are skipped, so fixedDeltaTime keeps the last
        // normal-speed delta. A 60 fps frame at timeScale 1 records about 0.0167.
        if(Time.timeScale == 1.0f && Time.deltaTime > 0)
        {
            fixedDeltaTime = Time.deltaTime;
        }

        if(transferToWorldSpace)
        {
            TransferToWorldSpace(transferToWorldSpace);
            transferToWorldSpace = null;
        }

        // A changed fullScreen outside VR headset mode is treated as an explicit user choice. It
        // becomes the preferred setting, and the bars are shown or hidden at once.
        if(!kGlobals.vrHeadsetMode)
        {
            if(fullScreen != lastFullScreen)
            {
                fullScreenSettings.preferUserSettings = true;
                fullScreenSettings.userSettings = fullScreen;
                SetFullScreen(fullScreen);
                lastFullScreen = fullScreen;
            }
        }

        // Order matters: activation must rebuild activeText2Ds and resize the depth arrays before
        // intersection and depth sorting read them.
        UpdatePageType();
        UpdateShowItem();
        UpdateInitialization();
        UpdateText2DActivation();
        UpdateText2DIntersection();
        UpdateText2DDepth();
        // This uses currentFadeScreenAlpha as left by the previous frame's UpdateFadeScreens,
        // which runs later in this chain.
        UpdateText2DWrapperCanvasGroups();
        UpdateWindowWrapperCanvasGroup();
        UpdateCustomWindows();
        UpdateCurrentPage();
        UpdateFadeScreens();
        UpdateWindowAlpha();
        UpdateDebugArrow();
        if(!kGlobals.vrHeadsetMode)
        {
            // Settings are resolved before UpdateFullscreen, so a full screen change triggered
            // here and applied through SetFullScreenUI is the one the bars then follow.
            UpdateFullscreenSettings();
            UpdateFullscreen();
        }
        
        UpdateWorldCanvases();
        
        // Retries wiring windows that were created before the window canvas or the virtual screen
        // existed.
        if(missingReferenceGUIHierarchyWindows.Length > 0)
        {
            UpdateMissingReferenceGUIHierarchyWindows();
        }
        // A disabled control bar gets no updates of its own, so its watermark logo is updated from
        // here instead.
        if(controlBar != null && !controlBar.enabled)
        {
            controlBar.UpdateWaterMarkLogo();
        }
        if(doScreenShot)
        {
            StartCoroutine(k.imageDrop.DoScreenShot());
            doScreenShot = false;
        }

        // Frame countdown from SetFullScreen(bool, float). A countdown of 4 drops to 3, 2, 1 and
        // then 0, firing on the fourth Update after it was set.
        if(delayedSetFullScreenCountdown > 0)
        {
            delayedSetFullScreenCountdown--;
            if(delayedSetFullScreenCountdown <= 0)
            {
                SetFullScreen(delayedSetFullScreenValue);
            }
        }

        // Seconds countdown from SetFullScreenUI. A 1.0 s delay at 60 fps fires after about 60
        // frames, whether or not time is paused.
        if(setFullScreenTime > 0.0f)
        {
            setFullScreenTime -= fixedDeltaTime;
            if(setFullScreenTime <= 0.0f)
            {
                SetFullScreenUI(setFullScreen, 0.0f);
            }
        }
    }

    /// <summary>
    /// Decides fullScreen from several sources. A user preference wins unless drawing or screenshot
    /// mode is active. Otherwise any one of drawing, stereo view, an animation player setting or
    /// screenshot mode turns full screen on. A change is applied through SetFullScreenUI with a
    /// one-second delay.
    /// </summary>
    public virtual void UpdateFullscreenSettings() {
        fullScreenSettings.screenshotSettings = kGlobals.screenshot;
        fullScreenSettings.drawToolSettings = kGlobals.drawing;
        if (fullScreenSettings.stereoViewSettings != kGlobals.split) {
            fullScreenSettings.stereoViewSettings = kGlobals.split;
            // Turning stereo view on drops any user preference, so the stereo setting forces full
            // screen. Turning it off leaves the preference as it is.
            if (fullScreenSettings.stereoViewSettings) {
                fullScreenSettings.preferUserSettings = false;
            }
        }
        fullScreenSettings.animationPlayerSettings = GetCurrentAnimationPlayerFullScreenSettings();
        // When the user's setting changed and is now "not full screen", the preference is dropped
        // and the automatic sources decide again, unless preferUserSettingsAlways pins it.
        if (!fullScreenSettings.preferUserSettingsAlways && fullScreenSettings.UserSettingsChanged() && !fullScreenSettings.userSettings) {
            fullScreenSettings.preferUserSettings = false;
        }
        // For example, after a watermark logo click sets userSettings false, fullScreen stays
        // false until drawing or screenshot mode starts. Then the else branch turns it on.
        if (fullScreenSettings.preferUserSettings && !fullScreenSettings.drawToolSettings && !fullScreenSettings.screenshotSettings) {
            fullScreen = fullScreenSettings.userSettings;
        }
        else {
            fullScreen = fullScreenSettings.drawToolSettings
            || fullScreenSettings.stereoViewSettings
            || fullScreenSettings.animationPlayerSettings
            || fullScreenSettings.screenshotSettings;
        }

        // forceFullScreenChange, set by logo clicks, reapplies the state even when the value did
        // not change. lastFullScreen is updated here so Update's own change check does not treat
        // this as a user choice.
        if (fullScreen != lastFullScreen || forceFullScreenChange) {
            lastFullScreen = fullScreen;
            SetFullScreenUI(fullScreen, 1.0f);
        }
        forceFullScreenChange = false;
    }

    /// <summary>
    /// With a positive delay the request is stored, and Update fires it when setFullScreenTime runs
    /// out; a newer request replaces an older pending one. With no delay, the logo state, the
    /// control service and the full screen event are all notified at once.
    /// </summary>
    void SetFullScreenUI(bool _setFullScreen, float setFullScreenDelay) {
        if(setFullScreenDelay > 0.0f)
        {
            setFullScreen = _setFullScreen;
            setFullScreenTime = setFullScreenDelay;
        }
        else
        {
            k.events.DoLogoClick(_setFullScreen);
            kService.control.SetFullScreen(_setFullScreen);
            kService.events.DoFullScreen(_setFullScreen);
        }
    }

    /// <summary>
    /// Returns the first enabled player from the snapshot taken in Awake, or null when none is
    /// enabled.
    /// </summary>
    public virtual kAnimationPlayer GetCurrentAnimationPlayer() {
        int i = 0;
        for(i = 0; i < allAnimationPlayers.Length; i++)
        {
            if(allAnimationPlayers[i].enabled)
            {
                return allAnimationPlayers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Reports the active animation player's full screen wish, or false when there is none. When a
    /// player appears where there was none, the user preference is dropped so the animation can
    /// take over.
    /// </summary>
    public virtual bool GetCurrentAnimationPlayerFullScreenSettings() {

        if(currentAnimationPlayer == null && GetCurrentAnimationPlayer() != null)
        {
            fullScreenSettings.preferUserSettings = false;
        }
        
        currentAnimationPlayer = GetCurrentAnimationPlayer();

        return currentAnimationPlayer != null ? currentAnimationPlayer.GetCurrentFullscreenSettings() : false;
    }

    public virtual void UpdateFullscreen()
    {
        // Waits while a delayed SetFullScreenUI is pending, so the bars do not flicker ahead of
        // the scheduled change. globalsFullscreen is updated only once the change is handled.
        if(kGlobals.fullScreen != globalsFullscreen && setFullScreenTime <= 0)
        {
            // With either bar missing, only the snapshot is updated and nothing is shown or
            // hidden.
            if(toolBar != null && controlBar != null)
            {
                if(kGlobals.fullScreen)
                {
                    toolBar.Hide();
                    controlBar.Hide();
                }
                else
                {
                    toolBar.Show();
                    controlBar.Show();
                }
            }
            globalsFullscreen = kGlobals.fullScreen;
        }
    }

    public virtual void UpdateInitialization()
    {
        // Runs once, on the first frame after the service reports it is initialized. The skin
        // index is applied after InitializeLayout.
        if(k.service != null && k.service.IsInitialized() && !layoutInitialized)
        {
            InitializeLayout();
            manager.SetSkinIndex(kSkinManager.skinId);
            layoutInitialized = true;
        }
    }

    /// <summary>
    /// Wires up runtime services after the service is ready: an optional delayed leave-full-screen,
    /// right-to-left direction, side bars, and a shared InputInterface. It also finds the fade
    /// screens and lines that later per-frame steps read.
    /// </summary>
    public virtual void InitializeLayout() {
        if (fullScreenSettings.disableOnInitialization) {
            // Schedules leaving full screen four Update frames later, through the frame countdown
            // rather than immediately.
            SetFullScreen(false, 4);
        }
        if (manager.isRTL != kService.data.IsRightToLeft()) {
            manager.isRTL = kService.data.IsRightToLeft();
        }
        if (sideBarLeft != null) {
            sideBarLeft.Show();
        }
        if (sideBarRight != null) {
            sideBarRight.Show();
        }
        // Reuses an InputInterface already on this GameObject or adds one. The same instance is
        // given to k.input and k.textHint, and SetMouseOver reports into it.
        inputInterface = gameObject.GetComponent<InputInterface>();
        if (!inputInterface) {
            inputInterface = gameObject.AddComponent<InputInterface>();
        }
        k.input.SetInputInterface(inputInterface);
        k.textHint.SetInputInterface(inputInterface);

        // Captured once here. Fade screens and lines created later are not seen by
        // UpdateFadeScreens or UpdateLinesAlpha.
        fadeScreens = FindObjectsOfType<FadeScreen>();
        lines = FindObjectsOfType<kLine>();
    }

    /// <summary>
    /// Applies the one-shot showItem requests. Each flag shows its item and is cleared in the same
    /// frame, so setting a flag shows the item once.
    /// </summary>
    public virtual void UpdateShowItem()
    {
        if(showItem.controlBar)
        {
            controlBar.Show();
            showItem.controlBar = false;
        }
        if(showItem.toolBar)
        {
            toolBar.Show();
            showItem.toolBar = false;
        }
        if(showItem.settingsPage)
        {
            settingsPage.Show();
            showItem.settingsPage = false;
        }
        if(showItem.relatedPage)
        {
            relatedPage.Show();
            showItem.relatedPage = false;
        }
        if(showItem.infoPage)
        {
            infoPage.Show();
            showItem.infoPage = false;
        }
        if(showItem.helpPage)
        {
            helpPage.Show();
            showItem.helpPage = false;
        }
        if(showItem.popupMenu)
        {
            popupMenu.Show();
            showItem.popupMenu = false;
        }
        if(showItem.sideBarLeft)
        {
            sideBarLeft.Show();
            showItem.sideBarLeft = false;
        }
        if(showItem.sideBarRight)
        {
            sideBarRight.Show();
            showItem.sideBarRight = false;
        }
    }

    public virtual void SetText2DAlpha(float _text2DAlpha)
    {
        text2DAlpha = _text2DAlpha;
    }

    /// <summary>
    /// Event form: _params[0] must be a boxed bool.
    /// </summary>
    public virtual void SetFullScreen(object [] _params)
    {
        bool _fullScreen = (bool)_params[0];
        SetFullScreen(_fullScreen);
    }

    /// <summary>
    /// countdown is a number of Update frames and is cast to int. A positive value defers the call
    /// to Update's frame countdown; zero or below applies it at once.
    /// </summary>
    public virtual void SetFullScreen(bool _fullScreen, float countdown) {
        if (countdown > 0) {
            delayedSetFullScreenCountdown = (int)countdown;
            delayedSetFullScreenValue = _fullScreen;
        }
        else {
            SetFullScreen(_fullScreen);
        }
    }

    /// <summary>
    /// Shows or hides both bars directly. lastFullScreen is not updated here, so outside VR headset
    /// mode the next Update sees the difference and records this value as the user preference.
    /// </summary>
    public virtual void SetFullScreen(bool _fullScreen)
    {
        fullScreen = _fullScreen;
        if(toolBar)
        {
            if(fullScreen)
            {
                toolBar.Hide();
            }
            else
            {
                toolBar.Show();
            }
        }
        if(controlBar)
        {
            if(fullScreen)
            {
                controlBar.Hide();
            }
            else
            {
                controlBar.Show();
            }
        }
    }

    /// <summary>
    /// Builds a new canvas that copies the render mode, raycaster and scaler settings of the
    /// manager's main canvas. It gives the canvas its own virtual screen base and virtual screen
    /// pair, registers it with the manager, and moves the given elements onto it. Each call sorts
    /// above the previous one: with two canvas data entries already registered, the new one is
    /// named "2_canvas_&lt;id&gt;" and gets sortingOrder 3, while the main canvas is pinned at 1.
    /// </summary>
    public virtual GUIHierarchyCanvasData CreateCanvasData(string _id, GUIHierarchyElement [] _transferedElements)
    {
        GUIHierarchyCanvasData mouseCanvasData = manager.GetCanvasData(manager.canvas);
        manager.canvas.sortingOrder = 1;
                

        // manager.canvasData.Length is read before AddCanvasData, so the name prefix and the
        // sortingOrder both use the count before this canvas is added.
        GameObject newCanvasGO = new GameObject(manager.canvasData.Length + "_canvas_" + _id);
        newCanvasGO.transform.parent = manager.transform.parent;
        newCanvasGO.transform.localPosition = Vector3.zero;
        newCanvasGO.transform.localRotation = Quaternion.identity;
        newCanvasGO.layer = constructionLayer;

        GUIHierarchyCanvasData newCanvasData;

        Canvas newCanvas = newCanvasGO.AddComponent<Canvas>();
        newCanvas.renderMode = mouseCanvasData.canvas.renderMode;
        newCanvas.pixelPerfect = mouseCanvasData.canvas.pixelPerfect;
        newCanvas.sortingOrder = manager.canvasData.Length + 1;

        GraphicRaycaster newCanvasGraphicRaycaster = newCanvasGO.AddComponent<GraphicRaycaster>();
        newCanvasGraphicRaycaster.ignoreReversedGraphics = mouseCanvasData.graphicRaycaster.ignoreReversedGraphics;
        newCanvasGraphicRaycaster.blockingObjects = mouseCanvasData.graphicRaycaster.blockingObjects;

        CanvasScaler newCanvasCanvasScaler = newCanvasGO.AddComponent<CanvasScaler>();
        newCanvasCanvasScaler.uiScaleMode = mouseCanvasData.canvasScaler.uiScaleMode;
        newCanvasCanvasScaler.scaleFactor = mouseCanvasData.canvasScaler.scaleFactor;
        newCanvasCanvasScaler.referencePixelsPerUnit = mouseCanvasData.canvasScaler.referencePixelsPerUnit;

        // The base/screen pair mirrors the main one, so an element that sat under the main virtual
        // screen lands in the matching spot here. UpdateCanvasData keeps the pair's geometry in
        // step.
        GUIHierarchyElement newVirtualScreenBase = manager.CreateGUIHierarchyElement("virtualScreenBase_" + _id, newCanvas.transform);
        newVirtualScreenBase.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, Vector2.zero);

        GUIHierarchyElement newVirtualScreen = manager.CreateGUIHierarchyElement("virtualScreen_" + _id, newVirtualScreenBase.transform);
        newVirtualScreen.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, Vector2.zero);

        newCanvasData = manager.AddCanvasData(newCanvas, _id, newVirtualScreenBase, newVirtualScreen);
        
        switch(k.performance.level)
        {
            case(PerformanceLevel.High):
                // Pixel-perfect rendering is used only at high performance level, and only when
                // the desired skin size is exactly 1. At any other scale, or at lower levels, it
                // is off.
                manager.SetPixelPerfect(newCanvasData, manager.desiredSkinSize == 1.0f);
                break;
            case(PerformanceLevel.Medium):
                manager.SetPixelPerfect(newCanvasData, false);
                break;
            case(PerformanceLevel.Low):
                manager.SetPixelPerfect(newCanvasData, false);
                break;
        }

        TransferElements(newCanvasData, _transferedElements);

        return newCanvasData;
    }

    /// <summary>
    /// Reparents each non-null element to the part of canvasData that matches its current place. If
    /// an ancestor is the layout's virtual screen, it goes to the new virtual screen; if an
    /// ancestor is the virtual screen base, it goes to the new base; otherwise it goes to the
    /// canvas root. virtualScreen and virtualScreenBase must already exist.
    /// </summary>
    public virtual void TransferElements(GUIHierarchyCanvasData canvasData, GUIHierarchyElement [] transferedElements)
    {
        int i = 0;

        for(i = 0; i < transferedElements.Length; i++)
        {
            if(transferedElements[i] != null)
            {
                bool gotVirtualScreen = false;
                bool gotVirtualScreenBase = false;
                // The walk goes upward and stops at the first match. Because the virtual screen is
                // a child of the base, an element under the virtual screen is matched as such
                // before the base is reached.
                for(Transform parent = transferedElements[i].transform.parent; parent != null; parent = parent.parent) {
                    if(parent == virtualScreen.transform)
                    {
                        gotVirtualScreen = true;
                        break;
                    }
                    if(parent == virtualScreenBase.transform)
                    {
                        gotVirtualScreenBase = true;
                        break;
                    }
                }
                if(gotVirtualScreen)
                {
                    transferedElements[i].SetParent(canvasData.virtualScreen.rectTransform);
                }
                else if(gotVirtualScreenBase)
                {
                    transferedElements[i].SetParent(canvasData.virtualScreenBase.rectTransform);
                }
                else
                {
                    transferedElements[i].SetParent((RectTransform)canvasData.canvas.transform);
                }   
            }
        }
    }

    /// <summary>
    /// Copies the main layout's geometry onto every registered canvas pair: the base takes the
    /// vertical offsets, height and horizontal pivot, and the screen takes the horizontal position,
    /// offsets, width and pivot. Content on separate canvases then lines up with the main virtual
    /// screen. Entries without a base or a screen are skipped.
    /// </summary>
    public virtual void UpdateCanvasData()
    {
        int i = 0;

        for(i = 0; i < manager.canvasData.Length; i++)
        {
            if(manager.canvasData[i] != null)
            {
                if(manager.canvasData[i].virtualScreenBase != null)
                {
                    tempVec2 = manager.canvasData[i].virtualScreenBase.rectTransform.offsetMin;
                    tempVec2.y = virtualScreenBase.rectTransform.offsetMin.y;
                    manager.canvasData[i].virtualScreenBase.rectTransform.offsetMin = tempVec2;

                    tempVec2 = manager.canvasData[i].virtualScreenBase.rectTransform.offsetMax;
                    tempVec2.y = virtualScreenBase.rectTransform.offsetMax.y;
                    manager.canvasData[i].virtualScreenBase.rectTransform.offsetMax = tempVec2;

                    tempVec2 = manager.canvasData[i].virtualScreenBase.rectTransform.sizeDelta;
                    tempVec2.y = virtualScreenBase.rectTransform.sizeDelta.y;
                    manager.canvasData[i].virtualScreenBase.rectTransform.sizeDelta = tempVec2;

                    tempVec2 = manager.canvasData[i].virtualScreenBase.rectTransform.pivot;
                    tempVec2.x = virtualScreenBase.rectTransform.pivot.x;
                    manager.canvasData[i].virtualScreenBase.rectTransform.pivot = tempVec2;
                }
                if(manager.canvasData[i].virtualScreen != null)
                {
                    tempVec2 = manager.canvasData[i].virtualScreen.rectTransform.anchoredPosition;
                    tempVec2.x = virtualScreen.rectTransform.anchoredPosition.x;
                    manager.canvasData[i].virtualScreen.rectTransform.anchoredPosition = tempVec2;

                    tempVec2 = manager.canvasData[i].virtualScreen.rectTransform.offsetMin;
                    tempVec2.x = virtualScreen.rectTransform.offsetMin.x;
                    manager.canvasData[i].virtualScreen.rectTransform.offsetMin = tempVec2;

                    tempVec2 = manager.canvasData[i].virtualScreen.rectTransform.offsetMax;
                    tempVec2.x = virtualScreen.rectTransform.offsetMax.x;
                    manager.canvasData[i].virtualScreen.rectTransform.offsetMax = tempVec2;

                    tempVec2 = manager.canvasData[i].virtualScreen.rectTransform.pivot;
                    tempVec2.x = virtualScreen.rectTransform.pivot.x;
                    manager.canvasData[i].virtualScreen.rectTransform.pivot = tempVec2;

                    tempVec2 = manager.canvasData[i].virtualScreen.rectTransform.sizeDelta;
                    tempVec2.x = virtualScreen.rectTransform.sizeDelta.x;
                    manager.canvasData[i].virtualScreen.rectTransform.sizeDelta = tempVec2;
                }
            }
        }

    }

    /// <summary>
    /// Sets the base's vertical extent from the bars unless a reference transform is given. For
    /// example, with a tool bar of height 48 and pivot.y 1 and a control bar of height 44 and
    /// pivot.y 0, offsetMin.y becomes 44, offsetMax.y becomes -44 (48 minus 4), and sizeDelta.y
    /// becomes -88.
    /// </summary>
    public virtual void UpdateVirtualScreenBase()
    {
        if(virtualScreenBaseReference == null)
        {
            // The tool bar is counted 4 units shorter than its sizeDelta, so the base reaches 4
            // units further under it.
            float toolBarHeight = toolBar.rectTransform.sizeDelta.y - 4;
            float controlBarHeight = controlBar.rectTransform.sizeDelta.y;

            tempVec2 = virtualScreenBase.rectTransform.offsetMin;
            tempVec2.y = (controlBarHeight * (1 - controlBar.rectTransform.pivot.y));
            virtualScreenBase.rectTransform.offsetMin = tempVec2;

            tempVec2 = virtualScreenBase.rectTransform.offsetMax;
            tempVec2.y = (toolBarHeight * toolBar.rectTransform.pivot.y) * (-1);
            virtualScreenBase.rectTransform.offsetMax = tempVec2;

            tempVec2 = virtualScreenBase.rectTransform.sizeDelta;
            tempVec2.y = virtualScreenBase.rectTransform.offsetMin.y * -1 + virtualScreenBase.rectTransform.offsetMax.y;
            virtualScreenBase.rectTransform.sizeDelta = tempVec2;

            // When the canvas height is odd (for example 1081), the base is moved up by half a
            // unit. The offsets are set again before this on every call, so the shift does not
            // build up across frames.
            if(manager.GetCanvasRectTransform().rect.height % 2 > 0)
			{
				tempVec2 = virtualScreenBase.rectTransform.anchoredPosition;
				tempVec2.y = virtualScreenBase.rectTransform.anchoredPosition.y - -0.5f;
				virtualScreenBase.rectTransform.anchoredPosition = tempVec2;
			}
        }
        else
        {
            virtualScreenBase.rectTransform.offsetMin = virtualScreenBaseReference.offsetMin;
            virtualScreenBase.rectTransform.offsetMax = virtualScreenBaseReference.offsetMax;
            virtualScreenBase.rectTransform.sizeDelta = virtualScreenBaseReference.sizeDelta;
            virtualScreenBase.rectTransform.anchoredPosition = virtualScreenBaseReference.anchoredPosition;
        }
    }

    /// <summary>
    /// Recomputes the virtual screen each LateUpdate. It updates the base, publishes the screen
    /// edges in pixels, narrows the screen by the width of any visible side page, and copies the
    /// result to every generated canvas. Nothing happens until the base, the screen and both bars
    /// exist.
    /// </summary>
    public virtual void UpdateVirtualScreen()
    {
        int i = 0;

        if(virtualScreenBase && virtualScreen && controlBar && toolBar)
        {
            UpdateVirtualScreenBase();

            if(!k.service.UsingOnGUI())
            {
                // World corners come back as bottom-left, top-left, top-right and bottom-right.
                // Top and bottom are turned into distances from the screen top: with Screen.height
                // 1080 and corners at y 1036 and 44, top becomes 44 and bottom becomes 1036.
                virtualScreen.rectTransform.GetWorldCorners(virtualScreen.worldCorners);
                virtualScreenRectOffset.left = Mathf.FloorToInt(virtualScreen.worldCorners[0].x);
                virtualScreenRectOffset.right = Mathf.FloorToInt(virtualScreen.worldCorners[2].x);
                virtualScreenRectOffset.top = Mathf.FloorToInt(Screen.height - virtualScreen.worldCorners[1].y);
                virtualScreenRectOffset.bottom = Mathf.FloorToInt(Screen.height - virtualScreen.worldCorners[0].y);
                k.screen.SetVirtualScreenRect(virtualScreenRectOffset);
            }
            
            pageOffsetSize = 0;
            // The reading-start edge is pivot x 0 for left-to-right and 1 for right-to-left. A
            // page whose pivot differs from it is docked on the far side and takes width from the
            // virtual screen.
            float screenPivotX = 0;
            if (manager.isRTL) {
                screenPivotX = 1;
            }
            else {
                screenPivotX = 0;
            }

            for(i = 0; i < pages.Length; i++)
            {
                if(!pages[i].IsConcealed() && pages[i].rectTransform.pivot.x - screenPivotX != 0)
                {
                    // Keeps the widest such page, then subtracts 4 units per skin size for each
                    // qualifying page. At skin size 1, a 300-wide page gives 296; a 325-wide page
                    // after it gives 321.
                    pageOffsetSize = Mathf.Max(pageOffsetSize, Mathf.Abs(pages[i].rectTransform.pivot.x - screenPivotX) * pages[i].rectTransform.rect.width);
                    pageOffsetSize -= 4 * manager.skinSize;
                }
            }
            // In right-to-left mode the screen's left edge is pushed right by the page width. In
            // left-to-right mode the right edge is pulled in instead. Both use pivot x 0, so the
            // arithmetic on offsets stays the same.
            if(manager.isRTL) {
                tempVec2 = virtualScreen.rectTransform.anchoredPosition;
                tempVec2.x = pageOffsetSize;
                tempVec2.y = 0;
                virtualScreen.rectTransform.anchoredPosition = tempVec2;

                tempVec2 = virtualScreenBase.rectTransform.pivot;
                tempVec2.x = 0;
                virtualScreenBase.rectTransform.pivot = tempVec2;
                tempVec2 = virtualScreen.rectTransform.pivot;
                tempVec2.x = 0;
                virtualScreen.rectTransform.pivot = tempVec2;

                tempVec2 = virtualScreen.rectTransform.offsetMax;
                tempVec2.x = 0;
                virtualScreen.rectTransform.offsetMax = tempVec2;

                tempVec2 = virtualScreen.rectTransform.offsetMin;
                tempVec2.x = pageOffsetSize;
                virtualScreen.rectTransform.offsetMin = tempVec2;
            }
            else {
                tempVec2 = virtualScreen.rectTransform.anchoredPosition;
                tempVec2.x = 0;
                virtualScreen.rectTransform.anchoredPosition = tempVec2;
                
                tempVec2 = virtualScreen.rectTransform.anchoredPosition;
                tempVec2.y = 0;
                virtualScreen.rectTransform.anchoredPosition = tempVec2;

                tempVec2 = virtualScreenBase.rectTransform.pivot;
                tempVec2.x = 0;
                virtualScreenBase.rectTransform.pivot = tempVec2;
                tempVec2 = virtualScreen.rectTransform.pivot;
                tempVec2.x = 0;
                virtualScreen.rectTransform.pivot = tempVec2;

                tempVec2 = virtualScreen.rectTransform.offsetMin;
                tempVec2.x = 0;
                virtualScreen.rectTransform.offsetMin = tempVec2;

                tempVec2 = virtualScreen.rectTransform.offsetMax;
                tempVec2.x = pageOffsetSize * -1;
                virtualScreen.rectTransform.offsetMax = tempVec2;
            }

            // The width shrinks by the same page width in both directions, and the result is then
            // copied onto the generated canvases.
            tempVec2 = virtualScreen.rectTransform.sizeDelta;
            tempVec2.x = pageOffsetSize * -1;
            virtualScreen.rectTransform.sizeDelta = tempVec2;
            UpdateCanvasData();
        }
    }

    /// <summary>
    /// Maps kGlobals.pageId to a PageType only when the id changes. Any id not listed, including an
    /// empty one, becomes Unknown, which shows no page. When the type changes, the previous page is
    /// hidden before the new one is shown.
    /// </summary>
    public virtual void UpdatePageType()
    {
        if(kGlobals.pageId != lastPageId)
        {
            switch(kGlobals.pageId)
            {
                case("search"):
                    pageType = PageType.Menu3DSearch;
                    break;
                case("help"):
                    pageType = PageType.Help;
                    break;
                case("info"):
                    pageType = PageType.Info;
                    break;
                case("related"):
                    pageType = PageType.Related;
                    break;
                case("settings"):
                    pageType = PageType.Settings;
                    break;
                default:
                    pageType = PageType.Unknown;
                    break;
            }
            lastPageId = kGlobals.pageId;
        }
        if(pageType != lastPageType)
        {
            HidePage(lastPageType);
            ShowPage(pageType);
            lastPageType = pageType;
        }
    }

    /// <summary>
    /// Two passes over pages. The first makes each controlling tool button's state match whether
    /// its page is currentPage, calling SetState only when the state differs. The second closes,
    /// through k.control, any shown page whose tool button has been hidden, using the page id in
    /// lower case.
    /// </summary>
    public virtual void UpdateCurrentPage()
    {
        int i = 0;

        for(i = 0; i < pages.Length; i++)
        {
            if(pages[i].controllingToolButton != null)
            {
                if(pages[i] != currentPage)
                {
                    if(pages[i].controllingToolButton.toolButtonStruct.GetState())
                    {
                        pages[i].controllingToolButton.toolButtonStruct.SetState(false);
                    }
                }
                else
                {
                    if(!pages[i].controllingToolButton.toolButtonStruct.GetState())
                    {
                        pages[i].controllingToolButton.toolButtonStruct.SetState(true);
                    }
                }
            }
        }

        for(i = 0; i < pages.Length; i++)
        {
            if(pages[i].controllingToolButton != null)
            {
                if(!pages[i].controllingToolButton.toolButtonStruct.visible)
                {
                    if(pages[i].IsShown())
                    {
                        k.control.SetPage(pages[i].pageId.ToLower(), false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the page and records it as currentPage, which receives click events. Unknown clears
    /// currentPage. Showing any real page also closes open dialog windows and the popup menu. The
    /// search page case needs CreateMenu3DSearchPage to have been called first.
    /// </summary>
    public virtual void ShowPage(PageType pageType)
    {
        switch(pageType)
        {
            case(PageType.Unknown):
                currentPage = null;
                break;
            case(PageType.Settings):
                settingsPage.Show();
                currentPage = settingsPage;
                break;
            case(PageType.Related):
                relatedPage.Show();
                currentPage = relatedPage;
                break;
            case(PageType.Info):
                infoPage.Show();
                currentPage = infoPage;
                break;
            case(PageType.Help):
                helpPage.Show();
                currentPage = helpPage;
                break;
            case(PageType.Menu3DSearch):
                menu3DSearchPage.Show();
                currentPage = menu3DSearchPage;
                break;
		}

        if(pageType != PageType.Unknown)
        {
            HideSystemWindows();
        }
    }

    /// <summary>
    /// Closes the currently open page when a dialog window appears. An empty pageId means no page
    /// is open.
    /// </summary>
    public void OnWindowDialogShow() {
        if(kGlobals.pageId != "") {
            k.control.SetPage(kGlobals.pageId, false);
        }
    }

    /// <summary>
    /// Hides shown windows whose runtime type is exactly GUIHierarchyWindowDialog; subclasses of it
    /// are not matched by this comparison. An open popup menu is hidden too.
    /// </summary>
    public void HideSystemWindows()
    {
        for(int i = 0; i < guiHierarchyWindows.Length; i++)
        {
            if(guiHierarchyWindows[i].IsWindowShown())
            {
                if(guiHierarchyWindows[i].GetType() == typeof(GUIHierarchyWindowDialog)) {
                    guiHierarchyWindows[i].Hide();
                }
            }
        }
        if(popupMenu != null)
        {
            if(popupMenu.IsWindowShown())
            {
                popupMenu.Hide();
            }
        }
    }

    /// <summary>
    /// Hides the page for the given type. Unknown and Export have no page object here and do
    /// nothing.
    /// </summary>
    public virtual void HidePage(PageType pageType)
    {
        switch(pageType)
        {
            case PageType.Unknown:
                break;
            case PageType.Settings:
                settingsPage.Hide();
                break;
            case PageType.Related:
                relatedPage.Hide();
                break;
            case PageType.Info:
                infoPage.Hide();
                break;
            case PageType.Help:
                helpPage.Hide();
                break;
            case PageType.Menu3DSearch:
                menu3DSearchPage.Hide();
                break;
            case PageType.Export:
                break;
        }
    }

    /// <summary>
    /// This layout never reports the pointer over a label or a 3D text; subclasses can override
    /// these.
    /// </summary>
    public virtual bool IsMouseOverText2D()
    {
        return false;
    }

    public virtual bool IsMouseOverText3D()
    {
        return false;
    }

    public virtual bool IsMouseOverWindow()
    {
        int i = 0;

        for(i = 0; i < guiHierarchyWindows.Length; i++)
        {
            if(guiHierarchyWindows[i].IsMouseOver())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks only the settings, related, info and help pages; the search page is not included. All
    /// four must exist.
    /// </summary>
    public virtual bool IsMouseOverPage()
    {
        if(settingsPage.IsMouseOver())
        {
            return true;
        }
        if(relatedPage.IsMouseOver())
        {
            return true;
        }
        if(infoPage.IsMouseOver())
        {
            return true;
        }
        if(helpPage.IsMouseOver())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Initialization may start once, after both the skin manager and the text manager report they
    /// are initialized.
    /// </summary>
    public override bool InitializationRequirementsMet()
    {
        return (!initialized 
        && k.skinManager.IsInitialized()
        && k.textManager.IsInitialized());
    }

    public override bool ReadyToInitialize()
    {
        return (InitializationAllowed() 
        && InitializationRequirementsMet());
    }

    /// <summary>
    /// Starts from the kGlobals visibility flags, then lets the "controls" section of the loaded
    /// data override each one that is present. The popup menu button needs both its own flag and
    /// the general menu button flag. Keys missing from the data leave the global value in place.
    /// </summary>
    public virtual void UpdateLayoutAppearanceSettings() {
        appearanceSettings.zoomBar = kGlobals.zoomVisible;
        appearanceSettings.contrastBar = kGlobals.contrastVisible;
        appearanceSettings.popupMenuButton = kGlobals.popupMenuVisible && kGlobals.menuButtonVisible;

        if(k.json != null && k.service != null && kService.data != null && kData.dbinit != null)
        {	
            if(kJson.JsonContainsKey(kData.dbinit, "controls/zoom"))
        		appearanceSettings.zoomBar = kJson.JsonToBoolean(kData.dbinit["controls"]["zoom"]);
            if(kJson.JsonContainsKey(kData.dbinit, "controls/contrast"))	
                appearanceSettings.contrastBar = kJson.JsonToBoolean(kData.dbinit["controls"]["contrast"]);
            if(kJson.JsonContainsKey(kData.dbinit, "controls/menuButton")) {	
                appearanceSettings.popupMenuButton = kJson.JsonToBoolean(kData.dbinit["controls"]["menuButton"]);
            }
        }
    }

    public override void Initialize()
    {
        // The skin size and appearance settings must be set before InitializeHierarchy runs,
        // because it decides there whether side bars and the popup menu are built.
        manager.desiredSkinSize = kGlobals.skinSize;
        UpdateLayoutAppearanceSettings();

        base.Initialize();

		// Registers the top-level children with this element. The side bars and popup menu wrapper
		// may be unset when their features are off.
		AddHierarchyElement(pagesWrapper);
		AddHierarchyElement(popupMenuWrapper);
		AddHierarchyElement(sideBarLeft);
		AddHierarchyElement(sideBarRight);
		AddHierarchyElement(waterMarkWrapper);
		AddHierarchyElement(waterMarkLogo);
		AddHierarchyElement(controlAndToolBarWrapper);
    }

    /// <summary>
    /// Builds the element tree in dependency order. The virtual screen comes first, since bars,
    /// side bars and the draw tool are placed under it. The watermark logo comes before the control
    /// bar, which keeps a reference to it. Windows and labels come after their wrappers exist, and
    /// with separateCanvases the groups are finally moved onto generated canvases.
    /// </summary>
    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
		
		CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		virtualScreen = CreateVirtualScreen();
        waterMarkLogo = CreateWaterMarkLogo();
        waterMarkWrapper.SetVirtualScreen(virtualScreen);
        controlBar = CreateControlBar();
        toolBar = CreateToolBar();
        
        // Reuses a camera fade manager from the scene, or creates a new one when none is found.
        if(cameraFadeImageManager == null)
        {
            cameraFadeImageManager = FindObjectOfType<CameraFadeImageManager>();
        }
        if(cameraFadeImageManager == null)
        {
            cameraFadeImageManager = CreateCameraFadeImageManager();
        }

        // Side bars exist only when at least one of zoom, contrast or the popup menu button is on.
        // Each side bar is linked to the other as its neighbour.
        if(appearanceSettings.zoomBar || appearanceSettings.contrastBar || appearanceSettings.popupMenuButton)
        {
            sideBarLeft = CreateSideBar("sideBarLeft");
            sideBarLeft.elementName = "Left";
            sideBarLeft.horizontalAlign = HorizontalAlign.Left;
            
            sideBarRight = CreateSideBar("sideBarRight");
            sideBarRight.horizontalAlign = HorizontalAlign.Right;
            sideBarRight.elementName = "Right";
            
            sideBarLeft.SetNeighbour(sideBarRight);
            sideBarRight.SetNeighbour(sideBarLeft);
        }
        // Each wrapper below is reused when already assigned and created otherwise. Its rect data
        // is rebuilt either way, and right-to-left pivots are turned off for it.
        if(!pagesWrapper) {
            pagesWrapper = manager.CreateGUIHierarchyElement("pagesWrapper", virtualScreenBase.transform);
        }
		pagesWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.MiddleRight, new Vector2(0,0));
        pagesWrapper.UseRTLPivot(false);
        
        if(!text2DWrapper)
        {
            text2DWrapper = manager.CreateGUIHierarchyElement("text2DWrapper", text2DCanvas != null ? text2DCanvas.transform : transform);
        }
        text2DWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
		text2DWrapper.UseRTLPivot(false);

        if(!text2DWorldSpaceWrapper) {
            // worldSpaceCanvasData is assigned only further down, so on first build this wrapper
            // is created under this layout. The world-space canvas transfer then moves it to the
            // canvas root.
            text2DWorldSpaceWrapper = manager.CreateGUIHierarchyElement("text2DWorldSpaceWrapper", worldSpaceCanvasData != null ? worldSpaceCanvasData.canvas.transform : transform);
        }
        text2DWorldSpaceWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
        text2DWorldSpaceWrapper.UseRTLPivot(false);
        
        if(!inactiveText2DWrapper)
        {
            inactiveText2DWrapper = manager.CreateGUIHierarchyElement("inactiveText2DWrapper", text2DCanvas != null ? text2DCanvas.transform : transform);
        }
        inactiveText2DWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
        inactiveText2DWrapper.UseRTLPivot(false);
        // The inactive label wrapper is fully transparent and ignores input. Hidden labels are
        // parked here, where they cannot be seen or clicked.
        inactiveText2DWrapperCanvasGroup = inactiveText2DWrapper.gameObject.AddComponent<CanvasGroup>();
        inactiveText2DWrapperCanvasGroup.alpha = 0.0f;
        inactiveText2DWrapperCanvasGroup.blocksRaycasts = false;
        inactiveText2DWrapperCanvasGroup.interactable = false;

        
        if(!hintWrapper)
        {
            hintWrapper = manager.CreateGUIHierarchyElement("hintWrapper", text2DCanvas != null ? text2DCanvas.transform : transform);
        }
        hintWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
        hintWrapper.UseRTLPivot(false);
        // Its alpha is later copied from the label canvas group each frame, so hints fade together
        // with the labels.
        hintWrapperCanvasGroup = hintWrapper.gameObject.AddComponent<CanvasGroup>();		

        if(!text2DMirrorWrapper)
        {
            text2DMirrorWrapper = manager.CreateGUIHierarchyElement("text2DMirrorWrapper", text2DCanvas != null ? text2DCanvas.transform : transform);
        }
        text2DMirrorWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
        text2DMirrorWrapper.UseRTLPivot(false);
        
        if(!customUIWrapper)
        {
            customUIWrapper = manager.CreateGUIHierarchyElement("customUIWrapper", virtualScreenBase.transform);
        }
        customUIWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
        customUIWrapper.UseRTLPivot(false);

		// Pages are appended to the pages array in this order: settings, related, info, help.
		settingsPage = CreateSettingsPage();
        relatedPage = CreateRelatedPage();
        infoPage = CreateInfoPage();
        helpPage = CreateHelpPage();
        // The popup menu and its wrapper are built only when the popup menu button is enabled, so
        // popupMenu stays null otherwise.
        if(appearanceSettings.popupMenuButton)
        {
		    if(!popupMenuWrapper) {
                popupMenuWrapper = manager.CreateGUIHierarchyElement("popupMenuWrapper", virtualScreenBase.transform);
            }
		    popupMenuWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
		    popupMenuWrapper.UseRTLPivot(false);
            popupMenu = CreatePopupMenu();
        }
		drawTool = CreateDrawTool();

		if(!drawToolImageWrapper)
        {
            drawToolImageWrapper = manager.CreateGUIHierarchyElement("drawToolImageWrapper", transform);
        }
        drawToolImageWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
        drawToolImageWrapper.UseRTLPivot(false);
        
        if(!overlayUIWrapper)
        {
            overlayUIWrapper = manager.CreateGUIHierarchyElement("overlayUIWrapper", transform);
        }
        overlayUIWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
        overlayUIWrapper.UseRTLPivot(false);

        // Starts transparent only when the group is newly added. Raycasts and interaction are
        // switched off in every case, so the image never takes input.
        if(drawToolImageCanvasGroup == null) {
            drawToolImageCanvasGroup = drawToolImageWrapper.gameObject.AddComponent<CanvasGroup>();	
            drawToolImageCanvasGroup.alpha = 0.0f;
        }
        drawToolImageCanvasGroup.blocksRaycasts = false;
        drawToolImageCanvasGroup.interactable = false;

        if(!drawToolImage)
        {
            drawToolImage = manager.CreateGUIHierarchyImage("drawToolImage", drawToolImageWrapper.rectTransform, "???");
        }
        drawToolImage.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.LowerLeft, new Vector2(0,0));
        drawToolImage.UseRTLPivot(false);

        ResetDrawToolImage();
        
		joystickManager = CreateJoystickManager();
        thumbnailManager = CreateThumbnailManager();

        // Finds the scene's custom windows first, so CreateGUIHierarchyWindows wraps every window
        // that has no wrapper yet.
        GetCustomWindows();
		CreateGUIHierarchyWindows();
		GetText2Ds();
		CreateGUIHierarchyText2Ds();
        // Runs after windows exist, so the manager reaches the virtual screen, both bars and every
        // window.
        SetManager();
        
        if(separateCanvases)
        {
            // Each call moves its group to a new canvas, and later calls sort above earlier ones:
            // side bars lowest, then custom UI, labels, windows, bars, pages, popup menu, overlay
            // and world space.
            sideBarCanvas = CreateCanvasData("sidebar", new GUIHierarchyElement[]{ sideBarLeft, sideBarRight });
            customUICanvas = CreateCanvasData("customUI", new GUIHierarchyElement[]{ customUIWrapper });
            text2DCanvasData = CreateCanvasData("text2D", new GUIHierarchyElement[]{ text2DWrapper, text2DMirrorWrapper, inactiveText2DWrapper });
            // The windows were created before this canvas existed, so they sit under
            // virtualScreenBase and are queued as missing references. This transfer moves them,
            // and the next Update wires the window canvas into them.
            windowCanvas = CreateCanvasData("windows", guiHierarchyWindows);
            toolBarControlBarCanvas = CreateCanvasData("toolBar_controlBar_watermark", new GUIHierarchyElement[]{ waterMarkWrapper, controlAndToolBarWrapper  });
            // The watermark wrapper lives under this layout rather than the virtual screen, so the
            // transfer put it at the canvas root. Here it is moved under that canvas's virtual
            // screen.
            waterMarkWrapper.SetParent(toolBarControlBarCanvas.virtualScreen.rectTransform);
            
		    pageCanvas = CreateCanvasData("pages", new GUIHierarchyElement[]{ pagesWrapper });
            pageCanvas.adjustAnchoredPosition = false;

            // The popup menu canvas data is not kept. A null popupMenuWrapper is skipped by the
            // transfer.
            CreateCanvasData("popupMenu", new GUIHierarchyElement[]{ popupMenuWrapper });
            overlayCanvasData = CreateCanvasData("overlay", new GUIHierarchyElement[]{ hintWrapper, drawToolImageWrapper, drawTool, overlayUIWrapper });
            // Fixes the child order on the overlay canvas: hint wrapper, then draw tool image
            // wrapper, then the virtual screen base.
            overlayCanvasData.SetOrder(new GUIHierarchyElement[]{ hintWrapper, drawToolImageWrapper, overlayCanvasData.virtualScreenBase });

            worldSpaceCanvasData = CreateCanvasData("worldSpace", new GUIHierarchyElement[]{ text2DWorldSpaceWrapper });
            // The handler's camera and position are refreshed again on every camera change through
            // UpdateWorldSpaceCanvasHandler.
            worldSpaceCanvasHandler = worldSpaceCanvasData.canvas.gameObject.AddComponent<GUIHierarchyWorldSpaceCanvasHandler>();
            UpdateWorldSpaceCanvasHandler();
            
        }
        

        manager.UpdateVirtualScreenBaseOffset();
        
        if(k.imageDrop != null)
        {
            // Registers this GameObject with the screenshot service; OnScreenShot below refreshes
            // the world-space handlers.
            k.imageDrop.SetScreenshotCallbackObject(gameObject);
        }
        // Both handlers are created after the canvases exist. With separateCanvases off, the
        // text2D and overlay canvas data are never created, so neither handler is.
        if(text2DCanvasWorldSpaceCanvasHandler == null && text2DCanvasData != null)
        {
            text2DCanvasWorldSpaceCanvasHandler = text2DCanvasData.canvas.gameObject.AddComponent<GUIHierarchyWorldSpaceCanvasHandler>();
        }
        if(overlayCanvasWorldSpaceCanvasHandler == null && overlayCanvasData != null)
        {
            overlayCanvasWorldSpaceCanvasHandler = overlayCanvasData.canvas.gameObject.AddComponent<GUIHierarchyWorldSpaceCanvasHandler>();
            // The overlay handler is told to hide the draw tool transform.
            overlayCanvasWorldSpaceCanvasHandler.AddHiddenTransform(drawTool.transform);
        }
        // Scene objects marked with a virtual screen link are moved under the custom UI or overlay
        // wrapper according to their type. Every link, whatever its type, is given a
        // GUIHierarchyElement tied to this manager.
        allGUIHierarchyVirtualScreenLinks = FindObjectsOfType<GUIHierarchyVirtualScreenLink>();
        for(int i = 0; i < allGUIHierarchyVirtualScreenLinks.Length; i++)
        {
            RectTransform newElement = allGUIHierarchyVirtualScreenLinks[i].GetComponent<RectTransform>();
            switch(allGUIHierarchyVirtualScreenLinks[i].type)
            {
                case GUIHierarchyVirtualScreenLinkType.CustomUI:
                    newElement.SetParent(customUIWrapper.transform);
                    break;
                case GUIHierarchyVirtualScreenLinkType.Overlay:
                    newElement.SetParent(overlayUIWrapper.transform);
                    break;
            }
            GUIHierarchyElement newHierarchyElement = newElement.gameObject.AddComponent<GUIHierarchyElement>();
            newHierarchyElement.SetManager(manager);
            newHierarchyElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        }
    }

	/// <summary>
	/// Creates a new root GameObject with a CameraFadeImageManager and initializes it before
	/// returning it.
	/// </summary>
	public CameraFadeImageManager CreateCameraFadeImageManager()
    {
        CameraFadeImageManager result = new GameObject("cameraFadeImageManager").AddComponent<CameraFadeImageManager>();
        result.Initialize();
        return result;
    }


    /// <summary>
    /// Moves a label under the world-space wrapper and makes it use the world-space canvas, or the
    /// main canvas when none was generated. Rotation and scale are reset, so transforms from the
    /// old parent do not carry over. Nothing happens when the wrapper is missing.
    /// </summary>
    public virtual void TransferToWorldSpace(GUIHierarchyText2D guiHierarchyText2D)
    {
        if(text2DWorldSpaceWrapper != null)
        {
            guiHierarchyText2D.SetReferenceCanvas(worldSpaceCanvasData != null ? worldSpaceCanvasData.canvas : manager.canvas);
            guiHierarchyText2D.transform.SetParent(text2DWorldSpaceWrapper.transform);
            guiHierarchyText2D.transform.localEulerAngles = Vector3.zero;
            guiHierarchyText2D.transform.localScale = Vector3.one; 
        }
    }

    /// <summary>
    /// The reverse of TransferToWorldSpace: the label goes back under the screen label wrapper and
    /// uses the main canvas.
    /// </summary>
    public virtual void TransferToOverlay(GUIHierarchyText2D guiHierarchyText2D)
    {
        if(text2DWrapper != null)
        {
            guiHierarchyText2D.SetReferenceCanvas(manager.canvas);
            guiHierarchyText2D.transform.SetParent(text2DWrapper.transform);
            guiHierarchyText2D.transform.localEulerAngles = Vector3.zero;
            guiHierarchyText2D.transform.localScale = Vector3.one; 
        }   
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    /// <summary>
    /// Passes the manager down to the virtual screen, both bars and every window. The base class
    /// handles this element itself.
    /// </summary>
    public override void SetManager()
    {
        int i = 0;

        base.SetManager();

		if(virtualScreen)
		{
			virtualScreen.SetManager(manager);
		}

        if(controlBar)
		{
			controlBar.SetManager(manager);
		}

        if(toolBar)
		{
			toolBar.SetManager(manager);
		}

        for(i = 0; i < guiHierarchyWindows.Length; i++)
        {
            guiHierarchyWindows[i].SetManager(manager);
        }

    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    /// <summary>
    /// Labels are not part of this element's children, so their auto layout is run here explicitly
    /// after the base.
    /// </summary>
    public override void UpdateAutoLayout()
    {
        int i = 0;

        base.UpdateAutoLayout();

        for(i = 0; i < guiHierarchyText2Ds.Length; i++)
        {
            guiHierarchyText2Ds[i].UpdateAutoLayout();
        }
    }

    /// <summary>
    /// Passes a forced relayout to each sub-element that exists, including both popup menus, the
    /// draw tool and every non-null window.
    /// </summary>
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        int i = 0;
        base.ForceUpdateAutoLayout(changeType);
        if(controlBar != null)
        {
            controlBar.ForceUpdateAutoLayout(changeType);
        }
        if(toolBar != null)
        {
            toolBar.ForceUpdateAutoLayout(changeType);
        }
        if(settingsPage != null)
        {
            settingsPage.ForceUpdateAutoLayout(changeType);
        }
        if(relatedPage != null)
        {
            relatedPage.ForceUpdateAutoLayout(changeType);
        }
        if(infoPage != null)
        {
            infoPage.ForceUpdateAutoLayout(changeType);
        }
        if(helpPage != null)
        {
            helpPage.ForceUpdateAutoLayout(changeType);
        }
        if(pagesWrapper != null)
        {
            pagesWrapper.ForceUpdateAutoLayout(changeType);
        }
        if(popupMenu != null)
        {
            popupMenu.ForceUpdateAutoLayout(changeType);
        }
        if(guiHierarchyEventPopupMenu != null)
        {
            guiHierarchyEventPopupMenu.ForceUpdateAutoLayout(changeType);
        }
        if(guiHierarchyDataFilterPopupMenu != null)
        {
            guiHierarchyDataFilterPopupMenu.ForceUpdateAutoLayout(changeType);
        }
        if(drawTool != null)
        {
            drawTool.ForceUpdateAutoLayout(changeType);
        }
        for(i = 0; i < guiHierarchyWindows.Length; i++)
        {
            if(guiHierarchyWindows[i] != null)
            {
                guiHierarchyWindows[i].ForceUpdateAutoLayout(changeType);
            }
        }
    }



    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    /// <summary>
    /// Returns vrMode as last set by UpdateText2DWrapperCanvasGroups.
    /// </summary>
    public virtual bool GetVRMode()
    {
        return vrMode; 
    }

    public virtual void GetCustomWindows()
    {
        customWindows = FindObjectsOfType<kCustomWindow>();
    }

    public virtual void GetGUIHierarchyWindows()
    {
        guiHierarchyWindows = FindObjectsOfType<GUIHierarchyWindow>();
    }

    public virtual void GetText2Ds()
    {
        text2Ds = k.textManager.text2Ds;
    }

    public virtual GUIHierarchyCanvasData GetSideBarCanvas()
    {
        return sideBarCanvas;
    }

    public virtual GUIHierarchyCanvasData GetWindowCanvas()
    {
        return windowCanvas;
    }

    /// <summary>
    /// Wraps each label that does not have a wrapper yet. Entries already covered by a wrapper are
    /// nulled in text2Ds, so the second loop skips them. Each new wrapper gets a mirror copy for
    /// the stereo view. A new hint is then created and given to every wrapper, old and new.
    /// </summary>
    public virtual void CreateGUIHierarchyText2Ds()
    {
        int i = 0;
        int j = 0;
        GUIHierarchyText2D newGUIHierarchyText2D = null;

        for(i = 0; i < guiHierarchyText2Ds.Length; i++)
        {
            for(j = 0; j < text2Ds.Length; j++)
            {
                if(guiHierarchyText2Ds[i].text2D == text2Ds[j])
                {
                    text2Ds[j] = null;
                }
            }
        }
        for(j = 0; j < text2Ds.Length; j++)
        {
            if(text2Ds[j] != null)
            {
                newGUIHierarchyText2D = CreateGUIHierarchyText2D(text2Ds[j]);
                newGUIHierarchyText2D.SetMirrorGUIHierarchyText2D(CreateGUIHierarchyText2D(text2Ds[j], true));
                guiHierarchyText2Ds = guiHierarchyText2Ds.Concat(new GUIHierarchyText2D[]{ newGUIHierarchyText2D }).ToArray();
            }
        }
        guiHierarchyHint = CreateGUIHierarchyHint();
        for(j = 0; j < guiHierarchyText2Ds.Length; j++) {
            guiHierarchyText2Ds[j].SetGUIHierarchyHint(guiHierarchyHint);
        }
    }

    public virtual GUIHierarchyText2D CreateGUIHierarchyText2D(kText2D text2D) {
        return CreateGUIHierarchyText2D(text2D, false);
    }

    /// <summary>
    /// Creates a label wrapper under the manager's UI tree. A mirror copy gets a "_mirror" name
    /// suffix and sits under the mirror wrapper; a normal one starts under the inactive wrapper,
    /// concealed, until activation moves it. Returns null when there is no manager.
    /// </summary>
    public virtual GUIHierarchyText2D CreateGUIHierarchyText2D(kText2D text2D, bool isMirror) {
        if(manager) {
            GUIHierarchyText2D newElement = manager.CreateUIElement( text2D.name + (isMirror ? "_mirror" : "") , ( isMirror ? text2DMirrorWrapper : inactiveText2DWrapper).transform).gameObject.AddComponent<GUIHierarchyText2D>();
            if(isMirror)
            {
                newElement.SetMirrorGUIHierarchyText2D();
            }
            newElement.SetManager(manager);
            newElement.SetLayoutDefault(this);
            newElement.SetText2D(text2D);
            newElement.SetText2DReference();
            newElement.ConcealHierarchy();
            return newElement;
        } else {
            return null;
        }
    }

    /// <summary>
    /// Creates the single hint element under the hint wrapper and registers it with the text hint
    /// service and the event receivers. Returns null without a manager.
    /// </summary>
    public virtual GUIHierarchyHint CreateGUIHierarchyHint() {
        if(manager) {
            GUIHierarchyHint newElement = manager.CreateUIElement( "hint" , hintWrapper.transform).gameObject.AddComponent<GUIHierarchyHint>();
            newElement.SetManager(manager);
            newElement.SetLayoutDefault(this);
            k.textHint.SetGUIHierarchyHint(newElement);

            k.events.AddToReceivers(newElement.gameObject);
            return newElement;
        } else {
            return null;
        }
    }

    /// <summary>
    /// Wraps every custom window that no existing wrapper covers. Entries already covered are set
    /// to null in customWindows itself before the second loop creates wrappers for what is left.
    /// </summary>
    public virtual void CreateGUIHierarchyWindows()
    {
        int i = 0;
        int j = 0;

        for(i = 0; i < guiHierarchyWindows.Length; i++)
        {
            for(j = 0; j < customWindows.Length; j++)
            {
                if(guiHierarchyWindows[i].customWindow == customWindows[j])
                {
                    customWindows[j] = null;
                }
            }
        }
        for(j = 0; j < customWindows.Length; j++)
        {
            if(customWindows[j] != null)
            {
                CreateGUIHierarchyWindow(customWindows[j]);
            }
        }
    }

    public virtual GUIHierarchyWindow CreateGUIHierarchyWindow(string name, Transform parent)
    {
        return new GUIHierarchyWindow();
    }

    /// <summary>
    /// Windows whose type name is in the fixed list always count as available. Any other window
    /// counts as available only when it maps to a wrapper type other than the base
    /// GUIHierarchyWindow.
    /// </summary>
    public static bool IsWindowAvailable(kCustomWindow customWindow)
    {
        bool result = false;
        string type = customWindow.GetType().ToString();
        string [] blackList = new string[]{ "EventGUIPanel" , "WindowProxySettings" };
        if(IsStrinInArray(type, blackList))
        {
            result = true;
        }
        else
        {
            result = customWindow.GetGUIHierarchyWindowType() != typeof(GUIHierarchyWindow);
        }
        return result;
    }

    /// <summary>
    /// Exact, case-sensitive comparison against each entry. An empty array gives false.
    /// </summary>
    public static bool IsStrinInArray(string _str, string [] array)
    {
        int i = 0;
        for(i = 0; i < array.Length; i++)
        {
            if(_str == array[i])
            {
               return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ignores the name and always returns the base window type.
    /// </summary>
    public static System.Type GetGUIHierarchyWindowType(string windowTypeName)
    {
        return typeof(GUIHierarchyWindow);
    }

    /// <summary>
    /// Once the virtual screen and the window canvas exist, gives every pending window its layout
    /// rect, virtual screen rect and window canvas, then empties the list. A window listed more
    /// than once is simply set again.
    /// </summary>
    public virtual void UpdateMissingReferenceGUIHierarchyWindows() {
        int i = 0;
        if(virtualScreen != null && virtualScreen.rectTransform != null)
        {
            if(windowCanvas != null && windowCanvas.canvas != null) {

                for(i = 0; i < missingReferenceGUIHierarchyWindows.Length; i++)
                {
                    missingReferenceGUIHierarchyWindows[i].SetLayoutDefaultRectTransform(virtualScreenBase.rectTransform);
                    missingReferenceGUIHierarchyWindows[i].SetVirtualScreenRectTransform(virtualScreen.rectTransform);
                    missingReferenceGUIHierarchyWindows[i].SetWindowCanvas(windowCanvas.canvas);
                }
                missingReferenceGUIHierarchyWindows = new GUIHierarchyWindow[0];
            }
        }
    }

    /// <summary>
    /// Appends without checking for duplicates, so a window that lacks several references is listed
    /// several times.
    /// </summary>
    public virtual void AddMissingReferenceGUIHierarchyWindow(GUIHierarchyWindow missingReferenceGUIHierarchyWindow)
    {
        missingReferenceGUIHierarchyWindows = missingReferenceGUIHierarchyWindows.Concat(new GUIHierarchyWindow[]{ missingReferenceGUIHierarchyWindow }).ToArray();
    }

    /// <summary>
    /// Builds a wrapper of the type the custom window asks for. It is placed under the window
    /// canvas's base, or under this layout's base when there is no window canvas. Any reference
    /// that is not available yet queues the window for UpdateMissingReferenceGUIHierarchyWindows.
    /// The window's layout data is then copied in, and the wrapper is registered.
    /// </summary>
    public virtual void CreateGUIHierarchyWindow(kCustomWindow customWindow)
    {
		string typeName = customWindow.GetType().ToString();


	    if(manager != null && customWindow != null) {
            if(windowCanvas != null && windowCanvas.virtualScreenBase != null || virtualScreenBase != null) {
                // The object name carries the window's name and type, for example
                // "window[Map](MapWindow)".
                Component comp = (Component) manager.CreateUIElement("window[" + customWindow.name + "](" + typeName + ")", windowCanvas != null ? windowCanvas.virtualScreenBase.rectTransform : virtualScreenBase.transform);

                GUIHierarchyWindow newGUIHierarchyWindow = (GUIHierarchyWindow)comp.gameObject.AddComponent(customWindow.GetGUIHierarchyWindowType());
                newGUIHierarchyWindow = comp.gameObject.GetComponent<GUIHierarchyWindow>();
                newGUIHierarchyWindow.SetManager(manager);
                if(rectTransform != null) {
                    newGUIHierarchyWindow.SetLayoutDefaultRectTransform(virtualScreenBase.rectTransform);
                }
                else {
                    AddMissingReferenceGUIHierarchyWindow(newGUIHierarchyWindow);
                }
                if(virtualScreen != null && virtualScreen.rectTransform != null)
                {
                    newGUIHierarchyWindow.SetVirtualScreenRectTransform(virtualScreen.rectTransform);
                }
                else {
                    AddMissingReferenceGUIHierarchyWindow(newGUIHierarchyWindow);
                }
                if(windowCanvas != null && windowCanvas.canvas != null) {
                    newGUIHierarchyWindow.SetWindowCanvas(windowCanvas.canvas);
                }
                else {
                    AddMissingReferenceGUIHierarchyWindow(newGUIHierarchyWindow);
                }
                newGUIHierarchyWindow.SetPingNewWindow(editor.pingNewWindow);

                newGUIHierarchyWindow.ConcealHierarchy();
                
                newGUIHierarchyWindow.SetVirtualScreen(virtualScreen);
                k.events.AddToReceivers(newGUIHierarchyWindow.gameObject);
			    if( customWindow ) {
				    newGUIHierarchyWindow.left = customWindow.left;
				    newGUIHierarchyWindow.top = customWindow.top;
				    // Sizes are divided by the skin size and truncated: a width of 600 at skin
				    // size 1.5 becomes 400, and 601 also becomes 400.
				    newGUIHierarchyWindow.width = (int) ((customWindow.width + 0.0f) / kGlobals.skinSize);
				    newGUIHierarchyWindow.height = (int) ((customWindow.height + 0.0f) / kGlobals.skinSize);
				    newGUIHierarchyWindow.SetAlign(customWindow.horizontalAlign, customWindow.verticalAlign);
				    newGUIHierarchyWindow.horizontalOffset = customWindow.horizontalOffset;
				    newGUIHierarchyWindow.verticalOffset = customWindow.verticalOffset;
				    newGUIHierarchyWindow.draggable = customWindow.draggable;
				    newGUIHierarchyWindow.customWindow = customWindow;
				    newGUIHierarchyWindow.InitializeCustomWindow();
				    newGUIHierarchyWindow.GetWindowReference();
				    kWindow window = newGUIHierarchyWindow.window;
				    // Title, icon, close and type settings come from the custom window's kWindow
				    // when it has one.
				    if( window ) {
					    newGUIHierarchyWindow.closable = window.closable;
					    newGUIHierarchyWindow.iconType = window.iconType;
					    newGUIHierarchyWindow.titleAlign = window.titleAlign;
					    newGUIHierarchyWindow.windowType = window.windowType;
					    newGUIHierarchyWindow.window = window;
				    }
			    }
                // Awake is called by hand after all fields are set, so it sees the copied layout
                // values. SetLayoutDefault follows it.
                newGUIHierarchyWindow.Awake();
				
				newGUIHierarchyWindow.SetLayoutDefault(this);

                AddGUIHierarchyWindow(newGUIHierarchyWindow);
            
            }
		}
    }
    
    public void AddGUIHierarchyWindow(GUIHierarchyWindow newGUIHierarchyWindow)
    {
        guiHierarchyWindows = guiHierarchyWindows.Concat(new GUIHierarchyWindow[] { newGUIHierarchyWindow }).ToArray();
    }

    /// <summary>
    /// Creates the virtual screen under a reused or new base. It is anchored bottom-right in
    /// right-to-left mode and bottom-left otherwise. It is given an empty, clear image and zero
    /// visibility, so it only marks an area. UpdateWorldCanvases then drives its visibility every
    /// frame.
    /// </summary>
    public virtual GUIHierarchyVirtualScreen CreateVirtualScreen()
    {
        if(virtualScreenBase == null) {
            virtualScreenBase = manager.CreateGUIHierarchyElement("virtualScreenBase", transform);
        }
        virtualScreenBase.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		RectTransform virtualScreenGO = manager.CreateUIElement("virtualScreen", virtualScreenBase.transform);
        
        GUIHierarchyVirtualScreen newVirtualScreen = virtualScreenGO.gameObject.AddComponent<GUIHierarchyVirtualScreen>();
        newVirtualScreen.rectTransform = virtualScreenGO;
        newVirtualScreen.CreateRectTransformData(TextAnchor.MiddleCenter, manager.isRTL ? TextAnchor.LowerRight : TextAnchor.LowerLeft, Vector2.zero);
        newVirtualScreen.SetDynamicRectTransform(true);
        newVirtualScreen.Initialize();
        newVirtualScreen.SetEmptyImage(true);
        newVirtualScreen.visibility = 0.0f;
        newVirtualScreen.image.color = Color.clear;
        newVirtualScreen.SetManager(manager);
        manager.UpdateVirtualScreen(manager.canvas, virtualScreenBase, newVirtualScreen);
        return newVirtualScreen;
    }

    /// <summary>
    /// Shares controlAndToolBarWrapper with the control bar; whichever bar is built first creates
    /// it, which in InitializeHierarchy is the control bar. The tool bar is given a rect size of
    /// (0, 48).
    /// </summary>
    public virtual GUIHierarchyToolBar CreateToolBar()
    {
        if(controlAndToolBarWrapper == null) {
            controlAndToolBarWrapper = manager.CreateGUIHierarchyElement("controlAndToolBarWrapper", transform);
            controlAndToolBarWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        }

        RectTransform toolBarGO = manager.CreateUIElement("toolBar", controlAndToolBarWrapper.transform);
		GUIHierarchyToolBar newGUIHierarchyToolBar = toolBarGO.gameObject.AddComponent<GUIHierarchyToolBar>();
        newGUIHierarchyToolBar.rectTransform = toolBarGO;
        newGUIHierarchyToolBar.CreateRectTransformData(TextAnchor.UpperCenter, TextAnchor.LowerCenter, new Vector2(0, 48));
		newGUIHierarchyToolBar.SetManager(manager);

		newGUIHierarchyToolBar.SetLayoutDefault(this);
        
        k.events.AddToReceivers(newGUIHierarchyToolBar.gameObject);
        return newGUIHierarchyToolBar;
    }
    
    /// <summary>
    /// Builds the dark settings page, 300 wide, and adds it to pages. Unlike the other pages it
    /// stays unconcealed at creation, except in VR headset mode.
    /// </summary>
    public virtual GUIHierarchySettingsPage CreateSettingsPage()
    {
        if(manager)
        {
		    GUIHierarchySettingsPage newGUIHierarchyPage = manager.CreateUIElement("page[Settings]",  pagesWrapper.transform).gameObject.AddComponent<GUIHierarchySettingsPage>();
            newGUIHierarchyPage.scrollableContent = false;
            newGUIHierarchyPage.titleAlign = WindowTitleAlign.Side;
            newGUIHierarchyPage.windowType = WindowType.Header;
            newGUIHierarchyPage.style = PageStyle.Dark;
		    newGUIHierarchyPage.pageWidth = 300;
		    newGUIHierarchyPage.SetManager(manager);
	        
            newGUIHierarchyPage.SetLayoutDefault(this);

		    k.events.AddToReceivers(newGUIHierarchyPage.gameObject);
            
            if(kGlobals.vrHeadsetMode)
            {
                newGUIHierarchyPage.ConcealHierarchy();
            }
            pages = pages.Concat(new GUIHierarchyPage[]{ newGUIHierarchyPage }).ToArray();
            
            return newGUIHierarchyPage;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds the related page, 325 wide, concealed until UpdatePageType shows it.
    /// </summary>
    public virtual GUIHierarchyRelatedPage CreateRelatedPage()
    {
        if(manager)
        {
		    GUIHierarchyRelatedPage newGUIHierarchyPage = manager.CreateUIElement("page[Related]",  pagesWrapper.transform).gameObject.AddComponent<GUIHierarchyRelatedPage>();
            newGUIHierarchyPage.scrollableContent = false;
            newGUIHierarchyPage.titleAlign = WindowTitleAlign.Side;
            newGUIHierarchyPage.windowType = WindowType.Header;
            newGUIHierarchyPage.style = PageStyle.Light;
		    newGUIHierarchyPage.pageWidth = 325;
		    newGUIHierarchyPage.SetManager(manager);
	        
            newGUIHierarchyPage.SetLayoutDefault(this);

		    k.events.AddToReceivers(newGUIHierarchyPage.gameObject);
            newGUIHierarchyPage.ConcealHierarchy();
            
			pages = pages.Concat(new GUIHierarchyPage[]{ newGUIHierarchyPage }).ToArray();
            
            return newGUIHierarchyPage;
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Builds the info page, 300 wide and concealed, and hands it to the info page service.
    /// </summary>
    public virtual GUIHierarchyInfoPage CreateInfoPage()
    {
		if(manager)
        {
		    GUIHierarchyInfoPage newGUIHierarchyPage = manager.CreateUIElement("page[Info]",  pagesWrapper.transform).gameObject.AddComponent<GUIHierarchyInfoPage>();
            newGUIHierarchyPage.scrollableContent = false;
            newGUIHierarchyPage.titleAlign = WindowTitleAlign.Side;
            newGUIHierarchyPage.windowType = WindowType.Header;
            newGUIHierarchyPage.style = PageStyle.Light;
		    newGUIHierarchyPage.pageWidth = 300;
		    newGUIHierarchyPage.SetManager(manager);
	        
            newGUIHierarchyPage.SetLayoutDefault(this);

		    k.events.AddToReceivers(newGUIHierarchyPage.gameObject);
            newGUIHierarchyPage.ConcealHierarchy();
            
			pages = pages.Concat(new GUIHierarchyPage[]{ newGUIHierarchyPage }).ToArray();
			k.infoPage.SetGUIHierarchyInfoPage(newGUIHierarchyPage);
            
            return newGUIHierarchyPage;
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Builds the help page, 300 wide and concealed.
    /// </summary>
    public virtual GUIHierarchyHelpPage CreateHelpPage()
    {
        if(manager)
        {
		    GUIHierarchyHelpPage newGUIHierarchyPage = manager.CreateUIElement("page[Help]",  pagesWrapper.transform).gameObject.AddComponent<GUIHierarchyHelpPage>();
            newGUIHierarchyPage.scrollableContent = false;
            newGUIHierarchyPage.titleAlign = WindowTitleAlign.Side;
            newGUIHierarchyPage.windowType = WindowType.Header;
            newGUIHierarchyPage.style = PageStyle.Light;
		    newGUIHierarchyPage.pageWidth = 300;
		    newGUIHierarchyPage.SetManager(manager);
	        
            newGUIHierarchyPage.SetLayoutDefault(this);

		    k.events.AddToReceivers(newGUIHierarchyPage.gameObject);
            newGUIHierarchyPage.ConcealHierarchy();
            
			pages = pages.Concat(new GUIHierarchyPage[]{ newGUIHierarchyPage }).ToArray();
            
            return newGUIHierarchyPage;
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Not called by InitializeHierarchy. It builds the search page, 370 wide, stores it as
    /// menu3DSearchPage and adds it to pages, so ShowPage and HidePage can use it only after this
    /// call.
    /// </summary>
    public virtual GUIHierarchyMenu3DSearchPage CreateMenu3DSearchPage(Menu3DSearchPage _menu3DSearchPage)
    {
        if(manager)
        {
		    GUIHierarchyMenu3DSearchPage newGUIHierarchyPage = manager.CreateUIElement("page[Menu3DSearch]",  pagesWrapper.transform).gameObject.AddComponent<GUIHierarchyMenu3DSearchPage>();
            newGUIHierarchyPage.scrollableContent = false;
            newGUIHierarchyPage.titleAlign = WindowTitleAlign.Side;
            newGUIHierarchyPage.windowType = WindowType.Header;
            newGUIHierarchyPage.style = PageStyle.Light;
		    newGUIHierarchyPage.pageWidth = 370;
		    newGUIHierarchyPage.SetManager(manager);
	        
            newGUIHierarchyPage.SetLayoutDefault(this);

		    k.events.AddToReceivers(newGUIHierarchyPage.gameObject);
            newGUIHierarchyPage.ConcealHierarchy();
            
			pages = pages.Concat(new GUIHierarchyPage[]{ newGUIHierarchyPage }).ToArray();
			menu3DSearchPage = newGUIHierarchyPage;
            
            return newGUIHierarchyPage;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds the draw tool under the virtual screen and queues it as a missing-reference window,
    /// so it gets the window canvas once that exists. Its colour and line panels are created after
    /// Initialize and parented to the draw tool's panel wrapper, then each panel is set as the
    /// other's neighbour.
    /// </summary>
    public virtual GUIHierarchyWindowDrawTool CreateDrawTool()
    {
        if(manager)
        {
            GUIHierarchyWindowDrawTool newGUIHierarchyDrawTool = manager.CreateUIElement("drawTool",  virtualScreen.transform).gameObject.AddComponent<GUIHierarchyWindowDrawTool>();

            newGUIHierarchyDrawTool.draggable = false;
            newGUIHierarchyDrawTool.closable = false;
            newGUIHierarchyDrawTool.windowType = WindowType.Panel;
            newGUIHierarchyDrawTool.SetManager(manager);

            newGUIHierarchyDrawTool.SetVirtualScreen(virtualScreen);
 	        
            newGUIHierarchyDrawTool.SetLayoutDefault(this);

            k.events.AddToReceivers(newGUIHierarchyDrawTool.gameObject);
            newGUIHierarchyDrawTool.ConcealHierarchy();
            k.drawTool.SetGUIHierarchyDrawTool(newGUIHierarchyDrawTool);

            AddMissingReferenceGUIHierarchyWindow(newGUIHierarchyDrawTool);
            newGUIHierarchyDrawTool.Initialize();
            newGUIHierarchyDrawTool.SetGUIHierarchyDrawToolPanel(CreateDrawToolPanel(newGUIHierarchyDrawTool, GUIHierarchyWindowDrawToolPanelType.Color), GUIHierarchyWindowDrawToolPanelType.Color);
            newGUIHierarchyDrawTool.SetGUIHierarchyDrawToolPanel(CreateDrawToolPanel(newGUIHierarchyDrawTool, GUIHierarchyWindowDrawToolPanelType.Line), GUIHierarchyWindowDrawToolPanelType.Line);
            
            newGUIHierarchyDrawTool.colorPanel.neighbour = newGUIHierarchyDrawTool.linePanel;
            newGUIHierarchyDrawTool.linePanel.neighbour = newGUIHierarchyDrawTool.colorPanel;
            
            return newGUIHierarchyDrawTool;

        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds a fixed, non-closable panel named after its type, for example "drawToolPanel_Color"
    /// or "drawToolPanel_Line", under the draw tool's panel wrapper.
    /// </summary>
    public virtual GUIHierarchyWindowDrawToolPanel CreateDrawToolPanel(GUIHierarchyWindowDrawTool newGUIHierarchyDrawTool, GUIHierarchyWindowDrawToolPanelType type)
    {
        if(manager)
        {
            GUIHierarchyWindowDrawToolPanel newGUIHierarchyDrawToolPanel = manager.CreateUIElement("drawToolPanel_" + type,  newGUIHierarchyDrawTool.panelWrapper.transform).gameObject.AddComponent<GUIHierarchyWindowDrawToolPanel>();

            newGUIHierarchyDrawToolPanel.guiHierarchyDrawTool = newGUIHierarchyDrawTool;
            newGUIHierarchyDrawToolPanel.draggable = false;
            newGUIHierarchyDrawToolPanel.closable = false;
            newGUIHierarchyDrawToolPanel.windowType = WindowType.Panel;
            newGUIHierarchyDrawToolPanel.SetManager(manager);

            newGUIHierarchyDrawToolPanel.SetVirtualScreen(virtualScreen);

            k.events.AddToReceivers(newGUIHierarchyDrawToolPanel.gameObject);
            newGUIHierarchyDrawToolPanel.ConcealHierarchy();
            
            return newGUIHierarchyDrawToolPanel;

        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds the fixed popup menu under its wrapper, or under the virtual screen base when there
    /// is no wrapper, concealed until shown.
    /// </summary>
    public virtual GUIHierarchyPopupMenu CreatePopupMenu()
    {
        if(manager)
        {
            GUIHierarchyPopupMenu newGUIHierarchyPopupMenu = manager.CreateUIElement("popupMenu",  popupMenuWrapper != null ? popupMenuWrapper.transform : virtualScreenBase.transform).gameObject.AddComponent<GUIHierarchyPopupMenu>();

            newGUIHierarchyPopupMenu.draggable = false;
            newGUIHierarchyPopupMenu.closable = false;
            newGUIHierarchyPopupMenu.windowType = WindowType.Panel;
            newGUIHierarchyPopupMenu.SetManager(manager);

            newGUIHierarchyPopupMenu.SetVirtualScreen(virtualScreen);

            newGUIHierarchyPopupMenu.SetLayoutDefault(this);

            k.events.AddToReceivers(newGUIHierarchyPopupMenu.gameObject);
            newGUIHierarchyPopupMenu.ConcealHierarchy();
            return newGUIHierarchyPopupMenu;

        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Builds an event popup menu, links it with the given EventPopupMenu in both directions and
    /// stores it in guiHierarchyEventPopupMenu, replacing any earlier one. It needs both a manager
    /// and a virtual screen base, else null is returned.
    /// </summary>
    public virtual GUIHierarchyWindowEventPopupMenu CreateEventPopupMenu(EventPopupMenu _eventPopupMenu)
    {
        if(manager && virtualScreenBase)
        {
            Transform parentTransform = popupMenuWrapper != null ? popupMenuWrapper.transform : virtualScreenBase.transform;
            GUIHierarchyWindowEventPopupMenu newGUIHierarchyEventPopupMenu = manager.CreateUIElement("eventpopupMenu",  parentTransform).gameObject.AddComponent<GUIHierarchyWindowEventPopupMenu>();

            newGUIHierarchyEventPopupMenu.draggable = false;
            newGUIHierarchyEventPopupMenu.closable = false;
            newGUIHierarchyEventPopupMenu.windowType = WindowType.Panel;
            newGUIHierarchyEventPopupMenu.SetManager(manager);

            newGUIHierarchyEventPopupMenu.SetVirtualScreen(virtualScreen);

            newGUIHierarchyEventPopupMenu.SetLayoutDefault(this);

            k.events.AddToReceivers(newGUIHierarchyEventPopupMenu.gameObject);
            newGUIHierarchyEventPopupMenu.ConcealHierarchy();
            
            newGUIHierarchyEventPopupMenu.eventPopupMenu = _eventPopupMenu;
            _eventPopupMenu.SetGUIHierarchyWindowEventPopupMenu(newGUIHierarchyEventPopupMenu);
            
            guiHierarchyEventPopupMenu = newGUIHierarchyEventPopupMenu;
            
            return newGUIHierarchyEventPopupMenu;

        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Same as the event popup menu, but the new menu is also initialized and shown at once. It
    /// then receives click events through RegisterPointerClick.
    /// </summary>
    public virtual GUIHierarchyWindowDataFilterPopupMenu CreateDataFilterPopupMenu(DataFilterPopupMenu _dataFilterPopupMenu)
    {
        if(manager && virtualScreenBase)
        {
            Transform parentTransform = popupMenuWrapper != null ? popupMenuWrapper.transform : virtualScreenBase.transform;
            GUIHierarchyWindowDataFilterPopupMenu newGUIHierarchyDataFilterPopupMenu = manager.CreateUIElement("dataFilterPopupMenu",  parentTransform).gameObject.AddComponent<GUIHierarchyWindowDataFilterPopupMenu>();

            newGUIHierarchyDataFilterPopupMenu.draggable = false;
            newGUIHierarchyDataFilterPopupMenu.closable = false;
            newGUIHierarchyDataFilterPopupMenu.windowType = WindowType.Panel;
            newGUIHierarchyDataFilterPopupMenu.SetManager(manager);

            newGUIHierarchyDataFilterPopupMenu.SetVirtualScreen(virtualScreen);

            newGUIHierarchyDataFilterPopupMenu.SetLayoutDefault(this);

            k.events.AddToReceivers(newGUIHierarchyDataFilterPopupMenu.gameObject);
            newGUIHierarchyDataFilterPopupMenu.ConcealHierarchy();
            
            newGUIHierarchyDataFilterPopupMenu.dataFilterPopupMenu = _dataFilterPopupMenu;
            _dataFilterPopupMenu.SetGUIHierarchyWindowDataFilterPopupMenu(newGUIHierarchyDataFilterPopupMenu);
            
            guiHierarchyDataFilterPopupMenu = newGUIHierarchyDataFilterPopupMenu;
            guiHierarchyDataFilterPopupMenu.Initialize();
            guiHierarchyDataFilterPopupMenu.Show();
            return newGUIHierarchyDataFilterPopupMenu;

        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds the joystick manager under the virtual screen base. SetMouseOver compares against its
    /// rect.
    /// </summary>
    public virtual GUIHierarchyJoystickManager CreateJoystickManager()
    {
        if(manager)
        {
            GUIHierarchyJoystickManager newGUIHierarchyJoystickManager = manager.CreateUIElement("joystickManager",  virtualScreenBase.transform).gameObject.AddComponent<GUIHierarchyJoystickManager>();

            newGUIHierarchyJoystickManager.SetManager(manager);

            newGUIHierarchyJoystickManager.SetVirtualScreen(virtualScreen);

            newGUIHierarchyJoystickManager.SetLayoutDefault(this);

            return newGUIHierarchyJoystickManager;
        }
        else
        {
            return null;
        }
    }
    
    public virtual GUIHierarchyThumbnailManager CreateThumbnailManager()
    {
        if(manager)
        {
            GUIHierarchyThumbnailManager newGUIHierarchyThumbnailManager = manager.CreateUIElement("thumbnailManager",  virtualScreenBase.transform).gameObject.AddComponent<GUIHierarchyThumbnailManager>();

            newGUIHierarchyThumbnailManager.SetManager(manager);

            newGUIHierarchyThumbnailManager.SetVirtualScreen(virtualScreen);

            newGUIHierarchyThumbnailManager.SetLayoutDefault(this);

            return newGUIHierarchyThumbnailManager;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds a concealed side bar under the virtual screen with offsets of -1 and updatePosition
    /// turned off.
    /// </summary>
    public virtual GUIHierarchySideBar CreateSideBar(string name)
    {
        if(manager)
        {
            GUIHierarchySideBar newGUIHierarchySideBar = manager.CreateUIElement(name,  virtualScreen.transform).gameObject.AddComponent<GUIHierarchySideBar>();
            newGUIHierarchySideBar.SetManager(manager);

            newGUIHierarchySideBar.horizontalOffset = -1;
            newGUIHierarchySideBar.verticalOffset = -1;
            newGUIHierarchySideBar.updatePosition = false;
            newGUIHierarchySideBar.SetLayoutDefault(this);
            newGUIHierarchySideBar.SetVirtualScreen(virtualScreen);

            k.events.AddToReceivers(newGUIHierarchySideBar.gameObject);
            newGUIHierarchySideBar.ConcealHierarchy();
            return newGUIHierarchySideBar;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds the watermark wrapper under this layout with a horizontal layout group whose children
    /// are aligned to the lower right.
    /// </summary>
    public virtual GUIHierarchyWaterMarkWrapper CreateWaterMarkWrapper() {
        GUIHierarchyWaterMarkWrapper element = manager.CreateUIElement("waterMarkWrapper", transform).gameObject.AddComponent<GUIHierarchyWaterMarkWrapper>();
        element.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        
        element.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        element.layoutGroupSettings.childAlignment = TextAnchor.LowerRight;
        element.layoutGroupSettings.childAlignmentMirror = true;
        element.SetHorizontalLayoutGroup(element.layoutGroupSettings);

        element.SetManager(manager);
        element.horizontalOffset = -1;
        element.verticalOffset = 0;
        element.SetVerticalClamp(false);
        element.updatePosition = false;
        return element;
    }

    /// <summary>
    /// Creates the watermark wrapper as well and stores it in waterMarkWrapper. Its id
    /// "WaterMarkLogo" is the one OnControlIconClick checks to leave full screen. The logo starts
    /// invisible, with its icon's colour alpha at 0, and a CanvasGroup is added for fading it.
    /// </summary>
    public virtual GUIHierarchyControlIcon CreateWaterMarkLogo() {
        waterMarkWrapper = CreateWaterMarkWrapper();
        waterMarkWrapper.horizontalAlign = HorizontalAlign.Right;
        
        GUIHierarchyControlIcon element = manager.CreateUIElement("waterMarkLogo", waterMarkWrapper.transform).gameObject.AddComponent<GUIHierarchyControlIcon>(); 
        element = (GUIHierarchyControlIcon) manager.SetupGUIHierarchyButton(element, "", "GUI Control Bar Logo");
        element.SetManager(manager);
        element.controlIconStruct = new ControlIconStruct();
        element.controlIconStruct.id = "WaterMarkLogo";
        element.controlIconStruct.visible = true;
        element.visibility = 0.0f;
        element.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        element.layoutElementSettings.preferredHeight = 44;
        element.SetLayoutElement(element.layoutElementSettings);

        element.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // RectOffset takes left, right, top, bottom, so this gives 8 units of padding on the left
        // and 16 on the right.
        element.layoutGroupSettings.padding = new RectOffset(8, 16, 0, 0);
        element.layoutGroupSettings.paddingMirror = true;
        element.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        element.SetHorizontalLayoutGroup(element.layoutGroupSettings);
        
        if(element.icon)
        {
            element.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            element.icon.layoutElementSettings.preferredWidth = element.icon.imageData.GetWidth();
            element.icon.layoutElementSettings.preferredHeight = element.icon.imageData.GetHeight();
            element.icon.SetLayoutElement(element.icon.layoutElementSettings);

            Color newImageColor = element.icon.image.color;
            newImageColor.a = 0;
            element.icon.image.color = newImageColor;
        }

        element.canvasGroup = element.gameObject.AddComponent<CanvasGroup>();
        return element;
    }

    /// <summary>
    /// Must run after CreateWaterMarkLogo, because it stores waterMarkLogo on the new control bar.
    /// The control bar is given a rect size of (0, 44).
    /// </summary>
    public virtual GUIHierarchyControlBar CreateControlBar()
    {
        if(controlAndToolBarWrapper == null) {
            controlAndToolBarWrapper = manager.CreateGUIHierarchyElement("controlAndToolBarWrapper", transform);
            controlAndToolBarWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        }

        RectTransform controlBarGO = manager.CreateUIElement("controlBar", controlAndToolBarWrapper.transform);
		GUIHierarchyControlBar newGUIHierarchyControlBar = controlBarGO.gameObject.AddComponent<GUIHierarchyControlBar>();
        newGUIHierarchyControlBar.rectTransform = controlBarGO;
        newGUIHierarchyControlBar.CreateRectTransformData(TextAnchor.LowerCenter, TextAnchor.UpperCenter, new Vector2(0, 44));
		newGUIHierarchyControlBar.SetManager(manager);
		
		newGUIHierarchyControlBar.SetLayoutDefault(this);
        newGUIHierarchyControlBar.waterMarkLogo = waterMarkLogo;
        
        k.events.AddToReceivers(newGUIHierarchyControlBar.gameObject);
        return newGUIHierarchyControlBar;
    }

    /// <summary>
    /// Finds how strongly the current camera is faded and stores it in currentFadeScreenAlpha,
    /// which dims the labels. The animated part comes from the first fade screen that is attached
    /// to the current camera and on its culling mask. The transition part comes from the camera's
    /// current transition. The larger of the two is square-rooted.
    /// </summary>
    public virtual void UpdateFadeScreens()
    {
        int i = 0;
        animatedFadeScreenAlpha = 0;

        for(i = 0; i < fadeScreens.Length; i++)
        {
			if(fadeScreens[i] != null)
			{
				if(fadeScreens[i].attachToCamera == k.cameraManager.GetCurrentCamera().GetCameraComponent())
				{
					if(k.cameraManager.IsLayerOnLayerMask(fadeScreens[i].gameObject.layer, k.cameraManager.GetCurrentCamera().GetCameraComponent().cullingMask))
					{
				    	// Doubled: a fade screen alpha of 0.3 counts as 0.6, and 0.5 already
				    	// counts as fully faded.
				    	animatedFadeScreenAlpha = fadeScreens[i].color.a * 2;
						break;
					}
				}
			}
        }

        transitionFadeScreenAlpha = 0.0f;
        currentCameraTransition = k.cameraManager.GetCurrentTransition();
		
        if(currentCameraTransition != null)
        {
            switch(currentCameraTransition.transitionType)
            {
                case(TransitionType.Match):
                    transitionFadeScreenAlpha = 0.0f;
                    break;
                case(TransitionType.Switch):
                    // A switch forms a triangle over the transition, peaking at the midpoint:
                    // smoothTime 0.25 gives 0.5, 0.5 gives 1, and 0.75 gives 0.5.
                    if(currentCameraTransition.smoothTime < 0.5f)
                    {
                        transitionFadeScreenAlpha = currentCameraTransition.smoothTime * 2.0f;
                    }
                    else if(currentCameraTransition.smoothTime >= 0.5f)
                    {
                        transitionFadeScreenAlpha = 1.0f - (currentCameraTransition.smoothTime - 0.5f) * 2.0f;
                    }
                    break;
                case(TransitionType.FadingMatch):
                case(TransitionType.TransformedFadingMatch):
                    // Fading matches hold full fade for the first half and then ramp down:
                    // smoothTime 0.75 gives 0.5, and 1.0 gives 0.
                    if(currentCameraTransition.smoothTime < 0.5f)
                    {
                        transitionFadeScreenAlpha = 1.0f;
                    }
                    else
                    {
                        transitionFadeScreenAlpha = 1.0f - (currentCameraTransition.smoothTime - 0.5f) * 2.0f;
                    }
                    break;
            }
        }

        // The square root lifts small values: 0.25 becomes 0.5. A doubled fade screen alpha above
        // 1 stays above 1, for example 0.8 becomes about 1.26.
        currentFadeScreenAlpha = Mathf.Sqrt(Mathf.Max(animatedFadeScreenAlpha, transitionFadeScreenAlpha));
    }

    float animatedFadeScreenAlpha;
    float transitionFadeScreenAlpha;

    /// <summary>
    /// State for fading all labels in and out when kGlobals.texts changes, run as a lerp from an
    /// endpoint with its own progress value.
    /// </summary>
    private float globalsTextsAlpha;
    private float desiredGlobalsTextsAlpha;
    private float lastDesiredGlobalsTextsAlpha;
    private float globalsTextsAlphaLerpFrom;
    private float globalsTextsAlphaLerpTo = 1.0f;
    private float globalsTextsAlphaLerpProgress;

    /// <summary>
    /// Sets the alpha of the label, hint and mirror groups each frame. Alpha is the label base
    /// alpha minus the camera fade, times the global text fade. A group is only added on the frame
    /// its field is null, so alpha control starts on the following frame. Nothing happens without a
    /// mirror wrapper.
    /// </summary>
    public virtual void UpdateText2DWrapperCanvasGroups()
    {
        vrMode = kGlobals.vr || kGlobals.split;

        if(text2DMirrorWrapper != null)
        {
            if(text2DWrapperCanvasGroup == null)
            {
                text2DWrapperCanvasGroup = text2DWrapper.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
            
                desiredGlobalsTextsAlpha = kGlobals.texts ? 1.0f : 0.0f;

                // When kGlobals.texts flips, the fade restarts from the full on or off endpoint,
                // not from the current value. Both values start at 0, so texts on at startup fade
                // in from 0, and texts off at startup stays at 0.
                if(lastDesiredGlobalsTextsAlpha != desiredGlobalsTextsAlpha)
                {
                    if(desiredGlobalsTextsAlpha > 0.0f)
                    {
                        globalsTextsAlphaLerpFrom = 0.0f;
                        globalsTextsAlphaLerpTo = 1.0f;
                    }
                    else
                    {
                        globalsTextsAlphaLerpFrom = 1.0f;
                        globalsTextsAlphaLerpTo = 0.0f;
                    }

                    lastDesiredGlobalsTextsAlpha = desiredGlobalsTextsAlpha;
                    globalsTextsAlphaLerpProgress = 0.0f;
                }

                if(globalsTextsAlpha != desiredGlobalsTextsAlpha)
                {
                    // Progress grows by fadeSpeed per second, so a fadeSpeed of 2 finishes in
                    // about half a second. At progress 1 the value snaps to the target.
                    globalsTextsAlphaLerpProgress += Time.deltaTime * k.textManager.fadeSpeed;

                    globalsTextsAlpha = Mathf.Lerp(globalsTextsAlphaLerpFrom, globalsTextsAlphaLerpTo, globalsTextsAlphaLerpProgress);

                    if(globalsTextsAlphaLerpProgress >= 1.0f)
                    {
                        globalsTextsAlpha = desiredGlobalsTextsAlpha;
                    }
                }

                // For example, a base alpha of 1 with a fade of 0.5 and texts fully on gives 0.5.
                // The hint group copies this value.
                text2DWrapperCanvasGroup.alpha = (text2DAlpha - currentFadeScreenAlpha) * globalsTextsAlpha;
                hintWrapperCanvasGroup.alpha = text2DWrapperCanvasGroup.alpha;
            }

            if(text2DMirrorWrapperCanvasGroup == null)
            {
                text2DMirrorWrapperCanvasGroup = text2DMirrorWrapper.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                // The mirror labels follow the main label alpha only in VR or split view. They
                // take input only while visible, and their GameObject is switched on or off with
                // vrMode.
                text2DMirrorWrapperCanvasGroup.alpha = vrMode ? text2DWrapperCanvasGroup.alpha : 0.0f;
                if(text2DMirrorWrapperCanvasGroup.alpha == 0.0f)
                {
                    text2DMirrorWrapperCanvasGroup.blocksRaycasts = false;
                }
                else
                {
                    text2DMirrorWrapperCanvasGroup.blocksRaycasts = true;
                }
                if(vrMode != text2DMirrorWrapperCanvasGroup.gameObject.activeSelf)
                {
                    text2DMirrorWrapperCanvasGroup.gameObject.SetActive(vrMode);
                }
            }
        }
    }

    /// <summary>
    /// Pushes the alpha modifier to every found line, but only when the value differs from the last
    /// one pushed.
    /// </summary>
    public virtual void UpdateLinesAlpha(float _alpha)
    {
        int i = 0;
        if(linesAlpha != _alpha)
        {
            for(i = 0; i < lines.Length; i++)
            {
                lines[i].SetAlphaModifier(_alpha);
            }
            linesAlpha = _alpha;
        }
    }

    /// <summary>
    /// Sets the alpha and input state of the window, side bar and draw tool image groups. Each
    /// group is added on the first call and driven from the next call on. Alpha 0 always turns off
    /// raycasts and interaction, so hidden windows and side bars cannot be clicked.
    /// </summary>
    public virtual void UpdateWindowWrapperCanvasGroup()
    {       
        if(windowCanvas != null && windowCanvas.canvas != null)
        {
            if(windowWrapperCanvasGroup == null)
            {
                windowWrapperCanvasGroup = windowCanvas.canvas.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                // Windows are hidden during VR, drawing, screenshots or when windows are globally
                // off. Otherwise they follow currentWindowAlpha, which SetWindowAlpha animates.
                windowWrapperCanvasGroup.alpha = kGlobals.vr || kGlobals.drawing || kGlobals.screenshot || !kGlobals.windowsVisible ? 0 : currentWindowAlpha;
                if(windowWrapperCanvasGroup.alpha == 0)
                {
                    windowWrapperCanvasGroup.blocksRaycasts = false;
                    windowWrapperCanvasGroup.interactable = false;
                }
                else
                {
                    windowWrapperCanvasGroup.blocksRaycasts = true;
                    windowWrapperCanvasGroup.interactable = true;
                }
            }
        }
        
        if(sideBarCanvas != null && sideBarCanvas.canvas != null)
        {
            if(sideBarCanvasGroup == null)
            {
                sideBarCanvasGroup = sideBarCanvas.canvas.gameObject.AddComponent<CanvasGroup>();
            }
            else
            {
                // Side bars are hidden in VR or split view (vrMode as set earlier this frame) and
                // while time is paused.
                sideBarCanvasGroup.alpha = vrMode || Time.timeScale == 0.0f ? 0 : currentWindowAlpha;
                if(sideBarCanvasGroup.alpha == 0)
                {
                    sideBarCanvasGroup.blocksRaycasts = false;
                    sideBarCanvasGroup.interactable = false;
                }
                else
                {
                    sideBarCanvasGroup.blocksRaycasts = true;
                    sideBarCanvasGroup.interactable = true;
                }
            }
        }
		
        if(drawToolImageCanvasGroup != null)
        {
            // The draw tool image eases toward 1 while time is paused and toward 0 otherwise,
            // covering about three times the animation delta of the remaining gap each frame.
            drawToolImageCanvasGroup.alpha = Mathf.Lerp(drawToolImageCanvasGroup.alpha, Time.timeScale == 0.0f ? 1.0f : 0.0f, manager.GetAnimationDeltaTime() * 3);
        }
    }

    /// <summary>
    /// Empty hook called once from InitializeHierarchy; subclasses can prepare the draw tool image
    /// here.
    /// </summary>
    public virtual void ResetDrawToolImage()
    {
    }

    /// <summary>
    /// Per-frame results of the overlap test: the overlapping active labels and their indexes into
    /// activeText2Ds, kept in parallel.
    /// </summary>
    private GUIHierarchyText2D [] intersectingActiveText2Ds = new GUIHierarchyText2D[0];
    private int [] intersectingActiveText2DIndexes = new int[0];
    /// <summary>
    /// text2DDepthOrder[slot] holds an active label index, where the highest slot is drawn on top.
    /// lastText2DDepthOrder holds the order currently on screen, read from the sibling indexes.
    /// </summary>
    private int [] text2DDepthOrder = new int[0];
    private int [] lastText2DDepthOrder = new int[0];
    private int [] filteredText2DDepthOrder = new int[0];
    private int [] filteredLastText2DDepthOrder = new int[0];
    /// <summary>
    /// When true, only overlapping labels are compared for a change in depth order, so labels that
    /// do not touch never cause a reorder.
    /// </summary>
    private bool updateOnlyIntersectingDepth = true;
    private float lastDepth;
    private float minimumDepth;
    private int minimumDepthIndex;
    private int [] missingDepthIndexes;
    private float thisActiveText2DDepth;
    private bool indexFound;
    private Rect textRect1;
    private Rect textRect2;

    /// <summary>
    /// Tells whether an active label index takes part in the depth comparison. With
    /// updateOnlyIntersectingDepth off, every index does.
    /// </summary>
    public virtual bool IntersectingActiveText2DIndexesIncludes(int index)
    {
        int i = 0;
        if(updateOnlyIntersectingDepth)
        {
            for(i = 0; i < intersectingActiveText2DIndexes.Length; i++)
            {
                if(intersectingActiveText2DIndexes[i] == index)
                {
                    return true;      
                }
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Records a label as overlapping unless it is already listed, which is checked by reference.
    /// It returns false for an existing entry. The index is stored alongside, keeping both arrays
    /// the same length.
    /// </summary>
    public virtual bool AddIntersectingActiveText2D(GUIHierarchyText2D[] text2Ds, int index)
    {
        int i = 0;
        for(i = 0; i < intersectingActiveText2Ds.Length; i++)
        {
            if(intersectingActiveText2Ds[i] == text2Ds[index])
            {
                return false;
            }
        }
        intersectingActiveText2Ds = intersectingActiveText2Ds.Concat(new GUIHierarchyText2D[]{ text2Ds[index] }).ToArray();
        intersectingActiveText2DIndexes = intersectingActiveText2DIndexes.Concat(new int[]{ index }).ToArray();
        return true;
    }

    /// <summary>
    /// Tests every ordered pair of non-fixed active labels, so n labels take n×(n-1) tests. Both
    /// labels of each overlapping pair are recorded once. The debug-rect calls are empty hooks in
    /// this class.
    /// </summary>
    public virtual void UpdateText2DIntersection()
    {
        int i = 0;
        int j = 0;

        bool foundIntersectingText2D = false;
        
        intersectingActiveText2Ds = new GUIHierarchyText2D[0];
        intersectingActiveText2DIndexes = new int[0];

        for(i = 0; i < activeText2Ds.Length; i++)
        {
            if(!activeText2Ds[i].text2D.isFixed)
            {
                foundIntersectingText2D = false;
                for(j = 0; j < activeText2Ds.Length; j++)
                {
                    if(i != j)
                    {
                        if(!activeText2Ds[j].text2D.isFixed)
                        {
                            if(Text2DIntersection(activeText2Ds[i], activeText2Ds[j])) {

                                AddDebugRect(activeText2Ds[i].textButton, Color.blue, 0.1f);
                                AddDebugRect(activeText2Ds[j].textButton, Color.green, 0.1f);
                                AddIntersectingActiveText2D(activeText2Ds, i);
                                AddIntersectingActiveText2D(activeText2Ds, j);
                                foundIntersectingText2D = true;
                            }
                        }
                    }
                }
                if(!foundIntersectingText2D)
                {
                    AddDebugRect(activeText2Ds[i].textButton, Color.yellow, 0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Axis-aligned overlap test on the label rects, with strict comparisons, so touching edges do
    /// not count: a rect at x 0 with width 10 does not overlap one at x 10. A missing label or text
    /// button gives false.
    /// </summary>
    public virtual bool Text2DIntersection(GUIHierarchyText2D text1, GUIHierarchyText2D text2)
    {
        if(text1 != null && text1.textButton != null)
        {
            if(text2 != null && text2.textButton != null)
            {
                textRect1 = text1.GetRect();
                textRect2 = text2.GetRect();

                bool xBounds = false;
                bool yBounds = false;
                
                if(textRect1.x < textRect2.x)
                {
                    if(textRect1.x + textRect1.width > textRect2.x)
                    {
                        xBounds = true;
                    }
                }
                else
                {
                    if(textRect2.x + textRect2.width > textRect1.x)
                    {
                        xBounds = true;
                    }
                }
                
                if(textRect1.y < textRect2.y)
                {
                    if(textRect1.y + textRect1.height > textRect2.y)
                    {
                        yBounds = true;
                    }
                }
                else
                {
                    if(textRect2.y + textRect2.height > textRect1.y)
                    {
                        yBounds = true;
                    }
                }
                
                return (xBounds & yBounds);
            }
        }
        return false;
    }

    /// <summary>
    /// Sorts active labels so nearer ones are drawn on top. It reads the current on-screen order,
    /// builds a new order by screen depth, places labels that could not be sorted at the end, and
    /// reorders siblings only when the overlapping labels' relative order changed.
    /// </summary>
    public virtual void UpdateText2DDepth()
    {
        int i = 0;
        int j = 0;

        for(i = 0; i < text2DDepthOrder.Length; i++)
        {
            text2DDepthOrder[i] = -1;
        }

        for(i = 0; i < text2DDepthOrder.Length; i++)
        {
            // Maps each sibling index to the active label that holds it. If no active label has
            // that sibling index, the slot keeps its previous value.
            for(j = 0; j < activeText2Ds.Length; j++)
            {
                if(activeText2Ds[j].rectTransform.GetSiblingIndex() == i)
                {
                    lastText2DDepthOrder[i] = j;
                    break;
                }
            }
        }

        lastDepth = 0;

        // Fills slots from the top down with the next-nearest depth strictly greater than the last
        // one. Depths [5, 2, 9] give slot2 = label 1, slot1 = label 0, slot0 = label 2. A label at
        // depth 0 or behind, or one with the same depth as a chosen label, is never picked.
        for(i = text2DDepthOrder.Length - 1; i >= 0; i--)
        {
            minimumDepth = Mathf.Infinity;
            minimumDepthIndex = -1;
            
            for(j = 0; j < activeText2Ds.Length; j++)
            {
                thisActiveText2DDepth = activeText2Ds[j].text2D.GetScreenPosition().z;
                if(thisActiveText2DDepth < minimumDepth && thisActiveText2DDepth > lastDepth)
                {
                    minimumDepth = thisActiveText2DDepth;
                    minimumDepthIndex = j; 
                }
            }
            
            if(minimumDepthIndex > -1)
            {
                lastDepth = minimumDepth;
                text2DDepthOrder[i] = minimumDepthIndex;
            }
        }
        
        // Collects the labels the selection skipped, in ascending index order.
        missingDepthIndexes = new int[0];

        for(j = 0; j < activeText2Ds.Length; j++)
        {
            indexFound = false;
            for(i = text2DDepthOrder.Length - 1; i >= 0; i--)
            {
                if(text2DDepthOrder[i] == j)
                {
                    indexFound = true;
                    break;
                }
            }
            if(!indexFound)
            {
                missingDepthIndexes = missingDepthIndexes.Concat(new int[]{ j }).ToArray();
            }
        }

        // The unfilled -1 slots sit at the bottom, one for each skipped label. Shifting the sorted
        // entries down and appending the skipped ones puts them on top: depths [4, 1, -3] give
        // [-1, 0, 1] and then [0, 1, 2].
        for(i = 0; i < text2DDepthOrder.Length; i++)
        {
            if(i < text2DDepthOrder.Length - missingDepthIndexes.Length)
            {
                text2DDepthOrder[i] = text2DDepthOrder[i + missingDepthIndexes.Length];
            }
            else
            {
                text2DDepthOrder[i] = missingDepthIndexes[i - (text2DDepthOrder.Length - missingDepthIndexes.Length)];
            }
        }

        orderChange = false;
        filteredLastText2DDepthOrder = new int[0];
        for(i = 0; i < lastText2DDepthOrder.Length; i++)
        {
            if(IntersectingActiveText2DIndexesIncludes(lastText2DDepthOrder[i]))
            {
                filteredLastText2DDepthOrder = filteredLastText2DDepthOrder.Concat(new int[]{ lastText2DDepthOrder[i] }).ToArray();
            }
        }
        filteredText2DDepthOrder = new int[0];
        for(i = 0; i < text2DDepthOrder.Length; i++)
        {
            if(IntersectingActiveText2DIndexesIncludes(text2DDepthOrder[i]))
            {
                filteredText2DDepthOrder = filteredText2DDepthOrder.Concat(new int[]{ text2DDepthOrder[i] }).ToArray();
            }
        }



        // Compares the old and new orders after both are filtered to overlapping labels. Any
        // position that differs marks the order as changed, and only then are the sibling indexes
        // rewritten.
        if(filteredLastText2DDepthOrder.Length == filteredText2DDepthOrder.Length)
        {
            for(i = 0; i < filteredText2DDepthOrder.Length; i++)
            {
                if(filteredLastText2DDepthOrder[i] != filteredText2DDepthOrder[i])
                {
                    orderChange = true;
                }
            }
        }

        if(orderChange)
        {
            UpdateText2DSiblingIndex();
        }
    }
    
    /// <summary>
    /// Applies the new depth order by giving sibling indexes from the highest down, walking the
    /// slots from the top and skipping -1 slots. The local int named k hides the k service accessor
    /// inside this method.
    /// </summary>
    public virtual void UpdateText2DSiblingIndex()
    {
        int k = 0;

        int j = text2DDepthOrder.Length - 1;
        for(k = text2DDepthOrder.Length - 1; k >= 0; k--)
        {
            if(text2DDepthOrder[k] > -1)
            {
                activeText2Ds[text2DDepthOrder[k]].SetSiblingIndex(j);
                j--;
            }
        }
    }

    /// <summary>
    /// Asks each parked label to refresh its visibility.
    /// </summary>
    public virtual void UpdateInavtiveText2Ds()
    {
        int i = 0;
        for(i = 0; i < inactiveText2Ds.Length; i++)
        {
            inactiveText2Ds[i].UpdateVisibility();
        }
    }

    /// <summary>
    /// Applies pending activation requests and does nothing while both queues are empty. A
    /// non-mirror label ends up active if it was requested or already active, was not requested for
    /// deactivation, and has not been added yet; everything else goes to the inactive list. The
    /// queues are then cleared, the depth arrays reset to identity for the new active count, and
    /// each wrapper is moved to the matching parent.
    /// </summary>
    public virtual void UpdateText2DActivation()
    {
        int i = 0;
        if(text2DToActivate.Length > 0 || text2DToDeactivate.Length > 0)
        {
            tempActiveText2Ds = new GUIHierarchyText2D[0];
            tempInactiveText2Ds = new GUIHierarchyText2D[0];
            
            allText2Ds = new GUIHierarchyText2D[0];
            allText2Ds = allText2Ds.Concat(activeText2Ds).ToArray();
            allText2Ds = allText2Ds.Concat(text2DToActivate).ToArray();
            allText2Ds = allText2Ds.Concat(text2DToDeactivate).ToArray();
        
            for(i = 0; i < allText2Ds.Length; i++)
            {
                // Mirror copies are never sorted into either list; they follow their main label
                // when it is reparented below.
                if(!allText2Ds[i].IsMirrorGUIHierarchyText2D())
                {
                    text2DAdded = false;

                    {
                        
                        if(IsGUIHierarchyText2DInArray(allText2Ds[i], text2DToActivate)
                        || IsGUIHierarchyText2DInArray(allText2Ds[i], activeText2Ds))
                        {
                            if(!IsGUIHierarchyText2DInArray(allText2Ds[i], text2DToDeactivate)
                            && !IsGUIHierarchyText2DInArray(allText2Ds[i], tempActiveText2Ds))
                            {
                                tempActiveText2Ds = tempActiveText2Ds.Concat(new GUIHierarchyText2D[]{ allText2Ds[i] }).ToArray();
                                text2DAdded = true;
                            }
                        }
                        if(!text2DAdded)
                        {
                            tempInactiveText2Ds = tempInactiveText2Ds.Concat(new GUIHierarchyText2D[]{ allText2Ds[i] }).ToArray();
                        }
                    }
                }
            }
            activeText2Ds = tempActiveText2Ds;
            inactiveText2Ds = tempInactiveText2Ds;
            
            text2DToActivate = new GUIHierarchyText2D[0];
            text2DToDeactivate = new GUIHierarchyText2D[0];

            // Both orders start as identity, so the first depth pass compares against the order
            // the labels were just placed in.
            text2DDepthOrder = new int[activeText2Ds.Length];
            lastText2DDepthOrder = new int[activeText2Ds.Length];
            for(i = 0; i < text2DDepthOrder.Length; i++)
            {
                text2DDepthOrder[i] = i;
                lastText2DDepthOrder[i] = i;
            }

            int inactiveIndex = 0;
            int activeIndex = 0;
            for(i = 0; i < guiHierarchyText2Ds.Length; i++)
            {
                if(IsGUIHierarchyText2DInArray(guiHierarchyText2Ds[i], activeText2Ds))
                {
                    guiHierarchyText2Ds[i].SetParent((RectTransform)text2DWrapper.transform);
                    guiHierarchyText2Ds[i].SetSiblingIndex(activeIndex);
                    if(guiHierarchyText2Ds[i].GetMirrorGUIHierarchyText2D() != null)
                    {
                        guiHierarchyText2Ds[i].GetMirrorGUIHierarchyText2D().SetParent((RectTransform)text2DMirrorWrapper.transform);
                        guiHierarchyText2Ds[i].SetSiblingIndex(activeIndex);
                    }
                }
                else
                {
                    // An inactive label and its mirror take consecutive sibling indexes under the
                    // inactive wrapper: two labels with mirrors get 0 and 1, then 2 and 3.
                    guiHierarchyText2Ds[i].SetParent((RectTransform)inactiveText2DWrapper.transform);
                    guiHierarchyText2Ds[i].SetSiblingIndex(inactiveIndex);
                    inactiveIndex++;
                    if(guiHierarchyText2Ds[i].GetMirrorGUIHierarchyText2D() != null)
                    {
                        guiHierarchyText2Ds[i].GetMirrorGUIHierarchyText2D().SetParent((RectTransform)inactiveText2DWrapper.transform);
                        guiHierarchyText2Ds[i].GetMirrorGUIHierarchyText2D().SetSiblingIndex(inactiveIndex);
                        inactiveIndex++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches by GameObject rather than by component reference. An empty array gives false.
    /// </summary>
    public virtual bool IsGUIHierarchyText2DInArray(GUIHierarchyText2D text2D, GUIHierarchyText2D [] array)
    {
        int i = 0;

        for(i = 0; i < array.Length; i++)
        {
            if(text2D.gameObject == array[i].gameObject)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a new array without any occurrence of the label; the input array is not changed.
    /// </summary>
    public virtual GUIHierarchyText2D[] RemoveGUIHierarchyText2DFromArray(GUIHierarchyText2D text2D, GUIHierarchyText2D [] array)
    {
        int i = 0;
        GUIHierarchyText2D[] result = new GUIHierarchyText2D[0];

        for(i = 0; i < array.Length; i++)
        {
            if(text2D != array[i])
            {
               result = result.Concat(new GUIHierarchyText2D[]{ array[i] }).ToArray();
            }
        }
        return result;
    }

    /// <summary>
    /// Queues a label to be shown or hidden in the next UpdateText2DActivation. A pending opposite
    /// request is cancelled first, so the last request wins: activating and then deactivating in
    /// the same frame leaves the label inactive.
    /// </summary>
    public virtual void RegisterText2DActive(GUIHierarchyText2D text2D, bool _active)
    {
        if(_active)
        { 
            if(IsGUIHierarchyText2DInArray(text2D, text2DToDeactivate))
            {
                text2DToDeactivate = RemoveGUIHierarchyText2DFromArray(text2D, text2DToDeactivate);
            }
             text2DToActivate = text2DToActivate.Concat(new GUIHierarchyText2D[]{ text2D }).ToArray();
        }
        else
        {
            if(IsGUIHierarchyText2DInArray(text2D, text2DToActivate))
            {
                text2DToActivate = RemoveGUIHierarchyText2DFromArray(text2D, text2DToActivate);
            }
            text2DToDeactivate = text2DToDeactivate.Concat(new GUIHierarchyText2D[]{ text2D }).ToArray();
        }
    }

    /// <summary>
    /// Event form: _params[0] must be a boxed float target alpha. With a positive change speed the
    /// fade starts from the current alpha; otherwise the alpha jumps at once. While the target is
    /// 0, windows stop updating their positions.
    /// </summary>
    public virtual void SetWindowAlpha(object [] _params)
    {
        int i = 0;

        RenderSharp.Debug.Log(gameObject.name + " - SetWindowAlpha " + _params[0]);

        windowAlphaInterpolation = 0;
        desiredWindowAlpha = (float)_params[0];
        if(windowAlphaChangeSpeed > 0)
        {
            originalWindowAlpha = currentWindowAlpha;
        }
        else
        {
            currentWindowAlpha = (float)_params[0];
        }

        if(desiredWindowAlpha > 0.0f)
        {
            for(i = 0; i < guiHierarchyWindows.Length; i++)
            {
                guiHierarchyWindows[i].updatePosition = true;
            }
        }
        else
        {
            for(i = 0; i < guiHierarchyWindows.Length; i++)
            {
                guiHierarchyWindows[i].updatePosition = false;
            }
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps its factor at 1, so once the interpolation passes 1 the current alpha
    /// equals the target and updates stop. At speed 2 a fade takes half a second.
    /// </summary>
    public virtual void UpdateWindowAlpha()
    {
        if(currentWindowAlpha != desiredWindowAlpha)
        {
            currentWindowAlpha = Mathf.Lerp(originalWindowAlpha, desiredWindowAlpha, windowAlphaInterpolation);
            windowAlphaInterpolation += Time.deltaTime * windowAlphaChangeSpeed;
        }
    }

    // debug stuff

    private Vector3 graphOrigo;
    /// <summary>
    /// Graph area size in world units above the screen top, used only by UpdateDebugGraph.
    /// </summary>
    private float graphGap = 11.0f;
    private float graphHeight = 111.0f;
    private float graphWidth = 333.0f;
    
    public float [] graphValues = new float[0];
    /// <summary>
    /// Fixed at 333 samples. graphValues is resized to match on first use.
    /// </summary>
    private Vector3 [] graphPositions = new Vector3[333];
    private Vector3 graphPositionBase;
    private float graphPositionInterpolation;
    private float smoothTimeIndex;
    
    /// <summary>
    /// Draws a debug line graph of the transition fade value over the course of the current camera
    /// transition. Samples up to the transition's progress are filled once, when they are still 0.
    /// Later samples are reset to 0, so a new transition redraws from the start.
    /// </summary>
    public void UpdateDebugGraph()
    {
        graphOrigo = transform.position + Vector3.up * (Screen.height + graphGap);
        Debug.DrawLine(graphOrigo, graphOrigo + Vector3.up * graphHeight, Color.white);
        Debug.DrawLine(graphOrigo, graphOrigo + Vector3.right * graphWidth, Color.white);
        
        if(graphValues.Length != graphPositions.Length)
        {
            graphValues = new float[graphPositions.Length];
        }

        int i = 0;
        for(i = 0; i < graphPositions.Length; i++)
        {
            graphPositionInterpolation = (i + 0.0f) / (graphPositions.Length - 1);

            if(currentCameraTransition != null)
            {
                smoothTimeIndex = Mathf.Floor(currentCameraTransition.smoothTime * graphPositions.Length);
                if(i <= smoothTimeIndex && graphValues[i] == 0.0f)
                {
                    graphValues[i] = transitionFadeScreenAlpha; 
                }
                else if(i > smoothTimeIndex)
                {
                    graphValues[i] = 0.0f;
                }
            }

            graphPositionBase = Vector3.Lerp(graphOrigo, graphOrigo + Vector3.right * graphWidth, graphPositionInterpolation);
            graphPositions[i] = graphPositionBase + Vector3.up * graphValues[i] * graphHeight;
            
            if(i > 0)
            {
                Debug.DrawLine(graphPositions[i - 1], graphPositions[i], Color.yellow);
            }
        }
    }
    
    private Vector3 debugArrowPosition;
    /// <summary>
    /// Outline of an arrow in pixel offsets from the pointer. The last point repeats the first,
    /// closing the shape.
    /// </summary>
    private Vector3 [] debugArrowOffsets = new Vector3[]{ new Vector3(0, 0, 0), new Vector3(0, -14, 0), new Vector3(4, -11, 0), new Vector3(8, -18, 0), new Vector3(10, -18, 0), new Vector3(10, -16, 0), new Vector3(6, -10, 0), new Vector3(11, -9, 0), new Vector3(0, 0, 0) };

    /// <summary>
    /// Draws the arrow outline at the mouse position each Update, as consecutive line segments in
    /// screen pixels.
    /// </summary>
    public void UpdateDebugArrow()
    {
        int i = 0;
        
        debugArrowPosition = Input.mousePosition;

        if(debugArrowOffsets.Length > 1)
        {
            for(i = 0; i < debugArrowOffsets.Length - 1; i++)
            {
                Debug.DrawLine(debugArrowPosition + debugArrowOffsets[i], debugArrowPosition + debugArrowOffsets[i + 1], Color.white);
            }
        }
    }

    /// <summary>
    /// Relays out only active windows, then the popup menu and the draw tool when they exist.
    /// </summary>
    public virtual void ForceUpdateAutoLayoutOnWindows(object [] _params)
    {
        int i = 0;

        for(i = 0; i < guiHierarchyWindows.Length; i++)
        {
            if(guiHierarchyWindows[i].IsActive())
            {
                guiHierarchyWindows[i].UpdateAutoLayout();
            }
        }
        if(popupMenu != null)
        {
            popupMenu.UpdateAutoLayout();
        }
        if(drawTool != null)
        {
            drawTool.UpdateAutoLayout();
        }
    }

    public virtual  void ForceUpdateAutoLayoutOnPages(object [] _params)
    {
        int i = 0;

        for(i = 0; i < pages.Length; i++)
        {
            if(pages[i].IsActive())
            {
                pages[i].UpdateAutoLayout();
            }
        }
    }

    /// <summary>
    /// Brings the given window to the front of the window canvas. Every window moves down one
    /// sibling index, then this one is set to the highest index. It applies only when the window
    /// sits directly under the window canvas's base, which requires separateCanvases.
    /// </summary>
    public virtual void ArrangeWindows(object [] _params)
    {
        int i = 0;
        GUIHierarchyWindow tempElement = (GUIHierarchyWindow)_params[0];
        
        if(tempElement != null)
        {
            if(windowCanvas != null && tempElement.rectTransform.parent == windowCanvas.virtualScreenBase.transform)
            {
                for(i = 0; i < guiHierarchyWindows.Length; i++)
                {
                    guiHierarchyWindows[i].SetSiblingIndex(guiHierarchyWindows[i].GetSiblingIndex() - 1);
                }
                tempElement.SetSiblingIndex(guiHierarchyWindows.Length);

            }
        }
    }

    /// <summary>
    /// Pointer event forms: _params[0] is the element and _params[1] the PointerEventData; each
    /// forwards to the typed overload.
    /// </summary>
    public virtual void RegisterScroll(object [] _params)
    {
        GUIHierarchyElement hierarchyElement = (GUIHierarchyElement)_params[0];
        UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[1];
        
        RegisterScroll(hierarchyElement, eventData);
    }

    public virtual void RegisterPointerClick(object [] _params)
    {
        GUIHierarchyElement hierarchyElement = (GUIHierarchyElement)_params[0];
        UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[1];
        
        RegisterPointerClick(hierarchyElement, eventData);
    }

    public virtual void RegisterPointerEnter(object [] _params)
    {
        GUIHierarchyElement hierarchyElement = (GUIHierarchyElement)_params[0];
        UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[1];
        
        RegisterPointerEnter(hierarchyElement, eventData);
    }

    public virtual void RegisterPointerExit(object [] _params)
    {
        GUIHierarchyElement hierarchyElement = (GUIHierarchyElement)_params[0];
        UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[1];
        
        RegisterPointerExit(hierarchyElement, eventData);
    }

    public virtual void RegisterPointerBeginDrag(object [] _params)
    {
        GUIHierarchyElement hierarchyElement = (GUIHierarchyElement)_params[0];
        UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[1];
        
        RegisterPointerBeginDrag(hierarchyElement, eventData);
    }

    public virtual void RegisterPointerDown(object [] _params)
    {
        GUIHierarchyElement hierarchyElement = (GUIHierarchyElement)_params[0];
        UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[1];
        
        RegisterPointerDown(hierarchyElement, eventData);
    }
    
    public virtual void RegisterPointerEndDrag(object [] _params)
    {
        GUIHierarchyElement hierarchyElement = (GUIHierarchyElement)_params[0];
        UnityEngine.EventSystems.PointerEventData eventData = (UnityEngine.EventSystems.PointerEventData)_params[1];
        
        RegisterPointerEndDrag(hierarchyElement, eventData);
    }

    /// <summary>
    /// A click goes to the open page, the popup menu, the hint and the data filter popup menu, each
    /// when it exists. Each decides for itself whether the element concerns it.
    /// </summary>
    public virtual void RegisterPointerClick(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
    {
        AddDebugRect(hierarchyElement, Color.yellow, 1.0f);
        
        if(currentPage != null)
        {
            currentPage.OnHierarchyElementClick(hierarchyElement, eventData);
        }
        if(popupMenu != null)
        {
            popupMenu.OnHierarchyElementClick(hierarchyElement, eventData);
        }
        if(guiHierarchyHint != null)
        {
            guiHierarchyHint.OnHierarchyElementClick(hierarchyElement, eventData);
        }
        if(guiHierarchyDataFilterPopupMenu != null)
        {
            guiHierarchyDataFilterPopupMenu.OnHierarchyElementClick(hierarchyElement, eventData);
        }
    }

    public virtual void RegisterScroll(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(guiHierarchyHint != null)
        {
            guiHierarchyHint.OnHierarchyElementScroll(hierarchyElement, eventData);
        }
    }

    public virtual void RegisterPointerEnter(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
    {
        AddDebugRect(hierarchyElement, Color.red, 0.0f);
        SetMouseOver(hierarchyElement, true);
    }
    
    public virtual void RegisterPointerExit(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
    {
        RemoveDebugRect(hierarchyElement, Color.red);
        SetMouseOver(hierarchyElement, false);
    }

    /// <summary>
    /// Reports what kind of element the pointer is on to the InputInterface, checking in priority
    /// order: side bar zoom, contrast and menu buttons; the joystick; the hint; any part of a
    /// label; and otherwise generic GUI. The virtual screen itself is ignored, and nothing is
    /// reported before InitializeLayout creates the interface. For example, entering a label's flag
    /// calls SetMouseOverText2D(true), and leaving it calls the same with false.
    /// </summary>
    public virtual void SetMouseOver(GUIHierarchyElement hierarchyElement, bool mouseOver)
    {
        int i = 0;

        bool detected = false;

        if(inputInterface != null && hierarchyElement.rectTransform != virtualScreen.rectTransform)
        {
            {
                // Side bar buttons are checked only when both side bars and the matching button on
                // both exist.
                if(sideBarLeft != null && sideBarRight != null)
                {
                    if(sideBarLeft.zoomBar != null && sideBarRight.zoomBar != null)
                    {
                        if(hierarchyElement.rectTransform == sideBarLeft.zoomBar.rectTransform
                        || hierarchyElement.rectTransform == sideBarRight.zoomBar.rectTransform)
                        {
                            inputInterface.SetMouseOverZoomBar(mouseOver);
                            detected = true;
                        }   
                    }
                    if(sideBarLeft.contrastBar != null && sideBarRight.contrastBar != null)
                    {
                        if(hierarchyElement.rectTransform == sideBarLeft.contrastBar.rectTransform
                        || hierarchyElement.rectTransform == sideBarRight.contrastBar.rectTransform)
                        {
                            inputInterface.SetMouseOverContrastBar(mouseOver);
                            detected = true;
                        }   
                    }
                    if(sideBarLeft.menuButton != null && sideBarRight.menuButton != null)
                    {
                        if(hierarchyElement.rectTransform == sideBarLeft.menuButton.rectTransform
                        || hierarchyElement.rectTransform == sideBarRight.menuButton.rectTransform)
                        {
                            inputInterface.SetMouseOverMenuButton(mouseOver);
                            detected = true;
                        }   
                    }
                }
                if(!detected)
                {
                    if(hierarchyElement.rectTransform == joystickManager.rectTransform)
                    {
                        inputInterface.SetMouseOverJoystick(mouseOver);
                        detected = true;
                    }
                }
                if(!detected)
                {
                    if(hierarchyElement.rectTransform == guiHierarchyHint.rectTransform)
                    {
                        inputInterface.SetMouseOverHint(mouseOver);
                        detected = true;
                    }
                }
                if(!detected)
                {
                    // A label counts through its root, its text button, its flag or its hint rect.
                    // Once one part matches, the remaining checks for this and later labels are
                    // skipped.
                    for(i = 0; i < guiHierarchyText2Ds.Length; i++)
                    {
                        if(hierarchyElement.rectTransform == guiHierarchyText2Ds[i].rectTransform)
                        {
                            inputInterface.SetMouseOverText2D(mouseOver);
                            detected = true;
                        }
                        if(!detected && guiHierarchyText2Ds[i].textButton != null)
                        {
                            if(hierarchyElement.rectTransform == guiHierarchyText2Ds[i].textButton.rectTransform)
                            {
                                inputInterface.SetMouseOverText2D(mouseOver);
                                detected = true;
                            }
                        }
                        if(!detected && guiHierarchyText2Ds[i].flag != null)
                        {
                            if(hierarchyElement.rectTransform == guiHierarchyText2Ds[i].flag.rectTransform)
                            {
                                inputInterface.SetMouseOverText2D(mouseOver);
                                detected = true;
                            }
                        }
                        if(!detected && guiHierarchyText2Ds[i].hint != null)
                        {
                            if(hierarchyElement.rectTransform == guiHierarchyText2Ds[i].hint.rectTransform)
                            {
                                inputInterface.SetMouseOverText2D(mouseOver);
                                detected = true;
                            }
                        }
                    }
                }
                if(!detected)
                {
                    inputInterface.SetMouseOverGUI(mouseOver);
                }
            }
        }
	    DEBUGhierarchyElement = hierarchyElement;
    }
    
    public virtual void RegisterPointerBeginDrag(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
    {
        AddDebugRect(hierarchyElement, Color.green, 0.0f);
    }

    public virtual void RegisterPointerDown(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
    {
        AddDebugRect(hierarchyElement, Color.green, 0.0f);
        if(guiHierarchyHint != null)
        {
            guiHierarchyHint.OnHierarchyElementPointerDown(hierarchyElement, eventData);
        }
    }

    public virtual void RegisterPointerEndDrag(GUIHierarchyElement hierarchyElement, UnityEngine.EventSystems.PointerEventData eventData)
    {
        RemoveDebugRect(hierarchyElement, Color.green);
    }



    /// <summary>
    /// Fades each debug rect over its lifetime: with startTime 10, timeToLive 2 and the time at 11,
    /// alpha is 0.5. A startTime of 0 keeps the alpha unchanged. A rect at alpha 0 or below frees
    /// its slot; the rest are redrawn.
    /// </summary>
    public override void UpdateDebugLines()
    {
        int i = 0;
        base.UpdateDebugLines();
        
        for(i = 0; i < debugRects.Length; i++)
        {
            if(debugRects[i] != null)
            {
                if(debugRects[i].startTime > 0.0f)
                {
                    debugRects[i].alpha = (debugRects[i].startTime + debugRects[i].timeToLive - Time.time) / debugRects[i].timeToLive;
                }
                if(debugRects[i].alpha <= 0.0f)
                {
                    debugRects[i] = null;
                }
                else
                {
                    debugRects[i].UpdateLines();
                    DrawDebugLines(debugRects[i].debugLines);
                }
            }
        }
    }

    /// <summary>
    /// Each frame, wraps any window registered with kWindowManager that is not in customWindows
    /// yet.
    /// </summary>
    public virtual void UpdateCustomWindows() {
        int i = 0;
        for(i = 0; i < kWindowManager.windows.Length; i++) {
            if(!IsCustomWindowInArray(kWindowManager.windows[i], customWindows)) {
                AddWindow(kWindowManager.windows[i]);
            }
        }
    }

    private bool IsCustomWindowInArray(kCustomWindow _customWindow, kCustomWindow[] _array) {
        int i = 0;
        for(i = 0; i < _array.Length; i++) {
            if(_customWindow == _array[i]) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Creates a wrapper for a custom window not seen before, records it in customWindows, and then
    /// lets the custom window update its wrapper.
    /// </summary>
    public virtual void AddWindow(kCustomWindow _customWindow) {
        int i = 0;
        bool alreadyInArray = false;
        for(i = 0; i < customWindows.Length; i++) {
            if(customWindows[i] == _customWindow) {
                alreadyInArray = true;
                break;
            }
        }
        if(!alreadyInArray) {
            CreateGUIHierarchyWindow(_customWindow);
            customWindows = customWindows.Concat(new kCustomWindow[] { _customWindow }).ToArray();
            UpdateGUIHierarchyWindow(_customWindow);
        }
    }

    public virtual void UpdateGUIHierarchyWindow(kCustomWindow _customWindow) {
        _customWindow.UpdateGUIHierarchyWindow();
    }

    /// <summary>
    /// Debug-rect hooks, empty in this class; the pointer and intersection code calls them so that
    /// subclasses can draw rects.
    /// </summary>
    public virtual void AddDebugRect(GUIHierarchyElement hierarchyElement, Color color, float timeToLive)
    {
    }

    public virtual void AddDebugRect(GUIHierarchyElement hierarchyElement, Rect rect, Color color, float timeToLive)
    {
    }

    public virtual void AddDebugRect(GUIHierarchyElement hierarchyElement, Vector3 [] worldCorners, Color color, float timeToLive)
    {
    }

    public virtual void RemoveDebugRect(GUIHierarchyElement hierarchyElement, Color color)
    {
    }

    /// <summary>
    /// Moves icons between the two bars according to iconPositionSettings. A setting that targets
    /// the tool bar moves matching icons that are currently in the control bar, and one that
    /// targets the control bar does the reverse. The last matching setting's order is used. Icons
    /// with no matching setting, or already in their target bar, are left alone.
    /// </summary>
    public virtual void UpdateIconPositions(GUIHierarchyIcon [] icons, GUIHierarchyElement parentElement)
    {
        int i = 0;
        int j = 0;
        int tempIconOrder = 0;

        GUIHierarchyLayoutDefaultIconPosition newPosition = GUIHierarchyLayoutDefaultIconPosition.None;

        for(i = 0; i < icons.Length; i++)
        {
            newPosition = GUIHierarchyLayoutDefaultIconPosition.None;
            tempIconOrder = icons[i].iconOrder;
            for(j = 0; j < iconPositionSettings.Length; j++)
            {
                if(iconPositionSettings[j].iconId == icons[i].iconId)
                {
                    if(iconPositionSettings[j].position == GUIHierarchyLayoutDefaultIconPosition.ToolBar && parentElement.rectTransform == controlBar.rectTransform)
                    {
                        newPosition = GUIHierarchyLayoutDefaultIconPosition.ToolBar;
                    }
                    if(iconPositionSettings[j].position == GUIHierarchyLayoutDefaultIconPosition.ControlBar && parentElement.rectTransform == toolBar.rectTransform)
                    {
                        newPosition = GUIHierarchyLayoutDefaultIconPosition.ControlBar;
                    }
                    tempIconOrder = iconPositionSettings[j].iconOrder;
				}
            }
            if(newPosition != GUIHierarchyLayoutDefaultIconPosition.None)
            {
                icons[i].iconOrder = tempIconOrder;
                if(newPosition == GUIHierarchyLayoutDefaultIconPosition.ToolBar)
                {
                    toolBar.AddIcon(icons[i]);
                    controlBar.RemoveIcon(icons[i]);
                }
                if(newPosition == GUIHierarchyLayoutDefaultIconPosition.ControlBar)
                {
                    controlBar.AddIcon(icons[i]);
                    toolBar.RemoveIcon(icons[i]);
                }
            }
        }
    }
            
    public virtual void OnPopupMenuHide(object [] _params)
    {
        if(popupMenu != null)
        {
            popupMenu.Hide();
        }
    }

    /// <summary>
    /// Event form: _params[0] is the kPage that was shown or hidden, and the matching tool button
    /// and popup menu item are switched on or off.
    /// </summary>
    public virtual void OnPageShow(object [] _params)
    {
        kPage newkPage = (kPage)_params[0];
        
        if(newkPage != null)
        {
            SetPageButton(newkPage.GetId(), true);
        }
    }

    public virtual void OnPageHide(object [] _params)
    {
        kPage newkPage = (kPage)_params[0];
        
        if(newkPage != null)
        {
            SetPageButton(newkPage.GetId(), false);
        }
    }

    /// <summary>
    /// Sets the state of the first tool button and the first popup menu item whose id matches
    /// pageId, ignoring case. Every tool bar button is cast to GUIHierarchyToolButton.
    /// </summary>
    public virtual void SetPageButton(string pageId, bool _state)
    {
        int i = 0;
        if(toolBar != null)
        {
            for(i = 0; i < toolBar.buttons.Length; i++)
            {
                tempToolButton = (GUIHierarchyToolButton)toolBar.buttons[i];
                if(tempToolButton.toolButtonStruct.id.ToLower() == pageId.ToLower())
                {
                    tempToolButton.toolButtonStruct.SetState(_state);
                    break;
                }
            }
        }
        if(popupMenu != null)
        {
            for(i = 0; i < popupMenu.items.Length; i++)
            {
                if(popupMenu.items[i].popupMenuTextItemData.popupMenuItemStruct.id.ToLower() == pageId.ToLower())
                {
                    popupMenu.items[i].popupMenuTextItemData.popupMenuItemStruct.SetState(_state);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Set by logo clicks and consumed by the next UpdateFullscreenSettings, which reapplies the
    /// full screen state even when it did not change.
    /// </summary>
    bool forceFullScreenChange;

	/// <summary>
	/// Clicks are ignored while time is paused. The control bar logo asks for full screen and the
	/// watermark logo asks to leave it, each recorded as a preferred user setting and forced
	/// through on the next settings update.
	/// </summary>
	public virtual void OnControlIconClick(object [] _params)
	{
        ControlIconStruct iconStruct = (ControlIconStruct)_params[0];
		if(iconStruct != null && Time.timeScale > 0)
		{
			if(iconStruct.id == "ControlBarLogo")
			{
				fullScreenSettings.preferUserSettings = true;
				fullScreenSettings.userSettings = true;
                forceFullScreenChange = true;
			}
			if(iconStruct.id == "WaterMarkLogo")
			{
				fullScreenSettings.preferUserSettings = true;
				fullScreenSettings.userSettings = false;
                forceFullScreenChange = true;
			}
		}
	}

    /// <summary>
    /// Rereads the appearance settings once the data is ready. Side bars and the popup menu built
    /// earlier are not rebuilt.
    /// </summary>
    public virtual void OnReady(object [] _params)
    {
        UpdateLayoutAppearanceSettings();
    }

    /// <summary>
    /// Event form: _params[0] is a boxed bool. Outside VR headset mode the next Update records it
    /// as the user preference and updates the bars.
    /// </summary>
    public virtual void OnFullScreen(object [] _params)
    {
        fullScreen = (bool)_params[0];
    }

    /// <summary>
    /// Before a screenshot, the label and overlay canvas handlers refresh their render camera and
    /// world position. Both handlers exist only with separateCanvases.
    /// </summary>
    public virtual void OnScreenShot(object[] _params) {
        if(text2DCanvasWorldSpaceCanvasHandler != null)
        {
            text2DCanvasWorldSpaceCanvasHandler.SetRenderCamera();
            text2DCanvasWorldSpaceCanvasHandler.SetWorldPosition();
        }

        if(overlayCanvasWorldSpaceCanvasHandler != null)
        {
            overlayCanvasWorldSpaceCanvasHandler.SetRenderCamera();
            overlayCanvasWorldSpaceCanvasHandler.SetWorldPosition();
        }
    }

    public virtual void OnPopupMenuItemClick(object [] _params)
    {
        PopupMenuItemStruct newPopupMenuItemStruct = (PopupMenuItemStruct)_params[0];
    }
    
    /// <summary>
    /// Activating the pencil (_params[0] true) closes the popup menu.
    /// </summary>
    public virtual void OnDrawToolPencilClick(object [] _params)
    {
        if((bool)_params[0])
        {
            if(popupMenu != null)
            {
                popupMenu.Hide();
            }
        }
    }

    /// <summary>
    /// Marks settings like radio buttons: in the skin size group only the entry "SkinSize_" plus
    /// the current size is on, and in the skins group only "Skins_" plus the current skin id is on.
    /// </summary>
    public virtual void UpdateSettingsPageState()
    {
        int i = 0;
        int j = 0;
        if(settingsPage != null && settingsPage.groups.Length > 0)
        {
            for(i = 0; i < settingsPage.groups.Length; i++)
            {
                if("SkinSizeGroup" == settingsPage.groups[i].settingsGroupStruct.id)
                {
                    for(j = 0; j < settingsPage.groups[i].settingsGroupStruct.settings.Length; j++)
                    {
                        if(settingsPage.groups[i].settingsGroupStruct.settings[j].id == "SkinSize_" + manager.GetSkinSize())
                        {
                            settingsPage.groups[i].settingsGroupStruct.settings[j].state = true;
                        }
                        else
                        {
                            settingsPage.groups[i].settingsGroupStruct.settings[j].state = false;
                        }
                    }
                }
                if("SkinsGroup" == settingsPage.groups[i].settingsGroupStruct.id)
                {
                    for(j = 0; j < settingsPage.groups[i].settingsGroupStruct.settings.Length; j++)
                    {
                        if(settingsPage.groups[i].settingsGroupStruct.settings[j].id == "Skins_" + manager.GetSkinId())
                        {
                            settingsPage.groups[i].settingsGroupStruct.settings[j].state = true;
                        }
                        else
                        {
                            settingsPage.groups[i].settingsGroupStruct.settings[j].state = false;
                        }
                    }
                }
            }
        }
    }	

    /// <summary>
    /// After a skin change, the tool bar, every page and its scroll panel are laid out again, but
    /// only when a tool bar exists. The popup menu is laid out whenever it exists.
    /// </summary>
    public virtual void ApplySkin(object [] _params)
    {
		int i = 0;
        if(toolBar != null)
        {
			toolBar.UpdateAutoLayout();
            for(i = 0; i < pages.Length; i++)
            {
                pages[i].UpdateAutoLayout();
                if(pages[i].scrollPanel != null)
                {
                    pages[i].scrollPanel.UpdateAutoLayout();
                }
            }
        }
        if(popupMenu != null)
        {
            popupMenu.UpdateAutoLayout();
        }
    }

    /// <summary>
    /// Asks the hint to hide itself after a countdown of 10 before the camera changes.
    /// </summary>
    public virtual void OnBeforeCameraChange(object [] _params)
    {
        kCameraControl newCameraControl = (kCameraControl) _params[0];
        kCameraControl prevCameraControl = (kCameraControl) _params[1];

        if(guiHierarchyHint != null)
        {
            guiHierarchyHint.SetHideHintCountdown(10);
        }
    }

    public virtual void OnCameraChanged(object [] _params)
    {
        kCameraControl newCameraControl = (kCameraControl) _params[0];
        kCameraControl prevCameraControl = (kCameraControl) _params[1];

        UpdateWorldSpaceCanvasHandler();
    }

    /// <summary>
    /// Points the world-space canvas at the current camera again. The handler exists only when
    /// separateCanvases built the world-space canvas.
    /// </summary>
    public virtual void UpdateWorldSpaceCanvasHandler()
    {
        if(worldSpaceCanvasHandler) {
            worldSpaceCanvasHandler.SetRenderCamera();
            worldSpaceCanvasHandler.SetWorldPosition();
        }
    }

    /// <summary>
    /// Refreshes the label text of every label wrapper that has a text button with a label.
    /// </summary>
    public virtual void OnLanguageChanged(object [] _params)
    {
        int i =0;

        for(i = 0; i < guiHierarchyText2Ds.Length; i++)
        {
            if(guiHierarchyText2Ds[i] != null)
            {
                if(guiHierarchyText2Ds[i].textButton != null && guiHierarchyText2Ds[i].textButton.label != null)
                {
                    guiHierarchyText2Ds[i].textButton.label.UpdateText();
                }
            }
        }
    }
	
	/// <summary>
	/// Event form: _params[0] is the settings group and _params[1] the clicked setting. "Skins_"
	/// settings carry a skin type string and "SkinSize_" settings carry a size converted to float;
	/// font size and language settings skip that handling. In every case the clicked setting
	/// becomes the only one on in its group.
	/// </summary>
	public virtual void OnSettingClick(object [] _params)
    {
        int i = 0;
		int j = 0;

		SettingsGroupStruct newSettingsGroupStruct = _params[0] as SettingsGroupStruct;
		SettingStruct newSettingStruct = _params[1] as SettingStruct;
		
		if(newSettingStruct != null)
        {
            if(!kUtils.StringContains(newSettingStruct.id, "FontSize_", true)
            && !kUtils.StringContains(newSettingStruct.id, "Languages_", true))
            {
                if(kUtils.StringContains(newSettingStruct.id, "Skins_", true))
                {
                    string skinType = (string)newSettingStruct.data;
					manager.SetSkinIndex(skinType);
                }
                else if(kUtils.StringContains(newSettingStruct.id, "SkinSize_", true))
                {
                    float skinSize = Convert.ToSingle(newSettingStruct.data);
                    manager.SetSkinSize(skinSize);
                }
            }
			if(settingsPage != null)
            {
                for(i = 0; i < settingsPage.groups.Length; i++)
                {
                    if(newSettingsGroupStruct.id == settingsPage.groups[i].settingsGroupStruct.id)
                    {
                        for(j = 0; j < settingsPage.groups[i].settingsGroupStruct.settings.Length; j++)
                        {
                            if(settingsPage.groups[i].settingsGroupStruct.settings[j].id == newSettingStruct.id)
                            {
                                settingsPage.groups[i].settingsGroupStruct.settings[j].state = true;
                            }
                            else
                            {
                                settingsPage.groups[i].settingsGroupStruct.settings[j].state = false;
                            }
                        }
                    }
                }
            }
        }
	}
}

/// <summary>
/// Editor-facing toggles. The constructor turns every one off except
/// debugShowActiveText2DIndexList; test is left at its default of false.
/// </summary>
[System.Serializable] 
public class GUIHierarchyLayoutDefaultEditorStruct
{
    public bool DEBUG;
    public bool test;
    public bool pingNewWindow;
    public bool debugMode;
    public bool debugGraph;
    public bool debugIntersections;
    public bool debugShowEmptyImagesOverlay;
    public bool debugShowAlpha;
    public bool debugArrow;
    public bool debugShowActiveText2DIndexList;
    public bool debugShowActiveText2DDepthOrder;

    public GUIHierarchyLayoutDefaultEditorStruct()
    {
        DEBUG = false;
        pingNewWindow = false;
        debugMode = false;
        debugGraph = false;
        debugIntersections = false;
        debugShowEmptyImagesOverlay = false;
        debugShowAlpha = false;
        debugArrow = false;
        debugShowActiveText2DIndexList = true;
        debugShowActiveText2DDepthOrder = false;
    }

}

/// <summary>
/// One-shot show requests. Each true flag is shown once by UpdateShowItem and then reset.
/// </summary>
[System.Serializable] 
public class GUIHierarchyLayoutDefaultShowItemData
{
    public bool controlBar;
    public bool toolBar;
    public bool settingsPage;
    public bool relatedPage;
    public bool infoPage;
    public bool helpPage;
    public bool popupMenu;
    public bool sideBarLeft;
    public bool sideBarRight;
}

/// <summary>
/// Which side bar features are built. InitializeHierarchy reads these once, so later changes do not
/// add or remove side bars or the popup menu.
/// </summary>
[System.Serializable] 
public class GUIHierarchyLayoutDefaultAppearanceSettings
{
    public bool zoomBar;
    public bool contrastBar;
    public bool popupMenuButton;
}
