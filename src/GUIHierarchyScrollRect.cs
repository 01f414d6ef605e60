/*
 * Builds and drives a vertical scrolling region inside a window. At hierarchy setup it makes or
 * reuses a content wrapper with a vertical layout group and a preferred-height size fitter, plus a
 * clamped, vertical-only ScrollRect bound to that wrapper. When a parent window is set, it also
 * adds top and bottom shadow images. Each Update fades the shadows by how far the content can
 * still scroll each way, then runs one-shot reset or clamp requests and, if enabled, reacts to
 * height changes of the mask or the content. LateUpdate counts down deferred resets and clamps.
 * Drag events switch the ScrollRect on or off by left-button state and pass the events on to an
 * optional delegate object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyScrollRect : GUIHierarchyMask, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// These image ids are passed to manager.CreateGUIHierarchyImage in InitializeHierarchy, and
    /// only when no shadow image is already assigned.
    /// </summary>
    public string scrollShadowTopImageId = "GUI Window Shade Top Rounded";
    public string scrollShadowBottomImageId = "GUI Window Shade Bottom Rounded";
    /// <summary>
    /// Used with Time.deltaTime as the Lerp factor in UpdateShadow; at 10 and 60 fps each frame
    /// closes about one sixth of the gap to the target visibility.
    /// </summary>
    public float shadowLerpSpeed = 10f;
    /// <summary>
    /// If false, ResetContentPosition() leaves the content untouched, even when asked through the
    /// flag, the counter or SetParent.
    /// </summary>
    public bool doResetContentPosition = true;
    /// <summary>
    /// If false, ClampContentPosition() does nothing, including the clamp Update runs after a
    /// height change.
    /// </summary>
    public bool doClampContentPosition = true;
    public bool doUpdateHeightChange = true;
    /// <summary>
    /// Applies only when autoResetAtContentChange is false; a content height change then schedules
    /// a reset one frame later instead of resetting at once.
    /// </summary>
    public bool autoResetAtContentInit;
    public bool autoResetAtContentChange;
    public bool autoUpdateHeightChange;
    public ScrollRect scrollRect;
    public GUIHierarchyElement contentWrapper;
    public GUIHierarchyImage scrollShadowTop;
    public GUIHierarchyImage scrollShadowBottom;
    public GUIHierarchyWindow parentWindow;
    /// <summary>
    /// The fields from here to scrollClampOffset are recomputed by UpdateShadow each frame;
    /// UpdateHeightChange reads distanceTop and distanceBottom when the ScrollRect has no
    /// scrollbar.
    /// </summary>
    public float minimumScrollPosition;
    public float maximumScrollPosition;
    public float distanceTop;
    public float distanceBottom;
    public float topShadowScale;
    public float bottomShadowScale;
    public float maskHeight;
    public float wrapperHeight;
    public float scrollClampOffset;
    /// <summary>
    /// One-shot requests; the next Update runs the action and clears the flag.
    /// </summary>
    public bool resetContentPosition;
    public bool clampContentPosition;
    /// <summary>
    /// A value of -1 means idle. A value of N makes LateUpdate run the action on its (N+1)th call
    /// and then return to -1.
    /// </summary>
    protected int resetContentPositionCounter = -1;
    protected int clampContentPositionCounter = -1;
    /// <summary>
    /// Overwritten from the content pivot in UpdateHeightChange before each use.
    /// </summary>
    protected float deltaTop = 1;
    protected float deltaBottom = 1;
    protected GameObject dragDelegateObject;
    /// <summary>
    /// Starts at 0, so the first Update with autoUpdateHeightChange on treats the current height as
    /// a change.
    /// </summary>
    protected float previousHeight;
    protected float currentHeight;
    protected float previousContentHeight;
    protected float currentContentHeight;
    /// <summary>
    /// Scratch vector reused for every anchoredPosition edit.
    /// </summary>
    Vector2 tmpV2 = new Vector2();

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
        // The shadows are updated before any reset or clamp, so they lag one frame behind position
        // changes made in this method.
        base.Update();
        UpdateShadow();
        if (resetContentPosition)
        {
            ResetContentPosition();
            resetContentPosition = false;
        }
        if (clampContentPosition)
        {
            ClampContentPosition();
            clampContentPosition = false;
        }
        if (autoUpdateHeightChange)
        {
            currentHeight = rectTransform.rect.height;
            // Exact float comparison, so any layout change in mask height shifts the content and
            // then clamps it.
            if (currentHeight != previousHeight)
            {
                UpdateHeightChange(previousHeight, currentHeight);
                ClampContentPosition();
            }
            previousHeight = currentHeight;
        }
        if (autoResetAtContentChange || autoResetAtContentInit)
        {
            currentContentHeight = contentWrapper.rectTransform.rect.height;
            // previousContentHeight starts at 0, so the first nonzero content height counts as a
            // change.
            if (currentContentHeight != previousContentHeight)
            {
                if (autoResetAtContentChange)
                {
                    ResetContentPosition();
                }
                else if (autoResetAtContentInit)
                {
                    // Counter 1 is decremented to 0 in this frame's LateUpdate, and the reset runs
                    // in the next frame's LateUpdate.
                    ResetContentPosition(1);
                }
            }
            previousContentHeight = currentContentHeight;
        }
    }

    public virtual void LateUpdate()
    {
        if (resetContentPositionCounter >= 0)
        {
            // Example: counter 2 runs the action on the third LateUpdate (2→1, 1→0, then at 0 it
            // acts and goes to -1).
            if (resetContentPositionCounter == 0)
            {
                ResetContentPosition();
            }
            resetContentPositionCounter--;
        }

        if (clampContentPositionCounter >= 0)
        {
            if (clampContentPositionCounter == 0)
            {
                ClampContentPosition();
            }
            clampContentPositionCounter--;
        }
    }

    public override void SetParent(RectTransform parent)
    {
        base.SetParent(parent);
        // Counter 3 makes the reset run on the fourth LateUpdate after reparenting.
        ResetContentPosition(3);
    }

    public virtual void ResetContentPosition(int updateDelay)
    {
        resetContentPositionCounter = updateDelay;
    }

    public virtual void ResetContentPosition()
    {
        if (scrollRect != null && scrollRect.content != null && doResetContentPosition)
        {
            // When the content is shorter than the mask, y = (maskHeight - contentHeight) * (1 -
            // pivot.y). With mask 400, content 300: pivot 1 gives 0 and pivot 0.5 gives 50.
            if (rectTransform.rect.height > scrollRect.content.rect.height)
            {
                tmpV2 = scrollRect.content.anchoredPosition;
                tmpV2.y = (rectTransform.rect.height - scrollRect.content.rect.height) * (1 - scrollRect.content.pivot.y) * 1;
                scrollRect.content.anchoredPosition = tmpV2;
            }
            else
            {
                tmpV2 = scrollRect.content.anchoredPosition;
                // Otherwise y = -sizeDelta.y * (1 - pivot.y). Pivot 1 gives 0; pivot 0.5 with
                // sizeDelta 600 gives -300.
                tmpV2.y = scrollRect.content.sizeDelta.y * (1 - scrollRect.content.pivot.y) * -1;
                scrollRect.content.anchoredPosition = tmpV2;
            }
        }
    }

    public virtual void ClampContentPosition(int updateDelay)
    {
        clampContentPositionCounter = updateDelay;
    }

    public virtual void ClampContentPosition()
    {
        if (scrollRect != null && scrollRect.content != null && doClampContentPosition)
        {
            // A centred pivot allows the range ±half a height. Any other pivot allows the range
            // from 0 to a full height.
            if (scrollRect.content.pivot.y == 0.5f)
            {
                if (rectTransform.rect.height > scrollRect.content.rect.height)
                {
                    tmpV2 = scrollRect.content.anchoredPosition;
                    // When the content is shorter, the bounds come from the mask's sizeDelta, not
                    // the content's.
                    tmpV2.y = Mathf.Clamp(scrollRect.content.anchoredPosition.y, rectTransform.sizeDelta.y * -0.5f, rectTransform.sizeDelta.y * 0.5f);
                    scrollRect.content.anchoredPosition = tmpV2;
                }
                else
                {
                    tmpV2 = scrollRect.content.anchoredPosition;
                    tmpV2.y = Mathf.Clamp(scrollRect.content.anchoredPosition.y, scrollRect.content.sizeDelta.y * -0.5f, scrollRect.content.sizeDelta.y * 0.5f);
                    scrollRect.content.anchoredPosition = tmpV2;
                }
            }
            else
            {
                if (rectTransform.rect.height > scrollRect.content.rect.height)
                {
                    tmpV2 = scrollRect.content.anchoredPosition;
                    tmpV2.y = Mathf.Clamp(scrollRect.content.anchoredPosition.y, 0,  Mathf.Max(0, rectTransform.sizeDelta.y));
                    scrollRect.content.anchoredPosition = tmpV2;
                }
                else
                {
                    tmpV2 = scrollRect.content.anchoredPosition;
                    // Example: sizeDelta 800, pivot 1: y 900 becomes 800 and y -20 becomes 0.
                    tmpV2.y = Mathf.Clamp(scrollRect.content.anchoredPosition.y, 0, scrollRect.content.sizeDelta.y);
                    scrollRect.content.anchoredPosition = tmpV2;
                }
            }
        }
    }

    public virtual void UpdateHeightChange(float _previousHeight, float _currentHeight)
    {
        if (scrollRect != null && scrollRect.content != null && doUpdateHeightChange)
        {
            float testAmount = 0;
            // The position of the scroll is read from the horizontal scrollbar first, then the
            // vertical one. Without a scrollbar, testAmount is 1 when the content is nearer the
            // top shadow edge than the bottom, otherwise 0.
            if (scrollRect.horizontalScrollbar != null)
            {
                testAmount = scrollRect.horizontalScrollbar.value;
            }
            else if (scrollRect.verticalScrollbar != null)
            {
                testAmount = scrollRect.verticalScrollbar.value;
            }
            else
            {
                if(distanceTop < distanceBottom)
                {
                    testAmount = 1;
                }
                else
                {
                    testAmount = 0;
                }
            }

            deltaTop = 1 - scrollRect.content.pivot.y;
            // Example pivot 1: deltaTop 0 and deltaBottom 1. If the mask shrinks from 500 to 400
            // with testAmount below 0.5, y grows by 100. At 0.5 or above, y does not move.
            deltaBottom = 1 - scrollRect.content.pivot.y + 1;
            // Content shorter than the mask is left for the clamp that Update runs next.
            if (rectTransform.rect.height <= scrollRect.content.rect.height)
            {
                if (testAmount < 0.5f)
                {
                    tmpV2 = scrollRect.content.anchoredPosition;
                    tmpV2.y += (_previousHeight - _currentHeight) * deltaBottom;
                    scrollRect.content.anchoredPosition = tmpV2;
                }
                else
                {
                    tmpV2 = scrollRect.content.anchoredPosition;
                    tmpV2.y += (_previousHeight - _currentHeight) * deltaTop;
                    scrollRect.content.anchoredPosition = tmpV2;
                }
            }
        }
    }

    public virtual void UpdateShadow()
    {
        float newValue = 0;
        // All three must be assigned; contentWrapper is dereferenced without a check.
        if ((bool)scrollShadowTop && (bool)scrollShadowBottom && (bool)parentWindow)
        {
            maskHeight = rectTransform.rect.height;
            wrapperHeight = contentWrapper.rectTransform.rect.height;
            scrollClampOffset = scrollShadowTop.rectTransform.rect.height;
            // Example: wrapper 1000, mask 400, wrapper pivot 1 gives maximum 600 and minimum 0.
            maximumScrollPosition = (wrapperHeight - maskHeight) * contentWrapper.rectTransform.pivot.y;
            minimumScrollPosition = maximumScrollPosition - (wrapperHeight - maskHeight);
            if ((bool)scrollShadowTop)
            {
                // Measured from localPosition. With the numbers above and a local y of 212.5,
                // distanceTop = 212.5 - 0 - 200 = 12.5. With a 25-high shadow that gives scale
                // 0.5.
                distanceTop = contentWrapper.rectTransform.localPosition.y - minimumScrollPosition - rectTransform.rect.height * 0.5f;
                topShadowScale = distanceTop / scrollShadowTop.rectTransform.rect.height;
                newValue = Mathf.Lerp(scrollShadowTop.visibility, Mathf.Clamp(topShadowScale, 0, 1), Time.deltaTime * shadowLerpSpeed);
                // Capped by the window's visibility so the shadow never shows more than the window
                // itself while it fades.
                scrollShadowTop.SetVisibility(Mathf.Min(parentWindow.visibility, newValue));
            }
            if ((bool)scrollShadowBottom)
            {
                // With the same numbers, distanceBottom = 600 - 212.5 + 200 = 587.5. The scale
                // then clamps to 1.
                distanceBottom = maximumScrollPosition - contentWrapper.rectTransform.localPosition.y + rectTransform.rect.height * 0.5f;
                bottomShadowScale = distanceBottom / scrollShadowBottom.rectTransform.rect.height;
                newValue = Mathf.Lerp(scrollShadowBottom.visibility, Mathf.Clamp(bottomShadowScale, 0, 1), Time.deltaTime * shadowLerpSpeed);
                scrollShadowBottom.SetVisibility(Mathf.Min(parentWindow.visibility, newValue));
            }
        }
    }

    public override bool InitializationRequirementsMet()
    {
        // Returns true until initialized is set, so ReadyToInitialize holds only while
        // initialization is allowed and not yet done.
        return !initialized;
    }
    public override bool ReadyToInitialize()
    {
        if (InitializationAllowed() &&
        InitializationRequirementsMet())
            return true;
        return false;
    }
    public override void Initialize()
    {
        base.Initialize();
        // The shadows are created in InitializeHierarchy; here they are registered as child
        // hierarchy elements after base setup.
        AddHierarchyElement(scrollShadowTop);
        AddHierarchyElement(scrollShadowBottom);
    }
    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
        // The scroll area ignores its parent's layout, as do both shadows below.
        CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        layoutElementSettings.ignoreLayout = true;
        SetLayoutElement(layoutElementSettings);
        if(contentWrapper == null)
        {
            // An assigned wrapper is reused, but its rect, layout group and fitter settings are
            // still overwritten.
            contentWrapper = manager.CreateGUIHierarchyElement("contentWrapper", this.rectTransform);
        }
        contentWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.UpperCenter, new Vector2(0, 0));
        contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        contentWrapper.layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
        contentWrapper.layoutGroupSettings.childAlignmentMirror = true;
        contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
        contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);
        // Existing components are fetched before any are added, so calling this again does not
        // stack duplicates.
        contentWrapper.contentSizeFitter = contentWrapper.gameObject.GetComponent<ContentSizeFitter>();
        if (contentWrapper.contentSizeFitter == null)
        {
            contentWrapper.contentSizeFitter = contentWrapper.gameObject.AddComponent<ContentSizeFitter>();
        }
        contentWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        // Preferred-size vertical fit makes the wrapper height follow its children. Update's
        // content-change tracking and the shadow math both read that height.
        contentWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        scrollRect = gameObject.GetComponent<ScrollRect>();
        if (!scrollRect)
        {
            scrollRect = gameObject.AddComponent<ScrollRect>();
        }
        if (scrollRect)
        {
            scrollRect.content = contentWrapper.rectTransform;
            scrollRect.movementType = ScrollRect.MovementType.Clamped;
            // Wheel scroll speed is 40 normally and 5 in VR headset mode.
            if (!kGlobals.vrHeadsetMode)
            {
                scrollRect.scrollSensitivity = 40;
            }
            else
            {
                scrollRect.scrollSensitivity = 5;
            }
            scrollRect.horizontal = false;
            scrollRect.vertical = true;
            // A tiny deceleration rate stops inertial scrolling almost at once after release.
            scrollRect.decelerationRate = 0.0001f;
        }
        if (parentWindow != null)
        {
            // Shadows are only built and configured when there is a parent window.
            parentWindow.scrollContentWrapper = contentWrapper;
            if (!scrollShadowTop)
            {
                // The top shadow goes under the window body when the window has a header,
                // otherwise under its layout container; the bottom shadow does the same by footer.
                scrollShadowTop = manager.CreateGUIHierarchyImage("shadowTop", parentWindow.HasHeader() ? parentWindow.body.transform : parentWindow.layoutContainer.transform, scrollShadowTopImageId);
            }
            scrollShadowTop.CreateRectTransformData(TextAnchor.UpperCenter, new Vector2(0, 25));
            layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            layoutElementSettings.ignoreLayout = true;
            scrollShadowTop.SetLayoutElement(layoutElementSettings);
            scrollShadowTop.canvasGroup = scrollShadowTop.gameObject.GetComponent<CanvasGroup>();
            if (scrollShadowTop.canvasGroup == null)
            {
                scrollShadowTop.canvasGroup = scrollShadowTop.gameObject.AddComponent<CanvasGroup>();
            }
            // Shadows neither block raycasts nor take input, so pointer events reach the content
            // beneath them.
            scrollShadowTop.canvasGroup.blocksRaycasts = false;
            scrollShadowTop.canvasGroup.interactable = false;
            scrollShadowTop.canvasGroup.alpha = 1;
            if (!scrollShadowBottom)
            {
                scrollShadowBottom = manager.CreateGUIHierarchyImage("shadowBottom", parentWindow.HasFooter() ? parentWindow.body.transform : parentWindow.layoutContainer.transform, scrollShadowBottomImageId);
            }
            scrollShadowBottom.CreateRectTransformData(TextAnchor.LowerCenter, new Vector2(0, 25));
            layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            layoutElementSettings.ignoreLayout = true;
            scrollShadowBottom.SetLayoutElement(layoutElementSettings);
            scrollShadowBottom.canvasGroup = scrollShadowBottom.gameObject.GetComponent<CanvasGroup>();
            if (scrollShadowBottom.canvasGroup == null)
            {
                scrollShadowBottom.canvasGroup = scrollShadowBottom.gameObject.AddComponent<CanvasGroup>();
            }
            scrollShadowBottom.canvasGroup.blocksRaycasts = false;
            scrollShadowBottom.canvasGroup.interactable = false;
            scrollShadowBottom.canvasGroup.alpha = 1;
        }
    }
    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }
    public override void SetManager()
    {
        base.SetManager();
    }
    public override void SetVisualParent(RectTransform _visualParent)
    {
        base.SetVisualParent(_visualParent);
        if (scrollShadowTop != null)
        {
            // Each shadow's current parent is stored as its default before it moves to the new
            // visual parent.
            scrollShadowTop.SetDefaultParent((RectTransform)scrollShadowTop.rectTransform.parent);
            scrollShadowTop.SetVisualParent(_visualParent);
        }
        if (scrollShadowBottom != null)
        {
            scrollShadowBottom.SetDefaultParent((RectTransform)scrollShadowBottom.rectTransform.parent);
            scrollShadowBottom.SetVisualParent(_visualParent);
        }
    }
    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }
    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();
    }
    public override void LateUpdateAutoLayout()
    {
        base.LateUpdateAutoLayout();
        // Moving both shadows to the end of their sibling lists after layout draws them over the
        // other children there; the bottom one ends up last.
        if (scrollShadowTop != null)
        {
            scrollShadowTop.rectTransform.SetAsLastSibling();
        }
        if (scrollShadowBottom != null)
        {
            scrollShadowBottom.rectTransform.SetAsLastSibling();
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
    public virtual void SetDragDelegateObject(GameObject _dragDelegateObject)
    {
        dragDelegateObject = _dragDelegateObject;
    }
    public virtual void OnDrag(PointerEventData eventData)
    {
        // The ScrollRect is enabled only while the left button is down, and stays disabled until a
        // later OnDrag sees the left button again.
        if (manager.LeftMouseButtonDown())
        {
            scrollRect.enabled = true;
        }
        else
        {
            scrollRect.enabled = false;
        }
        if (eventData != null)
        {
            if (manager.LeftMouseButtonDown())
            {
                if (dragDelegateObject != null)
                {
                    // SendMessage passes a single object[] holding the event and a null.
                    // DontRequireReceiver keeps it quiet when no OnDrag receiver exists.
                    object[] parameters = new object[2];
                    parameters[0] = eventData;
                    parameters[1] = null;
                    dragDelegateObject.SendMessage("OnDrag", parameters, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData != null)
        {
            if (manager.LeftMouseButtonDown())
            {
                if (dragDelegateObject != null)
                {
                    object[] parameters = new object[2];
                    parameters[0] = eventData;
                    parameters[1] = null;
                    dragDelegateObject.SendMessage("OnBeginDrag", parameters, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (eventData != null)
        {
            // The end of a drag is forwarded only if the left button still reads as down when the
            // event arrives.
            if (manager.LeftMouseButtonDown())
            {
                if (dragDelegateObject != null)
                {
                    object[] parameters = new object[2];
                    parameters[0] = eventData;
                    parameters[1] = null;
                    dragDelegateObject.SendMessage("OnEndDrag", parameters, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
    public virtual void OnMove()
    {
        // Only logs the call; no scroll state changes.
        RenderSharp.Debug.Log("OnMove");
    }
}
