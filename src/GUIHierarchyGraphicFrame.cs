/*
 * Keeps a UI frame inside a reference rectangle, which is the virtual screen when one is set and
 * the frame's parent otherwise. Each Update, UpdatePosition measures the frame's edges against
 * that rectangle and records, per side, either how far the frame overflows it or the gap to its
 * edge. StickToEdge then restores the gap recorded for the aligned edge, and ClampPosition pushes
 * overflowing sides back in and can snap or repel edges. Every move goes through the Shift
 * methods, which log a note and an amount. Awake must run first, because it creates the offset
 * objects all of this writes into.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GUIHierarchyGraphicFrameAnchoredPositionShiftHistory
{
    public string note;
    public float amount;

    public GUIHierarchyGraphicFrameAnchoredPositionShiftHistory (string note, float amount)
    {
        this.note = note;
        this.amount = amount;
    }
}

[System.Serializable]
public class GUIHierarchyGraphicFrame : GUIHierarchyGraphic
{
    /// <summary>
    /// When true, Update re-runs UpdatePosition every frame.
    /// </summary>
    public bool alwaysUpdatePosition = true;
    /// <summary>
    /// Master switch for sticking and clamping shifts. When false, measurements are still taken but
    /// nothing moves.
    /// </summary>
    public bool updatePosition = true;

    /// <summary>
    /// Margin read by ClampPosition. A negative value makes the aligned edge snap flush, and a
    /// positive one repels an edge that comes closer than this, but only when repulsionOffset is
    /// requested.
    /// </summary>
    public int horizontalOffset = 20;
    /// <summary>
    /// Vertical counterpart of horizontalOffset, and also subtracted from the bottom gap in
    /// CalculateOverflow.
    /// </summary>
    public int verticalOffset = 10;

    public  HorizontalAlign horizontalAlign     = HorizontalAlign.None       ;
    /// <summary>
    /// Last alignment recorded by OnAlignmentChange; Update compares the current alignment against
    /// it to detect a change.
    /// </summary>
    protected HorizontalAlign lastHorizontalAlign = HorizontalAlign.None       ;
    public  VerticalAlign   verticalAlign       = VerticalAlign  .None       ;
    protected VerticalAlign   lastVerticalAlign   = VerticalAlign  .None       ;

    public bool horizontalClamp = true      ;
    public bool verticalClamp   = true      ;

    /// <summary>
    /// Per side, how many units the frame extends past the reference rectangle, or zero on sides
    /// inside it.
    /// </summary>
    protected RectOffset overflow       ;
    /// <summary>
    /// Per side, the gap between the frame and the reference edge, or zero on sides that overflow.
    /// </summary>
    protected RectOffset edgeOffset     ;
    /// <summary>
    /// Gaps captured while dragging or on an ignore pass. StickToEdge steers the aligned side back
    /// to them, and all-zero values disable sticking.
    /// </summary>
    protected RectOffset originalEdgeOffset;
    /// <summary>
    /// Frame's bottom-left corner in reference coordinates, floored; borderMax holds the top-right
    /// corner.
    /// </summary>
    protected Vector2 borderMin         ;
    protected Vector2 borderMax         ;

    protected float itemRectTransformWidth;
    protected float itemRectTransformHeight;

    protected GUIHierarchyVirtualScreen virtualScreen;

    private Vector2 virtualScreenPivot = new Vector2(-1, -1);

    protected bool dragging;

    /// <summary>
    /// Set to skip one sticking pass and adopt the current gaps as the new originals. StickToEdge
    /// clears it in that same pass.
    /// </summary>
    protected bool ignoreAlignmentUpdate;

    protected Vector2 dragOriginPosition = Vector2.zero;
    protected Vector2 dragDeltaPosition = Vector2.zero;

    protected float pageOffsetSize;

    private Vector2 tmpV2;
    private Vector2 lastAnchoredPosition;

    /// <summary>
    /// Moves applied since the last UpdatePosition. When ClampPosition is called on its own, it
    /// appends without resetting the log.
    /// </summary>
    protected GUIHierarchyGraphicFrameAnchoredPositionShiftHistory[] anchoredPositionShiftHistory = new GUIHierarchyGraphicFrameAnchoredPositionShiftHistory[0];

    /// <summary>
    /// Switches the reference rectangle from the parent to this screen for every later measurement;
    /// null switches back to the parent.
    /// </summary>
    public virtual void SetVirtualScreen(GUIHierarchyVirtualScreen _virtualScreen)
    {
        virtualScreen = _virtualScreen;
    }

    public override void Awake()
    {
        base.Awake();

        // These objects are reset in place by CalculateOverflow on each measurement rather than
        // being reallocated.
        overflow    = new RectOffset(0, 0, 0, 0);
        edgeOffset  = new RectOffset(0, 0, 0, 0);
        originalEdgeOffset = new RectOffset(0, 0, 0, 0);
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        if (alwaysUpdatePosition)
        {
            UpdatePosition();
        }

        // StickToEdge reads horizontalAlign and verticalAlign directly, so a changed alignment has
        // already been applied before OnAlignmentChange records it.
        if(horizontalAlign != lastHorizontalAlign || verticalAlign != lastVerticalAlign)
        {
            OnAlignmentChange();
        }
    }

    public override bool InitializationRequirementsMet()
    {
        return !initialized;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public virtual void SetHorizontalClamp(bool _horizontalClamp)
    {
        horizontalClamp = _horizontalClamp;
    }

    public virtual void SetVerticalClamp(bool _verticalClamp)
    {
        verticalClamp = _verticalClamp;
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

    public virtual void UpdatePosition()
    {
        // Baseline for detecting a net move caused by sticking and clamping together.
        lastAnchoredPosition = rectTransform.anchoredPosition;

        ResetAnchoredPositionShiftHistory();

        // Measures first because StickToEdge reads the edgeOffset produced here; without this step
        // it would act on gaps left by the previous measurement.
        GetPositionOverflow(rectTransform, virtualScreen != null ? virtualScreen.rectTransform : (RectTransform)rectTransform.parent);
        StickToEdge();
        // repulsionOffset is false here, so the per-frame path never repels. ClampPosition
        // re-measures after sticking has moved the frame.
        ClampPosition(rectTransform, virtualScreen != null ? virtualScreen.rectTransform : (RectTransform)rectTransform.parent, false);

        // ClampPosition also raises this hook for its own moves, so one UpdatePosition can raise
        // it more than once.
        if(lastAnchoredPosition != rectTransform.anchoredPosition)
        {
            OnGraphicFramePositionChange();
        }
    }

    public virtual void ClampPosition(RectTransform itemRectTransform)
    {
        ClampPosition(itemRectTransform, virtualScreen != null ? virtualScreen.rectTransform : (RectTransform)itemRectTransform.parent, false);
    }

    public virtual void GetPositionOverflow(RectTransform itemRectTransform)
    {
        GetPositionOverflow(itemRectTransform, virtualScreen != null ? virtualScreen.rectTransform : (RectTransform)itemRectTransform.parent);
    }

    public virtual void GetPositionOverflow(RectTransform itemRectTransform, RectTransform screenRectTransform)
    {
        // Order matters: the border uses the relative position and item size set by
        // CalculateRelativePosition, and the overflow uses the border.
        CalculateRelativePosition(itemRectTransform, screenRectTransform);
        CalculateBorder(itemRectTransform, screenRectTransform);
        CalculateOverflow(itemRectTransform, screenRectTransform);
    }

    public virtual void CalculateRelativePosition(RectTransform itemRectTransform, RectTransform screenRectTransform)
    {
        // Width of the screen's parent minus the screen itself. Without a RectTransform parent the
        // offset is zero.
        RectTransform screenParentRectTransform = screenRectTransform.parent as RectTransform;
        pageOffsetSize = screenParentRectTransform != null ? screenParentRectTransform.rect.width - screenRectTransform.rect.width : 0;

        // Adds the screen's pivot offset to the item's localPosition, so x and y count from the
        // screen's bottom-left corner. For example, a screen 800 wide with pivot 0.5 and a local x
        // of 100 gives x 500. In RTL with a parent 1000 wide, pageOffsetSize is 200 and x becomes
        // 300.
        if (manager.isRTL)
        {
            relativePosition = new Vector2(itemRectTransform.localPosition.x + screenRectTransform.rect.width * screenRectTransform.pivot.x - pageOffsetSize,
                                          itemRectTransform.localPosition.y + screenRectTransform.rect.height * screenRectTransform.pivot.y);
        }
        else
        {
            relativePosition = new Vector2(itemRectTransform.localPosition.x + screenRectTransform.rect.width * screenRectTransform.pivot.x,
                                          itemRectTransform.localPosition.y + screenRectTransform.rect.height * screenRectTransform.pivot.y);
        }
        // Cached for CalculateBorder and for the oversize checks in ClampPosition.
        itemRectTransformWidth  = itemRectTransform.rect.width;
        itemRectTransformHeight = itemRectTransform.rect.height;
    }

    public virtual void CalculateBorder(RectTransform itemRectTransform, RectTransform screenRectTransform)
    {
        // Uses the item's pivot to find its edges. For example, a relative x of 500, width 200 and
        // pivot 0.5 give borderMin.x 400 and borderMax.x 600.
        borderMin = new Vector2(
                                Mathf.Floor(relativePosition.x - itemRectTransformWidth * itemRectTransform.pivot.x),
                                Mathf.Floor(relativePosition.y - itemRectTransformHeight * itemRectTransform.pivot.y)
                               );
        borderMax = new Vector2(
                                Mathf.Floor(relativePosition.x + itemRectTransformWidth * (1 - itemRectTransform.pivot.x)),
                                Mathf.Floor(relativePosition.y + itemRectTransformHeight * (1 - itemRectTransform.pivot.y))
                               );
    }

    public virtual void CalculateOverflow(RectTransform itemRectTransform, RectTransform screenRectTransform)
    {
        // Both offsets are zeroed first so that no value from the previous measurement survives.
        // Each side then gets either an overflow or an edgeOffset, never both.
        overflow.left   = 0;
        overflow.right  = 0;
        overflow.top    = 0;
        overflow.bottom = 0;

        edgeOffset.left     = 0;
        edgeOffset.right    = 0;
        edgeOffset.top      = 0;
        edgeOffset.bottom   = 0;

        // For example, a screen 800 wide with borderMax.x 850 gives overflow.right 50, while
        // borderMax.x 600 gives edgeOffset.right 200.
        if(borderMax.x > screenRectTransform.rect.width)
        {
            overflow.right = Mathf.FloorToInt(borderMax.x - screenRectTransform.rect.width);
        }
        else
        {
            edgeOffset.right = Mathf.FloorToInt(screenRectTransform.rect.width - borderMax.x);
        }

        if(borderMin.x < 0)
        {
            overflow.left = Mathf.FloorToInt(0 - borderMin.x);
        }
        else
        {
            edgeOffset.left = Mathf.FloorToInt(borderMin.x);
        }

        if(borderMax.y > screenRectTransform.rect.height)
        {
            overflow.top = Mathf.FloorToInt(borderMax.y - screenRectTransform.rect.height);
        }
        else
        {
            edgeOffset.top = Mathf.FloorToInt(screenRectTransform.rect.height - borderMax.y);
        }

        if(borderMin.y < 0)
        {
            overflow.bottom = Mathf.FloorToInt(0 - borderMin.y);
        }
        else
        {
            // Only the bottom gap subtracts verticalOffset. With borderMin.y 30 and verticalOffset
            // 10 the gap is 20, and it goes negative when borderMin.y is between 0 and
            // verticalOffset.
            edgeOffset.bottom = Mathf.FloorToInt(borderMin.y - verticalOffset);
        }
    }

    public virtual void StickToEdge()
    {
        // While dragging, the current gaps keep being copied, so on release the frame holds the
        // gap it was dropped at.
        if(dragging || ignoreAlignmentUpdate)
        {
            UpdateOriginalEdgeOffset();
        }
        else if (updatePosition)
        {
            // All-zero originals mean none were captured, since Awake starts them at zero, and in
            // that case sticking does nothing.
            if (originalEdgeOffset.left != 0 || originalEdgeOffset.right != 0 || originalEdgeOffset.top != 0 || originalEdgeOffset.bottom != 0)
            {
                if (horizontalAlign == HorizontalAlign.Left)
                {
                    // Shifts by the change in gap. For example, an original left gap of 40 and a
                    // current one of 60 shift the frame left 20; a negative difference moves it
                    // the other way.
                    ShiftAnchoredPositionLeft(rectTransform, edgeOffset.left - originalEdgeOffset.left, "sticking");
                }
                if (horizontalAlign == HorizontalAlign.Right)
                {
                    ShiftAnchoredPositionRight(rectTransform, edgeOffset.right - originalEdgeOffset.right, "sticking");
                }
                if (horizontalAlign == HorizontalAlign.Center)
                {
                    // Centering ignores the recorded gaps and simply zeroes anchored x.
                    SetAnchoredPositionCenter(rectTransform);
                }
                if (verticalAlign == VerticalAlign.Top)
                {
                    ShiftAnchoredPositionUp(rectTransform, edgeOffset.top - originalEdgeOffset.top, "sticking");
                }
                if (verticalAlign == VerticalAlign.Bottom)
                {
                    ShiftAnchoredPositionDown(rectTransform, edgeOffset.bottom - originalEdgeOffset.bottom, "sticking");
                }
            }
        }

        // Because the first branch has just copied the gaps, they match here and the flag clears
        // in the same call. The flag therefore suppresses exactly one sticking pass.
        if (ignoreAlignmentUpdate)
        {
            if(
                edgeOffset.left     == originalEdgeOffset.left   &&
                edgeOffset.right    == originalEdgeOffset.right  &&
                edgeOffset.top      == originalEdgeOffset.top    &&
                edgeOffset.bottom   == originalEdgeOffset.bottom  
              )
            {
                ignoreAlignmentUpdate = false;
            }
        }
    }

    public virtual void UpdateOriginalEdgeOffset()
    {
        originalEdgeOffset.left = edgeOffset.left;
        originalEdgeOffset.right = edgeOffset.right;
        originalEdgeOffset.top = edgeOffset.top;
        originalEdgeOffset.bottom = edgeOffset.bottom;
    }

    public virtual void SetAnchoredPositionCenter(RectTransform itemRectTransform)
    {
        // anchoredPosition returns a copy of the struct, so the copy is edited in tmpV2 and
        // assigned back.
        tmpV2 = itemRectTransform.anchoredPosition;
        tmpV2.x = 0;
        itemRectTransform.anchoredPosition = tmpV2;

        AddAnchoredPositionShiftHistory("<- center", 0);
    }

    public virtual void ShiftAnchoredPositionLeft(RectTransform itemRectTransform, float amount, string note)
    {
        tmpV2 = itemRectTransform.anchoredPosition;
        tmpV2.x = itemRectTransform.anchoredPosition.x - amount;
        itemRectTransform.anchoredPosition = tmpV2;

        AddAnchoredPositionShiftHistory("<- " + note, amount);
    }

    public virtual void ShiftAnchoredPositionRight(RectTransform itemRectTransform, float amount, string note)
    {
        tmpV2 = itemRectTransform.anchoredPosition;
        tmpV2.x = itemRectTransform.anchoredPosition.x + amount;
        itemRectTransform.anchoredPosition = tmpV2;

        AddAnchoredPositionShiftHistory("-> " + note, amount);
    }
    public virtual void ShiftAnchoredPositionDown(RectTransform itemRectTransform, float amount, string note)
    {
        tmpV2 = itemRectTransform.anchoredPosition;
        tmpV2.y = itemRectTransform.anchoredPosition.y - amount;
        itemRectTransform.anchoredPosition = tmpV2;

        AddAnchoredPositionShiftHistory("V " + note, amount);
    }
    public virtual void ShiftAnchoredPositionUp(RectTransform itemRectTransform, float amount, string note)
    {
        tmpV2 = itemRectTransform.anchoredPosition;
        tmpV2.y = itemRectTransform.anchoredPosition.y + amount;
        itemRectTransform.anchoredPosition = tmpV2;

        AddAnchoredPositionShiftHistory("^ " + note, amount);
    }

    public virtual void AddAnchoredPositionShiftHistory(string note, float amount)
    {
        // Each shift copies the log into a new array one entry longer.
        anchoredPositionShiftHistory = anchoredPositionShiftHistory.Concat(new GUIHierarchyGraphicFrameAnchoredPositionShiftHistory[] { new GUIHierarchyGraphicFrameAnchoredPositionShiftHistory(note, amount) }).ToArray();
    }

    public virtual void ResetAnchoredPositionShiftHistory()
    {
        anchoredPositionShiftHistory = new GUIHierarchyGraphicFrameAnchoredPositionShiftHistory[] { };
    }

    public virtual void ClampPosition(RectTransform itemRectTransform, RectTransform screenRectTransform, bool repulsionOffset)
    {
        // Captured before any shift, so the hook fires on any net move made by this call.
        Vector3 originalPosition = itemRectTransform.anchoredPosition;

        if (itemRectTransform != null && screenRectTransform != null)
        {
            // Takes a fresh measurement, since the item may have moved after the last one.
            GetPositionOverflow(itemRectTransform, screenRectTransform);

            // An item wider than the screen cannot fit, so overflow.right is reduced by the excess
            // and the left clamp wins. For example, an item 1000 wide centred on an 800 screen
            // overflows 100 on each side. Right becomes -100, so only the shift right by 100 runs
            // and the left edge lands on 0.
            if (itemRectTransformWidth > screenRectTransform.rect.width)
            {
                overflow.right = Mathf.FloorToInt(overflow.right - (itemRectTransformWidth - screenRectTransform.rect.width));
            }

            // The same applies to height: overflow.bottom is reduced, so the top clamp wins and
            // the top edge stays inside.
            if (itemRectTransformHeight > screenRectTransform.rect.height)
            {
                overflow.bottom = Mathf.FloorToInt(overflow.bottom - (itemRectTransformHeight - screenRectTransform.rect.height));
            }

            overflow.left = Mathf.FloorToInt(overflow.left);
            overflow.right = Mathf.FloorToInt(overflow.right);
            overflow.top = Mathf.FloorToInt(overflow.top);
            overflow.bottom = Mathf.FloorToInt(overflow.bottom);

            bool positionUpdated = false;

            if (updatePosition)
            {
                if (horizontalClamp)
                {
                    if (overflow.right > 0)
                    {
                        ShiftAnchoredPositionLeft(itemRectTransform, overflow.right, "clamp");
                        positionUpdated = true;
                    }
                    if (overflow.left > 0)
                    {
                        ShiftAnchoredPositionRight(itemRectTransform, overflow.left, "clamp");
                        positionUpdated = true;
                    }
                }
                if (verticalClamp)
                {
                    if (overflow.top > 0)
                    {
                        ShiftAnchoredPositionDown(itemRectTransform, overflow.top, "clamp");
                        positionUpdated = true;
                    }
                    if (overflow.bottom > 0)
                    {
                        ShiftAnchoredPositionUp(itemRectTransform, overflow.bottom, "clamp");
                        positionUpdated = true;
                    }
                }
            }

            // Re-measures so the snap and repulsion steps below read the gaps for the clamped
            // position.
            if (positionUpdated)
            {
                GetPositionOverflow(itemRectTransform, screenRectTransform);
            }

            if (updatePosition)
            {
                // A negative offset snaps the aligned edge flush by shifting away the whole gap.
                // For example, a Left frame with a gap of 30 moves left 30 to touch the edge.
                if (horizontalClamp && horizontalOffset < 0)
                {
                    if (edgeOffset.left > 0 && horizontalAlign == HorizontalAlign.Left)
                    {
                        ShiftAnchoredPositionLeft(itemRectTransform, edgeOffset.left, "sticking");
                    }
                    if (edgeOffset.right > 0 && horizontalAlign == HorizontalAlign.Right)
                    {
                        ShiftAnchoredPositionRight(itemRectTransform, edgeOffset.right, "sticking");
                    }
                }
                if (verticalClamp && verticalOffset < 0)
                {
                    if (edgeOffset.top > 0 && verticalAlign == VerticalAlign.Top)
                    {
                        ShiftAnchoredPositionUp(itemRectTransform, edgeOffset.top, "sticking");
                    }
                    if (edgeOffset.bottom > 0 && verticalAlign == VerticalAlign.Bottom)
                    {
                        ShiftAnchoredPositionDown(itemRectTransform, edgeOffset.bottom, "sticking");
                    }
                }

                // Repulsion pushes an edge that is closer than the offset out to that offset,
                // provided the opposite side has more than the offset to spare. For example,
                // horizontalOffset 20 with a right gap of 5 and a left gap of 300 shifts the frame
                // left 15.
                if (repulsionOffset)
                {
                    if (horizontalClamp && horizontalOffset > 0)
                    {
                        if (edgeOffset.right >= 0 && edgeOffset.right < horizontalOffset && edgeOffset.left > horizontalOffset)
                        {
                            ShiftAnchoredPositionLeft(itemRectTransform, horizontalOffset - edgeOffset.right, "repulsion");
                        }
                        if (edgeOffset.left >= 0 && edgeOffset.left < horizontalOffset && edgeOffset.right > horizontalOffset)
                        {
                            ShiftAnchoredPositionRight(itemRectTransform, horizontalOffset - edgeOffset.left, "repulsion");
                        }
                    }
                    if (verticalClamp && verticalOffset > 0)
                    {
                        // edgeOffset.bottom already had verticalOffset subtracted in
                        // CalculateOverflow, so the bottom test counts from that reduced gap.
                        if (edgeOffset.top >= 0 && edgeOffset.top < verticalOffset && edgeOffset.bottom > verticalOffset)
                        {
                            ShiftAnchoredPositionDown(itemRectTransform, verticalOffset - edgeOffset.top, "repulsion");
                        }
                        if (edgeOffset.bottom >= 0 && edgeOffset.bottom < verticalOffset && edgeOffset.top > verticalOffset)
                        {
                            ShiftAnchoredPositionUp(itemRectTransform, verticalOffset - edgeOffset.bottom, "repulsion");
                        }
                    }
                }
            }
        }

        // Compared as Vector3 because the start value was stored as one; the conversion gives z
        // zero on both sides.
        if(originalPosition != (Vector3)itemRectTransform.anchoredPosition)
        {
            OnGraphicFramePositionChange();
        }
    }

    /// <summary>
    /// Only records the new alignment and moves nothing; derived classes can override it to react.
    /// </summary>
    public virtual void OnAlignmentChange()
    {
        lastHorizontalAlign = horizontalAlign;
        lastVerticalAlign = verticalAlign;
    }

    /// <summary>
    /// Empty hook raised after UpdatePosition or ClampPosition moves the frame; overriding it is
    /// the way to react to those moves.
    /// </summary>
    public virtual void OnGraphicFramePositionChange()
    {

    }
}
