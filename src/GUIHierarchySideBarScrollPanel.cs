/*
 * Provides a vertical side bar slider that fades in when shown or changed and fades out after
 * uptime seconds without activity. Drags and clicks move the slider and report the value to the
 * owning side bar. Each user input sets isUpdatingCounter to 3, and Update lowers it by one. While
 * it is not negative, ScrollControl is false and SetValue ignores the programmatic updates that
 * would fight the user. A neighbour's mirrored value uses SimulateScrollControl so that it is
 * handled like input.
 */
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine;



[Serializable]
public class GUIHierarchySideBarScrollPanel : GUIHierarchyScrollPanel, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
  public bool visible = true;

  /// <summary>
  /// A value of -1 means clicks do not snap; snapping needs a value of 0 or more.
  /// </summary>
  protected float middleValue = -1;
  protected float speed = 10f;
  /// <summary>
  /// Zero or less turns off auto-hide.
  /// </summary>
  protected float uptime = 1f; // seconds
  protected float targetScrollValue;
  protected bool passToNeighbour = true;

  protected float desiredValue;
  protected float currentAlpha = 0f;
  protected float ALPHA_MIN = 0f;
  protected float ALPHA_MAX = 1f;
  /// <summary>
  /// Lerp only approaches its target, so fades finish at these thresholds and jump to the end
  /// alpha.
  /// </summary>
  protected float ALPHA_MAX_THRESHOLD = 0.98f;
  protected float ALPHA_MIN_THRESHOLD = 0.02f;
  protected float epsilon = 0.0001f;

  protected GUIFadingState fadingState = GUIFadingState.None;
  protected float currentTime;
  protected GUIHierarchySideBar sideBar;
  /// <summary>
  /// Trace: input sets 3, and the following Updates give 2, 1, 0 and -1, so ScrollControl is true
  /// again on the fourth Update after the last input.
  /// </summary>
  protected int isUpdatingCounter = 0;
  protected GUIHierarchyLayoutDefault layoutDefault;
  protected bool onDrag = false;
  protected bool simulateScrollControl = false;

  public override void Awake() {
    base.Awake();
 }

  public override void Start() {
    base.Start();
  }

  public override void Update() {
    base.Update();

    UpdateFadingState();
    UpdateInput();

    isUpdatingCounter--;

    // A simulated control mark is cleared at the end of the first Update with a negative counter;
    // when no input is recent, it lasts one Update.
    if (simulateScrollControl && isUpdatingCounter < 0) {
      simulateScrollControl = false;
    }
  }

  /// <summary>
  /// During a drag, the counter is kept at 3 each frame. With the left button down, a simulated
  /// frame copies desiredValue into the slider, while a real drag records the current slider value.
  /// onDrag is cleared every frame and set again by each OnDrag event.
  /// </summary>
  public virtual void UpdateInput() {
    if (onDrag) {
        isUpdatingCounter = 3;
    }
    if (onDrag || simulateScrollControl) {
      if (manager.LeftMouseButtonDown()) {
        if (simulateScrollControl) {
          targetScrollValue = desiredValue;
          scrollBar.scrollBar.value = desiredValue;
        } else {
          targetScrollValue = scrollBar.scrollBar.value;
        }
        ResetUptimeTimer();
      }
      onDrag = false;
    }
  }

  /// <summary>
  /// Empty hook that UpdateFadingState calls when a fade-out completes; subclasses can override it.
  /// </summary>
  public virtual void HideImmediate () {
  }

  public virtual void Hide() {
    fadingState = GUIFadingState.FadingOut;
  }

  private void ResetUptimeTimer() {
    currentTime = 0f;
  }

  public override void Show() {
    Show(true);
  }

  /// <summary>
  /// showNeighbour is false when the call comes from ShowNeighbourBar, which prevents a loop
  /// between the two bars. A non-visible bar still resets its timer but does not start fading in.
  /// </summary>
  public virtual void Show(bool showNeighbour) {
    if (testMode) {
      RenderSharp.Debug.Log("Show();");
    }
    base.Show();
    if ((sideBar != null) & showNeighbour) {
      sideBar.ShowNeighbourBar(this);
    }
    if (visible) {
      fadingState = GUIFadingState.FadingIn;
    }
    ResetUptimeTimer();
  }

  /// <summary>
  /// While idle with some alpha, time builds up until uptime triggers Hide. The Lerp factor is
  /// deltaTime times speed: at 60 fps it is about 0.167, so a fade-in from 0 passes 0.98 after
  /// about 22 frames.
  /// </summary>
  public virtual void UpdateFadingState() {
    if (fadingState == GUIFadingState.None) {
      if ((uptime > 0f) && (currentAlpha > ALPHA_MIN)) {
        currentTime += Time.deltaTime;
        if (currentTime > uptime) {
          Hide();
        }
      }
    }

    if (fadingState != GUIFadingState.None) {
      if (fadingState == GUIFadingState.FadingIn) {
        currentAlpha = Mathf.Lerp(currentAlpha, ALPHA_MAX, Time.deltaTime * speed);
        if (currentAlpha > ALPHA_MAX_THRESHOLD) {
          currentAlpha = ALPHA_MAX;
          fadingState = GUIFadingState.None;
        }
      }
      else if (fadingState == GUIFadingState.FadingOut) {
        currentAlpha = Mathf.Lerp(currentAlpha, ALPHA_MIN, Time.deltaTime * speed);
        if (currentAlpha < ALPHA_MIN_THRESHOLD) {
          currentAlpha = ALPHA_MIN;
          fadingState = GUIFadingState.None;
          HideImmediate();
        }
      }
    }
    // The computed alpha is applied every frame, whatever the fade state.
    visibility = currentAlpha;
  }

  public override bool InitializationRequirementsMet() {
    return (!initialized);
  }

  public override bool ReadyToInitialize() {
    return (InitializationAllowed() && InitializationRequirementsMet());
  }

  public override void Initialize() {
    base.Initialize();
    // Applies the starting alpha of 0 at once, so the bar begins hidden.
    UpdateFadingState();
  }

  public override void InitializeScrollContent() {
    //nothing
  }

  /// <summary>
  /// The scrollbar wrapper's canvas group stops raycasts and the Unity scrollbar is
  /// non-interactable. This panel's own pointer handlers move the value instead of the Scrollbar.
  /// </summary>
  public override void InitializeHierarchy() {
    base.InitializeHierarchy();

    scrollBar.wrapper.canvasGroup = scrollBar.wrapper.gameObject.GetComponent<CanvasGroup>();
    if (scrollBar.wrapper.canvasGroup == null) {
      scrollBar.wrapper.canvasGroup = scrollBar.wrapper.gameObject.AddComponent<CanvasGroup>();
    }
    scrollBar.wrapper.canvasGroup.blocksRaycasts = false;
    scrollBar.wrapper.canvasGroup.interactable = false;
    scrollBar.wrapper.canvasGroup.alpha = 1f;
    scrollBar.scrollBar.interactable = false;
  }

  public override void UpdateSprite() {
    base.UpdateSprite();
  }

  public override void SetManager() {
    base.SetManager();
  }

  public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault) {
    layoutDefault = _layoutDefault;
  }

  public virtual void SetSideBar(GUIHierarchySideBar _sideBar) {
    sideBar = _sideBar;
  }

  /// <summary>
  /// Returns 0 when there is no scrollbar.
  /// </summary>
  public virtual float GetValue() {
    if (scrollBar != null) {
      return scrollBar.scrollBar.value;
    }
    return 0;
  }

  public virtual void SetDesiredValue(float _desiredValue) {
    desiredValue = _desiredValue;
  }

  /// <summary>
  /// _value is not applied. The slider moves to _desiredValue, and its timer resets, only when the
  /// desired value differs from the one stored before.
  /// </summary>
  public virtual void SetValue(float _value, float _desiredValue) {
    if (desiredValue != _desiredValue) {
      SetValue(_desiredValue, false);
      ResetUptimeTimer();
    }
    desiredValue = _desiredValue;
  }

  public virtual void SetValue(float _value) {
    SetValue(_value, false);
  }

  /// <summary>
  /// Ignored while recent input keeps ScrollControl false. The bar is shown only when the value
  /// really changes, the bar is not concealed and the call is not a background update.
  /// </summary>
  public virtual void SetValue(float _value, bool inBackground) {
    if (scrollBar != null && ScrollControl()) {
      if ((scrollBar.scrollBar.value != _value) && !IsConcealed() && !inBackground) {
        Show();
      }
      scrollBar.scrollBar.value = _value;
    }
  }

  public virtual void SetMiddleValue(float _middleValue) {
    middleValue = _middleValue;
  }

  public override void SetupAutoLayout() {
    base.SetupAutoLayout();
  }

  public override void UpdateAutoLayout() {
    base.UpdateAutoLayout();
  }

  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType = GUIHierarchyLayoutChangeType.None) {
    base.ForceUpdateAutoLayout(changeType);
  }

  public override void UpdateLayoutOrientation() {
    base.UpdateLayoutOrientation();
  }

  /// <summary>
  /// Reports the slider value to the side bar, with neighbour mirroring controlled by
  /// passToNeighbour, which is true by default.
  /// </summary>
  public virtual void UpdateValue() {
    if (sideBar != null) {
      sideBar.UpdateValue(scrollBar.scrollBar.value, this, passToNeighbour);
    }
  }

  public virtual void SimulateScrollControl() {
    simulateScrollControl = true;
  }

  public virtual bool ScrollControl() {
    return isUpdatingCounter < 0;
  }

  /// <summary>
  /// A click on a hidden or fading bar only shows it. A click on a settled, visible bar that is not
  /// a drag snaps it to middleValue and reports that value. The click also blocks programmatic
  /// updates for three frames and restarts the hide timer.
  /// </summary>
  public virtual void OnPointerClick (PointerEventData eventData) {
    if (visible) {
      if (eventData != null) {
        isUpdatingCounter = 3;
        if ((visibility <= ALPHA_MIN) || fadingState != GUIFadingState.None) {
          Show();
        } else {
          if (middleValue >=0 && !eventData.dragging) {
            scrollBar.scrollBar.value = middleValue;
            UpdateValue();
          }
        }
        ResetUptimeTimer();
      }
      if (manager != null) {
        manager.RegisterPointerClick(this, eventData);
      }
    }
  }

  public virtual void OnPointerEnter(PointerEventData eventData) {
    if (visible && manager != null) {
      manager.RegisterPointerEnter(this, eventData);
    }
  }

  public virtual void OnPointerExit (PointerEventData eventData) {
    if (visible && manager != null) {
      manager.RegisterPointerExit(this, eventData);
    }
  }

  public virtual void OnBeginDrag(PointerEventData eventData) {
    if (visible && manager != null) {
      manager.RegisterPointerBeginDrag(this, eventData);
    }
  }

  public virtual void OnEndDrag(PointerEventData eventData) {
    if (visible && manager != null) {
      manager.RegisterPointerEndDrag(this, eventData);
    }
  }

  public virtual void OnDrag(PointerEventData eventData) {
    if (visible) {
        onDrag = true;
        if (eventData != null && manager.LeftMouseButtonDown()) {
          isUpdatingCounter = 3;
          if (scrollBar) {
            Show();
            // Converts the pointer movement in pixels into a fraction of the bar. For example,
            // height 400, scale factor 1 and delta.y 40 add 0.1. Unity's Scrollbar keeps the value
            // within 0 to 1.
            scrollBar.scrollBar.value += eventData.delta.y / rectTransform.rect.height / manager.GetScaleFactor();
          }
          UpdateValue();
        }
    }
  }

  /// <summary>
  /// Move events are only logged.
  /// </summary>
  public override void OnMove() {
    RenderSharp.Debug.Log("OnMove");
  }
}
