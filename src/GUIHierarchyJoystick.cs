/*
 * Drives an on-screen virtual joystick made of a padding element, a background image and a stick
 * image, plus a manager that builds one or two joysticks and toggles their visibility. A drag
 * moves the stick by shifting its pivot off centre and clamps it to a circle. The offset becomes
 * axes with length at most 1, which are sent to the attached camera through the joystick move/turn
 * event. With no drag active, UpdateInput eases the pivot back to centre. Once after each drag it
 * sends zero axes and reports a pointer exit. Pointer and drag events are relayed to the manager
 * and the layout default.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[System.Serializable]
public class GUIHierarchyJoystick : GUIHierarchyGraphicFrame, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
  /// <summary>
  /// Selects in OnDrag whether the axes go to move, to turn, or are split between them.
  /// </summary>
  public GUIHierarchyJoystickMode             joystickMode;
  public Vector2                              axes = Vector2.zero;
  public TextAnchor                           alignment = TextAnchor.MiddleCenter;
  public JoystickHorizontalAlign              alignHorizontal = JoystickHorizontalAlign.Center;
  public float                                visibilityLerpSpeed = 8.0f;

  public GUIHierarchyElement                  joystickPadding;
  public GUIHierarchyImage                    joystickBackground;
  public GUIHierarchyImage                    joystickStick;

  protected GUIHierarchyLayoutDefault         layoutDefault;

  /// <summary>
  /// Distance of the stick pivot from its 0.5,0.5 centre in pivot units, recomputed on each drag.
  /// </summary>
  protected float                             radius;
  /// <summary>
  /// Screen position where the drag began; offsets are measured from here, not from the stick's
  /// centre.
  /// </summary>
  protected Vector2                           dragSource;
  /// <summary>
  /// Stays true after the drag ends until UpdateInput has sent its one reset.
  /// </summary>
  protected bool                              dragBegun;
  /// <summary>
  /// True only between OnBeginDrag and OnEndDrag; it gates OnDrag, exit forwarding and the
  /// spring-back.
  /// </summary>
  protected bool                              dragEvent;
  protected kCameraControl                    cameraToAttach;
  /// <summary>
  /// Target that Update eases visibility toward.
  /// </summary>
  protected float                             desiredVisibility;
  protected GUIHierarchyJoystickManager       joystickManager;

  /// <summary>
  /// Largest pivot distance from centre; also the divisor that scales axes so the rim gives length
  /// 1.
  /// </summary>
  public float                                pivotMaxOffset = 0.25f;
  public float                                sensitivity = 1.0f;
  /// <summary>
  /// Scales Time.deltaTime in the spring-back lerp. With 50 and a 0.02 s frame the factor reaches
  /// 1, and the stick snaps to centre in that frame.
  /// </summary>
  public float                                elasticity = 50.0f;

  /// <summary>
  /// Scratch vector that is overwritten before each use.
  /// </summary>
  private Vector2                             tmpV2           = new Vector2();

  public override void Awake() {
    base.Awake();
    // Starting the target equal to the current visibility keeps Update from animating until
    // SetVisible changes it.
    desiredVisibility = visibility;
  }
  
  public override void Start() {
    base.Start();
  }
  
  public virtual void UpdateAlignHorizontal() {
    if (layoutGroupSettings != null) {
      // The alignment comes from k.virtualJoystick, not from the alignHorizontal field. The
      // updated settings are then passed back through SetHorizontalLayoutGroup.
      switch (k.virtualJoystick.alignHorizontal) {
        case JoystickHorizontalAlign.Left:
          layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
          break;

        case JoystickHorizontalAlign.Center:
          layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
          break;

        case JoystickHorizontalAlign.Right:
          layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
          break;
      }
      
      SetHorizontalLayoutGroup(layoutGroupSettings);
    }
  }

  public override void Update() {
    base.Update();
    UpdateInput();

    // Alignment is re-applied only when the stored value differs, and the new value is stored so
    // this runs once per change.
    if (k.virtualJoystick != null && k.virtualJoystick.alignHorizontal != alignHorizontal) {
      UpdateAlignHorizontal();
      alignHorizontal = k.virtualJoystick.alignHorizontal;
    }

    if (visibility != desiredVisibility) {
      // Example: speed 8 and an animation delta of 0.05 give t = 0.4, so visibility rises from 0
      // to 0.4 in that frame.
      visibility = Mathf.Lerp(visibility, desiredVisibility, manager.GetAnimationDeltaTime() * visibilityLerpSpeed);
    }
  }

  /// <summary>
  /// Showing first reveals a concealed hierarchy, then lets Update fade visibility up. Hiding only
  /// sets the target to 0 and does not conceal.
  /// </summary>
  public virtual void SetVisible(bool _visible) {
    if (_visible) {
      if (isConcealed) {
        RevealHierarchy();
      }

      desiredVisibility = 1.0f;
    }
    else {
      desiredVisibility = 0.0f;
    }
  }
  
  public override bool InitializationRequirementsMet() {
    // Returns true only until initialized is set, so initialization runs once.
    return !initialized;
  }
  
  public override bool ReadyToInitialize() {
    return InitializationAllowed() && InitializationRequirementsMet();
  }
  
  public override void Initialize() {
    // The padding has no graphic, so it is registered only as an element, while both images are
    // also added as graphics.
    base.Initialize();
    AddHierarchyElement(joystickPadding);
    AddHierarchyElement(joystickBackground);
    AddHierarchyElement(joystickStick);
    AddHierarchyGraphic(joystickBackground);
    AddHierarchyGraphic(joystickStick);
  }
  
  public override void InitializeHierarchy() {
    base.InitializeHierarchy();
    
    CreateRectTransformData(TextAnchor.LowerCenter, new Vector2(0.0f, 136.0f));
    layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    layoutGroupSettings.childAlignment = alignment;
    layoutGroupSettings.childAlignmentMirror = true;
    SetHorizontalLayoutGroup(layoutGroupSettings);

    // Height follows the preferred size of the content; width is left unconstrained.
    contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
    contentSizeFitter.verticalFit    = ContentSizeFitter.FitMode.PreferredSize;
    contentSizeFitter.horizontalFit  = ContentSizeFitter.FitMode.Unconstrained;
    
    // Each part is created only when not already assigned, but its layout settings are rebuilt
    // either way.
    if (joystickPadding == null) {
      joystickPadding = manager.CreateGUIHierarchyElement("joystickPadding", transform);
    }
    
    joystickPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    // Leaves 20 pixels on every side around the background.
    joystickPadding.layoutGroupSettings.padding = new RectOffset(20, 20, 20, 20);
    joystickPadding.layoutGroupSettings.paddingMirror = true;
    joystickPadding.SetHorizontalLayoutGroup(joystickPadding.layoutGroupSettings);

    joystickPadding.contentSizeFitter = joystickPadding.gameObject.AddComponent<ContentSizeFitter>();
    joystickPadding.contentSizeFitter.verticalFit   = ContentSizeFitter.FitMode.PreferredSize;
    joystickPadding.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
    
    if (joystickBackground == null) {
      joystickBackground = manager.CreateGUIHierarchyImage("joystickBackground", joystickPadding.transform, "Virtual Joystick Background");
    }
    
    joystickBackground.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    // The background is laid out 96x96. The stick below gets a 66x66 minimum and a MinSize fitter,
    // so it sits at 66x66 inside it.
    joystickBackground.layoutElementSettings.preferredWidth   = 96.0f;
    joystickBackground.layoutElementSettings.preferredHeight  = 96.0f;
    joystickBackground.SetLayoutElement(joystickBackground.layoutElementSettings);
    
    if (joystickStick == null) {
      // The stick is a child of the background, so the pivot changes in OnDrag move it within the
      // background's rect.
      joystickStick = manager.CreateGUIHierarchyImage("joystickStick",  joystickBackground.transform, "Virtual Joystick Stick");
    }

    joystickStick.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    joystickStick.layoutElementSettings.minWidth  = 66.0f;
    joystickStick.layoutElementSettings.minHeight = 66.0f;
    joystickStick.SetLayoutElement(joystickStick.layoutElementSettings);
    
    joystickStick.contentSizeFitter = joystickStick.gameObject.AddComponent<ContentSizeFitter>();
    joystickStick.contentSizeFitter.verticalFit    = ContentSizeFitter.FitMode.MinSize;
    joystickStick.contentSizeFitter.horizontalFit  = ContentSizeFitter.FitMode.MinSize;

    // Applies the initial alignment once the layout group exists.
    UpdateAlignHorizontal();
  }

  public override void SetManager(GUIHierarchyManager _manager) {
    manager = _manager;
    SetManager();
  }

  public virtual void SetJoystickManager(GUIHierarchyJoystickManager _joystickManager) {
    joystickManager = _joystickManager;
  }
  
  public override void SetManager() {
    base.SetManager();
  }
  
  public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault) {
    layoutDefault = _layoutDefault;
  }
  
  public override void SetupAutoLayout() {
    base.SetupAutoLayout();
  }
  
  public override void UpdateAutoLayout() {
    base.UpdateAutoLayout();
  }
  
  public override void LateUpdateAutoLayout() {
    base.LateUpdateAutoLayout();
  }
  
  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
    base.ForceUpdateAutoLayout(changeType);
  }
  
  public override void UpdateLayoutOrientation() {
    base.UpdateLayoutOrientation();
  }
  
  public virtual void OnBeginDrag(PointerEventData eventData) {
    // The layout default is notified before the drag start is recorded. dragBegun lets UpdateInput
    // send one reset after the drag.
    if (layoutDefault != null) {
      layoutDefault.RegisterPointerBeginDrag(this, eventData);
    }

    dragEvent   = true;
    dragBegun   = true;
    dragSource  = eventData.position;
  }

  public virtual void OnEndDrag(PointerEventData eventData) {
    if (layoutDefault != null) {
      layoutDefault.RegisterPointerEndDrag(this, eventData);
    }

    // Only dragEvent is cleared here. The next UpdateInput finds dragBegun still set and performs
    // the reset.
    dragEvent = false;
  }

  public virtual void OnDrag(PointerEventData eventData) {
    if (eventData != null && dragEvent && joystickStick != null) {
      tmpV2               = joystickStick.rectTransform.pivot;
      // The pivot offset is the drag distance in background widths times sensitivity, with the
      // sign reversed. Example: width 96, drag 48 px right, sensitivity 1 gives 0.5 + (-48/96) =
      // 0.0, so the stick moves right.
      tmpV2.x             = 0.5f + ((dragSource.x - eventData.position.x) / (joystickBackground.rectTransform.rect.width)) * sensitivity;
      // Y also divides by width; the background is laid out 96x96, so width equals height.
      tmpV2.y             = 0.5f + ((dragSource.y - eventData.position.y) / (joystickBackground.rectTransform.rect.width)) * sensitivity;
      joystickStick.rectTransform.pivot = tmpV2;

      Vector3             offsetCheck = Vector3.zero;
      offsetCheck.x       = Mathf.Abs(0.5f - joystickStick.rectTransform.pivot.x);
      offsetCheck.y       = Mathf.Abs(0.5f - joystickStick.rectTransform.pivot.y);
      // Euclidean distance of the pivot from centre.
      offsetCheck.z       = Mathf.Sqrt(offsetCheck.x * offsetCheck.x + offsetCheck.y * offsetCheck.y);
      radius              = offsetCheck.z;
      
      // Past the limit, the direction is kept and the distance set to pivotMaxOffset. Example:
      // pivot 0.0,0.5 gives offset -0.5,0, normalised to -1,0, scaled to -0.25,0, so the pivot
      // becomes 0.25,0.5.
      if (radius > pivotMaxOffset) {
        tmpV2             = joystickStick.rectTransform.pivot;
        tmpV2            -= new Vector2(0.5f, 0.5f);
        tmpV2.Normalize();
        tmpV2            *= pivotMaxOffset;
        tmpV2            += new Vector2(0.5f, 0.5f);
        joystickStick.rectTransform.pivot = tmpV2;
      }
      
      // Dividing by pivotMaxOffset and negating makes the axes point the way the pointer moved.
      // Continuing the example: (0.25 - 0.5) / 0.25 = -1, negated to axes.x = 1.
      axes = ((joystickStick.rectTransform.pivot - new Vector2(0.5f, 0.5f)) / pivotMaxOffset) * -1.0f;
      // The camera is stored so UpdateInput can later send zero axes to the same camera.
      cameraToAttach = k.virtualJoystick.GetCameraToAttach();
      
      if (cameraToAttach != null) {
        // Move sends the axes as movement and Look as turning. Mixed passes axes.y as the first
        // value and axes.x as the second through the float overload.
        switch (joystickMode) {
          case GUIHierarchyJoystickMode.Move: {
            kService.events.DoJoystickMoveTurn(cameraToAttach.gameObject, axes, Vector2.zero);
            break;
          }
          
          case GUIHierarchyJoystickMode.Look: {
            kService.events.DoJoystickMoveTurn(cameraToAttach.gameObject, Vector2.zero, axes);
            break;
          }
          
          case GUIHierarchyJoystickMode.Mixed: {
            kService.events.DoJoystickMoveTurn(cameraToAttach.gameObject, axes.y, axes.x);
            break;
          }
        }
      }
    }
  }

  public virtual void OnPointerEnter(PointerEventData eventData) {
    if (joystickManager != null) {
      joystickManager.RegisterPointerEnter(this, eventData);
    }
  }

  public virtual void OnPointerExit(PointerEventData eventData) {
    // Mid-drag exits are not forwarded; the exit is reported from UpdateInput after the drag ends.
    if (!dragEvent) {
      if (joystickManager != null) {
        joystickManager.RegisterPointerExit(this, eventData);
      }
    }
  }

  public virtual void UpdateInput() {
    if (!dragEvent) {
      if (joystickStick != null) {
        tmpV2               = joystickStick.rectTransform.pivot;
        // Each pivot component lerps toward 0.5 with factor deltaTime times elasticity, which
        // Mathf.Lerp clamps to 1.
        tmpV2.x             = Mathf.Lerp(joystickStick.rectTransform.pivot.x, 0.5f, Time.deltaTime * elasticity);
        joystickStick.rectTransform.pivot = tmpV2;
        tmpV2               = joystickStick.rectTransform.pivot;
        tmpV2.y             = Mathf.Lerp(joystickStick.rectTransform.pivot.y, 0.5f, Time.deltaTime * elasticity);
        joystickStick.rectTransform.pivot = tmpV2;
      }
      
      // Runs once per drag. It reports an exit with null event data, sends zero move and turn to
      // the last camera, then clears the flag. joystickManager is used unchecked here, so it must
      // be set, as CreateJoystick does.
      if (dragBegun) {
        joystickManager.RegisterPointerExit(this, null);
        
        if (cameraToAttach != null) {
          kService.events.DoJoystickMoveTurn(cameraToAttach.gameObject, Vector2.zero, Vector2.zero);
        }
        
        dragBegun = false;
      }
    }
  }
}

[System.Serializable]
public class GUIHierarchyJoystickManager : GUIHierarchyElement {
  public bool                                 visible;
  public GUIHierarchyJoystick                 joystickMixed;
  public GUIHierarchyJoystick                 joystickMove;
  public GUIHierarchyJoystick                 joystickLook;

  /// <summary>
  /// Chooses between one mixed joystick and separate move and look joysticks; Awake sets it true.
  /// </summary>
  protected bool                              desktopPlatform = true;
  protected GUIHierarchyLayoutDefault         layoutDefault;
  protected GUIHierarchyVirtualScreen         virtualScreen;

  public override void Awake() {
    base.Awake();
    
    desktopPlatform = true;
  }
  
  public override void Start() {
    base.Start();
  }
  
  public override void Update() {
    base.Update();

    // Outside VR headset mode, visibility follows k.virtualJoystick.enabled. SetVisible runs only
    // on a change because it updates visible.
    if (!kGlobals.vrHeadsetMode) {
      if (k.virtualJoystick != null && k.virtualJoystick.enabled != visible) {
        SetVisible(k.virtualJoystick.enabled);
      }
    }
  }
  
  public virtual void SetVisible(bool _visible) {
    visible = _visible;
    
    // Each joystick that exists is updated; null ones are skipped.
    if (joystickMixed != null) {
      joystickMixed.SetVisible(_visible);
    }
    
    if (joystickMove != null) {
      joystickMove.SetVisible(_visible);
    }
    
    if (joystickLook != null) {
      joystickLook.SetVisible(_visible);
    }
  }
  
  public override bool InitializationRequirementsMet() {
    return !initialized;
  }
  
  public override bool ReadyToInitialize() {
    return InitializationAllowed() && InitializationRequirementsMet();
  }
  
  public override void Initialize() {
    base.Initialize();
  }
  
  public override void InitializeHierarchy() {
    base.InitializeHierarchy();

    // The desktop layout has one centred mixed joystick; otherwise move sits left and look sits
    // right.
    if (desktopPlatform) {
      joystickMixed = CreateJoystick(GUIHierarchyJoystickMode.Mixed, TextAnchor.MiddleCenter);
    }
    else {
      joystickMove = CreateJoystick(GUIHierarchyJoystickMode.Move, TextAnchor.MiddleLeft);
      joystickLook = CreateJoystick(GUIHierarchyJoystickMode.Look, TextAnchor.MiddleRight);
    }
  }

  public virtual GUIHierarchyJoystick CreateJoystick(GUIHierarchyJoystickMode joystickMode, TextAnchor alignment) {
    // Unity's object bool test is false for a null or destroyed manager, in which case null is
    // returned.
    if (manager) {
      GUIHierarchyJoystick returnValue = manager.CreateUIElement("joystick_" + joystickMode.ToString(), virtualScreen.transform, null).gameObject.AddComponent<GUIHierarchyJoystick>();

      returnValue.SetManager(manager);
      returnValue.SetJoystickManager(this);
      returnValue.SetVirtualScreen(virtualScreen);
      returnValue.SetLayoutDefault(layoutDefault);
      returnValue.joystickMode  = joystickMode;
      returnValue.alignment     = alignment;
      // New joysticks start at visibility 0 and concealed; a later SetVisible(true) reveals them
      // and fades them in.
      returnValue.visibility    = 0.0f;
      returnValue.ConcealHierarchy();
      // Adds the joystick's GameObject to k.events receivers using MessageSendingMethod.Send.
      k.events.AddToReceivers(returnValue.gameObject, MessageSendingMethod.Send, false);
      
      return returnValue;
    }
    
    return null;
  }
  
  public override void SetManager(GUIHierarchyManager _manager) {
    manager = _manager;
    SetManager();
  }
  
  public override void SetManager() {
    base.SetManager();
  }
  
  public virtual void SetLayoutDefault(GUIHierarchyLayoutDefault _layoutDefault) {
    layoutDefault = _layoutDefault;
  }
  
  public virtual void SetVirtualScreen(GUIHierarchyVirtualScreen _virtualScreen) {
    virtualScreen = _virtualScreen;
  }
  
  public override void SetupAutoLayout() {
    base.SetupAutoLayout();
  }
  
  public override void UpdateAutoLayout() {
    base.UpdateAutoLayout();
  }
  
  public override void LateUpdateAutoLayout() {
    base.LateUpdateAutoLayout();
  }
  
  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
    base.ForceUpdateAutoLayout(changeType);
  }
  
  public override void UpdateLayoutOrientation() {
    base.UpdateLayoutOrientation();
  }

  public virtual void RegisterPointerEnter(GUIHierarchyElement hierarchyElement, PointerEventData eventData) {
    // Enter is forwarded only while visible, but exit always is. Both pass the manager itself, not
    // the joystick, to the layout default.
    if (visible) {
      layoutDefault.RegisterPointerEnter(this, eventData);
    }
  }
  
  public virtual void RegisterPointerExit(GUIHierarchyElement hierarchyElement, PointerEventData eventData) {
    layoutDefault.RegisterPointerExit(this, eventData);
  }
}
