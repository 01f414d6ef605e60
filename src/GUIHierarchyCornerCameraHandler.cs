/*
 * Draws one framed picture for each camera listed on a corner camera handler and shows or hides
 * each picture every frame. InitializeHierarchy builds the layout under a pivot: for each camera
 * with a render camera, a wrapper holds a top strip, a middle row (left border, the render texture
 * image, right border) and a bottom strip. Every frame, Update first finds which camera control is
 * active, including midway through a transition, and reads its culling mask. It then gives each
 * picture an opacity from that mask or from the entry's host camera list. Setting
 * updateRenderTextures makes the next Update resize every picture to its camera's current target
 * texture.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[System.Serializable]
public class GUIHierarchyCornerCameraHandler : GUIHierarchyElement {
  /// <summary>
  /// Master opacity. UpdateVisibility multiplies it into every picture and border each frame, so 0
  /// hides all pictures and deactivates their wrappers.
  /// </summary>
  [Range(0f, 1f)]
  public float visibility = 1.0f;
  /// <summary>
  /// One-shot request. Update runs UpdateRenderTextures once and clears the flag, so setting it
  /// again is the only way to trigger another resize.
  /// </summary>
  public bool updateRenderTextures;
  public int activeCameraIndex = -1;
  /// <summary>
  /// Indexed in parallel with cornerCameraHandler.cameras. InitializeHierarchy sizes it to that
  /// array, and UpdateVisibility reads cameras[a] for data[a].
  /// </summary>
  public GUIHierarchyCornerCameraHandlerData[] data = new GUIHierarchyCornerCameraHandlerData[0];
  
  public CornerCameraHandler cornerCameraHandler;
  public GUIHierarchyElement imagePivot;
  
  private GUIHierarchyCornerCameraHandlerData newData;
  private GUIHierarchyLayoutDefault layoutDefault;
  private Texture2D bgTexture;
  /// <summary>
  /// Camera control seen on the previous frame. The Camera component is looked up again only when
  /// the control changes, which avoids a GetComponent call every frame.
  /// </summary>
  private kCameraControl lastCameraControl;  
  private kCameraControl currentCameraControl;
  private Camera currentCamera; 
  private TransitionStruct currentTransition;
  private int currentMask;
  private float layerVisibility;

  public override void Awake () {
    base.Awake ();

  }

  public override void Start () {
    base.Start ();
  }
  
  /// <summary>
  /// The order is required: UpdateVisibility reads currentCameraControl and currentMask, which
  /// UpdateLayerVisibility sets in the same frame.
  /// </summary>
  public override void Update ()
  {
    base.Update ();

    if (updateRenderTextures)
    {
      UpdateRenderTextures ();
      updateRenderTextures = false;
    }

    UpdateLayerVisibility ();
    UpdateVisibility ();
  }

  /// <summary>
  /// Picks the camera whose culling mask decides which pictures show. During a transition, the side
  /// switches once smoothTime reaches 0.5. For example, a smoothTime of 0.3 keeps fromCamera and
  /// 0.5 selects toCamera.
  /// </summary>
  public void UpdateLayerVisibility ()
  {
    currentTransition = k.cameraManager.GetCurrentTransition ();
    if (currentTransition != null)
    {
      if (currentTransition.smoothTime < 0.5f)
        currentCameraControl = currentTransition.fromCamera;
      else 
        currentCameraControl = currentTransition.toCamera;
    }
    else 
      currentCameraControl = k.cameraManager.GetCurrentCamera ();
    
    // This comparison is what makes the Camera lookup a cache. currentCamera stays valid until a
    // different control becomes current.
    if (currentCameraControl != lastCameraControl)
    {
      currentCamera = currentCameraControl.gameObject.GetComponent<Camera> ();
      lastCameraControl = currentCameraControl;
    }

    currentMask = currentCamera.cullingMask;
  }

  /// <summary>
  /// Each entry's opacity is visibility times a 0 or 1 layer factor. The four borders are also
  /// multiplied by the border colour's alpha. For example, with visibility 0.8, a visible layer and
  /// a border alpha of 0.5, the image gets 0.8 and each border 0.4. The middle row is not given a
  /// visibility here.
  /// </summary>
  public void UpdateVisibility () {
    for (int a = 0; a < data.Length; a++) {
      // Layer visibility begin
      if (data[a].usedLayer > -1) {
        layerVisibility = k.cameraManager.IsLayerOnLayerMask (data[a].usedLayer, currentMask) ? 1 : 0;
      } else {
        layerVisibility = IsCameraControlInArray (currentCameraControl, cornerCameraHandler.cameras[a].hostCameras) ? 1 : 0;
      }
      // Layer visibility end

      data[a].cornerCameraRenderImage.visibility = visibility * layerVisibility;
      data[a].cornerCameraRenderImageTop.visibility = visibility * layerVisibility * cornerCameraHandler.borderColor.a;
      data[a].cornerCameraRenderImageLeft.visibility = visibility * layerVisibility * cornerCameraHandler.borderColor.a;
      data[a].cornerCameraRenderImageRight.visibility = visibility * layerVisibility * cornerCameraHandler.borderColor.a;
      data[a].cornerCameraRenderImageBottom.visibility = visibility * layerVisibility * cornerCameraHandler.borderColor.a;
      
      // The wrapper's active state follows the main image's visibility and not the borders'.
      // SetActive is called only when the state must change.
      if (data[a].cornerCameraRenderImage.visibility > 0f && !data[a].imageWrapper.gameObject.activeSelf) {
        data[a].imageWrapper.gameObject.SetActive (true);
      }
      if (data[a].cornerCameraRenderImage.visibility <= 0f && data[a].imageWrapper.gameObject.activeSelf) {
        data[a].imageWrapper.gameObject.SetActive (false);
      }
    }
  }
  
  /// <summary>
  /// Linear scan that returns true on the first element equal to cameraControl, and false for an
  /// empty array.
  /// </summary>
  public virtual bool IsCameraControlInArray (kCameraControl cameraControl, kCameraControl[] array) {
    foreach (var cameraControlInArray in array) {
      if (cameraControlInArray == cameraControl)
        return true;
    }
    
    return false;
  }
  
  /// <summary>
  /// True only until this element has been initialized, so ReadyToInitialize allows a single
  /// initialization.
  /// </summary>
  public override bool InitializationRequirementsMet () {
    return !initialized;
  }
  
  public override bool ReadyToInitialize () {
    return InitializationAllowed () && InitializationRequirementsMet ();
  }
  
  /// <summary>
  /// Registers the pivot and, for each data entry, its seven child elements so the base hierarchy
  /// tracks them. It expects InitializeHierarchy to have filled data already.
  /// </summary>
  public override void Initialize () {
    base.Initialize ();
    AddHierarchyElement (imagePivot);
    for (int a = 0; a < data.Length; a++) {
      AddHierarchyElement (data[a].imageWrapper);
      AddHierarchyElement (data[a].cornerCameraRenderImage);
      AddHierarchyElement (data[a].cornerCameraRenderImageTop);
      AddHierarchyElement (data[a].cornerCameraRenderImageMiddle);
      AddHierarchyElement (data[a].cornerCameraRenderImageLeft);
      AddHierarchyElement (data[a].cornerCameraRenderImageRight);
      AddHierarchyElement (data[a].cornerCameraRenderImageBottom);
    }
  }
  
  /// <summary>
  /// Builds the whole picture layout and rebuilds data from the handler's camera list. Existing
  /// contents of data are discarded.
  /// </summary>
  public override void InitializeHierarchy () {
    base.InitializeHierarchy ();
    
    CreateRectTransformData (TextAnchor.MiddleCenter, new Vector2 (0, 0));

    // The pivot is created only if none is assigned, so an assigned pivot is reused and only gets
    // its settings reset.
    if (imagePivot == null) {
      imagePivot = manager.CreateGUIHierarchyElement ("imagePivot", transform);
    }
    imagePivot.CreateRectTransformData (TextAnchor.MiddleCenter, Vector2.zero);

    imagePivot.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();

    // Maps the handler's horizontal and vertical alignment to one TextAnchor, so the row of
    // pictures packs toward the chosen corner or edge. Without a handler, the new settings object
    // keeps its own default alignment.
    if (cornerCameraHandler != null) {
      if (cornerCameraHandler.horizontalAlign == HorizontalAlign.Left) {
        if (cornerCameraHandler.verticalAlign == VerticalAlign.Top) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.UpperLeft;
        } else if (cornerCameraHandler.verticalAlign == VerticalAlign.Center) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        } else if (cornerCameraHandler.verticalAlign == VerticalAlign.Bottom) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.LowerLeft;
        }
      } else if (cornerCameraHandler.horizontalAlign == HorizontalAlign.Center) {
        if (cornerCameraHandler.verticalAlign == VerticalAlign.Top) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
        } else if (cornerCameraHandler.verticalAlign == VerticalAlign.Center) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        } else if (cornerCameraHandler.verticalAlign == VerticalAlign.Bottom) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.LowerCenter;
        }
      } else if (cornerCameraHandler.horizontalAlign == HorizontalAlign.Right) {
        if (cornerCameraHandler.verticalAlign == VerticalAlign.Top) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.UpperRight;
        } else if (cornerCameraHandler.verticalAlign == VerticalAlign.Center) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
        } else if (cornerCameraHandler.verticalAlign == VerticalAlign.Bottom) {
          imagePivot.layoutGroupSettings.childAlignment = TextAnchor.LowerRight;
        }
      }
    }

    imagePivot.layoutGroupSettings.childAlignmentMirror = true;
    imagePivot.SetHorizontalLayoutGroup (imagePivot.layoutGroupSettings);
    
    // An entry stays unset when its camera has no render camera, because only such cameras get a
    // newData.
    data = new GUIHierarchyCornerCameraHandlerData[cornerCameraHandler.cameras.Length];
    // One shared background texture, tinted with the border colour, is used for the four border
    // images of every picture.
    bgTexture = (Texture2D)Resources.Load ("Textures/Camera Fader/Camera Fader Texture", typeof(Texture2D));
    for (int a = 0; a < cornerCameraHandler.cameras.Length; a++) {
      // The target texture is read only when the entry has a renderCamera; otherwise it is null.
      Texture cameraTargetTexture = cornerCameraHandler.cameras[a].renderCamera != null ? cornerCameraHandler.cameras[a].renderCamera.targetTexture : null;
      if (cornerCameraHandler.cameras[a].renderCamera != null) {
        newData = new GUIHierarchyCornerCameraHandlerData ();
        if (newData.imageWrapper == null) {
          newData.imageWrapper = manager.CreateGUIHierarchyElement ("imageWrapper_" + a, imagePivot.transform);
        }

        // Vertical layout stacks top strip, middle row and bottom strip. The offset is truncated
        // to whole pixels: x pads left and right, y pads top and bottom. For example, an offset of
        // (10.7, 5.2) becomes padding of 10, 10, 5, 5.
        newData.imageWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
        newData.imageWrapper.layoutGroupSettings.padding = new RectOffset ((int) cornerCameraHandler.offsetVector.x, (int) cornerCameraHandler.offsetVector.x, (int) cornerCameraHandler.offsetVector.y, (int) cornerCameraHandler.offsetVector.y);
        newData.imageWrapper.layoutGroupSettings.paddingMirror = true;
        newData.imageWrapper.SetVerticalLayoutGroup (newData.imageWrapper.layoutGroupSettings);

        if (newData.cornerCameraRenderImageTop == null) {
          newData.cornerCameraRenderImageTop = manager.CreateGUIHierarchyImage ("cornerCameraRenderImageTop", newData.imageWrapper.transform, "EMPTY");
        }
        // Top and bottom strips span the texture plus both side borders. For example, a 320x180
        // texture with borderSize 4 gives a 328x4 strip. Without a target texture, the sizes are
        // left at their defaults.
        newData.cornerCameraRenderImageTop.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        if (cameraTargetTexture != null) {
          newData.cornerCameraRenderImageTop.layoutElementSettings.preferredWidth = cameraTargetTexture.width + cornerCameraHandler.borderSize * 2;
          newData.cornerCameraRenderImageTop.layoutElementSettings.preferredHeight = cornerCameraHandler.borderSize;
        }
        newData.cornerCameraRenderImageTop.SetLayoutElement (newData.cornerCameraRenderImageTop.layoutElementSettings);
        manager.SetupImage (newData.cornerCameraRenderImageTop, bgTexture);
        newData.cornerCameraRenderImageTop.image.color = cornerCameraHandler.borderColor;

        if (newData.cornerCameraRenderImageMiddle == null) {
          newData.cornerCameraRenderImageMiddle = manager.CreateGUIHierarchyElement ("cornerCameraRenderImageMiddle", newData.imageWrapper.transform);
        }
        // The middle row is laid out horizontally, so Left, the render image and Right appear in
        // the order they are created below.
        newData.cornerCameraRenderImageMiddle.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
        newData.cornerCameraRenderImageMiddle.SetHorizontalLayoutGroup (newData.cornerCameraRenderImageMiddle.layoutGroupSettings);

        if (newData.cornerCameraRenderImageLeft == null) {
          newData.cornerCameraRenderImageLeft = manager.CreateGUIHierarchyImage ("cornerCameraRenderImageLeft", newData.cornerCameraRenderImageMiddle.transform, "EMPTY");
        }
        newData.cornerCameraRenderImageLeft.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        if (cameraTargetTexture != null) {
          // Side borders are borderSize wide and as tall as the texture. In the 320x180 example
          // they are 4x180, which lines them up with the 320x180 image between them.
          newData.cornerCameraRenderImageLeft.layoutElementSettings.preferredWidth = cornerCameraHandler.borderSize;
          newData.cornerCameraRenderImageLeft.layoutElementSettings.preferredHeight = cameraTargetTexture.height;
        }
        newData.cornerCameraRenderImageLeft.SetLayoutElement (newData.cornerCameraRenderImageLeft.layoutElementSettings);
        manager.SetupImage (newData.cornerCameraRenderImageLeft, bgTexture);
        newData.cornerCameraRenderImageLeft.image.color = cornerCameraHandler.borderColor;

        if (newData.cornerCameraRenderImage == null) {
          newData.cornerCameraRenderImage = manager.CreateGUIHierarchyImage ("cornerCameraRenderImage", newData.cornerCameraRenderImageMiddle.transform, "EMPTY", true);
        }
        newData.cornerCameraRenderImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        if (cameraTargetTexture != null) {
          newData.cornerCameraRenderImage.layoutElementSettings.preferredWidth = cameraTargetTexture.width;
          newData.cornerCameraRenderImage.layoutElementSettings.preferredHeight = cameraTargetTexture.height;
        }
        newData.cornerCameraRenderImage.SetLayoutElement (newData.cornerCameraRenderImage.layoutElementSettings);
        // The render image is bound to the camera's target texture, not to the background texture,
        // and only when that texture exists.
        if (cameraTargetTexture != null) {
          manager.SetupImage (newData.cornerCameraRenderImage, cameraTargetTexture);
        }

        if (newData.cornerCameraRenderImageRight == null) {
          newData.cornerCameraRenderImageRight = manager.CreateGUIHierarchyImage ("cornerCameraRenderImageRight", newData.cornerCameraRenderImageMiddle.transform, "EMPTY");
        }
        newData.cornerCameraRenderImageRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        if (cameraTargetTexture != null) {
          newData.cornerCameraRenderImageRight.layoutElementSettings.preferredWidth = cornerCameraHandler.borderSize;
          newData.cornerCameraRenderImageRight.layoutElementSettings.preferredHeight = cornerCameraHandler.cameras[a].renderCamera.targetTexture.height;
        }
        newData.cornerCameraRenderImageRight.SetLayoutElement (newData.cornerCameraRenderImageRight.layoutElementSettings);
        manager.SetupImage (newData.cornerCameraRenderImageRight, bgTexture);
        newData.cornerCameraRenderImageRight.image.color = cornerCameraHandler.borderColor;

        if (newData.cornerCameraRenderImageBottom == null) {
          newData.cornerCameraRenderImageBottom = manager.CreateGUIHierarchyImage ("cornerCameraRenderImageBottom", newData.imageWrapper.transform, "EMPTY");
        }
        newData.cornerCameraRenderImageBottom.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        if (cameraTargetTexture != null) {
          newData.cornerCameraRenderImageBottom.layoutElementSettings.preferredWidth = cornerCameraHandler.cameras[a].renderCamera.targetTexture.width + cornerCameraHandler.borderSize * 2;
          newData.cornerCameraRenderImageBottom.layoutElementSettings.preferredHeight = cornerCameraHandler.borderSize;
        }
        newData.cornerCameraRenderImageBottom.SetLayoutElement (newData.cornerCameraRenderImageBottom.layoutElementSettings);
        manager.SetupImage (newData.cornerCameraRenderImageBottom, bgTexture);
        newData.cornerCameraRenderImageBottom.image.color = cornerCameraHandler.borderColor;

        // Copies the layer choice that UpdateVisibility uses to pick between the culling mask test
        // and the host camera test.
        newData.usedLayer = cornerCameraHandler.cameras[a].usedLayer;

        data[a] = newData;
      }
    }
  }
  
  public void SetActiveCameraIndex (int _activeCameraIndex) {
    activeCameraIndex = _activeCameraIndex;
  }
  
  public void SetVisibility (float _visibility) {
    visibility = _visibility;
  }

  /// <summary>
  /// Returns the on-screen rect of the render image for a camera index. Callers must pass an index
  /// whose entry was built, meaning one whose camera had a render camera.
  /// </summary>
  public Rect GetPixelInset (int index)
  {
    return data[index].cornerCameraRenderImage.GetRect ();

  }
  
  /// <summary>
  /// Re-reads each camera's current target texture, binds it to the image and recomputes the image
  /// and border sizes with the same formulas InitializeHierarchy uses. Cameras without a render
  /// camera or without a target texture are skipped, and their entries keep their old layout.
  /// </summary>
  public void UpdateRenderTextures () {
    for (int a = 0; a < cornerCameraHandler.cameras.Length; a++) {
      if (cornerCameraHandler.cameras[a].renderCamera != null && cornerCameraHandler.cameras[a].renderCamera.targetTexture != null) {
        data[a].cornerCameraRenderImage.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        data[a].cornerCameraRenderImage.layoutElementSettings.preferredWidth = cornerCameraHandler.cameras[a].renderCamera.targetTexture.width;
        data[a].cornerCameraRenderImage.layoutElementSettings.preferredHeight = cornerCameraHandler.cameras[a].renderCamera.targetTexture.height;
        data[a].cornerCameraRenderImage.SetLayoutElement (data[a].cornerCameraRenderImage.layoutElementSettings);
        manager.SetupImage (data[a].cornerCameraRenderImage, cornerCameraHandler.cameras[a].renderCamera.targetTexture);

        data[a].cornerCameraRenderImageBottom.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        data[a].cornerCameraRenderImageBottom.layoutElementSettings.preferredWidth = cornerCameraHandler.cameras[a].renderCamera.targetTexture.width + cornerCameraHandler.borderSize * 2;
        data[a].cornerCameraRenderImageBottom.layoutElementSettings.preferredHeight = cornerCameraHandler.borderSize;
        data[a].cornerCameraRenderImageBottom.SetLayoutElement (data[a].cornerCameraRenderImageBottom.layoutElementSettings);

        data[a].cornerCameraRenderImageRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        data[a].cornerCameraRenderImageRight.layoutElementSettings.preferredWidth = cornerCameraHandler.borderSize;
        data[a].cornerCameraRenderImageRight.layoutElementSettings.preferredHeight = cornerCameraHandler.cameras[a].renderCamera.targetTexture.height;
        data[a].cornerCameraRenderImageRight.SetLayoutElement (data[a].cornerCameraRenderImageRight.layoutElementSettings);

        data[a].cornerCameraRenderImageLeft.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        data[a].cornerCameraRenderImageLeft.layoutElementSettings.preferredWidth = cornerCameraHandler.borderSize;
        data[a].cornerCameraRenderImageLeft.layoutElementSettings.preferredHeight = cornerCameraHandler.cameras[a].renderCamera.targetTexture.height;
        data[a].cornerCameraRenderImageLeft.SetLayoutElement (data[a].cornerCameraRenderImageLeft.layoutElementSettings);

        data[a].cornerCameraRenderImageTop.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
        data[a].cornerCameraRenderImageTop.layoutElementSettings.preferredWidth = cornerCameraHandler.cameras[a].renderCamera.targetTexture.width + cornerCameraHandler.borderSize * 2;
        data[a].cornerCameraRenderImageTop.layoutElementSettings.preferredHeight = cornerCameraHandler.borderSize;
        data[a].cornerCameraRenderImageTop.SetLayoutElement (data[a].cornerCameraRenderImageTop.layoutElementSettings);
      }
    }
  }
  
  /// <summary>
  /// Stores the manager before running the parameterless overload, so any base setup that reads
  /// manager sees the new value.
  /// </summary>
  public override void SetManager (GUIHierarchyManager _manager) {
    manager = _manager;
    SetManager ();
  }
  
  public override void SetManager () {
    base.SetManager ();
  }
  
  public virtual void SetLayoutDefault (GUIHierarchyLayoutDefault _layoutDefault) {
    layoutDefault = _layoutDefault;
  }
  
  /// <summary>
  /// The layout overrides from here down only forward to the base class, so layout handling matches
  /// GUIHierarchyElement.
  /// </summary>
  public override void SetupAutoLayout () {
    base.SetupAutoLayout ();
  }
  
  public override void UpdateAutoLayout () {
    base.UpdateAutoLayout ();
  } 
  
  public override void LateUpdateAutoLayout () {
    base.LateUpdateAutoLayout ();
  } 
  
  public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType) {
    base.ForceUpdateAutoLayout (changeType);
  }
  
  public override void UpdateLayoutOrientation () {
    base.UpdateLayoutOrientation ();
  }
}
