using System;
using System.Collections;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
/// <summary>
/// This component is used to manage the instance of the loader object prefab
/// and the camera transition (fading).
/// </summary>
public class LoaderObjectManager : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;

    public string mainCategoryId;
    public string subCategoryId;
    public string projectId;
    public LoaderObjectType type;
    public bool create;

    public LoaderObject loaderObject;
    public GameObject loaderGameObject;
    public kCameraControl fadeOutCamera;
    public float fieldOfViewScale = 1.25f;

    public float transitionSpeed = 20;

    public Texture2D loaderScreenshotTexture;

    /// <summary>
    /// -1 means idle; DoFadeOut sets 3, and UpdateFadeOutDummy counts down and acts once it reaches
    /// 0.
    /// </summary>
    private int fadeOutDummySetCountdown = -1;
    private float masterVolume = 1;

    private object loaderObj;
    private string resourcePath;

    private float masterVolumeFrom;
    private float masterVolumeTo;
    private bool masterVolumeInterpolation;

    public virtual void Awake() {
        if (Application.isPlaying) {
        }
    }

    public virtual void Start() {
        if (Application.isPlaying) {
        }
    }

    public virtual void Update() {
        if (Application.isPlaying) {
            this.UpdateFadeOutDummy();
            this.UpdateMasterVolume();
        }

        // Works in edit mode too, so ticking create in the Inspector builds the loader once and
        // resets itself.
        if (this.create) {
            this.create = false;
            this.Create();
        }
    }

    /// <summary>
    /// Unknown strings leave type unchanged.
    /// </summary>
    public virtual void SetType(string typeString) {
        if (typeString == "Flat") {
            this.type = LoaderObjectType.Flat;
        } else if (typeString == "Default") {
            this.type = LoaderObjectType.Default;
        }
    }

    public virtual void DoFadeOut(
        string _mainCategoryId,
        string _subCategoryId,
        string _projectId
    ) {
        this.mainCategoryId = _mainCategoryId;
        this.subCategoryId = _subCategoryId;
        this.projectId = _projectId;
        this.StartCoroutine(this.DoFadeOut(_projectId));
    }

    public virtual IEnumerator DoFadeOut(
        string _projectId
    ) {
        int i = 0;
        float _dist = 0f;
        bool useScreenshotFade = false;
        // Screenshot fade freezes the current view as a background instead of flying the camera.
        if (k.cameraManager && k.cameraManager.GetLoaderCameraScreenshotFade()) {
            useScreenshotFade = true;
        }

        this.projectId = _projectId;

        // Create must run first so loaderGameObject exists for the camera lookup below.
        if (!this.loaderGameObject) {
            this.Create(this.mainCategoryId, this.subCategoryId, this.projectId);
        }

        // Without k.loader this needs a kCameraControl in the loader prefab's children.
        if (k.loader && k.loader.GetCamera()) {
            this.fadeOutCamera = k.loader.GetCamera();
        } else {
            this.fadeOutCamera = this.loaderGameObject.GetComponentInChildren<kCameraControl>();
        }
        kCameraControl toCamera = this.fadeOutCamera;
        TransitionFadeSettings fadeSettings = new TransitionFadeSettings();

        kCameraControl fromCamera;
        if (k.cameraManager && k.cameraManager.GetCurrentCamera()) {
            fromCamera = k.cameraManager.GetCurrentCamera();
        } else {
            // When a resource is directly opened, there will be no camera from camera manager.
            // However, we still need to have a source camera to populate the fading camera.
            fromCamera = RenderPlayer.renderPlayer.galvoDexFreeViewCanvas.GetComponent<Canvas>().worldCamera.GetComponent<kCameraControl>();
        }

        // The rest of the screenshot branch must follow WaitForEndOfFrame so the frame is fully
        // rendered before capture.
        if (useScreenshotFade) {
            // Deactivate the lines
            k.textManager.DeactivateLines();

            // Disallow screen rotation
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;

            // Hide the virtual joystick
            if (k.virtualJoystick) {
                k.virtualJoystick.SetVisible(false);
            }

            // First we need to wait until the end of the frame
            yield return new WaitForEndOfFrame();

            // Store the previous RenderTexture
            RenderTexture previousRenderTexture = RenderTexture.active;

            // Create a new RenderTexture to render the camera
            RenderTexture customRenderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);

            // Set the custom RenderTexture as the target for rendering
            fromCamera.GetComponent<Camera>().targetTexture = customRenderTexture;
            // ReadPixels reads from RenderTexture.active, so the camera's target must be made
            // active first.
            RenderTexture.active = fromCamera.GetComponent<Camera>().targetTexture;

            // Render the camera to the custom RenderTexture
            fromCamera.GetComponent<Camera>().Render();

            // Create a new Texture2D to hold the screenshot
            if (loaderScreenshotTexture) {
                Destroy(loaderScreenshotTexture);
            }
            loaderScreenshotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);

            // Read the screenshot from the RenderTexture
            loaderScreenshotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

            // Apply the changes to the Texture2D
            loaderScreenshotTexture.Apply();

            // Reset the camera's target texture and active RenderTexture to previous settings
            fromCamera.GetComponent<Camera>().targetTexture = null;
            // Restoring the target and active texture lets the camera render to screen again.
            RenderTexture.active = previousRenderTexture;
            customRenderTexture.Release();
            Destroy(customRenderTexture);

            // Use the screenshot as the background for the loader camera
            fadeOutCamera.backgroundTexture = loaderScreenshotTexture;
            // Depth-only clear keeps the screenshot background visible behind the loader camera.
            fadeOutCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
        }

        if (k.control) { k.control.SetFullScreen(true); }
        if (k.pageManager) { k.pageManager.HidePage(); }
        kCustomWindow[] hiddenWindows = new kCustomWindow[0];
        if (k.windowManager) { hiddenWindows = k.windowManager.GetActiveWindows(); }
        for (i = 0; i < hiddenWindows.Length; i++) {
            hiddenWindows[i].Hide();
        }
        if (k.watermark) { k.watermark.alpha = 0; }

        if (useScreenshotFade) {
            fromCamera.backgroundTexture = loaderScreenshotTexture;
            fromCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
            
            if (k.cameraManager) {
                k.cameraManager.Switch(toCamera.name, FadingMethod.CameraView);
            }
        } else {

            // Do the fading

            FadingStruct fadingStruct = null;
            FlyingStruct flyingStruct = null;

            // Orthographic cameras have no useful field of view for matching, so they get a plain
            // switch.
            if ((fromCamera.GetComponent<Camera>().orthographic) && (k.cameraManager)) {

                // If fromCamera is orthographic implement a simple camera cut

                fadingStruct = k.cameraManager.CreateFadingStruct(
                    fromCamera, toCamera, FadingMethod.CameraView, fromCamera.fadingSpeed, null
                );
                k.cameraManager.CreateTransitionStruct(
                    fromCamera, toCamera, TransitionType.Switch, fadingStruct, null, null, fadeSettings
                );

            } else {

                // Here we set up the field of view of the fading camera to span the distance from
                // the screen to the loader object

                // This is the distance from the camera to the object
                float dist = Vector3.Distance(fadeOutCamera.transform.position, this.loaderObject.objectReference.transform.position);

                // New field of view of the fading camera
                fadeOutCamera.GetComponent<Camera>().fieldOfView = fromCamera.GetComponent<Camera>().fieldOfView * this.fieldOfViewScale;

                // No target so we need one
                if (!fromCamera.target) {
                    // The match below needs a target point in front of the camera.
                    GameObject _newTargetObj = new GameObject("newTargetObj");
                    fromCamera.target = _newTargetObj.transform;

                    // Try to estimate a reasonable distance to use for the target by estimating how far
                    // the player usually moves
                    float dimanticEqualizer = 1.0f;

                    // We use the first person motor controller height as an indicator since it is
                    // tied to the world scale
                    kCameraFirstPerson firstPersonCameraControl = fromCamera.gameObject.GetComponent<kCameraFirstPerson>();
                    if (firstPersonCameraControl && firstPersonCameraControl.controller) {
                        dimanticEqualizer = firstPersonCameraControl.controller.height * 2f;

                        // Otherwise we average the distance to the target for all cameras
                    } else if (k.cameraManager) {

                        // The world scale is roughly the average distances between camera and target
                        float aggregatedDistance = 0;
                        int numCameras = 0;
                        for (i = 0; i < k.cameraManager.cameras.Length; i++) {
                            if (k.cameraManager.cameras[i].target) {
                                aggregatedDistance = aggregatedDistance
                                                   + Vector3.Distance(
                                                        k.cameraManager.cameras[i].target.position,
                                                        k.cameraManager.cameras[i].transform.position);
                                numCameras++;
                            }
                        }
                        if (numCameras > 0) {
                            // Example: two cameras 40 and 60 units from target give 50, times
                            // 0.001 gives 0.05.
                            dimanticEqualizer = aggregatedDistance / numCameras * 0.001f;
                        }
                    }

                    fromCamera.target.position = fromCamera.transform.position + fromCamera.transform.forward * dimanticEqualizer;
                }

                // This is the distance from the camera to its target where we estimate where the object would be
                dist = Vector3.Distance(fromCamera.transform.position, fromCamera.target.position);
                
                // This is the answer to the question how far the camera needs to be away from the object
                float slope = 2 * Mathf.Tan(fromCamera.GetComponent<Camera>().fieldOfView * 0.5f * 3.1415927f / 180f);
                // Distances scale with the ratio of view widths; at 60 degrees and scale 1.25 (75
                // degrees), a target 10 units away gives about 7.5, so the object fills the same
                // screen width.
                _dist = slope * dist / (2 * Mathf.Tan(fadeOutCamera.GetComponent<Camera>().fieldOfView * 0.5f * 3.1415927f / 180f));

                // Here we set the point of interest of the fading camera, so that it has the distance
                // which we just have calculated
                fadeOutCamera.transform.position = fromCamera.target.position - fromCamera.transform.forward * _dist;
                fadeOutCamera.transform.rotation = fromCamera.transform.rotation;

                // These calls are only needed to be able to fly back elsewise the camera will land
                // at the position where we placed it for the transition
                fadeOutCamera.UpdateCameraOriginals();

                if (k.cameraManager) {

                    // Fading
                    fadingStruct = k.cameraManager.CreateFadingStruct(
                        fromCamera, toCamera, FadingMethod.CameraView, fromCamera.fadingSpeed, null
                    );

                    // Flying
                    flyingStruct = k.cameraManager.CreateFlyingStruct(
                        fromCamera, toCamera, fromCamera.flyingSpeed, fromCamera.flyingInterpolation, fromCamera.flyingMethod, true
                    );
                    // Both speeds are set to transitionSpeed so fade and flight stay in step.
                    flyingStruct.speed = transitionSpeed;
                    fadingStruct.speed = transitionSpeed;

                    // Create the transition for the manager
                    k.cameraManager.CreateTransitionStruct(
                        fromCamera, toCamera, TransitionType.FadingMatch, fadingStruct,
                        flyingStruct, null, fadeSettings
                    );
                }
            }
        }

        // We prepare a dummy the next frame
        fadeOutDummySetCountdown = 3;

        // Attach the loading object (prefab) to the render player
        if (loaderObject) {
            loaderObject.transform.parent = RenderPlayer.renderPlayer.transform;
        }
    }

    public virtual void OnBeforeCameraChange(object[] _params) {
        // Cleared first so a change unrelated to the loader camera does not keep interpolating.
        this.masterVolumeInterpolation = false;

        if (k.audioListener) {
            // Parse arguments
            kCameraControl fromCamera = _params[0] as kCameraControl;
            kCameraControl toCamera = _params[1] as kCameraControl;
            CameraChangeMethod method = (CameraChangeMethod)_params[2];
            object cameraSettings = _params[3];
            object environmentSettings = _params[4];

            // Leaving the loader restores the volume saved when entering it.
            if (fromCamera.name == "Loader Camera") {
                // Store master volume value
                this.masterVolumeFrom = k.audioListener.GetMasterVolume();

                // Target volume for the default camera
                this.masterVolumeTo = this.masterVolume;

                // Enable transition
                this.masterVolumeInterpolation = true;

                // Hides the tool of the loader
                RenderPlayer.renderPlayer.SetDrawToolLoaderVisible(false);
            }

            if (toCamera.name == "Loader Camera") {
                // Store master volume value
                this.masterVolume = k.audioListener.GetMasterVolume();
                this.masterVolumeFrom = k.audioListener.GetMasterVolume();

                // Target volume for the loader camera
                this.masterVolumeTo = 0f;

                // Enable transition
                this.masterVolumeInterpolation = true;
            }
        } else {
            RenderSharp.Debug.Log("!k.audioListener");
        }
    }

    public virtual void OnCameraChanged(object[] _params) {
        if (k.audioListener) {
            // Parse arguments
            kCameraControl fromCamera = _params[0] as kCameraControl;
            kCameraControl toCamera = _params[1] as kCameraControl;
            CameraChangeMethod method = (CameraChangeMethod)_params[2];
            object cameraSettings = _params[3];
            object environmentSettings = _params[4];

            // If the transition was fading set the target value instantly
            // (transition may be skipped depending on circumstances)
            if (this.masterVolumeInterpolation) {
                k.audioListener.SetMasterVolume(this.masterVolumeTo);
                this.masterVolumeInterpolation = false;
            }
        }
    }

    public virtual void UpdateMasterVolume() {
        if (this.masterVolumeInterpolation && k.cameraManager) {
            TransitionStruct currentTransition = k.cameraManager.GetCurrentTransition();
            if (currentTransition != null) {

                // Volume follows the transition's smoothTime, from 0 at the start to 1 at the end.
                k.audioListener.SetMasterVolume(
                    Mathf.Lerp(
                        this.masterVolumeFrom,
                        this.masterVolumeTo,
                        currentTransition.smoothTime
                    )
                );
            }
        }
    }

    public virtual void UpdateFadeOutDummy() {
        if (this.fadeOutDummySetCountdown >= 0) {
            this.fadeOutDummySetCountdown--;

            // Keeps checking each frame at 0 until the flight to the loader camera is found, then
            // stops with -1.
            if (this.fadeOutDummySetCountdown <= 0) {
                // Detect when the transition has turn on
                if (k.cameraManager) {
                    TransitionStruct currentTransition = k.cameraManager.GetCurrentTransition();
                    if (currentTransition != null
                     && currentTransition.flyingStruct != null
                     && currentTransition.flyingStruct.interpolatedCamera == this.fadeOutCamera) {

                        // A disabled camera with an empty culling mask renders nothing and stands
                        // in as the flight and fade target.
                        GameObject dummyCameraObject = new GameObject("_dummy_camera");
                        dummyCameraObject.AddComponent<Camera>();
                        dummyCameraObject.GetComponent<Camera>().enabled = false;
                        dummyCameraObject.GetComponent<Camera>().cullingMask = 0;
                        dummyCameraObject.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
                        kCameraFixed dummyCamera = dummyCameraObject.AddComponent<kCameraFixed>();

                        // Replace the interpolated camera only for this transition with the new dummy camera binding
                        currentTransition.flyingStruct.interpolatedCamera = dummyCamera;
                        currentTransition.fader.targetCamera = dummyCamera;

                        // Normally the loading camera shoudln't be the fromCamera afterwards, so just for internal
                        // consistency set the default loading camera settings
                        // The loading camera is expected to fade away after receiving a new camera. Therefore
                        // instead of dynamically setting its initial values, just set them to its default values.
                        this.fadeOutCamera.GetComponent<Camera>().fieldOfView = 60;
                        this.fadeOutCamera.UpdateCameraOriginals();

                        if (fadeOutCamera.target) {
                            fadeOutCamera.UpdateTargetOriginals();
                        }

                        this.fadeOutDummySetCountdown = -1;
                    }
                }
            }
        }
    }

    public virtual void Create() {
        this.Create(this.mainCategoryId, this.subCategoryId, this.projectId);
    }

 public virtual void Create(bool useLogo) {
        this.Create(this.mainCategoryId, this.subCategoryId, this.projectId, useLogo);
    }

    public virtual void Create(string _mainCategoryId, string _subCategoryId, string _projectId) {
        this.Create(_mainCategoryId, _subCategoryId, _projectId, false);
    }

    public virtual void Create(
        string _mainCategoryId,
        string _subCategoryId,
        string _projectId,
        bool useLogo
    ) {
        this.mainCategoryId = _mainCategoryId;
        this.subCategoryId = _subCategoryId;
        this.projectId = _projectId;
        if (!this.loaderGameObject) {
            
            // With the logo, screen rotation stays allowed.
            if (!useLogo) {
                // Disallow screen rotation
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToLandscapeRight = false;
            }

            // The loader will also be available via resources if the loader is not part of the scene (which it should be)
            this.resourcePath = "RenderPlayerLoadingScene/Prefabs/RenderPlayerLoadingProgress" + this.type.ToString() + (useLogo ? "Logo" : "");
            this.loaderObj = Resources.Load(this.resourcePath, typeof(GameObject));
            // Fallback
            if (this.loaderObj == null) {
                // If the loader is not overridden the default loader would be fallback
                // this would cause problems if the scene contains a loader which shall be respected
                this.resourcePath = "Prefabs/Loader/Loader";
                this.loaderObj = Resources.Load(this.resourcePath, typeof(GameObject));
            }

            if (this.loaderObj != null) {
                // Always clone the loader object
                this.loaderGameObject = GameObject.Instantiate(this.loaderObj as GameObject);
                // Depth 90 draws the loader camera above cameras with lower depth.
                this.loaderGameObject.GetComponentInChildren<Camera>().depth = 90;
                this.loaderGameObject.name = "Loader";

                // Replace or add LoaderObject component to the prefab
                this.loaderObject = this.loaderGameObject.GetComponent<LoaderObject>();
                if (this.loaderObject == null) {
                    this.loaderObject = this.loaderGameObject.AddComponent<LoaderObject>();
                }

                // Fields that were set at design time are overridden by the loaded prefab, so we
                // need to restore
                if (this.loaderObject != null && this.loaderGameObject != null) {
                    // Only empty references are filled in, so values set in the prefab are kept.
                    if (this.loaderObject.objectReference == null && this.loaderGameObject.transform.Find("Object") != null) {
                        this.loaderObject.objectReference = this.loaderGameObject.transform.Find("Object").gameObject;
                    }
                    if (this.loaderObject.cameraControl == null) {
                        this.loaderObject.cameraControl = this.loaderGameObject.transform.GetComponentInChildren<kCameraControl>();
                    }
                }
            }
        }

        // Update the logo
        // When the loader updates from Flat to Default loader, the Default loader does not contain a Logo script
        this.loaderGameObject.SendMessage("SetupLogo", new string[] { _mainCategoryId, _subCategoryId, _projectId, null }, SendMessageOptions.DontRequireReceiver);
    }

    public virtual kCameraControl GetLoaderCamera() {
        kCameraControl loaderCamera = null;
        if (this.loaderObject) {
            loaderCamera = this.loaderObject.cameraControl;
        }
        return loaderCamera;
    }
}
