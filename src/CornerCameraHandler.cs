/*
 * Manages a set of picture-in-picture views, one per CornerCameraClass entry, whose render camera
 * is shown either through a render texture on a GUI texture or by drawing the camera straight into
 * a clamped viewport region. In play mode, Awake links each entry to this handler, sets its layer,
 * creates its GUI texture and collects the distinct render cameras. Update then runs visibility,
 * per-entry updates, texture rebuilding, transition blending and camera enabling, in that order,
 * every frame. A camera change arrives as OnBeforeCameraChange followed by OnCameraChanged, which
 * find the entries hosted by the outgoing and incoming cameras and fade or swap them. Outside play
 * mode only the size fields are kept in step.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class CornerCameraHandler : MonoBehaviour {
    public static string version = "1.0.6";

    [HideInInspector]
    public string additionalProperties;

    private Rect tempRect;

    public bool visible = true;
    public Color borderColor = new Color(198 / 255f, 230 / 255f, 254 / 255f, 127.5f / 255f);
    public float borderSize = 2;
    /// <summary>
    /// Reference aspect used only in direct (non render texture) mode, where it scales the viewport
    /// width against the real screen aspect.
    /// </summary>
    public Vector2 fixScreenSize = new Vector2(980, 610);
    public float size = 0.2f;
    /// <summary>
    /// Kept equal to size in the editor: editing size sets both components, and editing sizeVector
    /// copies its y back into size.
    /// </summary>
    public Vector2 sizeVector = new Vector2(0.2f, 0.2f);
    public Vector2 offsetVector = new Vector2(20, 10);
    public CornerCameraClass[] cameras = new CornerCameraClass[1];
    [HideInInspector]
    public Vector2 pixelSizeVector = Vector2.zero;
    [HideInInspector]
    public Vector2 lastPixelSizeVector = Vector2.zero;
    [HideInInspector]    
    public float fadingSpeed = 4f;
    [HideInInspector]
    public float MAX_ALPHA = 0.5f;
    /// <summary>
    /// Distinct render cameras gathered in Awake; renderCameraStates is a parallel array rebuilt
    /// each frame, so slot i always refers to renderCameras[i].
    /// </summary>
    private Camera[] renderCameras = new Camera[0];
    private bool[] renderCameraStates = new bool[0];
    /// <summary>
    /// pixelSizeVector divided by kGlobals.skinSize when the uGUI path is used, otherwise equal to
    /// it; this is the render texture size before flooring.
    /// </summary>
    private Vector2 usedPixelSizeVector = Vector2.zero;
    public bool fixSize;
    public HorizontalAlign horizontalAlign;
    public VerticalAlign verticalAlign;
    [HideInInspector]
    public float defaultScreenRatio;

    /// <summary>
    /// Set by OnCameraChanged so that the next Update performs the final SwitchCornerCamera exactly
    /// once.
    /// </summary>
    private bool onCameraTransitionEnd = false;
    private bool cameraInTransition = false;
    private TransitionStruct currentTransition;

    private kCameraControl cameraFrom;
    private kCameraControl cameraTo;
    private CameraChangeMethod changeMethod;

    private FlyingStruct flyingStruct;
    private FadingStruct fadingStruct;

    private bool dragAndDropState = false;

    # region deprecated

    [HideInInspector]
    public HorzAlign horzAlign = HorzAlign.Right;

    private float lastSize;
    private Vector2 lastSizeVector;

    private CornerCameraClass cameraDataFrom;
    private CornerCameraClass cameraDataTo;
    
    /// <summary>
    /// Changing useRenderTexture does nothing by itself; Update compares it with
    /// lastUseRenderTexture and calls SwitchRenderTextureMode on a difference.
    /// </summary>
    private bool useRenderTexture = true;
    private bool lastUseRenderTexture = true;

    
    /// <summary>
    /// Captured in Awake so OnSkinChanged can rescale from the first size instead of compounding
    /// earlier scaling.
    /// </summary>
    private Vector2 originalSizeVector;

    /// <summary>
    /// Screen rect with a top-left origin, handed to the window manager every frame; it is zero
    /// while no entry is absolutely visible.
    /// </summary>
    private Rect rect = new Rect(0, 0, 0, 0);

    [HideInInspector]
    public VertAlign vertAlign;

    [HideInInspector]
    public bool updateDeprecatedDone = false;

    # endregion 

    private GUIHierarchyManager manager;
    private GUIHierarchyLayoutDefault layoutDefault;
    private GUIHierarchyCornerCameraHandler guiHierarchyCornerCameraHandler;

    /// <summary>
    /// lastSkinSize is captured first so that a skin size already in effect does not by itself
    /// trigger a texture rebuild on the first frame.
    /// </summary>
    public virtual void Awake() {
        lastSkinSize = kGlobals.skinSize;
        originalSizeVector = sizeVector;
        if (Application.isPlaying) {
            SetHandler();

            SetLayer();
            CreateRenderGUITexture(gameObject);

            // A camera shared by several entries is added only once, so UpdateCameraState has a
            // single enable slot per camera.
            renderCameras = new Camera[0];
            foreach (CornerCameraClass cornerCamera in cameras) {
                cornerCamera.enabled = true;
                if (cornerCamera.renderCamera && !IsCameraInArray(cornerCamera.renderCamera, renderCameras)) {
                    renderCameras = renderCameras.Concat(new Camera[1] { cornerCamera.renderCamera }).ToArray();
                }
            }
            // The serialized values of these two fields are replaced at play start.
            fadingSpeed = 4f;
            MAX_ALPHA = 0.5f;
        } else {
            // In edit mode the old alignment and attachment fields are converted once before the
            // size trackers are seeded.
            UpdateDeprecated();

            lastSize = size;
            lastSizeVector = sizeVector;
        }
    }

    public virtual void Update() {
        if (Application.isPlaying) {
            UpdateVisibilityState();
            UpdateCameras();
            UpdateRenderTexture();
            UpdateCameraTransition();
            UpdateCameraState();
            
            // Applied after the per-frame updates, so a mode requested with SetUseRenderTexture
            // takes effect on the next frame.
            if (useRenderTexture != lastUseRenderTexture) {
                SwitchRenderTextureMode(useRenderTexture);
                lastUseRenderTexture = useRenderTexture;
            }
            UpdateRencerCameraViewPortRect();
            // rect was just refreshed by the viewport update above.
            k.windowManager.SetWindowRect(gameObject, rect);
            
            // The uGUI companion is created lazily: early frames only search for the manager and
            // default layout, and creation waits until the layout has a virtualScreenBase. Once it
            // exists this block is skipped.
            if (!k.service.UsingOnGUI() && guiHierarchyCornerCameraHandler == null) {
                if (manager == null || layoutDefault == null) {
                    manager = (GUIHierarchyManager)FindObjectOfType(typeof(GUIHierarchyManager));
                    layoutDefault = (GUIHierarchyLayoutDefault)FindObjectOfType(typeof(GUIHierarchyLayoutDefault));
                } else {
                    if (layoutDefault.virtualScreenBase != null) {
                        CreateGUIHierarchyCornerCameraHandler();
                    }
                }
            }
        } else {
            UpdateEditor();
        }
    }
    
    /// <summary>
    /// Places the companion under the virtual screen of the "customUI" canvas; manager, layout and
    /// the back reference are assigned before Initialize is called.
    /// </summary>
    public virtual void CreateGUIHierarchyCornerCameraHandler() {
        RectTransform r = manager.CreateUIElement("cornerCameraHandler", manager.GetCanvasData("customUI").virtualScreen.rectTransform);

        guiHierarchyCornerCameraHandler = r.gameObject.AddComponent<GUIHierarchyCornerCameraHandler>();
        guiHierarchyCornerCameraHandler.SetManager(manager);
        guiHierarchyCornerCameraHandler.SetLayoutDefault(layoutDefault);
        
        guiHierarchyCornerCameraHandler.cornerCameraHandler = this;

        guiHierarchyCornerCameraHandler.Initialize();
    }

    /// <summary>
    /// Example: if size changes from 0.2 to 0.3, sizeVector becomes (0.3, 0.3). If only sizeVector
    /// changes to (0.4, 0.25), size becomes 0.25. size is checked first, so it wins when both
    /// change in the same frame.
    /// </summary>
    public virtual void UpdateEditor() {
        if (lastSize != size) {
            sizeVector = new Vector2(size, size);

            lastSizeVector = sizeVector;
            lastSize = size;
        }

        if (lastSizeVector != sizeVector) {
            size = sizeVector.y;
            lastSize = size;
            lastSizeVector = sizeVector;
        }
    }

    /// <summary>
    /// An entry is active when it shares at least one host camera with the entry of the current
    /// camera. If the current camera hosts no entry, every entry is made inactive. Visibility is
    /// also cleared while drag and drop is on.
    /// </summary>
    public virtual void UpdateVisibilityState() {
        int i = 0;
        CornerCameraClass currentCornerCameraData = GetCurrentCornerCameraData();
        foreach (CornerCameraClass cornerCamera in cameras) {
            cornerCamera.SetVisible(visible && !dragAndDropState);
            
            bool visibilityCondition = false;
            if (currentCornerCameraData != null) {
                for (i = 0; i < currentCornerCameraData.hostCameras.Length; i++) {
                    if (IsCameraInArray(currentCornerCameraData.hostCameras[i], cornerCamera.hostCameras)) {
                        visibilityCondition = true;
                        break;
                    }
                }
            }
            
            if (visibilityCondition) {
                cornerCamera.SetActive(true);
                if (useRenderTexture) {
                    // The target texture is set again each frame while render texture mode is on.
                    cornerCamera.renderCamera.GetComponent<Camera>().targetTexture = cornerCamera.renderTexture;
                }
            } else {
                cornerCamera.SetActive(false);
            }
        }
    }
    
    public virtual void SetVisible(object[] _params) {
        visible = System.Convert.ToBoolean(_params[0]);
    }
    
    /// <summary>
    /// Returns the first entry, in array order, whose host cameras include the current camera, or
    /// null if none does.
    /// </summary>
    public virtual CornerCameraClass GetCurrentCornerCameraData() {
        return GetCornerCameraData(k.cameraManager.GetCurrentCamera());
    }
    
    public virtual CornerCameraClass GetCornerCameraData(kCameraControl currentCamera) {
        return GetCornerCameraData(currentCamera.GetComponent<Camera>());
    }

    public virtual CornerCameraClass GetCornerCameraData(Camera currentCamera) {
        foreach (CornerCameraClass cornerCamera in cameras) {
            if (IsCameraInArray(currentCamera, cornerCamera.hostCameras)) {
                return cornerCamera;
            }
        }

        return null;
    }
    
    /// <summary>
    /// The incoming entry is shown only while the handler is visible; the outgoing one is hidden
    /// regardless.
    /// </summary>
    public virtual void SwitchCornerCamera() {
        if (cameraDataFrom != null) {
            cameraDataFrom.Hide();
        }

        if (cameraDataTo != null && visible) {
            cameraDataTo.Show();
        }
    }

    /// <summary>
    /// With t = smoothTime, A = clamp(1 − 2t) and B = clamp(2t − 1). For example t = 0.25 gives A =
    /// 0.5, B = 0, and t = 0.75 gives A = 0, B = 0.5. The outgoing view therefore fades during the
    /// first half and the incoming one during the second half.
    /// </summary>
    public virtual void UpdateCornerCameraTransition() {
        float smoothTime_A = Mathf.Clamp(Mathf.Lerp(1f, -1f, currentTransition.smoothTime), 0f, 1f);
        float smoothTime_B = Mathf.Clamp(Mathf.Lerp(-1f, 1f, currentTransition.smoothTime), 0f, 1f);

        if (cameraDataFrom != null && cameraDataFrom.visibleFlyingFrom) {
            cameraDataFrom.SetAlpha(smoothTime_A);
        }
        if (cameraDataTo != null && cameraDataTo.visibleFlyingTo) {
            cameraDataTo.SetAlpha(smoothTime_B);
        }

        // Without a fading struct both blending entries are placed on the layer used by the
        // current camera.
        if (currentTransition.fadingStruct == null) {
            if (cameraDataFrom != null && cameraDataFrom.visibleFlyingFrom) {
                cameraDataFrom.SetLayer(GetUsedLayer(k.cameraManager.GetCurrentCamera().GetComponent<Camera>()));
            }
            if (cameraDataTo != null && cameraDataTo.visibleFlyingTo) {
                cameraDataTo.SetLayer(GetUsedLayer(k.cameraManager.GetCurrentCamera().GetComponent<Camera>()));
            }
        }
    }

    /// <summary>
    /// Solid color and texture fades swap the entries once, when smoothTime reaches 0.5, and then
    /// stop tracking. Camera view fades, and transitions with no fade, cross-blend every frame.
    /// After OnCameraChanged the final swap runs once.
    /// </summary>
    public virtual void UpdateCameraTransition() {
        if (cameraInTransition && cameraFrom != cameraTo) {
            currentTransition = k.cameraManager.GetCurrentTransition();
            if (currentTransition != null) {
                if (currentTransition.fadingStruct != null) {
                    if (currentTransition.fadingStruct.method == FadingMethod.SolidColor || currentTransition.fadingStruct.method == FadingMethod.Texture) {
                        if (currentTransition.smoothTime >= 0.5f) {
                            SwitchCornerCamera();
                            cameraInTransition = false;
                        }
                    } else if (currentTransition.fadingStruct.method == FadingMethod.CameraView) {
                        UpdateCornerCameraTransition();
                    }
                } else {
                    UpdateCornerCameraTransition();
                }
            }
        } else if (onCameraTransitionEnd) {
            SwitchCornerCamera();
            onCameraTransitionEnd = false;
        }
    }

    /// <summary>
    /// A distinct render camera is enabled only if at least one absolutely visible entry uses it.
    /// The state array is rebuilt each call so earlier true values do not carry over.
    /// </summary>
    public virtual void UpdateCameraState() {
        int i = 0;
        renderCameraStates = new bool[renderCameras.Length];

        foreach (CornerCameraClass cornerCamera in cameras) {
            if (cornerCamera.IsAbsoluteVisible()) {
                for (i = 0; i < renderCameras.Length; i++) {
                    if (renderCameras[i] == cornerCamera.renderCamera) {
                        renderCameraStates[i] = true;
                        break;
                    }
                }
            }
        }

        for (i = 0; i < renderCameras.Length && i < renderCameraStates.Length; i++) {
            renderCameras[i].enabled = renderCameraStates[i];
        }
    }
    
    /// <summary>
    /// _params holds, in order: the from camera, the to camera, the change method, the flying
    /// struct and the fading struct. In each loop a later matching entry overwrites an earlier one.
    /// </summary>
    public virtual void OnBeforeCameraChange(object[] _params) {
        cameraDataFrom = null;
        cameraDataTo = null;

        cameraFrom = _params[0] as kCameraControl;
        cameraTo = _params[1] as kCameraControl;
        changeMethod = (CameraChangeMethod)(_params[2]);
        flyingStruct = _params[3] as FlyingStruct;
        fadingStruct = _params[4] as FadingStruct;
        
        cameraInTransition = true;
        onCameraTransitionEnd = false;
        foreach (CornerCameraClass currentCornerCameraData in cameras) {
            if (IsCameraInArray(cameraFrom, currentCornerCameraData.hostCameras)) {
                cameraDataFrom = currentCornerCameraData;
            }
        }
        foreach (CornerCameraClass currentCornerCameraData in cameras) {
            if (IsCameraInArray(cameraTo, currentCornerCameraData.hostCameras)) {
                cameraDataTo = currentCornerCameraData;
            }
        }

        // A solid color fade is excluded here because UpdateCameraTransition hides the entry at
        // the midpoint instead.
        if (cameraDataFrom != null && !cameraDataFrom.visibleFlyingFrom && cameraFrom != cameraTo) {
            if (fadingStruct == null || fadingStruct.method != FadingMethod.SolidColor) {
                cameraDataFrom.FadeOut();
            }
        }
    }

    /// <summary>
    /// SetLayer runs again so each entry's layer follows the now-current camera.
    /// </summary>
    public virtual void OnCameraChanged(object[] _params) {
        cameraInTransition = false;
        onCameraTransitionEnd = true;
        SetLayer();

        if (cameraDataTo != null && !cameraDataTo.visibleFlyingTo && visible) {
            cameraDataTo.FadeIn();
        }
    }

    private float lastSkinSize;

    /// <summary>
    /// Rebuilds when either the pixel size or the skin size changes, then records both values.
    /// </summary>
    public virtual void UpdateRenderTexture() {
        if (lastPixelSizeVector != pixelSizeVector || lastSkinSize != kGlobals.skinSize) {
            CreateRenderTexture();

            lastPixelSizeVector = pixelSizeVector;
            lastSkinSize = kGlobals.skinSize;
        }
    }

    /// <summary>
    /// Example: pixelSizeVector (400, 300) with skinSize 2 on the uGUI path gives 200×150 textures
    /// and a viewport width of max(1, 200/150) ≈ 1.333. Each old texture is detached from its
    /// camera before Release.
    /// </summary>
    public virtual void CreateRenderTexture() {
        if (!k.service.UsingOnGUI()) {
            usedPixelSizeVector = pixelSizeVector / kGlobals.skinSize;
        } else {
            usedPixelSizeVector = pixelSizeVector;
        }
        
        foreach (CornerCameraClass cornerCamera in cameras) {
            if (cornerCamera.renderTexture) {
                if (cornerCamera.renderCamera && cornerCamera.renderCamera.targetTexture == cornerCamera.renderTexture) {
                    cornerCamera.renderCamera.targetTexture = null;
                }
                cornerCamera.renderTexture.Release();
            }
            // A texture is created for every entry, even one without a render camera.
            cornerCamera.renderTexture = new RenderTexture(Mathf.FloorToInt(usedPixelSizeVector.x), Mathf.FloorToInt(usedPixelSizeVector.y), 24, RenderTextureFormat.Default);

            cornerCamera.renderTexture.antiAliasing = 8;
            if (cornerCamera.renderTexture && cornerCamera.renderCamera) {

                if (useRenderTexture) {
                    tempRect = cornerCamera.renderCamera.rect;
                    tempRect.width = Mathf.Max(1, usedPixelSizeVector.x / usedPixelSizeVector.y);
                    cornerCamera.renderCamera.rect = tempRect;
                }

                cornerCamera.renderTexture.name = cornerCamera.renderCamera.name + "_" + usedPixelSizeVector.x + "_" + usedPixelSizeVector.y + " (" + cornerCamera.name + ")";
                cornerCamera.renderGUITexture.texture = cornerCamera.renderTexture;
                if (useRenderTexture) {
                    cornerCamera.renderCamera.GetComponent<Camera>().targetTexture = cornerCamera.renderTexture;
                }
            }
        }

        // The uGUI companion is refreshed only after every entry has its new texture.
        if (guiHierarchyCornerCameraHandler) {
            guiHierarchyCornerCameraHandler.UpdateRenderTextures();
        }
    }

    public virtual void UpdateRencerCameraViewPortRect() {
        foreach (CornerCameraClass cornerCamera in cameras) {
            UpdateRencerCameraViewPortRect(cornerCamera);
        }
    }

    /// <summary>
    /// In render texture mode the viewport covers the full height and a width of max(1, aspect),
    /// for example 1.333 for 400×300. In direct mode it comes from the GUI texture inset in
    /// normalized screen units.
    /// </summary>
    public virtual void UpdateRencerCameraViewPortRect(CornerCameraClass camerasItem) {
        tempRect = camerasItem.renderCamera.rect;
        if (useRenderTexture) {
            tempRect.x = 0f;
            tempRect.y = 0f;
            tempRect.height = 1f;
            tempRect.width = (tempRect.height) * Mathf.Max(1, pixelSizeVector.x / pixelSizeVector.y);
        } else {
            tempRect.x = (camerasItem.renderGUITexture.pixelInset.x + 0) / Screen.width;
            tempRect.y = (camerasItem.renderGUITexture.pixelInset.y + 0) / Screen.height;
            tempRect.height = (camerasItem.renderGUITexture.pixelInset.height + 0) / Screen.height;
            // Example: 980×610 ≈ 1.607 on a 1920×1080 screen ≈ 1.778, a square sizeVector and
            // height 0.2 gives width ≈ 0.904 × 0.2 ≈ 0.181.
            tempRect.width = ((fixScreenSize.x / fixScreenSize.y) / ((Screen.width + 0f) / Screen.height)) * (sizeVector.x / sizeVector.y) * (tempRect.height);
            // Overflow past the top or right edge is pushed back inside first; negative values are
            // then clamped to zero.
            if (tempRect.y + tempRect.height > 1f) {
                tempRect.y = 1f - tempRect.height;
            }
            if (tempRect.x + tempRect.width > 1f) {
                tempRect.x = 1f - tempRect.width;
            }
            if (tempRect.y < 0f) {
                tempRect.y = 0f;
            }
            if (tempRect.x < 0f) {
                tempRect.x = 0f;
            }
        }
        camerasItem.renderCamera.rect = tempRect;
        // rect is overwritten for each entry, so the last entry in cameras sets it. The flip turns
        // the bottom-left inset origin into top-left: screen height 1080 with inset y 10 and
        // height 200 gives y 870.
        if (HasAbsoluteVisible()) {
            rect = camerasItem.renderGUITexture.pixelInset;
            rect.y = Screen.height - (rect.y + rect.height);
        } else {
            rect = new Rect(0, 0, 0, 0);
        }
    }
    
    public virtual bool HasAbsoluteVisible() {
        int i = 0;

        for (i = 0; i < cameras.Length; i++) {
            if (cameras[i].IsAbsoluteVisible()) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only records the request; Update applies it on the next frame.
    /// </summary>
    public virtual void SetUseRenderTexture(bool _useRenderTexture) {
        useRenderTexture = _useRenderTexture;
    }

    /// <summary>
    /// Render texture mode restores the entry's clear flags and shows its GUI texture. Direct mode
    /// clears only depth, so the camera draws over the existing image, and hides the GUI texture.
    /// The full viewport update then runs once per switched entry.
    /// </summary>
    public virtual void SwitchRenderTextureMode(bool _useRenderTexture, CornerCameraClass camerasItem) {
        if (_useRenderTexture) {
            camerasItem.renderCamera.clearFlags = camerasItem.GetRenderCameraClearFlags();
            camerasItem.renderCamera.GetComponent<Camera>().targetTexture = camerasItem.renderTexture;
            camerasItem.SetGUITextureActive(true);
        } else {
            camerasItem.renderCamera.clearFlags = CameraClearFlags.Depth;
            camerasItem.renderCamera.GetComponent<Camera>().targetTexture = null;
            camerasItem.SetGUITextureActive(false);
        }

        UpdateRencerCameraViewPortRect();
    }

    public virtual void SwitchRenderTextureMode(bool _useRenderTexture) {
        foreach (CornerCameraClass camerasItem in cameras) {
            SwitchRenderTextureMode(_useRenderTexture, camerasItem);
        }
    }

    private Rect imageRect;

    /// <summary>
    /// Uses the uGUI companion's rect when it exists, otherwise the entry's GUI texture inset. The
    /// returned value is held in a shared field.
    /// </summary>
    public Rect GetPixelInset(int index) {
        if (guiHierarchyCornerCameraHandler) {
            imageRect = guiHierarchyCornerCameraHandler.GetPixelInset(index);
        } else {
            imageRect = cameras[index].renderGUITexture.pixelInset;
        }
        
        return imageRect;
    }

    /// <summary>
    /// visibility is the highest alpha of all entries. activeCameraIndex is the last entry with a
    /// nonzero alpha, or −1 if there is none.
    /// </summary>
    public virtual void UpdateCameras() {
        float visibility = 0f;
        int i = 0;
        int activeCameraIndex = -1;
        foreach (CornerCameraClass camerasItem in cameras) {
            camerasItem.Update();

            if (camerasItem.GetAlpha() > 0f) {
                activeCameraIndex = i;
            }
            visibility = Mathf.Max(visibility, camerasItem.GetAlpha());

            i++;
        }

        if (guiHierarchyCornerCameraHandler) {
            guiHierarchyCornerCameraHandler.SetVisibility(visibility);
            guiHierarchyCornerCameraHandler.SetActiveCameraIndex(activeCameraIndex);
        }
    }
    
    public virtual void UpdateRenderGUITexture() {
        foreach (CornerCameraClass camerasItem in cameras) {
            camerasItem.UpdateRenderGUITexture();
        }
    }
    
    public virtual void UpdateFade() {
        foreach (CornerCameraClass camerasItem in cameras) {
            camerasItem.UpdateFade();
        }
    }
    
    /// <summary>
    /// _params holds the enabled state and then the entry index.
    /// </summary>
    public virtual void SetEnabled(object[] _params) {
        bool state = System.Convert.ToBoolean(_params[0]);
        int index = System.Convert.ToInt32(_params[1]);
        cameras[index].SetEnabled(state);
    }

    public virtual void SetHandler() {
        foreach (CornerCameraClass cornerCameraClass in cameras) {
            cornerCameraClass.SetHandler(this);
        }
    }

    /// <summary>
    /// Host choice: the only host if there is one; otherwise the first host without
    /// kCameraAnimated, falling back to the first host. An entry with no hosts gets layer 0.
    /// </summary>
    public virtual void SetLayer() {
        int i = 0;
        foreach (CornerCameraClass cornerCameraClasses in cameras) {
            int layer = 0;
            kCameraControl cameraControl = null;

            if (cornerCameraClasses.hostCameras.Length != 0) {
                if (cornerCameraClasses.hostCameras.Length == 1) {
                    cameraControl = cornerCameraClasses.hostCameras[0];
                
                } else {
//Look for a cameraControl with no animation
                    for (i = 0; i < cornerCameraClasses.hostCameras.Length; i++) {
                        if (cornerCameraClasses.hostCameras[i].gameObject.GetComponent<kCameraAnimated>() == null) {
                            cameraControl = cornerCameraClasses.hostCameras[i];
                            break;
                        }
                    }

                    if (!cameraControl) {
                        cameraControl = cornerCameraClasses.hostCameras[0];
                    }
                }
            }
            if (cameraControl) {
                layer = GetUsedLayer(cameraControl.GetComponent<Camera>());
            }

            cornerCameraClasses.SetLayer(layer);
        }
    }
    
    /// <summary>
    /// The entry is looked up from the camera, so it can differ from the entry whose layer is being
    /// set. A SpecificLayer entry needs usedLayer of 0 or more; any other case yields 0.
    /// </summary>
    public virtual int GetUsedLayer(Camera camera) {
        CornerCameraClass cornerCameraClass = GetCornerCameraData(camera);
        if (cornerCameraClass != null) {
            if (cornerCameraClass.layerUsage == CornerCameraTextureLayerUsage.SpecificLayer && cornerCameraClass.usedLayer > -1) {
                return cornerCameraClass.usedLayer;
            } else if (cornerCameraClass.layerUsage == CornerCameraTextureLayerUsage.OriginalCameraFirstLayer) {
                return GetFirstSeenLayer(camera);
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the lowest of the 32 layers in the culling mask, for example 5 for a mask holding
    /// layers 5 and 8. A null camera or an empty mask gives 0.
    /// </summary>
    public virtual int GetFirstSeenLayer(Camera camera) {
        int i = 0;

        if (camera) {
            for (i = 0; i < 32; i++) {
                if (k.cameraManager.IsLayerOnLayerMask(i, camera.cullingMask)) {
                    return i;
                }
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Each entry receives this GameObject as parent together with its own localZ.
    /// </summary>
    public virtual void CreateRenderGUITexture(GameObject temporaryParent) {
        foreach (CornerCameraClass cornerCameraClasses in cameras) {
            cornerCameraClasses.CreateRenderGUITexture(temporaryParent, cornerCameraClasses.localZ);
        }
    }

    public virtual bool IsCameraInArray(Camera camera, Camera[] array) {
        foreach (Camera element in array) {
            if (element == camera) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares each control's Camera component against the given camera.
    /// </summary>
    public virtual bool IsCameraInArray(Camera camera, kCameraControl[] array) {
        foreach (kCameraControl element in array) {
            if (element.GetComponent<Camera>() == camera) {
                return true;
            }
        }

        return false;
    }

    public virtual bool IsCameraInArray(kCameraControl cameraControl, kCameraControl[] array) {
        foreach (kCameraControl element in array) {
            if (element == cameraControl) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs once, guarded by updateDeprecatedDone. Alignment values with no match map to None, and
    /// each attachedTo is appended to hostCameras and then cleared.
    /// </summary>
    public virtual void UpdateDeprecated() {
        if (!updateDeprecatedDone) {
            if (horzAlign == HorzAlign.Left) {
                horizontalAlign = HorizontalAlign.Left;
            } else if (horzAlign == HorzAlign.Right) {
                horizontalAlign = HorizontalAlign.Right;
            } else if (horzAlign == HorzAlign.Center) {
                horizontalAlign = HorizontalAlign.Center;
            } else {
                horizontalAlign = HorizontalAlign.None;
            }

            if (vertAlign == VertAlign.Top) {
                verticalAlign = VerticalAlign.Top;
            } else if (vertAlign == VertAlign.Bottom) {
                verticalAlign = VerticalAlign.Bottom;
            } else if (vertAlign == VertAlign.Center) {
                verticalAlign = VerticalAlign.Center;
            } else {
                verticalAlign = VerticalAlign.None;
            }
            foreach(CornerCameraClass cornerCamera in cameras) {
                if (cornerCamera != null && cornerCamera.attachedTo) {
                    cornerCamera.hostCameras = cornerCamera.hostCameras.Concat(new kCameraControl[1] {cornerCamera.attachedTo}).ToArray();
                    cornerCamera.attachedTo = null;
                }
            }
            updateDeprecatedDone = true;
        }
    }

    public virtual void OnReady() {
        CreateRenderTexture();
    }

    /// <summary>
    /// Example: originalSizeVector (0.2, 0.2) at skinSize 1.5 gives (0.3, 0.3).
    /// </summary>
    public virtual void OnSkinChanged() {
        if (fixSize) {
            sizeVector = originalSizeVector * kGlobals.skinSize;
        }
    }

    /// <summary>
    /// Rebuilds only when the fourth parameter is true.
    /// </summary>
    public virtual void OnScreenResize(object[] _params) {
        if (System.Convert.ToBoolean(_params[3])) {
            CreateRenderTexture();
        }
    }

    /// <summary>
    /// UpdateVisibilityState hides all entries while this state is on.
    /// </summary>
    public virtual void OnToolButtonDragDropClick(object[] _params) {
        ToolButtonStruct t = _params[0] as ToolButtonStruct;
        dragAndDropState = t.GetState();
    }

    /// <summary>
    /// Returns null for an index outside cameras.
    /// </summary>
    public virtual GUITexture GetRenderGUITexture(int index) {
        GUITexture guiTexture = null;
        if (index >= 0 && index < cameras.Length) {
            guiTexture = cameras[index].renderGUITexture;
        }

        return guiTexture;
    }

    private Rect windowRect = new Rect(0f, 0f, 0f, 0f);
    /// <summary>
    /// Example: sizeVector.x 0.2 on a 1920-wide screen gives width 384; right alignment with offset
    /// 20 gives x = 1920 − 384 − 20 = 1516. Center alignment zeroes x and width. y and height are
    /// not set here and stay zero.
    /// </summary>
    public virtual Rect GetRect() {
        windowRect.width = sizeVector.x * Screen.width;
        if (horizontalAlign == HorizontalAlign.Left || horizontalAlign == HorizontalAlign.None) {
            windowRect.x = offsetVector.x;
        }
        if (horizontalAlign == HorizontalAlign.Right) {
            windowRect.x = Screen.width - windowRect.width - offsetVector.x;
        }
        if (horizontalAlign == HorizontalAlign.Center) {
            windowRect.x = 0;
            windowRect.width = 0;
        }
        return windowRect;
    }
}
