/*
 * Shows a distortion plane in front of a dedicated distortion camera and switches that camera on
 * while the active camera is below a water surface. Awake reads the plane material's starting
 * distortion float and color, and, with overrideGUILayer set, collects the GUILayers of the
 * configured cameras. Each Update first re-parents and sizes the plane to the camera's near clip.
 * UpdateTransition then fades distortion during k.cameraManager transitions, and UpdateCameraData
 * decides above or below from an extrapolated camera position and picks fog. Last,
 * UpdateDistortPlane enables the camera and GUILayers from those results. cameraInTransition is
 * cleared before UpdateTransition runs, so it only reflects the current frame.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class WaterDistortionCameraManager : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    public Camera distortionCamera;
    public string distortionFloatName = "_Distortion";
    public string distortionColorName = "_Color";
    public WaterDistortionCameraData[] cameraData = new WaterDistortionCameraData[0];
    public bool overrideGUILayer;
    public GameObject distortionPlane;
    public GameObject surfacePlane;
    public Renderer aboveSurfaceTrigger;
    public Renderer belowSurfaceTrigger;
    /// <summary>
    /// Stays -1 when the plane has no renderer or material in Awake, and UpdateTransition only
    /// writes the plane material when this is above -1.
    /// </summary>
    float planeDistortion = -1;
    Color distortionColor = Color.clear;
    kCameraControl renderingCamera;
    float nearClippingPlaneHeight = 0;
    float nearClippingPlaneWidth = 0;
    float screenWidth = -1;
    float screenHeight = -1;
    /// <summary>
    /// Cleared at the start of each Update and set by UpdateTransition, so the parameterless
    /// UpdateDistortPlane sees this frame's transition state.
    /// </summary>
    bool cameraInTransition = false;
    /// <summary>
    /// Written by UpdateCameraData and forced true when no surfacePlane is assigned.
    /// </summary>
    bool activeCameraIsBelow = false;
    TransitionStruct currentTransition;
    /// <summary>
    /// Kept between frames, so a camera with no matching cameraData entry keeps the fog chosen
    /// earlier.
    /// </summary>
    FogStruct currentFog;
    kCameraControl currentCamera;
    GUILayer guiLayer;
    GUILayer[] cameraGUILayers = new GUILayer[0];
    /// <summary>
    /// Vector3.zero is treated as "no previous position yet", which disables extrapolation for that
    /// frame.
    /// </summary>
    Vector3 previousCameraPosition;
    Vector3 extrapolatedCameraPosition;
    Vector3 tempVec3;
    // Use this for initialization
    public virtual void Awake()
    {
        int i, j;
        if (distortionCamera && distortionPlane)
        {
            // Get default params from distortion plane.
            if (distortionPlane.GetComponent<Renderer>() && distortionPlane.GetComponent<Renderer>().material)
            {
                // Read once here; UpdateDistortPlane writes these back outside transitions, so
                // fades never permanently change the material.
                planeDistortion = distortionPlane.GetComponent<Renderer>().material.GetFloat(distortionFloatName);
                distortionColor = distortionPlane.GetComponent<Renderer>().material.GetColor(distortionColorName);
            }
            if (overrideGUILayer)
            {
                // Set distortion guilayer.
                guiLayer = distortionCamera.gameObject.GetComponent<GUILayer>();
                if (!guiLayer)
                {
                    guiLayer = distortionCamera.gameObject.AddComponent<GUILayer>();
                }
                // Gather camera guilayers.
                GUILayer cameraGUILayer = null;
                cameraGUILayers = new GUILayer[0];
                for (i = 0; i < cameraData.Length; i++)
                {
                    for (j = 0; j < cameraData[i].cameras.Length; j++)
                    {
                        if (cameraData[i].cameras[j])
                        {
                            cameraGUILayer = cameraData[i].cameras[j].gameObject.GetComponent<GUILayer>();
                            if (cameraGUILayer)
                            {
                                // Concat allocates a new array per found layer; a camera listed in
                                // several cameraData entries contributes its GUILayer more than
                                // once.
                                cameraGUILayers = cameraGUILayers.Concat(new GUILayer[] { cameraGUILayer }).ToArray();
                            }
                        }
                    }
                }
            }
        }
    }
    public virtual void Start()
    {
        // Only runs when the plane is already a child of a camera at Start; later Updates
        // re-parent it regardless.
        if (distortionPlane && distortionPlane.transform.parent && distortionPlane.transform.parent.gameObject.GetComponent<Camera>())
        {
            // Align plane mesh to camera.
            MeshFilter meshFilter = distortionPlane.GetComponent<MeshFilter>();
            // A mesh whose name contains "Plane" is turned -90 degrees about X to face the camera,
            // and y scale is pinned to 1 because UpdateDistortPlane only sets x and z scale.
            if (meshFilter && meshFilter.mesh.name.IndexOf("Plane") > -1)
            {
                distortionPlane.transform.localRotation = Quaternion.Euler(-90, 0, 0);
                // So that we don't have to depend on z for screen resizing.
                tempVec3 = distortionPlane.transform.localScale;
                tempVec3.y = 1;
                distortionPlane.transform.localScale = tempVec3;
            }
            else if (meshFilter.mesh)
            {
                // Other meshes keep their orientation; only their name is printed.
                print(meshFilter.mesh.name);
            }
        }
    }
    // Update is called once per frame
    public virtual void Update()
    {
        // Passes the serialized camera and plane into the overload, so both must be assigned for
        // Update to work.
        UpdateDistortPlane(distortionCamera, distortionPlane);
        cameraInTransition = false;
        currentTransition = k.cameraManager.GetCurrentTransition();
        UpdateTransition();
        // Get surface position for camera below/above surface check.
        UpdateCameraData();
        // Must follow UpdateCameraData and UpdateTransition, since it reads activeCameraIsBelow
        // and cameraInTransition set by them.
        UpdateDistortPlane();
        // Toggle surface pane mouse trigger based on below/above surface check.
        if (surfacePlane)
        {
            if (aboveSurfaceTrigger)
            {
                // The two triggers are set opposite, so only one of them is enabled at a time.
                aboveSurfaceTrigger.enabled = !activeCameraIsBelow;
            }
            if (belowSurfaceTrigger)
            {
                belowSurfaceTrigger.enabled = activeCameraIsBelow;
            }
        }
    }
    public virtual void UpdateDistortPlane()
    {
        renderingCamera = k.cameraManager.GetRenderingCamera();
        if (renderingCamera)
        {
            // Toggle distort camera.
            if (cameraInTransition)
            {
                if (activeCameraIsBelow)
                {
                    // Depth is raised before enabling so the distortion camera draws after every
                    // other camera this frame.
                    UpdateDistortionCameraDepth();
                    distortionCamera.enabled = true;
                }
                else
                {
                    distortionCamera.enabled = false;
                }
            }
            else
            {
                // Apply distortion setting(s) to distortion plane.
                distortionPlane.GetComponent<Renderer>().material.SetFloat(distortionFloatName, planeDistortion);
                distortionPlane.GetComponent<Renderer>().material.SetColor(distortionColorName, distortionColor);
                // Requires the rendering camera to be listed in cameraData and to render the
                // surface or plane layer, as well as being below the surface.
                if (IsDistortedCamera(renderingCamera) && activeCameraIsBelow)
                {
                    UpdateDistortionCameraDepth();
                    distortionCamera.enabled = true;
                }
                else
                {
                    distortionCamera.enabled = false;
                }
            }
            if (overrideGUILayer)
            {
                if (distortionCamera.enabled)
                {
                    SetGUILayerEnabled(true);
                }
                else
                {
                    SetGUILayerEnabled(false);
                }
            }
        }
    }
    /// <summary>
    /// The distortion GUILayer and the camera GUILayers are always set to opposite states, so GUI
    /// draws from one side only.
    /// </summary>
    public virtual void SetGUILayerEnabled(bool _enabled)
    {
        int i = 0;
        // Toggle guilayers.
        if (guiLayer)
        {
            guiLayer.enabled = _enabled;
        }
        for (i = 0; i < cameraGUILayers.Length; i++)
        {
            cameraGUILayers[i].enabled = !_enabled;
        }
    }
    public virtual void UpdateTransition()
    {
        float smoothTime = 0;
        if (currentTransition != null)
        {
            // Only apply to distorted camera transition.
            bool fromDistorted = IsDistortedCamera(currentTransition.fromCamera);
            bool toDistorted = IsDistortedCamera(currentTransition.toCamera);
            if (fromDistorted || toDistorted)
            {
                // Only distort planes display distortion.
                if (planeDistortion > -1)
                {
                    Color distortion = distortionColor;
                    // Defaults to the transition's own smoothTime unless a fader supplies a value.
                    float fadeTime = currentTransition.smoothTime;
                    // Get fade time equal to transition time if applicable.
                    if (currentTransition.fader)
                    {
                        // A CameraView fader supplies its own smoothTime, while other fading
                        // methods snap to 1 when fading in or 0 when fading out.
                        if (currentTransition.fader.method == FadingMethod.CameraView)
                        {
                            fadeTime = currentTransition.fader.smoothTime;
                        }
                        else if (currentTransition.fader.state == FadingState.FadingIn)
                        {
                            fadeTime = 1;
                        }
                        else if (currentTransition.fader.state == FadingState.FadingOut)
                        {
                            fadeTime = 0;
                        }
                    }
                    if (fromDistorted && !toDistorted)
                    {
                        // Fade out distortion until gone and set flat color.
                        smoothTime = planeDistortion * (1 - fadeTime);
                        distortion = Color.Lerp(distortionColor, Color.gray, fadeTime);
                    }
                    else if (!fromDistorted && toDistorted)
                    {
                        // Fade in from flat color.
                        smoothTime = planeDistortion * fadeTime;
                        distortion = Color.Lerp(Color.gray, distortionColor, fadeTime);
                    }
                    else
                    {
                        // Both ends distorted: full distortion and color, no fade.
                        smoothTime = planeDistortion;
                        distortion = distortionColor;
                    }
                    // Update distortion plane.
                    distortionPlane.GetComponent<Renderer>().material.SetFloat(distortionFloatName, smoothTime);
                    distortionPlane.GetComponent<Renderer>().material.SetColor(distortionColorName, distortion);
                }
                // Set even when planeDistortion is -1, so the distortion camera still follows the
                // transition rule in UpdateDistortPlane.
                cameraInTransition = true;
                // Lerp splash plane planer clipping between camera transition clipping.
                if (surfacePlane && currentTransition.flyingStruct != null)
                {
                    // Collapsing each from/to pair keeps clip planes at the destination values and
                    // fog at the source values for the whole transition.
                    currentTransition.flyingStruct.fromNearClipPlane = currentTransition.flyingStruct.toNearClipPlane;
                    currentTransition.flyingStruct.fromFarClipPlane = currentTransition.flyingStruct.toFarClipPlane;
                    currentTransition.flyingStruct.toFog = currentTransition.flyingStruct.fromFog;
                    currentTransition.flyingStruct.toFogDensity = currentTransition.flyingStruct.fromFogDensity;
                    currentTransition.flyingStruct.toFogColor = currentTransition.flyingStruct.fromFogColor;
                    currentTransition.flyingStruct.toLinearFogStart = currentTransition.flyingStruct.fromLinearFogStart;
                    currentTransition.flyingStruct.toLinearFogEnd = currentTransition.flyingStruct.fromLinearFogEnd;
                    // Animate distortion cameras fog during transition.
                    if (currentTransition.flyingStruct.interpolatedCamera)
                    {
                        // The interpolated camera instead takes the fog last chosen by
                        // UpdateCameraData, applied via UseFogSettings.
                        currentTransition.flyingStruct.interpolatedCamera.fogSettings.fogDensity = currentFog.fogDensity;
                        currentTransition.flyingStruct.interpolatedCamera.fogSettings.fogColor = currentFog.fogColor;
                        currentTransition.flyingStruct.interpolatedCamera.fogSettings.linearFogStart = currentFog.linearFogStart;
                        currentTransition.flyingStruct.interpolatedCamera.fogSettings.linearFogEnd = currentFog.linearFogEnd;
                        currentTransition.flyingStruct.interpolatedCamera.UseFogSettings();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Scans every camera each call; for example depths -1, 0 and 2 give 3, and if all depths are
    /// negative maxDepth stays 0 so the result is 1.
    /// </summary>
    public virtual void UpdateDistortionCameraDepth()
    {
        int i = 0;
        if (distortionCamera)
        {
            Camera[] allCameras = FindObjectsOfType<Camera>();
            float maxDepth = 0;
            for (i = 0; i < allCameras.Length; i++)
            {
                if (allCameras[i] != distortionCamera)
                {
                    maxDepth = Mathf.Max(maxDepth, allCameras[i].depth);
                }
            }
            // One above the largest depth so the distortion camera draws after the others.
            distortionCamera.depth = maxDepth + 1;
        }
    }
    /// <summary>
    /// The parameters shadow the fields of the same name. Example: near 0.3 gives a plane distance
    /// of 0.33, and at 60 degrees FOV the height is 2·tan(30°)·0.33 ≈ 0.381. At 16:9 the width is ≈
    /// 0.677, so the scale x becomes ≈ 0.0745.
    /// </summary>
    public virtual void UpdateDistortPlane(Camera distortionCamera, GameObject distortionPlane)
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        Quaternion cameraRot = distortionCamera.transform.rotation;
        float slightNearClipPlaneDist = distortionCamera.nearClipPlane * 1.1f;
        Vector3 nearClippingPlanePos = distortionCamera.transform.position + cameraRot * Vector3.forward * slightNearClipPlaneDist;
        nearClippingPlaneHeight = 2 * Mathf.Tan(distortionCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * slightNearClipPlaneDist;
        nearClippingPlaneWidth = nearClippingPlaneHeight * screenWidth / screenHeight;
        // Assigning parent keeps the world rotation, so the local rotation is saved and restored
        // to keep the orientation set in Start.
        Quaternion tempVal = distortionPlane.transform.localRotation;
        distortionPlane.transform.parent = distortionCamera.transform;
        distortionPlane.transform.localRotation = tempVal;
        tempVec3 = distortionPlane.transform.localPosition;
        tempVec3.x = 0;
        tempVec3.y = 0;
        tempVec3.z = slightNearClipPlaneDist;
        distortionPlane.transform.localPosition = tempVec3;
        tempVec3 = distortionPlane.transform.localScale;
        tempVec3.x = nearClippingPlaneWidth * 0.11f;
        tempVec3.z = nearClippingPlaneHeight * 0.11f;
        distortionPlane.transform.localScale = tempVec3;
        // Get clear background depth for reflective planes.
        distortionCamera.farClipPlane = (distortionCamera.nearClipPlane + (slightNearClipPlaneDist - distortionCamera.nearClipPlane) * 2);
    }
    private void UpdateCameraData()
    {
        currentCamera = k.cameraManager.GetCurrentCamera();
        if (previousCameraPosition != Vector3.zero)
        {
            // Current position plus twice this frame's movement: previous y 1 and current y 2 give
            // y 4, so the above/below switch happens ahead of the camera.
            extrapolatedCameraPosition = (currentCamera.transform.position - previousCameraPosition) * 2 + currentCamera.transform.position;
        }
        else
        {
            extrapolatedCameraPosition = currentCamera.transform.position;
        }
        Debug.DrawLine(extrapolatedCameraPosition, currentCamera.transform.position, Color.red);
        Debug.DrawLine(previousCameraPosition, currentCamera.transform.position, Color.yellow);
        if (surfacePlane)
        {
            // Simple detect if camera is below surface, basing detection on camera movement is fine detection in this case, 
            // because we are checking if current surfacePlane is in camera frustrum.
            if (extrapolatedCameraPosition.y > surfacePlane.transform.position.y)
            {
                activeCameraIsBelow = false;
            }
            else
            {
                activeCameraIsBelow = true;
            }
            if (currentCamera && IsDistortedCamera(currentCamera))
            {
                // The near clip shrinks to the distance from the surface so the surface stays
                // visible, with a floor of 0.01. Example: original 0.3 with distance 0.1 gives
                // 0.1, and distance 0.005 gives 0.01.
                float nearClipPlane = Mathf.Abs(extrapolatedCameraPosition.y - surfacePlane.transform.position.y);
                if (nearClipPlane < currentCamera.GetOriginals().nearClipPlane)
                {
                    currentCamera.GetComponent<Camera>().nearClipPlane = Mathf.Max(nearClipPlane, 0.01f);
                }
                else
                {
                    currentCamera.GetComponent<Camera>().nearClipPlane = Mathf.Max(currentCamera.GetOriginals().nearClipPlane, 0.01f);
                }
                // Control camera fog, apply a tinted fog gradient that reflects above and below camera to create a convincing below/above splash illusion.
                WaterDistortionCameraData data = GetCameraData(currentCamera);
                if (data != null)
                {
                    if (activeCameraIsBelow)
                    {
                        currentFog = data.fogBelow;
                    }
                    else
                    {
                        currentFog = data.fogAbove;
                    }
                }
                // Stop fog animation while transition fog animation is controlling fog.
                if (currentTransition == null && currentCamera && currentFog != null)
                {
                    currentCamera.fogSettings.overrideRenderSettings = true;
                    currentCamera.fogSettings.fog = true;
                    currentCamera.fogSettings.fogDensity = currentFog.fogDensity;
                    currentCamera.fogSettings.fogColor = currentFog.fogColor;
                    currentCamera.fogSettings.linearFogStart = currentFog.linearFogStart;
                    currentCamera.fogSettings.linearFogEnd = currentFog.linearFogEnd;
                }
            }
        }
        // always below water if no waterplane is set;
        else
        {
            activeCameraIsBelow = true;
        }
        // Stored after the decision so the next frame's extrapolation uses this frame's position.
        previousCameraPosition = currentCamera.transform.position;
    }
    /// <summary>
    /// Returns the first entry that lists the camera or has an empty camera list, so entry order
    /// decides which one wins. Returns null when none match.
    /// </summary>
    WaterDistortionCameraData GetCameraData(kCameraControl camera)
    {
        foreach (WaterDistortionCameraData data in cameraData)
        {
            if (IsCameraInArray(camera, data.cameras) || data.cameras.Length == 0)
            {
                return data;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns false for an empty cameraData, and, unlike GetCameraData, an entry with an empty
    /// camera list never matches. The layer test uses surfacePlane's layer first, then
    /// distortionPlane's layer.
    /// </summary>
    public virtual bool IsDistortedCamera(kCameraControl currentCamera)
    {
        int i = 0;
        bool renderingLayer = false;
        for (i = 0; i < cameraData.Length; i++)
        {
            // Check if we should stop controlling background only if surface is behind camera.
            if (surfacePlane)
            {
                renderingLayer = k.cameraManager.IsLayerOnLayerMask(surfacePlane.layer, currentCamera.GetComponent<Camera>().cullingMask);
            }
            else if (distortionPlane)
            {
                renderingLayer = k.cameraManager.IsLayerOnLayerMask(distortionPlane.layer, currentCamera.GetComponent<Camera>().cullingMask);
            }
            else
            {
                renderingLayer = true;
            }
            if (IsCameraInArray(currentCamera, cameraData[i].cameras) && renderingLayer)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Compares with ==, so the match is by object identity through Unity's equality.
    /// </summary>
    public virtual bool IsCameraInArray(kCameraControl camera, kCameraControl[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (camera == array[i])
            {
                return true;
            }
        }
        return false;
    }
}
