/*
 * Builds and runs a horizontal control bar made of two areas: a scrollable row of control buttons
 * on the left, and icons, a separator and a logo on the right. InitializeHierarchy creates any
 * child containers that are not already assigned and gives them layout settings. It then calls
 * InitializeButtons and InitializeIcons, which build the items from the kControlButtons and
 * kControlIcons definitions and fix their child order. Each Update sizes the button viewport to
 * the width the icons leave free, turns scrolling on when the buttons overflow, drives the
 * watermark fade, ticks the children and serves one-shot show and hide requests. Pointer events
 * set the hover state and are passed on to the manager.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;

/// <summary>
/// Acts as the bar element itself: it handles pointer down, drag, enter, exit and click, and owns
/// the button row and icon row it builds at initialization.
/// </summary>
[Serializable]
public class GUIHierarchyControlBar : GUIHierarchyElement, IPointerDownHandler, IEventSystemHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Replaced by InitializeButtons with one entry per kControlButtons definition; every entry is
    /// ticked each frame, and the active ones feed the overflow width check.
    /// </summary>
    public GUIHierarchyControlButton[] buttons = new GUIHierarchyControlButton[]{};
    public GUIHierarchyControlIcon controlBarLogo;
    /// <summary>
    /// Its visibility is written only by UpdateWaterMarkLogo; it is not ticked in Update like the
    /// bar logo.
    /// </summary>
    public GUIHierarchyControlIcon     waterMarkLogo;
    /// <summary>
    /// Selects follow mode in UpdateWaterMarkLogo; the code sets it to true by itself when a
    /// fade-in completes or when the target visibility is zero.
    /// </summary>
    public bool updateWaterMarkVisibility = false;
    public GUIHierarchyIcon[] icons = new GUIHierarchyIcon[]{};
    public GUIHierarchyImage           flexibleSpace;
    public GUIHierarchyControlBarScrollRect controlButtonsScrollRect;
    public GUIHierarchyElement         controlButtonsWrapper;
    public GUIHierarchyElement         controlIconsWrapper;
    public GUIHierarchyElement         contentLeft;
    public GUIHierarchyElement         contentRight;
    public GUIHierarchyImage           iconSeparator;
    public GUIHierarchyImage           scrollSpaceLeft;
    public GUIHierarchyImage           scrollSpaceRight;
    /// <summary>
    /// Target visibility that the watermark follows once follow mode is on.
    /// </summary>
    public float waterMarkVisibility = 1f;
    public float transitionDuration = 1f;
    /// <summary>
    /// Seconds between Initialize and the start of the fade clock; with the defaults, a fade
    /// reaches full visibility four seconds after Initialize.
    /// </summary>
    protected float fadeInWatermarkDelay = 2f;
    protected float fadeInWatermarkLength = 2f;
    /// <summary>
    /// Target value from the previous frame, used to detect whether waterMarkVisibility has risen
    /// since then.
    /// </summary>
    protected float lastWaterMarkVisibility = 1f;
    public AnimationClip animationClipOpen;
    public AnimationClip animationClipClose;
    /// <summary>
    /// One-shot request flag: Update calls Show and clears the flag in the same frame, so setting
    /// it plays the open clip once.
    /// </summary>
    public bool show = false;
    /// <summary>
    /// One-shot request for Hide, cleared by Update right after the close clip is started.
    /// </summary>
    public bool hide = false;
    protected bool hoverState = false;
    protected bool animationClipsGot = false;
    protected GUIHierarchyLayoutDefault layoutDefault;
    /// <summary>
    /// Width of the icon side, recomputed every Update; the button viewport gets the bar width
    /// minus this value.
    /// </summary>
    protected float controlIconsWrapperWidth;
    protected GUIHierarchyControlIcon tempControlIcon;
    protected bool fadeInWatermark = false;
    protected float waterMarkFadeInProgress = 0;
    /// <summary>
    /// Stays zero until Initialize sets it, and the fade makes no progress while it is zero.
    /// </summary>
    protected float fadeInWatermarkStartTime = 0;
    protected bool allowFollowVisibility = false;
    /// <summary>
    /// Fetched from flexibleSpace the first time a re-layout needs it, then reused.
    /// </summary>
    public GUIHierarchyElementLayoutElementSettings flexibleSpaceLayoutElement;
    public LayoutElement flexibleSpaceLayoutElementComponent;
    protected float buttonsWidthSum;
    /// <summary>
    /// Button width total from the last change; when the new total differs, a viewport re-layout is
    /// forced.
    /// </summary>
    protected float lastButtonsWidthSum;
    protected float iconsWidthSum;
    /// <summary>
    /// Bar width minus icon width: the space left for the button viewport.
    /// </summary>
    protected float maskWidth;

    public GUIHierarchyControlBar(){}

    public override void Awake ()
    {
        base.Awake();
    }
    
    public override void Start ()
    {
        base.Start();
    }

    /// <summary>
    /// Runs the per-frame work in a fixed order: size the button viewport, update the watermark,
    /// tick every button, icon and the bar logo, then serve pending requests. If both flags are set
    /// in the same frame, Show runs first and Hide second, so the close clip is the last one
    /// started.
    /// </summary>
    public override void Update ()
    {
        base.Update();

        UpdateControlButtonsScrollRect(false);

        UpdateWaterMarkLogo();

        for(int i = 0; i < buttons.Length; i ++)
        {
            // The Unity object check skips slots that are empty or hold destroyed components.
            if(buttons[i])
            {
                buttons[i].Update();
            }
        }

        for(int i = 0; i < icons.Length; i ++)
        {
            // Icons are ticked through their GUIHierarchyControlIcon type; empty or destroyed
            // entries fail the check below and are skipped.
            tempControlIcon = (GUIHierarchyControlIcon)icons[i];

            if(tempControlIcon)
            {
                tempControlIcon.Update();
            }
        }

        if(controlBarLogo)
        {
            controlBarLogo.Update();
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
    }

    /// <summary>
    /// Has two modes, chosen by updateWaterMarkVisibility. In follow mode the logo tracks
    /// waterMarkVisibility. Otherwise the logo is either fading in over time, when fadeInWatermark
    /// is set, or held at zero. Nothing is done unless the logo and its canvas group exist.
    /// </summary>
    public virtual void UpdateWaterMarkLogo ()
    {
        if(waterMarkLogo != null && waterMarkLogo.canvasGroup != null)
        {
            if(updateWaterMarkVisibility)
            {
                allowFollowVisibility = false;
                
                // The logo takes the target only when it would move toward it: the target rose and
                // the logo is still below it, or the logo is above the target. Example: the target
                // goes from 0.5 to 0.8 with the logo at 0.5, so the logo becomes 0.8. If the
                // target stays at 0.8 and the logo is at 0.3, both tests fail and the logo stays
                // at 0.3.
                if(waterMarkVisibility > lastWaterMarkVisibility)
                {
                    if(waterMarkLogo.visibility < waterMarkVisibility)
                    {
                        allowFollowVisibility = true;
                    }
                }
                else if(waterMarkLogo.visibility > waterMarkVisibility)
                {
                    allowFollowVisibility = true;
                }
                
                // While kGlobals.drawing is set, the logo is forced to 0 on every frame.
                // kGlobals.screenshot zeroes it only on frames where the logo would follow anyway.
                if(allowFollowVisibility || kGlobals.drawing)
                {
                    waterMarkLogo.visibility = (kGlobals.drawing || kGlobals.screenshot) ? 0.0f : waterMarkVisibility;
                }
                
                lastWaterMarkVisibility = waterMarkVisibility;
            }
            else
            {
                // Fade mode. Progress is the time since the clock start divided by
                // fadeInWatermarkLength, and Mathf.Lerp clamps it to 0..1. Example: Initialize
                // runs at t=10, so the clock starts at 12. At t=11 progress is -0.5 and visibility
                // is 0. At t=13 progress is 0.5 and visibility is 0.5. From t=14 on, progress is
                // at least 1 and the code switches to follow mode.
                if(fadeInWatermark)
                {
                    if(fadeInWatermarkStartTime > 0)
                    {
                        waterMarkFadeInProgress = (Time.time - fadeInWatermarkStartTime) / fadeInWatermarkLength;
                        waterMarkLogo.visibility = Mathf.Lerp(0.0f, 1.0f, waterMarkFadeInProgress);
                        
                        if(waterMarkFadeInProgress >= 1.0)
                        {
                            fadeInWatermark = false;
                            updateWaterMarkVisibility = true;
                        }
                    }
                }
                else
                {
                    // Neither fading nor following, so the logo is held hidden. A target of 0
                    // already matches that, so follow mode is switched on at once.
                    if(waterMarkVisibility == 0.0f)
                    {
                        updateWaterMarkVisibility = true;
                    }
                    
                    waterMarkLogo.visibility = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// Fetches the clips if they are still missing, then plays the open clip over
    /// transitionDuration seconds.
    /// </summary>
    public override void Show()
    {
        base.Show();

        if(!animationClipsGot)
        {
            GetAnimationClips();
        }
        
        PlayAnimationClip(animationClipOpen, transitionDuration);
    }

    /// <summary>
    /// Plays the close clip over the same duration; unlike Show, it does not call the base method.
    /// </summary>
    public virtual void Hide()
    {
        PlayAnimationClip(animationClipClose, transitionDuration);
    }

    /// <summary>
    /// True only while the bar is not yet initialized, has a manager, and both the control icon and
    /// control button definitions report that they are initialized.
    /// </summary>
    public override bool InitializationRequirementsMet()
    {
        return !initialized && manager != null && k.controlIcons != null && k.controlIcons.IsInitialized() && k.controlButtons != null && k.controlButtons.IsInitialized();
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed () && InitializationRequirementsMet();
    }

    /// <summary>
    /// The flag makes the open and close clips register only once, after the base data has been set
    /// up.
    /// </summary>
    public override void InitializeAnimationStateData()
    {
        if(!animationStateDataInitialized)
        {
            base.InitializeAnimationStateData();
            AddAnimationStateData(animationClipOpen, animationClipClose);
        }
    }

    /// <summary>
    /// Registers the children, sets up animation data, forces a layout pass, and finally starts the
    /// watermark fade clock fadeInWatermarkDelay seconds from now.
    /// </summary>
    public override void Initialize ()
    {
        base.Initialize();

        // Registers the layout containers as hierarchy elements of this bar, then each button and
        // icon, then the logo if there is one.
        AddHierarchyElement(controlButtonsScrollRect);
        AddHierarchyElement(controlButtonsWrapper);
        AddHierarchyElement(controlIconsWrapper);
        AddHierarchyElement(flexibleSpace);
        AddHierarchyElement(scrollSpaceLeft);
        AddHierarchyElement(scrollSpaceRight);
        AddHierarchyElement(contentLeft);
        AddHierarchyElement(contentRight);
        
        // Buttons
        for(int i = 0; i < buttons.Length; i ++)
        {
            AddHierarchyElement(buttons[i]);
        }
        
        // Icons
        for(int i = 0; i < icons.Length; i ++)
        {
            AddHierarchyElement(icons[i]);
        }

        if(controlBarLogo)
        {
            AddHierarchyElement(controlBarLogo);
        }

        InitializeAnimationStateData();

        ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType.None);
        
        fadeInWatermarkStartTime = Time.time + fadeInWatermarkDelay;
    }

    /// <summary>
    /// Fills only the clip slots that are still empty, so clips that are already assigned are kept,
    /// and calling it again changes nothing once both are set. Nothing happens without a manager,
    /// an asset database and its clip set.
    /// </summary>
    public virtual void GetAnimationClips ()
    {
        if(manager && manager.assetDatabase && manager.assetDatabase.animationClips != null)
        {
            if(!animationClipClose)
            {
                animationClipClose = manager.assetDatabase.animationClips.controlBarClose;
            }
            
            if(!animationClipOpen)
            {
                animationClipOpen = manager.assetDatabase.animationClips.controlBarOpen;
            }
        }
    }

    /// <summary>
    /// Builds the element tree. The bar holds contentLeft and contentRight. contentLeft holds the
    /// scroll rect and its button wrapper, which contains the scroll spaces, the buttons and the
    /// flexible space. contentRight holds the icon wrapper, which contains the separator, the icons
    /// and the logo. Each container is reused if already assigned and created otherwise. Buttons
    /// and icons come last because they are parented to the wrappers made here.
    /// </summary>
    public override void InitializeHierarchy ()
    {
        base.InitializeHierarchy();

        GetAnimationClips();

        SetDynamicRectTransform(true);

        // Self Layout
        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // The bar is at least 44 units tall.
        layoutElementSettings.minHeight = 44;
        SetLayoutElement(layoutElementSettings);
        
        // Settings for auto layout for control bar
        contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
        // Height follows the children's preferred size; width is left to the parent layout.
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        
        if(!contentLeft)
        {
            contentLeft = manager.CreateGUIHierarchyElement("left", transform);
        }

        // - Left
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // The left half aligns its children to the middle left.
        layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childAlignmentMirror = true;
        layoutGroupSettings.childForceExpandHeight = true;
        contentLeft.SetHorizontalLayoutGroup(layoutGroupSettings);
        contentLeft.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0, 0));
        
        if(!contentRight)
        {
            contentRight = manager.CreateGUIHierarchyElement("right", transform);
        }

        // - Right
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // The right half aligns its children to the middle right, which pushes the icons to the
        // far edge.
        layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childAlignmentMirror = true;
        layoutGroupSettings.childForceExpandHeight = true;
        contentRight.SetHorizontalLayoutGroup(layoutGroupSettings);
        contentRight.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0, 0));

        if(!controlButtonsScrollRect)
        {
            // The scroll rect sits inside contentLeft, and the button wrapper below is created
            // inside the scroll rect as its scrolled content.
            controlButtonsScrollRect = CreateGUIHierarchyControlBarScrollRect("controlButtonsScrollRect", contentLeft.transform);
        }

        controlButtonsScrollRect.UseRTLPivot(false);
        controlButtonsScrollRect.UseRTLAnchor(false);
        controlButtonsScrollRect.CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(0, 0));
        controlButtonsScrollRect.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        controlButtonsScrollRect.SetLayoutElement(controlButtonsScrollRect.layoutElementSettings);

        if(!controlButtonsWrapper)
        {
            controlButtonsWrapper = manager.CreateGUIHierarchyElement("controlButtonsWrapper", controlButtonsScrollRect.transform);
        }
        
        if(controlButtonsWrapper)
        {
            controlButtonsWrapper.UseRTLPivot(false);
            controlButtonsWrapper.UseRTLAnchor(false);
            controlButtonsWrapper.CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(0, 0));
            layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
            layoutGroupSettings.childAlignmentMirror = true;
            layoutGroupSettings.childForceExpandHeight = true;
            controlButtonsWrapper.SetHorizontalLayoutGroup(layoutGroupSettings);
            // The contentSizeFitter field is reused for each new fitter, so after this method it
            // refers to the icon wrapper's fitter, not the bar's own. MinSize makes the wrapper's
            // width shrink to its children's minimum width.
            contentSizeFitter = controlButtonsWrapper.gameObject.AddComponent<ContentSizeFitter>();
            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
        }

        if(!controlIconsWrapper)
        {
            controlIconsWrapper = manager.CreateGUIHierarchyElement("controlIconsWrapper", contentRight.transform);
        }
        
        if(controlIconsWrapper)
        {
            controlIconsWrapper.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(0, 0));
            layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
            layoutGroupSettings.childAlignmentMirror = true;
            layoutGroupSettings.childForceExpandHeight = true;
            controlIconsWrapper.SetHorizontalLayoutGroup(layoutGroupSettings);
            contentSizeFitter = controlIconsWrapper.gameObject.AddComponent<ContentSizeFitter>();
            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
        }

        if(!iconSeparator)
        {
            // The separator between buttons and icons gets a preferred width of 10.
            iconSeparator = manager.CreateGUIHierarchyImage("iconSeparator", controlIconsWrapper.transform, "GUI Control Bar Flexible Space Without Line");
        }

        iconSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        iconSeparator.layoutElementSettings.preferredWidth = 10;
        iconSeparator.SetLayoutElement(iconSeparator.layoutElementSettings);

        if(!flexibleSpace)
        {
            // The flexible space image depends on the type of the last button definition, so
            // kControlButtons.buttons must contain at least one entry here.
            if(kControlButtons.buttons[kControlButtons.buttons.Length - 1].type == ControlButtonType.Image)
            {
                flexibleSpace = manager.CreateGUIHierarchyImage("flexibleSpace", controlButtonsWrapper.transform, "GUI Control Bar Flexible Space Without Line");
            }
            else
            {
                flexibleSpace = manager.CreateGUIHierarchyImage("flexibleSpace", controlButtonsWrapper.transform, "GUI Control Bar Flexible Space");
            }
        }

        // Starts at zero width; UpdateControlButtonsScrollRect later widens it to fill whatever
        // the buttons leave free.
        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        layoutElementSettings.preferredWidth = 0;
        flexibleSpace.SetLayoutElement(layoutElementSettings);

        if(!scrollSpaceLeft)
        {
            scrollSpaceLeft = manager.CreateGUIHierarchyImage("scrollSpaceLeft", controlButtonsWrapper.transform, "GUI Control Bar Scroll Space Left");
        }

        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // Both scroll spaces are 100 units wide and sit at the two ends of the button wrapper, per
        // the order set in InitializeButtons.
        layoutElementSettings.preferredWidth = 100;
        scrollSpaceLeft.SetLayoutElement(layoutElementSettings);
        
        if(!scrollSpaceRight)
        {
            scrollSpaceRight = manager.CreateGUIHierarchyImage("scrollSpaceRight", controlButtonsWrapper.transform, "GUI Control Bar Scroll Space Right");
        }

        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        layoutElementSettings.preferredWidth = 100;
        scrollSpaceRight.SetLayoutElement(layoutElementSettings);

        // Hands the scroll rect the wrapper and both end spaces it works with.
        controlButtonsScrollRect.scrollSpaceLeft = scrollSpaceLeft;
        controlButtonsScrollRect.scrollSpaceRight = scrollSpaceRight;
        controlButtonsScrollRect.wrapper = controlButtonsWrapper;
        
        InitializeButtons();
        InitializeIcons();
    }
    
    /// <summary>
    /// Builds a UI object that carries Image, Mask and ScrollRect components. Because
    /// showMaskGraphic is off, the Image only defines the clipping area and is not drawn. The
    /// manager and this bar are passed on before the object is returned.
    /// </summary>
    public virtual GUIHierarchyControlBarScrollRect CreateGUIHierarchyControlBarScrollRect(string name, Transform parent)
    {
        RectTransform childRectTransform = manager.CreateUIElement(name, parent);

        GUIHierarchyControlBarScrollRect controlBarScrollRect = childRectTransform.gameObject.AddComponent<GUIHierarchyControlBarScrollRect>();

        controlBarScrollRect.image = childRectTransform.gameObject.AddComponent<Image>();

        controlBarScrollRect.mask = childRectTransform.gameObject.AddComponent<Mask>();

        controlBarScrollRect.scrollRect = childRectTransform.gameObject.AddComponent<ScrollRect>();
        controlBarScrollRect.mask.showMaskGraphic = false;

        controlBarScrollRect.SetManager(manager);
        controlBarScrollRect.SetControlBar(this);

        return controlBarScrollRect;
    }

    public override void UpdateSprite ()
    {
        base.UpdateSprite ();
    }

    /// <summary>
    /// Passes the manager on to every button, but only when the bar has one.
    /// </summary>
    public override void SetManager ()
    {
        base.SetManager ();

        if(manager)
        {
            // Buttons
            for(int i = 0; i < buttons.Length; i ++)
            {
                buttons[i].SetManager(manager);
            }
        }
    }

    public virtual void SetLayoutDefault (GUIHierarchyLayoutDefault _layoutDefault)
    {
        layoutDefault = _layoutDefault;
    }

    /// <summary>
    /// Returns the same flag as IsMouseOver; the pointer enter and exit handlers keep it current.
    /// </summary>
    public virtual bool GetHoverState ()
    {
        return hoverState;
    }

    public virtual void SetHoverState (bool _hoverState)
    {
        hoverState = _hoverState;
    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    // Listen to auto layout update calls
    public virtual void BeforeUpdateAutoLayout()
    {
    }

    /// <summary>
    /// Calls the BeforeUpdateAutoLayout hook, which does nothing here, before the base layout
    /// update, so subclasses can act just before each layout update.
    /// </summary>
    public override void UpdateAutoLayout()
    {
        BeforeUpdateAutoLayout();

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
    /// Empties the button array, creates one button per definition in their given order, and then
    /// sets the child order of the button wrapper to: left scroll space, buttons, flexible space,
    /// right scroll space. Elements that are missing are left out of the order.
    /// </summary>
    public virtual void InitializeButtons()
    {
        // Button Array
        buttons = new GUIHierarchyControlButton[]{};
        
        // Create Buttons
        for(int i = 0; i < kControlButtons.buttons.Length; i ++)
        {
            AddButton(kControlButtons.buttons[i]);
        }

        GUIHierarchyElementRectTransformOrder orderArray = new GUIHierarchyElementRectTransformOrder();
        orderArray.elements = new GUIHierarchyElement[]{};

        if(scrollSpaceLeft)
        {
            orderArray.elements = orderArray.elements.Concat(new GUIHierarchyElement[]{scrollSpaceLeft}).ToArray();
        }

        // Button
        for(int i = 0; i < buttons.Length; i ++)
        {
            orderArray.elements = orderArray.elements.Concat(new GUIHierarchyElement[]{buttons[i]}).ToArray();
        }

        if(flexibleSpace)
        {
            orderArray.elements = orderArray.elements.Concat(new GUIHierarchyElement[]{flexibleSpace}).ToArray();
        }

        if(scrollSpaceRight)
        {
            orderArray.elements = orderArray.elements.Concat(new GUIHierarchyElement[]{scrollSpaceRight}).ToArray();
        }

        AddRectTransformOrder(orderArray);
    }

    public virtual void AddButton(ControlButtonStruct _controlButtonStruct)
    {
        // CreateButton runs before the array grows, so a new button's name uses the count before
        // it was added: the first button is built with index 0.
        buttons = buttons.Concat(new GUIHierarchyControlButton[]{CreateButton(_controlButtonStruct)}).ToArray();
    }

    public virtual GUIHierarchyControlButton CreateButton(ControlButtonStruct _controlButtonStruct)
    {
        return CreateButton("button_"+manager.GetIndex(buttons.Length, 2)+"("+_controlButtonStruct.id+")", controlButtonsWrapper.transform, _controlButtonStruct);
    }

    /// <summary>
    /// Returns null when there is no manager. Otherwise it builds the button, picks its background
    /// and icon assets, adds a label, padding, a minimum width and an optional expand button, and
    /// sets its child order.
    /// </summary>
    public virtual GUIHierarchyControlButton CreateButton(string name, Transform parent, ControlButtonStruct _controlButtonStruct)
    {
        if(manager)
        {
            GUIHierarchyControlButton button = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyControlButton>();

            button.controlButtonStruct = _controlButtonStruct;

            string clickableAssetName = "";
            bool useLabel = true;

            // Builds the background asset name from the button type. Example: a toggle Image
            // button gets "GUI Control Button Toggle Image". Separators use the flexible space
            // asset and get no label.
            switch(button.controlButtonStruct.type)
            {
            case ControlButtonType.None:
            case ControlButtonType.Button:
            case ControlButtonType.ButtonFixed:
            case ControlButtonType.ButtonStretched:
            case ControlButtonType.Image:
                clickableAssetName = "GUI Control Button";

                if(button.controlButtonStruct.toggle)
                {
                    clickableAssetName += " Toggle";
                }

                if(button.controlButtonStruct.type == ControlButtonType.Image)
                {
                    clickableAssetName += " Image";
                }

                useLabel = true;
                break;
            case ControlButtonType.Separator:
                clickableAssetName = "GUI Control Bar Flexible Space";
                useLabel = false;
                break;
            }

            string imageAssetName = "";

            // The listed styles take their icon asset from the style name. Other styles leave the
            // icon name empty.
            switch(button.controlButtonStruct.style)
            {
            case ControlButtonStyle.Add:
            case ControlButtonStyle.Lock:
            case ControlButtonStyle.LockHalf:
            case ControlButtonStyle.Remove:
            case ControlButtonStyle.Template:
            case ControlButtonStyle.Unlock:
            case ControlButtonStyle.Unlocked:
            case ControlButtonStyle.Related:
                imageAssetName = "GUI Control Button Icon " + button.controlButtonStruct.style.ToString();
                break;
            }

            // Image buttons replace any style icon with an asset named after their id, and
            // register that image data with the manager's image data manager.
            if(button.controlButtonStruct.type == ControlButtonType.Image)
            {
                imageAssetName = "GUI Control Button Icon " + button.controlButtonStruct.id;
                manager.imageDataManager.AddImageData(button.controlButtonStruct, imageAssetName);
            }


            // Uses the object that SetupGUIHierarchyButton returns from here on, cast back to the
            // control button type.
            button = (GUIHierarchyControlButton)manager.SetupGUIHierarchyButton(button, clickableAssetName, imageAssetName);
            button.SetManager(manager);
            button.SetControlBar(this);
            
            // A label is created only if setup did not already provide one and the type allows
            // labels. Its text is looked up by button id.
            if(!button.label && useLabel)
            {
                button.label = manager.CreateGUIHierarchyLabel("buttonLabel", button.transform, "Control Button Label");
                button.label.label = k.guiTextDataManager.controlBar.GetControlButtonLabel(button.controlButtonStruct.id);
                button.label.MakeLengthEven();
            }
            
            button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            
            // Image buttons get no side padding; all others get 10 on each side. Both get 5 at the
            // top and bottom.
            if(button.controlButtonStruct.type == ControlButtonType.Image)
            {
                button.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
            }
            else
            {
                button.layoutGroupSettings.padding = new RectOffset(10, 10, 5, 5);
            }

            button.layoutGroupSettings.paddingMirror = true;

            button.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
            button.SetHorizontalLayoutGroup(button.layoutGroupSettings);

            button.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

            // Every type except ButtonStretched gets a minimum width of 110.
            if(button.controlButtonStruct.type != ControlButtonType.ButtonStretched)
            {
                button.layoutElementSettings.minWidth = 110;
            }

            button.SetLayoutElement(button.layoutElementSettings);
            button.Initialize();

            // Expandable buttons get a child expand button that routes its clicks to the parent
            // button's object. The expand icon is 26 by 26, and its padding has a right value of
            // -10.
            if(button.controlButtonStruct.expandable)
            {
                button.expandButton = manager.CreateGUIHierarchyButton("expandButton", button.transform, "", "GUI Control Button Expand");
                button.expandButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                button.expandButton.SetHorizontalLayoutGroup(button.expandButton.layoutGroupSettings);
                button.expandButton.SetClickCallbackObject(button.gameObject);
                button.expandButton.Initialize();

                button.expandButton.iconPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                button.expandButton.iconPadding.layoutGroupSettings.padding = new RectOffset(6, -10, 0, 0);
                button.expandButton.iconPadding.layoutGroupSettings.paddingMirror = true;
                button.expandButton.iconPadding.SetHorizontalLayoutGroup(button.expandButton.iconPadding.layoutGroupSettings);

                button.expandButton.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                button.expandButton.icon.layoutElementSettings.preferredWidth = 26;
                button.expandButton.icon.layoutElementSettings.preferredHeight = 26;
                button.expandButton.icon.SetLayoutElement(button.expandButton.icon.layoutElementSettings);

                button.AddHierarchyElement(button.expandButton);
            }

            
            
            // Child order inside the button is icon, label, expand button. Parts that are missing
            // are left out, and no order is added when none exist.
            GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();
            rectTransformOrder.elements = new GUIHierarchyElement[]{};
            
            if(button.icon != null)
            {
                rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{button.icon}).ToArray();
            }

            if(button.label != null)
            {
                rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{button.label}).ToArray();
            }

            if(button.expandButton != null)
            {
                rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[]{button.expandButton}).ToArray();
            }

            if(rectTransformOrder.elements.Length > 0)
            {
                button.AddRectTransformOrder(rectTransformOrder);
            }

            return button;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Appends the icon, moves it under the icon wrapper, and then reapplies the sibling index of
    /// every icon from its iconOrder.
    /// </summary>
    public virtual void AddIcon(GUIHierarchyIcon icon)
    {
        // Add icon to array
        icons = icons.Concat(new GUIHierarchyIcon[]{icon}).ToArray();

        // Set new parent for icon
        icon.SetParent(controlIconsWrapper.rectTransform);

        UpdateIconSiblingIndex();
    }

    public virtual void UpdateIconSiblingIndex()
    {
        // Set siblings for all icons is array
        for(int i = 0; i < icons.Length; i ++)
        {
            icons[i].SetSiblingIndex(icons[i].iconOrder);
        }
    }

    /// <summary>
    /// Rebuilds the array without any icon that shares the given iconId, so duplicates with that id
    /// are all removed. The removed objects are not reparented or destroyed here, and sibling
    /// indexes are not reapplied.
    /// </summary>
    public virtual void RemoveIcon(GUIHierarchyIcon icon)
    {
        // Array for new icons
        GUIHierarchyIcon[] tempIcons = new GUIHierarchyIcon[]{};

        // Added each icon to tempIcons that doesn't match the icon to be removed
        for(int i = 0; i < icons.Length; i ++)
        {
            if(icons[i].iconId != icon.iconId)
            {
                tempIcons = tempIcons.Concat(new GUIHierarchyIcon[]{icons[i]}).ToArray();
            }
        }

        // Sets icons equal to tempIcons
        icons = tempIcons;
    }

    /// <summary>
    /// Empties the icon array, adds one icon per kControlIcons entry, applies sibling order, lets
    /// layoutDefault position the icons, and creates the bar logo. layoutDefault must have been set
    /// through SetLayoutDefault before this runs, because both this method and CreateControlBarLogo
    /// use it. The wrapper's child order becomes separator, icons, logo.
    /// </summary>
    public virtual void InitializeIcons()
    {
        // Icon Array
        icons = new GUIHierarchyIcon[]{};
        
        // Create Icons
        for(int i = 0; i < kControlIcons.icons.Length; i ++)
        {
            AddIcon(kControlIcons.icons[i]);
        }

        UpdateIconSiblingIndex();

        layoutDefault.UpdateIconPositions(icons, this);

        controlBarLogo = CreateControlBarLogo();

        GUIHierarchyElementRectTransformOrder orderArray = new GUIHierarchyElementRectTransformOrder();
        orderArray.elements = new GUIHierarchyElement[]{};

        // Icon Separator
        orderArray.elements = orderArray.elements.Concat(new GUIHierarchyElement[]{iconSeparator}).ToArray();

        // Icons
        for(int i = 0; i < icons.Length; i ++)
        {
            orderArray.elements = orderArray.elements.Concat(new GUIHierarchyElement[]{icons[i]}).ToArray();
        }

        // ControlBarLogo
        if(controlBarLogo)
        {
            orderArray.elements = orderArray.elements.Concat(new GUIHierarchyElement[]{controlBarLogo}).ToArray();
        }

        AddRectTransformOrder(orderArray);
    }

    public virtual void AddIcon(ControlIconStruct _controlIconStruct)
    {
        // As with buttons, the new icon's name index is the icon count before it is appended.
        icons = icons.Concat(new GUIHierarchyIcon[]{CreateIcon(_controlIconStruct)}).ToArray();
    }

    /// <summary>
    /// Builds the logo as a control icon with the id "ControlBarLogo", sizes its image from the
    /// image data, and deactivates it when the layout default does not show the watermark logo.
    /// </summary>
    public virtual GUIHierarchyControlIcon CreateControlBarLogo()
    {
        GUIHierarchyControlIcon icon = manager.CreateUIElement("controlBarLogo", controlIconsWrapper.transform).gameObject.AddComponent<GUIHierarchyControlIcon>();
        icon = (GUIHierarchyControlIcon)manager.SetupGUIHierarchyButton(icon, "GUI Control Bar Flexible Space Without Line", "GUI Control Bar Logo");
        icon.SetManager(manager);
        icon.controlIconStruct = new ControlIconStruct();
        icon.controlIconStruct.id = "ControlBarLogo";
        icon.controlIconStruct.visible = true;

        // The bar's own layoutGroupSettings field is reused here, so afterwards it holds the
        // logo's settings: 8 left, 4 right and 2 top padding.
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.padding = new RectOffset(8, 4, 2, 0);
        layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        icon.SetHorizontalLayoutGroup(layoutGroupSettings);
        
        if(icon.icon)
        {
            icon.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            icon.icon.layoutElementSettings.preferredWidth = icon.icon.imageData.GetWidth();
            icon.icon.layoutElementSettings.preferredHeight = icon.icon.imageData.GetHeight();
            icon.icon.SetLayoutElement(icon.icon.layoutElementSettings);
        }

        if(!layoutDefault.showWaterMarkLogo)
        {
            icon.gameObject.SetActive(false);
        }

        return icon;
    }

    /// <summary>
    /// Returns null without a manager. Otherwise the icon is named "icon_" + index + "(" + id +
    /// ")", and it copies its id and order from the definition so that RemoveIcon and
    /// UpdateIconSiblingIndex can use them.
    /// </summary>
    public virtual GUIHierarchyControlIcon CreateIcon(ControlIconStruct _controlIconStruct)
    {
        if(manager)
        {
            GUIHierarchyControlIcon icon = manager.CreateUIElement("icon_" + manager.GetIndex(icons.Length, 2) + "(" + _controlIconStruct.id + ")", controlIconsWrapper.transform).gameObject.AddComponent<GUIHierarchyControlIcon>();

            icon.controlIconStruct = _controlIconStruct;
            icon.iconId = _controlIconStruct.id;
            icon.iconOrder = _controlIconStruct.order;
            string imageAssetName = null;

            // Custom icons use an asset named after their id and register that image data. Other
            // styles use an asset named after the style.
            if(_controlIconStruct.style == ControlIconStyle.Custom)
            {
                imageAssetName = "GUI Control Icon " + _controlIconStruct.id;
                manager.imageDataManager.AddImageData(_controlIconStruct, imageAssetName);
            }
            else
            {
                imageAssetName = "GUI Control Icon " + _controlIconStruct.style.ToString();
            }

            icon = (GUIHierarchyControlIcon)manager.SetupGUIHierarchyButton(icon, "GUI Control Bar Flexible Space Without Line", imageAssetName);
            icon.SetManager(manager);
            icon.SetControlBar(this);

            icon.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            icon.layoutGroupSettings.padding = new RectOffset(4, 4, 0, 0);
            icon.layoutGroupSettings.paddingMirror = true;
            icon.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
            icon.layoutGroupSettings.childAlignmentMirror = true;
            icon.SetHorizontalLayoutGroup(icon.layoutGroupSettings);

            // The icon image's preferred size comes from its image data's width and height.
            icon.icon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            icon.icon.layoutElementSettings.preferredWidth = icon.icon.imageData.GetWidth();
            icon.icon.layoutElementSettings.preferredHeight = icon.icon.imageData.GetHeight();
            icon.icon.SetLayoutElement(icon.icon.layoutElementSettings);

            return icon;
        }
        else
        {
            return null;
        }
    }

    public virtual bool IsMouseOver ()
    {
        return hoverState;
    }

    /// <summary>
    /// Reports a left button press to the manager on each drag event that carries data.
    /// </summary>
    public virtual void OnDrag (PointerEventData eventData)
    {
        if(eventData != null)
        {
            manager.LeftMouseButtonDown();
        }
    }

    /// <summary>
    /// The hover flag is set before the manager is told, so IsMouseOver is already true when
    /// RegisterPointerEnter runs.
    /// </summary>
    public virtual void OnPointerEnter (PointerEventData eventData)
    {
        SetHoverState(true);

        if(manager != null)
        {
            manager.RegisterPointerEnter(this, eventData);
        }
    }

    public virtual void OnPointerExit (PointerEventData eventData)
    {
        SetHoverState(false);

        if(manager != null)
        {
            manager.RegisterPointerExit(this, eventData);
        }
    }

    public virtual void OnPointerClick (PointerEventData eventData)
    {
        if(manager != null)
        {
            manager.RegisterPointerClick(this, eventData);
        }
    }
	
	public virtual void OnPointerDown (PointerEventData eventData)
	{
		// Unlike the other handlers, this one does not check manager for null before calling it.
		manager.RegisterPointerDown(this, eventData);
	}

    /// <summary>
    /// Adds up the rect widths of buttons whose own active flag is set; a button hidden by its own
    /// flag adds nothing. The result is also stored in buttonsWidthSum.
    /// </summary>
    public virtual float GetButtonsWidthSum ()
    {
        buttonsWidthSum = 0;

        for(int i = 0; i < buttons.Length; i ++)
        {
            if(buttons[i].gameObject.activeSelf)
            {
                buttonsWidthSum += buttons[i].rectTransform.rect.width;
            }
        }

        return buttonsWidthSum;
    }

    /// <summary>
    /// Adds up the widths of the active icons, then the separator and logo widths. As a side effect
    /// it hides the separator when no active icon has any width and shows it otherwise. Example:
    /// icons of 40 and 40, a 10-unit separator and a 120-unit logo give 210; with no icons the
    /// result is just the logo's 120.
    /// </summary>
    public virtual float GetControlIconsWidthSum ()
    {
        iconsWidthSum = 0;

        for(int i = 0; i < icons.Length; i ++)
        {
            if(icons[i].gameObject.activeSelf)
            {
                iconsWidthSum += icons[i].GetWidth();
            }
        }

        if(iconsWidthSum == 0)
        {
            if(iconSeparator.gameObject.activeSelf)
            {
                iconSeparator.SetActive(false);
            }
        }
        else
        {
            if(!iconSeparator.gameObject.activeSelf)
            {
                iconSeparator.SetActive(true);
            }

            if(iconSeparator.gameObject.activeSelf)
            {
                iconsWidthSum += iconSeparator.rectTransform.rect.width;
            }
        }

        if(controlBarLogo.gameObject.activeSelf)
        {
            iconsWidthSum += controlBarLogo.rectTransform.rect.width;
        }

        return iconsWidthSum;
    }

    /// <summary>
    /// Sizes the button viewport to the width the icons leave free and decides between scrolling
    /// and filling. A re-layout happens when the caller asks for one, when the button total has
    /// changed, or when the viewport width no longer matches while the icons take some width.
    /// </summary>
    public virtual void UpdateControlButtonsScrollRect (bool needUpdate)
    {
        if(controlButtonsScrollRect != null && controlIconsWrapper != null)
        {
            float minWidth = rectTransform.rect.width;
            controlIconsWrapperWidth = GetControlIconsWidthSum();
		    maskWidth = minWidth - controlIconsWrapperWidth;

            buttonsWidthSum = GetButtonsWidthSum();

            if(buttonsWidthSum != lastButtonsWidthSum)
            {
                needUpdate = true;
                lastButtonsWidthSum = buttonsWidthSum;
            }

            if(controlButtonsScrollRect.layoutElement.preferredWidth != maskWidth)
            {
                if(controlIconsWrapperWidth > 0)
                {
                    needUpdate = true;
                }
            }

            if(needUpdate)
            {
                // The settings value is stored divided by manager.skinSize, while the
                // LayoutElement gets raw pixels. Example: a 760-pixel mask with skinSize 2 stores
                // 380 in the settings and 760 in the component.
                controlButtonsScrollRect.layoutElementSettings = controlButtonsScrollRect.GetBaseLayoutElement();
                controlButtonsScrollRect.layoutElementSettings.preferredWidth = maskWidth / manager.skinSize;
                controlButtonsScrollRect.layoutElement.preferredWidth = maskWidth;
                
                if(flexibleSpaceLayoutElement == null)
                {
                    flexibleSpaceLayoutElement = flexibleSpace.GetBaseLayoutElement();
                }
                
                if(flexibleSpaceLayoutElementComponent == null)
                {
                    flexibleSpaceLayoutElementComponent = flexibleSpace.GetComponent<LayoutElement>();
                }
                
                // Overflow. Example: bar 1000, icons 240, mask 760, buttons 900. The ScrollRect is
                // enabled, the flexible space collapses to 0 and the scroll shadow is turned on.
                if(buttonsWidthSum > maskWidth)
                {
                    controlButtonsScrollRect.scrollRect.enabled = true;

                    if(flexibleSpaceLayoutElement.preferredWidth != 0)
                    {
                        flexibleSpaceLayoutElement.preferredWidth = 0;
                        flexibleSpace.UpdateLayoutElement();
                    }

                    controlButtonsScrollRect.SetScrollRectShadow(true);
                }
                else
                {
                    // Fit. Example: buttons 500, bar 1000, skinSize 1. Scrolling is disabled, and
                    // the flexible space width is set to the bar width minus the buttons, 500,
                    // divided by skinSize. The scroll shadow is turned off.
                    controlButtonsScrollRect.scrollRect.enabled = false;

                    if(flexibleSpaceLayoutElement.preferredWidth * manager.skinSize != maskWidth - buttonsWidthSum)
                    {
                        flexibleSpaceLayoutElement.preferredWidth = (rectTransform.rect.width - buttonsWidthSum) / manager.skinSize;
                        flexibleSpace.UpdateLayoutElement();
                    }

                    controlButtonsScrollRect.SetScrollRectShadow(false);
                }
            }
        }
    }

    /// <summary>
    /// Asks each button to hide its thumbnail.
    /// </summary>
    public virtual void HideThumbnails ()
    {
        for(int i = 0; i < buttons.Length; i ++)
        {
            buttons[i].HideThumbnail();
        }
    }
}
