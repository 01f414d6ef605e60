/*
 * Screen-space window component that keeps its public left, top, width, height, align and offset
 * fields in step with a pixel Rect, realigning whenever the screen size or orientation changes.
 * Once Initialize has run, Update polls those fields against stored snapshots each frame and
 * routes edits through the Set methods, which clamp the window to the screen and refresh the
 * snapshots. Update also drives the alpha and scale animation that Show and Hide start, and a
 * finished fade-out ends in HideImmediate. Show defers itself until SetDataReady has run, a linked
 * controlled window takes Show, Hide and enable calls in place of this one, and a
 * GUIHierarchyWindow, if set, is shown and hidden alongside.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Base Classes/CustomWindow")]
public class kCustomWindow: kGUIBase {
  [HideInInspector]
  public string id = "";
  [HideInInspector]
  public int internalId = -1;
  
  public int left = 10;
  public int top = 10;
  public int width = 200;
  public int height = 200;
  /// <summary>
  /// Margins from the screen edges in pixels: AlignToScreen adds them when placing an aligned
  /// window, and KeepOnScreen uses them as the distance from an edge at which the window snaps to
  /// that edge.
  /// </summary>
  public int horizontalOffset = 21;
  public int verticalOffset = 10;
  /// <summary>
  /// popupScale is the scale of a hidden window: fade-out shrinks toward it and Show starts fade-in
  /// from it. popupSpeed times Time.deltaTime is the Lerp factor per frame, so at 15 and 60 fps
  /// each frame covers a quarter of the remaining distance.
  /// </summary>
  public float popupScale = 0.8f;
  public float popupSpeed = 15.0f;
  
  public bool draggable = true;
  
  [HideInInspector]
  public int depth = 0;
  
  /// <summary>
  /// While true, Update skips the checks for edits to left and top and realigns to the screen every
  /// frame instead.
  /// </summary>
  [HideInInspector]
  public bool isDragged = false;
  
  public HorizontalAlign horizontalAlign;
  public VerticalAlign verticalAlign;

  // number 1.0 means fully visible window (alpha 1.0)
  // number 0.0 means fully invisible window (alpha 0.0)
  protected float currentAlpha = 1.0f;

  // number 1.0 means fully visible window (100% scale)
  // number 0.0 means fully invisible window (0% scale)
  protected float currentScale = 1.0f;
  protected GUIFadingState fadingState = GUIFadingState.None;
  /// <summary>
  /// Edge the window was last snapped to by KeepOnScreen; AlignToScreen clears it on an aligned
  /// axis.
  /// </summary>
  protected HorizontalStick horizontalStick = HorizontalStick.None;
  protected VerticalStick verticalStick = VerticalStick.None;
  
  protected bool isMoved = false;
  /// <summary>
  /// Snapshots of the public fields; Update compares them each frame to spot edits, and the Set
  /// methods or UpdateProperties refresh them so each edit is handled once.
  /// </summary>
  protected HorizontalAlign lastHorizontalAlign;
  protected VerticalAlign lastVerticalAlign;
  protected int lastScreenWidth;
  protected int lastScreenHeight;
  protected ScreenOrientation lastOrientation;
  protected float lastLeft = 10;
  protected float lastTop = 10;
  protected float lastWidth = 200;
  protected float lastHeight = 250;
  protected float lastHorizontalOffset = 10;
  protected float lastVerticalOffset = 10;
  protected bool origEnabled = false;
  /// <summary>
  /// Sizes and offsets as first configured; SkinSizeMultiply scales from these, so repeated calls
  /// do not compound.
  /// </summary>
  protected int origWidth;
  protected int origHeight;
  protected int origHorizontalOffset;
  protected int origVerticalOffset;
  /// <summary>
  /// Window rectangle in screen pixels with y counted from the top, used for hit tests and the
  /// pivot; UpdateWindowRect fills it from the fields and UpdateProperties copies it back.
  /// </summary>
  protected Rect windowRect = kConstants.NULLRECT;
  protected GUIHierarchyWindow guiHierarchyWindow;
  /// <summary>
  /// waitForLoadDataForShow records a Show that arrived before SetDataReady; UpdateWaitForLoadData
  /// replays it once dataLoaded is true.
  /// </summary>
  protected bool waitForLoadDataForShow = false;
  protected bool dataLoaded = false;
  protected Vector2 pivotPoint = Vector2.zero;
  /// <summary>
  /// Set by each Hide call and read when the fade-out ends: if false, HideImmediate leaves the
  /// window enabled at zero alpha.
  /// </summary>
  protected bool disableAfterHide = true;
  protected bool closedWithButton = true;
  
  protected kCustomWindow controlledWindow = null; // if not null, that window will be visible during this window visibility
  protected kCustomWindow controllerWindow = null; // if not null, closing that widow will result in this window closing as well

  protected bool popupOnShow = false;  // will make window hide and show again when show is pressed and the window is visible (show = close and open again)
  protected bool pendingShow = false;  // used with popupOnShow. Pending show is set when waiting to hide window (to show it again)
  /// <summary>
  /// Zero means no show is scheduled; otherwise it holds the Time.time after which
  /// UpdatePendingShow calls Show.
  /// </summary>
  protected float pendingShowTimer = 0;

  public virtual void Awake() {
    // Captures whether the component was enabled in the scene before SetEnabled(false) below turns
    // it off; Initialize uses this to queue the first Show.
    origEnabled = enabled;
    origWidth = width;
    origHeight = height;
    origHorizontalOffset = horizontalOffset;
    origVerticalOffset = verticalOffset;
    lastLeft = left;
    lastTop = top;
    lastWidth = width;
    lastHeight = height;
    lastHorizontalAlign = horizontalAlign;
    lastVerticalAlign = verticalAlign;
    lastHorizontalOffset = horizontalOffset;
    lastVerticalOffset = verticalOffset;
    lastOrientation = Screen.orientation;
    currentAlpha = (IsForceHidden()) ? 0f : 1;
    currentScale = 1;
    
    UpdateWindowRect();
    SetEnabled(false);
  }
  
  public virtual void SetWidth(int _width) {
    // origWidth changes too, so a later SkinSizeMultiply scales the new width rather than the
    // first one.
    origWidth = _width;
    width = _width;
  }
  
  public virtual void UpdatePendingShow() {
    if (pendingShow) {
      // The timer is armed only after the fade-out begun inside Show has finished; if that fade
      // ends at Time.time 5.0, Show runs on the first call after 5.1.
      if ((fadingState == GUIFadingState.None) && (pendingShowTimer == 0)) {
        pendingShowTimer = Time.time + 0.1f;
      }
      
      if ((pendingShowTimer > 0) && (Time.time > pendingShowTimer)) {
        Show();
        pendingShow = false;
        pendingShowTimer = 0;
      }
    }
  }

  public virtual bool WaitForLoadData() {
    return waitForLoadDataForShow;
  }

  public virtual void UpdateWaitForLoadData() {
    // Replays a Show that was deferred because data was not ready; Show now sees dataLoaded true
    // and so does not set the flag again.
    if (waitForLoadDataForShow && dataLoaded) {
      Show();
      waitForLoadDataForShow = false;
    }
  }
  
  public virtual void Update() {
    if (initialized) {
      // Screen size, orientation and dragging decide the branch: when any of them changed, or
      // while dragging, the snapshots are refreshed and the window realigned; otherwise direct
      // edits to left or top are applied.
      bool allEqual = (kScreen.rect.width == lastScreenWidth)
        && (kScreen.rect.height == lastScreenHeight)
        && (lastOrientation == Screen.orientation)
        && (!isDragged);

      if (allEqual) {
        if (lastLeft != left) {
          // SetPosition ends in KeepOnScreen, whose UpdateProperties copies left and top into
          // lastLeft and lastTop, so this fires once per edit; the same holds for SetSize below.
          SetPosition(left, top);
        }
        
        if (lastTop != top) {
          SetPosition(left, top);
        }
      } else {
        lastScreenWidth = kScreen.rect.width;
        lastScreenHeight = kScreen.rect.height;
        lastOrientation = Screen.orientation;
        
        AlignToScreen();
      }

      if (lastWidth != width) {
        SetSize(width, height);
      }
      
      if (lastHeight != height) {
        SetSize(width, height);
      }

      // SetAlign and SetOffset store their own snapshots, so these checks also fire once per edit.
      if (lastHorizontalAlign != horizontalAlign) {
        SetAlign(horizontalAlign, verticalAlign);
      }
      
      if (lastVerticalAlign != verticalAlign) {
        SetAlign(horizontalAlign, verticalAlign);
      }

      if (lastHorizontalOffset != horizontalOffset) {
        SetOffset(horizontalOffset, verticalOffset);
      }
      
      if (lastVerticalOffset != verticalOffset) {
        SetOffset(horizontalOffset, verticalOffset);
      }

      // update fading and scaling
      if (fadingState != GUIFadingState.None) {
        // Each frame moves alpha and scale part of the way to their targets with Mathf.Lerp, whose
        // factor is clamped to 1; with popupSpeed 15 and deltaTime 0.02 the factor is 0.3, so
        // alpha runs 0, 0.3, 0.51, 0.657 and so on.
        switch (fadingState) {
          case GUIFadingState.FadingIn:
            currentAlpha = (IsForceHidden()) ? 0f : Mathf.Lerp(currentAlpha, 1f, Time.deltaTime * popupSpeed);
            currentScale = Mathf.Lerp(currentScale, 1f, Time.deltaTime * popupSpeed);
            
            // Lerp only approaches its target, so the fade ends within a 0.02 tolerance and snaps
            // to the exact end values.
            if ((currentAlpha > 0.98f) && (Mathf.Abs(1f - currentScale) < 0.02f)) {
              fadingState = GUIFadingState.None;
              currentAlpha = (IsForceHidden()) ? 0f : 1f;
              currentScale = 1f;
            }
            break;
          case GUIFadingState.FadingOut:
            currentAlpha = (IsForceHidden()) ? 0f : Mathf.Lerp(currentAlpha, 0f, Time.deltaTime * popupSpeed);
            currentScale = Mathf.Lerp(currentScale, popupScale, Time.deltaTime * popupSpeed);
          
            // When the fade-out settles, HideImmediate disables the window only if the Hide call
            // asked for that.
            if ((currentAlpha < 0.02f) && (Mathf.Abs(popupScale - currentScale) < 0.02f)) {
              fadingState = GUIFadingState.None;
              
              currentAlpha = 0f;
              currentScale = popupScale;
              
              HideImmediate();
            }
            break;
        }
      }
    }
  }
  
  protected virtual bool IsForceHidden() {
    // True while kGlobals.vr is set or k.screenshotTool reports a screenshot in progress; alpha is
    // then held at 0 during fades and resets.
    return (kGlobals.vr) ||
           (k.screenshotTool != null && k.screenshotTool.IsScreenshotInProgress());
  }

  public override void Initialize() {
    // Base setup runs first; the block below is one-time, aligning the window and queuing a Show
    // for a component that was enabled in the scene.
    base.Initialize();
    
    if (!initialized) {
      AlignToScreen();
      
      if (origEnabled) {
        waitForLoadDataForShow = true;
      }
      
      initialized = true;
    }
  }
  
  public virtual void Show() {
    // A controlled window takes the Show in place of this one, and this window's hierarchy window
    // is then left alone.
    if (controlledWindow != null) {
      controlledWindow.Show();
      return;
    }
    
    // Three cases: data not ready queues the Show; a hidden, fading-out or transparent window
    // restarts fade-in from alpha 0 and popupScale; a visible window with popupOnShow fades out
    // and is shown again by UpdatePendingShow. A visible window without popupOnShow is left as it
    // is.
    if (!dataLoaded) {
      waitForLoadDataForShow = true;
    } else if (!enabled || (fadingState == GUIFadingState.FadingOut) || (currentAlpha == 0)) {
      UpdateWindowRect();
      currentAlpha = 0f;
      currentScale = popupScale;
      SetEnabled(true);
      pivotPoint = CalcPivotPoint();
      fadingState = GUIFadingState.FadingIn;
      k.events.DoWindowShow(this);
    } else if (popupOnShow) { // window visible and popupOnShow
      Hide();      // window is hidden
      pendingShow = true;   // the pendingShow will be shown shortly (called in next Update by UpdatePendingShow)
    }
    
    // Runs for every case above, including a Show that was only queued.
    if (guiHierarchyWindow) {
      guiHierarchyWindow.Show();
    }
  }
  
  public virtual void Hide() {
    if (controlledWindow != null) {
      controlledWindow.Hide();
      return;
    }

    // A plain Hide fades out, disables the window afterwards, and counts as not closed with a
    // button.
    Hide(true, false);
  }

  public virtual void DoCloseWithButton() {
    // Closes at once with no fade; when this window is controlled, the controller is closed
    // instead and the event is raised for it.
    if (controllerWindow != null) {
      k.events.DoWindowHide(controllerWindow, true);
      controllerWindow.HideImmediate();
      return;
    }

    k.events.DoWindowHide(this, true);
    HideImmediate();
  }

  public virtual void Hide(bool _disableAfterHide, bool _closedWithButton) {
    if (controlledWindow != null) {
      controlledWindow.Hide(_disableAfterHide, _closedWithButton);
      return;
    }
    
    // Only an enabled window starts a fade; the flags are kept for HideImmediate, which runs when
    // the fade ends.
    if (enabled) {
      disableAfterHide = _disableAfterHide;
      closedWithButton = _closedWithButton;
      UpdateWindowRect();
      pivotPoint = CalcPivotPoint();
      fadingState = GUIFadingState.FadingOut;
    }

    if (guiHierarchyWindow) {
      guiHierarchyWindow.Hide(_disableAfterHide, _closedWithButton);
    }

    if (_closedWithButton && controllerWindow != null) {
      // The controller's Hide forwards to its controlled window, which is this one; clearing
      // controllerWindow for that call stops it bouncing back to the controller, and the link is
      // restored afterwards.
      kCustomWindow controller = controllerWindow;
      controllerWindow = null;
      controller.Hide(_disableAfterHide, _closedWithButton);
      controllerWindow = controller;
    }
  }

  public virtual bool IsClosing() {
    // True only during a fade-out that will end by disabling the window.
    if ((fadingState == GUIFadingState.FadingOut) && disableAfterHide) {
      return true;
    }

    return false;
  }
  
  public virtual void HideImmediate(bool _disableAfterHide) {
    // With false nothing happens: the window stays enabled and no hide event is raised.
    if (_disableAfterHide) {
      SetEnabled(false);
      k.events.DoWindowHide(this, closedWithButton);
    }
  }
  
  public virtual void HideImmediate() {
    HideImmediate(disableAfterHide);
  }

  public virtual void AlignToScreen() {
    switch (horizontalAlign) {
      case HorizontalAlign.Left:
        left = kScreen.rect.Left(horizontalOffset);
        break;
      case HorizontalAlign.Center:
        // Centering is clamped to keep the window inside the screen rect: with screen left 0,
        // width 1000 and a 200-wide window, left stays within 0 to 800. Other alignments apply the
        // offset through kScreen.rect helpers, and None leaves the value unchanged.
        left = Mathf.Clamp(kScreen.rect.HorzCenter(width), kScreen.rect.left, kScreen.rect.left + kScreen.rect.width - width);
        break;
      case HorizontalAlign.Right:
        left = kScreen.rect.Right(width + horizontalOffset);
        break;
    }

    if (horizontalAlign != HorizontalAlign.None) {
      horizontalStick = HorizontalStick.None;
    }
    
    switch (verticalAlign) {
      case VerticalAlign.Top:
        top = kScreen.rect.Top(verticalOffset);
        break;
      case VerticalAlign.Center:
        top = kScreen.rect.VertCenter(height);
        break;
      case VerticalAlign.Bottom:
        top = kScreen.rect.Bottom(height + verticalOffset);
        break;
    }

    if (verticalAlign != VerticalAlign.None) {
      verticalStick = VerticalStick.None;
    }
    
    // Rebuilds windowRect from the fields, which drops any change KeepOnScreen made to windowRect
    // on an aligned axis.
    UpdateWindowRect();
  }
  
  public virtual void SetVisible(bool visible) {
    // Switches the enabled state directly, without starting a fade.
    SetEnabled(visible);
  }
  
  public virtual bool GetVisible() {
    return enabled;
  }
  
  public virtual void SetPosition(int newLeft, int newTop) {
    left = newLeft;
    top = newTop;
    
    // Order matters: under OnGUI, SetMoved drops the alignment so the closing AlignToScreen keeps
    // the new position, otherwise an aligned axis is moved back; KeepOnScreen clamps the position
    // and syncs the snapshots before that.
    SetMoved(true);
    UpdateWindowRect();
    KeepOnScreen();
    AlignToScreen();
  }
  
  public virtual void SetControlledWindow(kCustomWindow _controlledWindow) {
    // Links both ways; the argument must not be null, since its SetControllerWindow is called.
    controlledWindow = _controlledWindow;
    controlledWindow.SetControllerWindow(this);
  }

  public virtual void SetControllerWindow(kCustomWindow _controllerWindow) {
    controllerWindow = _controllerWindow;
  }
  
  public virtual void SetSize(int newWidth, int newHeight) {
    // make sure it is big enough
    if (newWidth < kConstants.WINDOW_MINIMUM_WIDTH) {
      newWidth = kConstants.WINDOW_MINIMUM_WIDTH;
    }
    
    if (newHeight < kConstants.WINDOW_MINIMUM_HEIGHT) {
      newHeight = kConstants.WINDOW_MINIMUM_HEIGHT;
    }
    
    // make sure it fits on screen
    if (left > (Screen.width - width - left)) {
      left -= (newWidth - width);
    }
    
    if (top > (Screen.height - height - top)) {
      top -= (newHeight - height);
    }
    
    width = newWidth;
    height = newHeight;

    UpdateWindowRect();
    KeepOnScreen();
    AlignToScreen();
  }
  
  public virtual void SetAlign(HorizontalAlign newHorzAlign, VerticalAlign newVertAlign) {
    horizontalAlign = newHorzAlign;
    verticalAlign = newVertAlign;

    // Clears isMoved without dropping the new alignment.
    SetMoved(false);
    AlignToScreen();

    lastHorizontalAlign = horizontalAlign;
    lastVerticalAlign = verticalAlign;

    if (guiHierarchyWindow != null) {
      guiHierarchyWindow.SetAlign(newHorzAlign, newVertAlign);
    }
  }
  
  public virtual void SetOffset(int newHorzOffset, int newVertOffset) {
    // Negative offsets become 0; KeepOnScreen then clamps the current windowRect and syncs the
    // fields, but no realign runs.
    if (newHorzOffset < 0) {
      newHorzOffset = 0;
    }
    
    if (newVertOffset < 0) {
      newVertOffset = 0;
    }
    
    horizontalOffset = newHorzOffset;
    verticalOffset = newVertOffset;

    KeepOnScreen();
    
    lastHorizontalOffset = horizontalOffset;
    lastVerticalOffset = verticalOffset;
  }

  public virtual bool IsMouseOverWindow() {
    // windowRect has y counted from the top while Input.mousePosition counts from the bottom of
    // the screen, so the point is passed through kUtils.ReverseY first.
    return (enabled && windowRect.Contains(kUtils.ReverseY(Input.mousePosition)));
  }

  public virtual bool IsTouchOverWindow() {
    if (enabled && (Input.touchCount > 0)) {
      // Only the last touch in Input's list is tested.
      return windowRect.Contains(kUtils.ReverseY(Input.GetTouch(Input.touchCount - 1).position));
    }

    return false;
  }

  public virtual Rect GetWindowRect() {
    if (guiHierarchyWindow) {
      // The hierarchy window's rect replaces the cached windowRect, with y turned into a top-based
      // value: with Screen.height 1080, y 100 and height 200, y becomes 780.
      windowRect = guiHierarchyWindow.GetRect();
      windowRect.y = Screen.height - (windowRect.y + windowRect.height);
    }

    return windowRect;
  }
  
  public virtual GUIFadingState GetFadingState() {
    return fadingState;
  }

  public virtual void SkinSizeMultiply() {
    // Integer fields are floored while windowRect and the snapshots keep the exact product; with
    // origWidth 200 and skinSize 1.25 all three become 250. left and top are not changed.
    width = Mathf.FloorToInt(origWidth * kGlobals.skinSize);
    windowRect.width = origWidth * kGlobals.skinSize;
    lastWidth = origWidth * kGlobals.skinSize;
    
    height = Mathf.FloorToInt(origHeight * kGlobals.skinSize);
    windowRect.height = origHeight * kGlobals.skinSize;
    lastHeight = origHeight * kGlobals.skinSize;
    
    horizontalOffset = Mathf.FloorToInt(origHorizontalOffset * kGlobals.skinSize);
    verticalOffset = Mathf.FloorToInt(origVerticalOffset * kGlobals.skinSize);
  }
  
  // ************************************************************
  // protected methods
  // ************************************************************
  protected virtual void SetMoved(bool moved) {
    // Alignment is dropped only for a move under OnGUI; SetMoved(false) never restores it.
    if (moved && k.service.UsingOnGUI()) {
      horizontalAlign = HorizontalAlign.None;
      verticalAlign = VerticalAlign.None;
      
      lastHorizontalAlign = horizontalAlign;
      lastVerticalAlign = verticalAlign;
    }
    
    isMoved = moved;
  }
  
  protected virtual void UpdateProperties() {
    // Copies windowRect back into the integer fields, flooring each value, and refreshes the
    // snapshots so Update does not treat the result as an edit.
    left = Mathf.FloorToInt(windowRect.x);
    top = Mathf.FloorToInt(windowRect.y);
    width = Mathf.FloorToInt(windowRect.width);
    height = Mathf.FloorToInt(windowRect.height);
    lastLeft = left;
    lastTop = top;
    lastWidth = width;
    lastHeight = height;
  }
  
  protected virtual void UpdateWindowRect() {
    windowRect.x = left;
    windowRect.y = top;
    windowRect.width = width;
    windowRect.height = height;
  }
  
  protected virtual void StickToScreen() {
    if (horizontalStick == HorizontalStick.Left) {
      windowRect.x = kScreen.rect.left;
    } else if (horizontalStick == HorizontalStick.Right) {
      windowRect.x = kScreen.rect.right - windowRect.width;
    }

    if (verticalStick == VerticalStick.Top) {
      windowRect.y = kScreen.rect.top;
    } else if (verticalStick == VerticalStick.Bottom) {
      windowRect.y = kScreen.rect.bottom - windowRect.height;
    }
  }
  
  protected virtual void KeepOnScreen() {
    // The snap test includes the offset, but the window snaps to the edge itself: with screen left
    // 0 and offset 10, x 5 becomes 0 and sticks Left. An axis that lies fully inside has its stick
    // reset.
    if (windowRect.x < (kScreen.rect.left + horizontalOffset)) {
      windowRect.x = kScreen.rect.left;
      horizontalStick = HorizontalStick.Left;
    } else if (windowRect.x + windowRect.width > kScreen.rect.right - horizontalOffset) {
      windowRect.x = kScreen.rect.right - windowRect.width;
      horizontalStick = HorizontalStick.Right;
    } else {
      horizontalStick = HorizontalStick.None;
    }

    if (windowRect.y < (kScreen.rect.top + verticalOffset)) {
      windowRect.y = kScreen.rect.top;
      verticalStick = VerticalStick.Top;
    } else if (windowRect.y + windowRect.height > kScreen.rect.bottom - verticalOffset) {
      windowRect.y = kScreen.rect.bottom - windowRect.height;
      verticalStick = VerticalStick.Bottom;
    } else {
      verticalStick = VerticalStick.None;
    }
    
    UpdateProperties();
  }

  protected virtual Vector2 CalcPivotPoint() {
    // Center of windowRect; x 100 with width 200 gives 200.
    return new Vector2(windowRect.x + (windowRect.width * 0.5f),
                       windowRect.y + (windowRect.height * 0.5f));
  }
  
  public virtual IEnumerator CheckIfForceHidden() {
    // Waits for the end of the frame before recomputing alpha, which becomes 1 unless the window
    // is force hidden.
    yield return new WaitForEndOfFrame();
    currentAlpha = (IsForceHidden()) ? 0f : 1;
  }
  
  public virtual void SetPopupOnShow(object[] _params) {
    // Only the first element is read, so the array needs at least one; Convert.ToBoolean also
    // accepts strings such as "true".
    bool _popupOnShow = Convert.ToBoolean(_params[0]);
    SetPopupOnShow(_popupOnShow);
  }

  public virtual void SetPopupOnShow(bool _popupOnShow) {
    popupOnShow = _popupOnShow;
  }

  public virtual void SetDataReady() {
    dataLoaded = true;
  }

  // ************************************************************
  // MonoBehaviour methods
  // ************************************************************
  public virtual void OnDisable() {
    // Disabling an enabled controlled window lets Unity run its OnDisable, while an already
    // disabled one gets the call directly so its reset still happens. This window's own state is
    // then left untouched.
    if (controlledWindow != null) {
      if (controlledWindow.enabled) {
        controlledWindow.enabled = false;
      } else {
        controlledWindow.OnDisable();
      }
      return;
    }
    
    isDragged = false;
    
    if (k.input != null) {
      k.input.SetGUIDragging(false);
    }
    
    // Clears the sticks and any running fade so a later enable starts with no fade in progress;
    // alpha returns to 1 unless the window is force hidden.
    horizontalStick = HorizontalStick.None;
    verticalStick = VerticalStick.None;
    fadingState = GUIFadingState.None;
    currentAlpha = (IsForceHidden()) ? 0f : 1;
    currentScale = 1;
    
    if (guiHierarchyWindow) {
      guiHierarchyWindow.Hide();
    }
  }

  public virtual void OnEnable() {
    // Mirrors OnDisable: enabling the controlled window triggers its OnEnable, otherwise OnEnable
    // is called on it directly.
    if (controlledWindow != null) {
      if (!controlledWindow.enabled) {
        controlledWindow.enabled = true;
      } else {
        controlledWindow.OnEnable();
      }
      return;
    }
    
    if (guiHierarchyWindow) {
      guiHierarchyWindow.Show();
    }
  }
  
  // ************************************************************
  // kEvents events
  // ************************************************************
  public virtual void OnLanguageChanged(object[] _params) {
    StartCoroutine(CheckIfForceHidden());
  }
  
  // ************************************************************
  // GUIHierarchyWindow methods
  // ************************************************************
  public virtual void UpdateGUIHierarchyWindow() {
  }
  
  public virtual void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow) {
    // Only the first hierarchy window assigned while this window is enabled is shown here; a
    // replacement is not shown, and a null first argument while enabled throws.
    if ((guiHierarchyWindow == null) && enabled) {
      _guiHierarchyWindow.Show();
    }
    
    guiHierarchyWindow = _guiHierarchyWindow;
  }
  
  public virtual GUIHierarchyWindow GetGUIHierarchyWindow() {
    return guiHierarchyWindow;
  }
  
  public virtual System.Type GetGUIHierarchyWindowType() {
    return typeof(GUIHierarchyWindow);
  }
}
