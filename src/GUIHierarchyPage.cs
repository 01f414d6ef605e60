/*
 * Builds and runs a side page window: it sets up a vertical scroll panel inside the window body,
 * chooses header, body and footer images by style, and closes itself when the user presses the
 * close button or swipes sideways. Each frame Update runs four steps in order: it checks the drag,
 * retries graphic registration for elements that were not yet initialized, applies scroll panel
 * visibility, and writes the animated pivot, mirrored for right-to-left layouts. The drag handlers
 * only record screen positions in mouseDragFrom and mouseDragTo, and UpdateDrag reads them each
 * frame. Both closing paths go through CloseButtonClick.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Page window that hosts a scroll panel and closes on a horizontal swipe toward its closing side.
/// </summary>
[System.Serializable]
public class GUIHierarchyPage : GUIHierarchyWindow, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Lowercased and passed to k.control.SetPage when the page closes.
    /// </summary>
    public string pageId;
    /// <summary>
    /// Created under bodyContent by InitializeHierarchy only when none is assigned, and then made
    /// the window's scroll rect and content wrapper.
    /// </summary>
    public GUIHierarchyScrollPanel scrollPanel;
    /// <summary>
    /// Chooses the Light or Dark image set and the footer whose bottom border pads the body.
    /// </summary>
    public PageStyle style;

    public GUIHierarchyToolButton controllingToolButton;

    /// <summary>
    /// Copied into rectTransform.pivot every frame; in right-to-left layouts x is mirrored, so 0.2
    /// becomes 0.8.
    /// </summary>
    public Vector2 animatedPivot;

    /// <summary>
    /// Screen positions taken from PointerEventData.position; both are set back to zero after a
    /// swipe closes the page, so the same delta cannot close it again.
    /// </summary>
    protected Vector2 mouseDragFrom;
    protected Vector2 mouseDragTo;
    protected Vector2 dragDelta;
    /// <summary>
    /// True when the horizontal delta points right in left-to-right layouts, or left in
    /// right-to-left layouts.
    /// </summary>
    protected bool closeDirection;
    /// <summary>
    /// Set by Show and Hide; UpdateAutoLayout uses it to pick the pivot side.
    /// </summary>
    protected bool shown;

    /// <summary>
    /// Read only in InitializeHierarchy, for the rect width and the minimum layout width.
    /// </summary>
    public int pageWidth = 300;
    /// <summary>
    /// Target visibility; the scroll panel receives it one frame later through
    /// lastScrollPanelVisibility.
    /// </summary>
    public float scrollPanelVisibility = 1.0f;
    protected float lastScrollPanelVisibility = 1.0f;
    private Vector2 tempVec2;

    /// <summary>
    /// Elements whose child graphics could not be collected yet because they were not initialized;
    /// retried every frame.
    /// </summary>
    private GUIHierarchyElement[] graphicsFromHierarchyElementListQueue = new GUIHierarchyElement[0];
    /// <summary>
    /// Scratch list of the elements that are still uninitialized during a retry pass.
    /// </summary>
    private GUIHierarchyElement[] tempGraphicsFromHierarchyElementListQueue = new GUIHierarchyElement[0];

    /// <summary>
    /// One target shared by every queued element, so a later deferred call with another graphic
    /// replaces the target for all pending entries.
    /// </summary>
    private GUIHierarchyGraphic graphicsFromHierarchyElementListTarget;
    private bool graphicsFromHierarchyElementListQueueUpdated;

    /// <summary>
    /// Stores the layout default and registers this window with it; pointer enter and exit events
    /// go to it afterwards.
    /// </summary>
    public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault)
    {
        layoutDefault = _layoutDefault;
        layoutDefault.AddMissingReferenceGUIHierarchyWindow(this);
    }

    public override void Awake()
    {
        base.Awake();
        // Starts with zero offsets, whatever the base Awake set.
        horizontalOffset = 0;
        verticalOffset = 0;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        // The drag check runs before the visibility and pivot updates, so a swipe close starts in
        // the same frame it is detected.
        UpdateDrag();
        UpdateGraphicsFromHierarchyElementListQueue();
        UpdateScrollPanelVisibility();
        UpdateAnimatedPivot();
    }

    /// <summary>
    /// Only the x component depends on text direction; y is copied as is.
    /// </summary>
    public virtual void UpdateAnimatedPivot()
    {
        if (rectTransform != null)
        {
            tempVec2 = rectTransform.pivot;
            if(guiManager.isRTL)
            {
                tempVec2.x = 1.0f - animatedPivot.x;
            }
            else
            {
                tempVec2.x = animatedPivot.x;
            }
            tempVec2.y = animatedPivot.y;
            rectTransform.pivot = tempVec2;
        }
    }

    
    /// <summary>
    /// The panel gets the previous frame's value: if scrollPanelVisibility drops from 1 to 0, the
    /// panel still receives 1 this frame but is deactivated at once, because the activity check
    /// reads the current value.
    /// </summary>
    public virtual void UpdateScrollPanelVisibility()
    {
        if (scrollPanel != null)
        {
            scrollPanel.visibility = lastScrollPanelVisibility;
            lastScrollPanelVisibility = scrollPanelVisibility;
            scrollPanel.UpdateVisibility();

            // Values between 0 and 1 leave the active state unchanged; only exactly 0 deactivates
            // the panel, and any positive value reactivates it.
            if (!scrollPanel.gameObject.activeSelf && scrollPanelVisibility > 0.0f)
            {
                scrollPanel.gameObject.SetActive(true);
                // Auto layout is run again right after reactivation.
                scrollPanel.UpdateAutoLayout();
            }
            else if (scrollPanel.gameObject.activeSelf && scrollPanelVisibility == 0.0f)
            {
                scrollPanel.gameObject.SetActive(false);
            }
        }
    }

    public override void UpdateHeaderSize()
    {
        base.UpdateHeaderSize();
    }

    public override void UpdateContentFading()
    {
        base.UpdateContentFading();
    }

    /// <summary>
    /// Caps each content element's visibility at scrollPanelVisibility, so content never shows more
    /// than the panel; null entries are skipped.
    /// </summary>
    public override void UpdateVisibility()
    {
        var i = 0;
        base.UpdateVisibility();

        for (i = 0; i < windowContents.Length; i++)
        {
            if (windowContents[i] != null)
            {
                windowContents[i].visibility = Mathf.Min(windowContents[i].visibility, scrollPanelVisibility);
                windowContents[i].UpdateVisibility();
            }
        }
        
    }

    /// <summary>
    /// Left empty so the page does not move itself; its placement comes from layout and the pivot.
    /// </summary>
    public override void UpdatePosition()
    {
    }

    public virtual float GetTransitionDuration()
    {
        return transitionDuration;
    }

    /// <summary>
    /// Uses the page's transition duration, which Initialize sets to 0.5 seconds, and then records
    /// the shown state.
    /// </summary>
    public override void Show()
    {
        Show(GetTransitionDuration());
        shown = true;
    }

    public override void Hide()
    {
        Hide(GetTransitionDuration());
        shown = false;
    }

    public virtual bool IsShown()
    {
        return shown;
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    /// <summary>
    /// True only when the page is not yet initialized and a GUI manager is set; base requirements
    /// are not checked.
    /// </summary>
    public override bool InitializationRequirementsMet()
    {
        bool requirementsMet = false;

        if (!initialized && guiManager != null)
        {
            requirementsMet = true;
        }

        return requirementsMet;
    }

    public override bool ReadyToInitialize()
    {
        bool ready = false;

        ready = InitializationAllowed() && InitializationRequirementsMet();

        return ready;
    }

    /// <summary>
    /// Runs the base setup only once, even if called again.
    /// </summary>
    public override void InitializeAnimationStateData()
    {
        if (!animationStateDataInitialized)
        {
            base.InitializeAnimationStateData();
        }
    }

    /// <summary>
    /// Base initialization comes first; the scroll panel and title are registered before the
    /// animation state data is built, and then visibility is forced to 1 and applied at once.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        transitionDuration = 0.5f;

        AddHierarchyElement(scrollPanel);
        AddHierarchyGraphic(title);
        AddContentHierarchyGraphic(scrollPanel);

        InitializeAnimationStateData();

        scrollPanelVisibility = 1;
        UpdateScrollPanelVisibility();
    }

    /// <summary>
    /// Only Light and Dark set image ids; the base settings stay in place for any other style.
    /// </summary>
    public override void GetElementImageSettings()
    {
        base.GetElementImageSettings();

        switch (style)
        {
            case PageStyle.Light:
                headerImageId = "GUI Window Page Light Header";
                bodyImageId = "GUI Window Page Light Body";
                footerImageId = "GUI Window Page Light Footer";
                break;
            case PageStyle.Dark:
                headerImageId = "GUI Window Page Dark Header";
                bodyImageId = "GUI Window Page Dark Body";
                footerImageId = "GUI Window Page Dark Footer";
                break;
        }
    }

    /// <summary>
    /// Unity RectOffset takes left, right, top, bottom, so the header has 14 left, 5 right, 7 top
    /// and 2 bottom padding.
    /// </summary>
    public override void SetupCoreLayoutGroupSettings()
    {
        headerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        headerLayoutGroupSettings.padding = new RectOffset(14, 5, 7, 2);
        headerLayoutGroupSettings.fixPadding = new RectOffset(0, 0, 0, 0);
        headerLayoutGroupSettings.paddingMirror = true;

        bodyLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();

        GUIHierarchyImageData footerImageData = null;

        switch (style)
        {
            case PageStyle.Light:
                footerImageData = guiManager.GetImageData("GUI Window Page Light Footer");
                break;
            case PageStyle.Dark:
                footerImageData = guiManager.GetImageData("GUI Window Page Dark Footer");
                break;
        }

        // The body's bottom padding equals the footer image's bottom visual border.
        bodyLayoutGroupSettings.padding = new RectOffset(14, 0, 0, footerImageData.GetVisualBorder().bottom);
        bodyLayoutGroupSettings.fixPadding = new RectOffset(0, 0, 0, 0);
        bodyLayoutGroupSettings.paddingMirror = true;

        footerLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        footerLayoutGroupSettings.padding = new RectOffset(14, 5, 5, 9);
        footerLayoutGroupSettings.fixPadding = new RectOffset(0, 0, 0, 0);
        footerLayoutGroupSettings.paddingMirror = true;
    }

    /// <summary>
    /// Fills only clips that are still unassigned, so clips set beforehand are kept; nothing
    /// happens without a manager, an asset database or a clip set.
    /// </summary>
    public override void GetAnimationClips()
    {
        if (guiManager && guiManager.assetDatabase && guiManager.assetDatabase.animationClips != null)
        {
            if (!animationClipClose)
            {
                animationClipClose = guiManager.assetDatabase.animationClips.pageClose;
            }

            if (!animationClipOpen)
            {
                animationClipOpen = guiManager.assetDatabase.animationClips.pageOpen;
            }

            if (!animationClipContentFadeIn)
            {
                animationClipContentFadeIn = guiManager.assetDatabase.animationClips.pageContentFadeIn;
            }

            if (!animationClipContentFadeOut)
            {
                animationClipContentFadeOut = guiManager.assetDatabase.animationClips.pageContentFadeOut;
            }
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        // The page rect starts pageWidth wide, for example 300, with zero height.
        CreateRectTransformData(TextAnchor.MiddleRight, TextAnchor.MiddleLeft, new Vector2(pageWidth, 0));

        layoutElementSettings = GetBaseLayoutElement();
        layoutElementSettings.minWidth = pageWidth;
        SetLayoutElement(layoutElementSettings);

        contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;

        Destroy(gameObject.GetComponent<ContentSizeFitter>());

        // An assigned panel is reused; otherwise a vertical one is created under the body content.
        if (scrollPanel == null)
        {
            scrollPanel = guiManager.CreateGUIHierarchyScrollPanel("scrollPanel", bodyContent.transform, GUIHierarchyScrollPanelOrientation.Vertical);
        }

        scrollPanel.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0, 0));
        scrollPanel.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        scrollPanel.layoutGroupSettings.childForceExpandHeight = true;
        scrollPanel.SetHorizontalLayoutGroup(scrollPanel.layoutGroupSettings);
        scrollPanel.scrollBarSize = 6;
        scrollPanel.scrollBarImageId = "GUI Vertical ScrollBar";
        scrollPanel.scrollBarHandleImageId = "GUI Vertical ScrollBar Thumb";
        // Registers this page's GameObject as the scroll panel's drag delegate object.
        scrollPanel.SetDragDelegateObject(gameObject);
        scrollPanel.Initialize();

        // The panel is set to ignore layout, so the body's layout group does not size or place it.
        scrollPanel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        scrollPanel.layoutElementSettings.ignoreLayout = true;
        scrollPanel.SetLayoutElement(scrollPanel.layoutElementSettings);

        scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
        scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
        scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
        scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings.paddingMirror = true;

        scrollPanel.scrollContentRect.contentWrapper.SetVerticalLayoutGroup(scrollPanel.scrollContentRect.contentWrapper.layoutGroupSettings);

        // The window's scroll rect and both content wrappers point at the panel's content wrapper,
        // so window content goes into the scrolling list.
        windowScrollRect = scrollPanel.scrollContentRect;
        scrollContentWrapper = scrollPanel.scrollContentRect.contentWrapper;
        contentWrapper = scrollPanel.scrollContentRect.contentWrapper;

        // The fitter grows the content to its preferred size along the panel's orientation; only
        // vertical and horizontal are handled.
        scrollPanel.contentSizeFitter = scrollPanel.scrollContentRect.contentWrapper.gameObject.AddComponent<ContentSizeFitter>();

        if(scrollPanel.orientation == GUIHierarchyScrollPanelOrientation.Vertical)
        {
            scrollPanel.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
        if(scrollPanel.orientation == GUIHierarchyScrollPanelOrientation.Horizontal)
        {
            scrollPanel.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        // The panel keeps bodyContent as its default parent but is shown under layoutContainer.
        scrollPanel.SetDefaultParent(bodyContent.rectTransform);
        scrollPanel.SetVisualParent(layoutContainer.rectTransform);

        scrollPanel.SetSiblingIndex(3);

        bodyContent.layoutElementSettings = bodyContent.GetBaseLayoutElement();
        // A preferred height of 99999 makes the body ask for all the height its parent layout can
        // give.
        bodyContent.layoutElementSettings.preferredHeight = 99999;
        bodyContent.SetLayoutElement(bodyContent.layoutElementSettings);
    }

    public virtual void SetControl(GUIHierarchyToolButton _toolButton)
    {
        controllingToolButton = _toolButton;
    }

    /// <summary>
    /// Elements that are now initialized get their graphics added to the shared target and leave
    /// the queue; the rest stay queued. With [A ready, B not], A is handled and the queue becomes
    /// [B].
    /// </summary>
    public virtual void UpdateGraphicsFromHierarchyElementListQueue()
    {
        var i = 0;

        if(graphicsFromHierarchyElementListQueue.Length > 0)
        {
            tempGraphicsFromHierarchyElementListQueue = new GUIHierarchyElement[0];
            graphicsFromHierarchyElementListQueueUpdated = false;

            for (i = 0; i < graphicsFromHierarchyElementListQueue.Length; i++)
            {
                if (graphicsFromHierarchyElementListQueue[i].IsInitialized())
                {
                    AddGraphicsFromHierarchyElementList(graphicsFromHierarchyElementListTarget, graphicsFromHierarchyElementListQueue[i]);
                    graphicsFromHierarchyElementListQueueUpdated = true;
                }
                else
                {
                    tempGraphicsFromHierarchyElementListQueue = tempGraphicsFromHierarchyElementListQueue.Concat(new GUIHierarchyElement[] { graphicsFromHierarchyElementListQueue[i] }).ToArray();
                }
            }

            // The queue is replaced only when at least one element was handled; otherwise it stays
            // as it was.
            if(graphicsFromHierarchyElementListQueueUpdated)
            {
                graphicsFromHierarchyElementListQueue = tempGraphicsFromHierarchyElementListQueue;
                graphicsFromHierarchyElementListQueueUpdated = false;
            }
        }
    }
    /// <summary>
    /// Adds each direct child element's GUIHierarchyGraphic to the target and marks it as a graphic
    /// exception; an uninitialized element is queued and retried by Update.
    /// </summary>
    public virtual void AddGraphicsFromHierarchyElementList(GUIHierarchyGraphic guiHierarchyGraphic, GUIHierarchyElement guiHierarchyElement)
    {
        var i = 0;
        GUIHierarchyGraphic graphic = null;

        if (guiHierarchyElement.IsInitialized())
        {
            // Children without a GUIHierarchyGraphic component are skipped.
            for(i = 0; i < guiHierarchyElement.hierarchyElements.Length; i++)
            {
                graphic = guiHierarchyElement.hierarchyElements[i].gameObject.GetComponent<GUIHierarchyGraphic>();
                if(graphic != null)
                {
                    guiHierarchyGraphic.AddHierarchyGraphic(graphic);
                    AddGraphicException(graphic, true);
                }
            }
        }
        else
        {
            graphicsFromHierarchyElementListTarget = guiHierarchyGraphic;
            graphicsFromHierarchyElementListQueue = graphicsFromHierarchyElementListQueue.Concat(new GUIHierarchyElement[] { guiHierarchyElement }).ToArray();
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

    /// <summary>
    /// While shown, the pivot x is 1 in left-to-right layouts and 0 in right-to-left layouts; while
    /// hidden, it is the other side.
    /// </summary>
    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();

        if(shown)
        {
            tempVec2 = rectTransform.pivot;

            if(guiManager.isRTL)
            {
                tempVec2.x = 0.0f;
            }
            else
            {
                tempVec2.x = 1.0f;
            }
            
            rectTransform.pivot = tempVec2;
        }
        else
        {
            tempVec2 = rectTransform.pivot;

            if (guiManager.isRTL)
            {
                tempVec2.x = 1.0f;
            }
            else
            {
                tempVec2.x = 0.0f;
            }

            rectTransform.pivot = tempVec2;
        }

        // Body padding is worked out again from the footer border, as in
        // SetupCoreLayoutGroupSettings, and applied to the body.
        if (body != null)
        {
            GUIHierarchyImageData footerImageData = null;

            switch (style)
            {
                case PageStyle.Light:
                    footerImageData = guiManager.GetImageData("GUI Window Page Light Footer");
                    break;
                case PageStyle.Dark:
                    footerImageData = guiManager.GetImageData("GUI Window Page Dark Footer");
                    break;
            }

            bodyLayoutGroupSettings.padding = new RectOffset(14, 0, 0, footerImageData.GetVisualBorder().bottom);
            body.SetHorizontalLayoutGroup(bodyLayoutGroupSettings);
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

    public override void UpdateAnimationStates()
    {
        base.UpdateAnimationStates();
    }

    public override void StartContentChange()
    {
        base.StartContentChange();
    }

    public override void DoContentChange()
    {
        base.DoContentChange();
    }

    public override void EndContentChange()
    {
        base.EndContentChange();
    }

    /// <summary>
    /// Sets the scroll bar value to 1, one end of its 0 to 1 range; nothing happens without a panel
    /// or a scroll bar.
    /// </summary>
    public virtual void ResetScroll()
    {
        if(scrollPanel && scrollPanel.scrollBar)
        {
            scrollPanel.scrollBar.scrollBar.value = 1;
        }
    }

    public override void SetTitle(string _title)
    {
        base.SetTitle(_title);
    }

    public override void SetTitle(string _title, string _rawTitle)
    {
        base.SetTitle(_title, _rawTitle);
    }

    /// <summary>
    /// Expects a pointer event first and the clicked button second; only the close button does
    /// anything.
    /// </summary>
    public override void OnButtonClick(object[] _params)
    {
        PointerEventData eventData = (PointerEventData)_params[0];

        if ((GUIHierarchyButton)_params[1] == closeButton)
        {
            CloseButtonClick();
        }
    }

    /// <summary>
    /// Hides the page with its transition, then calls SetPage with the lowercased pageId and false.
    /// </summary>
    public virtual void CloseButtonClick()
    {
        Hide();
        k.control.SetPage(pageId.ToLower(), false);
    }

    /// <summary>
    /// Left empty so the page is never clamped to the screen.
    /// </summary>
    public override void ClampPosition(RectTransform itemRectTransform, RectTransform screenRectTransform, bool repulsionOffset)
    {
    }

    public override void OnReady()
    {
        base.OnReady();
    }

    public override void OnLanguageChanged(object[] _params)
    {
        base.OnLanguageChanged(_params);
    }

    public override void OnDrag()
    {
    }

    /// <summary>
    /// Unwraps the pointer event from the first entry; an empty array is ignored.
    /// </summary>
    public virtual void OnDrag(object[] _params)
    {
        if (_params.Length > 0)
        {
            PointerEventData eventData = (PointerEventData)((object[])_params)[0];
            OnDrag(eventData);
        }
    }

    /// <summary>
    /// Same unwrapping as OnDrag, for the start of a drag.
    /// </summary>
    public virtual void OnBeginDrag(object[] _params)
    {
        if (_params.Length > 0)
        {
            PointerEventData eventData = (PointerEventData)((object[])_params)[0];
            OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// Same unwrapping as OnDrag, for the end of a drag.
    /// </summary>
    public virtual void OnEndDrag(object[] _params)
    {
        if (_params.Length > 0)
        {
            PointerEventData eventData = (PointerEventData)((object[])_params)[0];
            OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Runs every frame, so a page can close mid-drag. With a width of 300 the threshold is 90: a
    /// drag from (100,200) to (200,230) gives dx 100 and dy 30, which points toward closing, and
    /// 100 is more than 60 and more than 90, so the page closes.
    /// </summary>
    public virtual void UpdateDrag()
    {
        dragDelta.x = mouseDragTo.x - mouseDragFrom.x;
        dragDelta.y = mouseDragTo.y - mouseDragFrom.y;
        closeDirection = false;

        if (guiManager.isRTL && dragDelta.x < 0.0f)
        {
            closeDirection = true;
        }

        if (!guiManager.isRTL && dragDelta.x > 0.0f)
        {
            closeDirection = true;
        }

        // The horizontal move must be more than twice the vertical move and point toward the
        // closing side.
        if (Mathf.Abs(dragDelta.x) > Mathf.Abs(dragDelta.y) && closeDirection && Mathf.Abs(dragDelta.x) > Mathf.Abs(dragDelta.y) * 2.0f)
        {
            // It must also cover more than 30 percent of the page width.
            if (Mathf.Abs(dragDelta.x) > rectTransform.rect.width * 0.3f)
            {
                mouseDragFrom = Vector2.zero;
                mouseDragTo = Vector2.zero;
                CloseButtonClick();
            }
        }
    }

    /// <summary>
    /// Updates the end point only while the left mouse button is held, and moves the debug line end
    /// with it.
    /// </summary>
    public override void OnDrag(PointerEventData eventData)
    {
        if (eventData != null)
        {
            if(guiManager.LeftMouseButtonDown())
            {
                mouseDragTo = eventData.position;
                SetDebugLinePosition(eventData.position, GUIHierarchyElementDebugLineType.To);
            }
        }
    }

    /// <summary>
    /// A new drag sets the start point and clears the earlier debug lines.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData != null)
        {
            mouseDragFrom = eventData.position;
            ClearDebugLinePositions();
            AddDebugLinePosition(eventData.position, GUIHierarchyElementDebugLineType.From);

        }
    }

    /// <summary>
    /// Stores the final point; the close check happens in the next UpdateDrag. Unless a close
    /// resets them, the positions stay until the next drag starts.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (eventData != null)
        {
            mouseDragTo = eventData.position;
            AddDebugLinePosition(eventData.position, GUIHierarchyElementDebugLineType.To);
        }
    }

    /// <summary>
    /// Reported to the layout default only when SetLayoutDefault has set one.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if(layoutDefault != null)
        {
            layoutDefault.RegisterPointerEnter(this, eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (layoutDefault != null)
        {
            layoutDefault.RegisterPointerExit(this, eventData);
        }
    }

    /// <summary>
    /// Empty hook; clicks on hierarchy elements do nothing here.
    /// </summary>
    public virtual void OnHierarchyElementClick(GUIHierarchyElement hierarchyElement, PointerEventData eventData)
    {

    }
}
