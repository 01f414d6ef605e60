/*
 * Builds and drives a side bar that holds a vertical zoom slider, a contrast slider and a popup
 * menu button. InitializeHierarchy builds the nested layout and creates any missing parts, and
 * Initialize then registers them. Each frame, Update copies the camera zoom and the global
 * contrast into the sliders through FollowValues, except while the camera flies or fades or just
 * after a camera change. It also toggles the wrapper objects and runs one delayed forced layout.
 * Slider input returns through UpdateValue, which turns slider positions into camera zoom and
 * absolute contrast and can mirror them onto a paired neighbour side bar.
 */
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine;

#pragma warning disable 649

[Serializable]
public class GUIHierarchySideBar : GUIHierarchyGraphicFrame, IPointerDownHandler {
  public string elementName;
  /// <summary>
  /// Given to the contrast bar as its middle value when that bar is created here; a click on the
  /// settled, visible bar snaps it to this value, and 0.5 is the centre of the 0 to 1 slider range.
  /// </summary>
  public float contrastMiddleValue = 0.5f;
  public GUIHierarchyElement barWrapper;
  public GUIHierarchySideBarScrollPanel contrastBar;
  public GUIHierarchyElement contrastBarWrapper;
  public GUIHierarchySideBarScrollPanel zoomBar;
  public GUIHierarchyElement zoomBarWrapper;
  public GUIHierarchyPopupMenuButton menuButton;
  public GUIHierarchyElement menuButtonWrapper;

  /// <summary>
  /// When false, Update never pulls zoom or contrast into the sliders, and it clears
  /// skipValueUpdate on every frame the camera is idle.
  /// </summary>
  public bool followValues = true;

  /// <summary>
  /// Frame countdown to one ForceUpdateAutoLayout call, which runs on the Update where the counter
  /// is 0; the counter then goes negative and stays idle. Starting at 0 triggers it on the first
  /// Update, and Initialize sets it to 1 so it runs again on the second Update after
  /// initialization.
  /// </summary>
  protected int forceUpdateAutoLayoutCounter = 0;

  /// <summary>
  /// Paired side bar set through SetNeighbour; UpdateValue mirrors slider moves onto it and
  /// ShowNeighbourBar shows its matching bar.
  /// </summary>
  protected GUIHierarchySideBar neighbour;
  protected float absoluteContrastValue = 0;
  protected GUIHierarchyLayoutDefault layoutDefault;
  /// <summary>
  /// Camera change arguments kept until both bars exist; an empty array means none are pending.
  /// </summary>
  protected object[] postInitOnCameraChangeParams = new object[0];
  protected kCameraControl currentCameraControl;

  public override void Awake() {
    base.Awake();
  }

  public override void Start() {
    base.Start();
  }

  public override void Update() {
    base.Update();

    currentCameraControl = k.cameraManager.GetCurrentCamera();

    bool camIsFlying = currentCameraControl.IsFlying();
    bool camIsFading = currentCameraControl.IsFading();

    // While the camera flies or fades, neither FollowValues nor the flag reset runs, so a skip
    // requested by OnCameraChanged lasts until the transition has finished.
    if (!camIsFlying && !camIsFading) {
      // skipValueUpdate suppresses exactly one idle frame of FollowValues, which keeps the slider
      // values that OnCameraChanged just set from being overwritten straight away.
      if (followValues && !skipValueUpdate) {
        FollowValues();
      } else {
        skipValueUpdate = false;
      }
    }

    // Trace: the counter is 1, so there is no call and it becomes 0; on the next frame it is 0, so
    // the layout is forced and it becomes -1.
    if (forceUpdateAutoLayoutCounter >= 0) {
      if (forceUpdateAutoLayoutCounter == 0) {
        ForceUpdateAutoLayout();
      }
      forceUpdateAutoLayoutCounter--;
    }

    // The contrast bar follows the global flag, and the wrapper's SetActive is called only when
    // its state differs.
    if (contrastBar != null) {
        contrastBar.visible = kGlobals.contrastVisible;
        if (contrastBar.visible != contrastBarWrapper.gameObject.activeSelf) {
            contrastBarWrapper.gameObject.SetActive(contrastBar.visible);
        }
    }

    // The zoom bar counts as visible only if the current camera supports position, field of view
    // or orthographic zoom. A non-visible bar ignores clicks and drags and does not fade in on
    // Show.
    if (zoomBar != null) {
        zoomBar.visible = false;
        if (currentCameraControl != null) {
            if (currentCameraControl.HasFlag(CameraFlag.PositionZoomable) ||
                currentCameraControl.HasFlag(CameraFlag.FieldOfViewZoomable) ||
                currentCameraControl.HasFlag(CameraFlag.OrthographicZoomable)) {
                zoomBar.visible = true;
            }
        }
    }

    // Whether the zoom wrapper is active follows the left or right bar state in k.zoom, apart from
    // zoomBar.visible; any other alignment leaves the wrapper as it is.
    switch (horizontalAlign) {
        case HorizontalAlign.Left:
            if (zoomBarWrapper.gameObject.activeSelf && !k.zoom.IsLeftBarActive()) {
                zoomBarWrapper.gameObject.SetActive(false);
            }
            else if (!zoomBarWrapper.gameObject.activeSelf && k.zoom.IsLeftBarActive()) {
                zoomBarWrapper.gameObject.SetActive(true);
            }

            break;
        case HorizontalAlign.Right:
            if (zoomBarWrapper.gameObject.activeSelf && !k.zoom.IsRightBarActive()) {
                zoomBarWrapper.gameObject.SetActive(false);
            }
            else if (!zoomBarWrapper.gameObject.activeSelf && k.zoom.IsRightBarActive()) {
                zoomBarWrapper.gameObject.SetActive(true);
            }

            break;
    }
  }

  protected bool skipValueUpdate = false;
  
  /// <summary>
  /// During an active zoom, the two-argument SetValue moves the slider only when the desired zoom
  /// has changed. Otherwise the desired value is set in the background, so no fade-in is triggered.
  /// Contrast is normalised into 0 to 1; for example, minimum 0, maximum 2 and contrast 1.5 give
  /// 0.75.
  /// </summary>
  public virtual void FollowValues() {
    if (zoomBar != null) {
      if (k.zoomBar.IsDoingZoom()) {
        zoomBar.SetValue(k.zoomBar.GetValue(), k.zoomBar.GetDesiredValue());
      } else {
        zoomBar.SetValue(k.zoomBar.GetDesiredValue(), true);
      }
    }
    if (contrastBar != null) {
      contrastBar.SetValue((k.contrast.contrast - k.contrast.minimum) / (k.contrast.maximum - k.contrast.minimum));
    }
  }

  /// <summary>
  /// Allows initialization only once.
  /// </summary>
  public override bool ReadyToInitialize() {
    return (!initialized);
  }

  /// <summary>
  /// Parts are registered with the hierarchy after InitializeHierarchy has created them. The
  /// sliders are seeded with the current values, and child controls are concealed when this bar is.
  /// </summary>
  public override void Initialize() {
    base.Initialize();
    AddHierarchyElement(barWrapper);
    AddHierarchyElement(menuButtonWrapper);
    AddHierarchyElement(contrastBarWrapper);
    AddHierarchyElement(zoomBarWrapper);
    AddHierarchyElement(contrastBar);
    AddHierarchyElement(zoomBar);
    AddHierarchyElement(menuButton);
    forceUpdateAutoLayoutCounter = 1;
    FollowValues();
    if (IsConcealed()) {
      if (contrastBar != null) {
        contrastBar.ConcealHierarchy(false);
      }
      if (zoomBar != null) {
        zoomBar.ConcealHierarchy(false);
      }
      if (menuButton != null) {
        menuButton.ConcealHierarchy(false);
      }
    }
    // Replays a camera change that arrived before both bars existed, so the zoom bar middle value
    // and the contrast position are applied late instead of lost.
    if (postInitOnCameraChangeParams.Length > 0) {
      OnCameraChanged(postInitOnCameraChangeParams);
    }
  }

  /// <summary>
  /// The nesting is side bar, then barWrapper (flexible height) holding contrastBarWrapper and
  /// zoomBarWrapper, plus a fixed menuButtonWrapper. Serialized wrappers are reused and created
  /// only when missing, but their layout settings are always replaced. Right alignment anchors
  /// everything to the right, and any other value anchors it to the left.
  /// </summary>
  public override void InitializeHierarchy() {
    base.InitializeHierarchy();

    layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    if (horizontalAlign == HorizontalAlign.Right) {
      CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(50, 0));
      layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
      layoutGroupSettings.childAlignment = TextAnchor.UpperRight;
    } else {
      CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(50, 0));
      layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
      layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
    }
    layoutGroupSettings.childAlignmentMirror = true;
    layoutGroupSettings.paddingMirror = true;
    SetVerticalLayoutGroup(layoutGroupSettings);
    // Uses Unity's object truth test, so a destroyed wrapper also counts as missing.
    if (!barWrapper) {
      barWrapper = manager.CreateGUIHierarchyElement("barWrapper", transform);
    }
    barWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    barWrapper.layoutGroupSettings.childForceExpandWidth = true;
    barWrapper.SetVerticalLayoutGroup(barWrapper.layoutGroupSettings);
    barWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    barWrapper.layoutElementSettings.flexibleHeight = 1f;
    barWrapper.SetLayoutElement(barWrapper.layoutElementSettings);

    if (!contrastBarWrapper) {
        contrastBarWrapper = manager.CreateGUIHierarchyElement("contrastBarWrapper", barWrapper.transform);
    }
    contrastBarWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    contrastBarWrapper.layoutGroupSettings.childAlignmentMirror = true;
    contrastBarWrapper.layoutGroupSettings.childForceExpandWidth = true;
    if (horizontalAlign == HorizontalAlign.Right) {
        contrastBarWrapper.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(0, 0));
        contrastBarWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 10);
        contrastBarWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
    }
    else {
        contrastBarWrapper.CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(0, 0));
        contrastBarWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        contrastBarWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 10);
    }
    contrastBarWrapper.layoutGroupSettings.paddingMirror = true;
    contrastBarWrapper.SetVerticalLayoutGroup(contrastBarWrapper.layoutGroupSettings);
    // Both bar wrappers reference barWrapper's rect; their preferred heights, 0.25 and 0.75, sum
    // to 1.
    contrastBarWrapper.SetRelativeRectTransformReference(barWrapper.rectTransform);
    contrastBarWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    contrastBarWrapper.layoutElementSettings.preferredHeight = 0.25f;
    contrastBarWrapper.SetLayoutElement(contrastBarWrapper.layoutElementSettings);

    if (!zoomBarWrapper) {
        zoomBarWrapper = manager.CreateGUIHierarchyElement("zoomBarWrapper", barWrapper.transform);
    }
    zoomBarWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    zoomBarWrapper.layoutGroupSettings.childAlignmentMirror = true;
    zoomBarWrapper.layoutGroupSettings.childForceExpandWidth = true;
    if (horizontalAlign == HorizontalAlign.Right) {
        zoomBarWrapper.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(0, 0));
        zoomBarWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        zoomBarWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 0);
    } else {
        zoomBarWrapper.CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(0, 0));
        zoomBarWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        zoomBarWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 0);
    }
    zoomBarWrapper.layoutGroupSettings.paddingMirror = true;
    zoomBarWrapper.SetVerticalLayoutGroup(zoomBarWrapper.layoutGroupSettings);
    zoomBarWrapper.SetRelativeRectTransformReference(barWrapper.rectTransform);
    zoomBarWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    zoomBarWrapper.layoutElementSettings.preferredHeight = 0.75f;
    zoomBarWrapper.SetLayoutElement(zoomBarWrapper.layoutElementSettings);

    if (!menuButtonWrapper) {
        menuButtonWrapper = manager.CreateGUIHierarchyElement("menuButtonWrapper", transform);
    }
    menuButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    menuButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
    if (horizontalAlign == HorizontalAlign.Right) {
      menuButtonWrapper.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(0, 0));
      menuButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
    } else {
      menuButtonWrapper.CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(0, 0));
      menuButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
    }
    menuButtonWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
    menuButtonWrapper.layoutGroupSettings.paddingMirror = true;
    menuButtonWrapper.SetVerticalLayoutGroup(menuButtonWrapper.layoutGroupSettings);
    menuButtonWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    // The menu button row asks for a fixed 54-unit height, with 5 units of padding above and
    // below.
    menuButtonWrapper.layoutElementSettings.preferredHeight = 54f;
    menuButtonWrapper.SetLayoutElement(menuButtonWrapper.layoutElementSettings);

    // Bars are created only when none was serialized and the layout default enables them.
    // SetLayoutDefault must therefore have been called before this method runs. The clear Image is
    // invisible but gives the panel a raycast target, so it receives pointer events.
    if (zoomBar == null && layoutDefault.appearanceSettings.zoomBar) {
      zoomBar = CreateBar("zoomBar" + elementName, zoomBarWrapper.transform, 0.2f);
      zoomBar.gameObject.AddComponent<Image>().color = Color.clear;
    }

    if (contrastBar == null && layoutDefault.appearanceSettings.contrastBar) {
      contrastBar = CreateBar("contrastBar" + elementName, contrastBarWrapper.transform, 0.3f);
      // Only the contrast bar gets its middle value here; the zoom bar's is set from the camera in
      // OnCameraChanged.
      contrastBar.SetMiddleValue(contrastMiddleValue);
      contrastBar.gameObject.AddComponent<Image>().color = Color.clear;
    }

    if (!menuButton && layoutDefault.appearanceSettings.popupMenuButton) {
      menuButton = CreateGUIHierarchyPopupMenuButton();
    }
  }

  /// <summary>
  /// Builds the popup menu button under menuButtonWrapper with an empty image. The larger 20-unit
  /// horizontal inset is on the side away from the aligned screen edge, and the icon gets a 15 by
  /// 15 preferred size.
  /// </summary>
  public virtual GUIHierarchyPopupMenuButton CreateGUIHierarchyPopupMenuButton() {
    GUIHierarchyPopupMenuButton target = manager.CreateUIElement("popupMenuButton", menuButtonWrapper.transform).gameObject.AddComponent<GUIHierarchyPopupMenuButton>();
    target.SetLayoutDefault(layoutDefault);
    target = (GUIHierarchyPopupMenuButton) manager.SetupGUIHierarchyButton(target, "", "GUI Menu Button");
    target.SetEmptyImage(true);
    GUIHierarchyElementLayoutGroupSettings layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    if (horizontalAlign == HorizontalAlign.Right) {
        layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        layoutGroupSettings.padding = new RectOffset(20, 5, 20, 10);
    }
    else {
        layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        layoutGroupSettings.padding = new RectOffset(5, 20, 20, 10);
    }
    layoutGroupSettings.childAlignmentMirror = true;
    layoutGroupSettings.paddingMirror = true;
    target.SetHorizontalLayoutGroup(layoutGroupSettings);

    GUIHierarchyElementLayoutGroupSettings iconPaddingSettings = new GUIHierarchyElementLayoutGroupSettings();
    iconPaddingSettings.padding = new RectOffset(0, 0, 0, 0);
    iconPaddingSettings.paddingMirror = true;
    target.iconPadding.SetHorizontalLayoutGroup(iconPaddingSettings);

    layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    layoutElementSettings.preferredWidth = 15f;
    layoutElementSettings.preferredHeight = 15f;
    target.icon.SetLayoutElement(layoutElementSettings);
    return target;
  }

  /// <summary>
  /// Creates a vertical scroll panel under the given parent and sets its manager, layout default,
  /// alignment and scrollbar images before calling Initialize. The handle size and the
  /// back-reference to this side bar are set only after Initialize.
  /// </summary>
  public virtual GUIHierarchySideBarScrollPanel CreateBar(string name, Transform parent, float size) {
    GUIHierarchySideBarScrollPanel target = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchySideBarScrollPanel>();
    target.orientation = GUIHierarchyScrollPanelOrientation.Vertical;
    target.SetManager(manager);
    target.SetLayoutDefault(layoutDefault);
    if (horizontalAlign == HorizontalAlign.Right) {
      target.CreateRectTransformData(TextAnchor.MiddleRight, new Vector2(0, 0));
    }
    else {
      target.CreateRectTransformData(TextAnchor.MiddleLeft, new Vector2(0, 0));
    }
    GUIHierarchyElementLayoutGroupSettings layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    if (horizontalAlign == HorizontalAlign.Right) {
      layoutGroupSettings.childAlignment = TextAnchor.UpperRight;
      // RectOffset is left, right, top, bottom: 30 units on the inner side and 7 on the screen
      // edge, mirrored for left alignment.
      layoutGroupSettings.padding = new RectOffset(30, 7, 0, 0);
    }
    else {
      layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
      layoutGroupSettings.padding = new RectOffset(7, 30, 0, 0);
    }
    layoutGroupSettings.childAlignmentMirror = true;
    layoutGroupSettings.childForceExpandHeight = true;
    layoutGroupSettings.paddingMirror = true;
    target.SetHorizontalLayoutGroup(layoutGroupSettings);
    target.scrollBarSize = 6;
    target.scrollBarImageId = "GUI Vertical ScrollBar";
    target.scrollBarHandleImageId = "GUI Vertical ScrollBar Thumb";
    target.Initialize();
    target.scrollBar.size = (int)size;
    target.SetSideBar(this);
    return target;
  }

  /// <summary>
  /// Called from a bar's Show(true). The neighbour's matching bar is shown with Show(false), so it
  /// does not call back here and the two bars do not keep showing each other.
  /// </summary>
  public virtual void ShowNeighbourBar(GUIHierarchySideBarScrollPanel bar) {
    if (bar == zoomBar) {
      neighbour.zoomBar.Show(false);
    }
    if (bar == contrastBar) {
      neighbour.contrastBar.Show(false);
    }
  }

  /// <summary>
  /// This overload never mirrors the value to the neighbour.
  /// </summary>
  public virtual void UpdateValue(float _value, GUIHierarchySideBarScrollPanel bar) {
    UpdateValue(_value, bar, false);
  }

  /// <summary>
  /// Zoom is inverted: a slider value of 0.25 gives SetZoom(0.75). Contrast is scaled into its
  /// range: minimum 0.5, maximum 1.5 and slider 0.25 give 0.75. Mirroring shows the neighbour bar
  /// and marks it as simulated input before setting its value.
  /// </summary>
  public virtual void UpdateValue(float _value, GUIHierarchySideBarScrollPanel bar, bool passToNeighbour) {
    if (bar == zoomBar) {
      if (passToNeighbour && neighbour != null && neighbour.zoomBar != null) {
        neighbour.zoomBar.Show();
        neighbour.zoomBar.SimulateScrollControl();
        neighbour.zoomBar.SetValue(_value, _value);
      }
      k.cameraManager.GetCurrentCamera().SetZoom(1f - _value);
    }
    if (bar == contrastBar) {
      if (passToNeighbour && neighbour != null && neighbour.contrastBar != null) {
        neighbour.contrastBar.Show();
        neighbour.contrastBar.SimulateScrollControl();
        neighbour.contrastBar.SetValue(_value, _value);
      }
      absoluteContrastValue = k.contrast.minimum + (k.contrast.maximum - k.contrast.minimum) * _value;
      k.contrast.SetContrast(absoluteContrastValue);
    }
  }

  //OVERRIDES

  public override void UpdateSprite() {
    base.UpdateSprite();
  }

  /// <summary>
  /// Stores the manager first, then runs the parameterless SetManager hook, which can rely on it.
  /// </summary>
  public override void SetManager(GUIHierarchyManager _manager) {
    manager = _manager;
    SetManager();
  }

  public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault) {
    layoutDefault = _layoutDefault;
  }

  public virtual void SetNeighbour(GUIHierarchySideBar _neighbour) {
    neighbour = _neighbour;
  }

  public override void SetManager() {
    base.SetManager();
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

  public override void ConcealHierarchy() {
    base.ConcealHierarchy();
  }

  /// <summary>
  /// Revealing also reveals the two bars and the menu button that exist.
  /// </summary>
  public override void RevealHierarchy() {
    base.RevealHierarchy();
    if (contrastBar != null) {
      contrastBar.RevealHierarchy();
    }
    if (zoomBar != null) {
      zoomBar.RevealHierarchy();
    }
    if (menuButton != null) {
      menuButton.RevealHierarchy();
    }
  }

  /// <summary>
  /// Pointer presses on the bar background go to the manager.
  /// </summary>
  public virtual void OnPointerDown(PointerEventData eventData) {
    manager.RegisterPointerDown(this, eventData);
  }

  /// <summary>
  /// Expects the camera being left, the target camera, the change method, the flying data and the
  /// fading data at indexes 0 to 4; only the target camera is used here. The zoom bar middle value
  /// is nudged 0.0002 toward the centre. For example, zoom 0.8 gives middle 0.2002 and value 0.2,
  /// and zoom 0.3 gives middle 0.6998 and value 0.7.
  /// </summary>
  public virtual void OnCameraChanged(object[] _params) {
    if (zoomBar != null && contrastBar != null) {
        kCameraControl fromCamera = (kCameraControl)_params[0];
        kCameraControl toCamera = (kCameraControl)_params[1];
        CameraChangeMethod method = (CameraChangeMethod)_params[2];
        FlyingStruct flyingStruct = (FlyingStruct)_params[3];
        FadingStruct fadingStruct = (FadingStruct)_params[4];
        float f = 0f;
        if (zoomBar != null) {
            if (toCamera.GetZoom() > 0.5f) {
                f = 0.0002f;
            }
            else {
                f = -0.0002f;
            }
            zoomBar.SetMiddleValue(1 - toCamera.GetZoom() + f);
            zoomBar.SetValue(1 - toCamera.GetZoom(), true);
        }
        if (contrastBar != null) {
            // Writes the contrast straight into the underlying scrollbar, bypassing SetValue, so
            // the bar is not shown or faded in.
            contrastBar.scrollBar.scrollBar.value = (k.contrast.contrast - k.contrast.minimum) / (k.contrast.maximum - k.contrast.minimum);
        }
    }
    else {
        // Saved for Initialize to replay once both bars exist.
        postInitOnCameraChangeParams = _params;
    }
    // Makes the next idle Update skip FollowValues, so the values set here stand for one frame.
    skipValueUpdate = true;
  }
}
