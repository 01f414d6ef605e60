/*
 * Clones the distortPlane template for every camera from k.cameraManager whose culling mask
 * includes the template's layer. Each clone is parented to its camera just past the near clip
 * plane and scaled to cover the view. Four arrays share one index: distortedCameras,
 * distortedCamerasAnimated, distortedCameraCullingMasks (the baseline masks) and distortPlanes.
 * When a camera change begins, OnBeforeCameraChange restores the baselines, hides transitionLayer
 * from the outgoing camera and puts the incoming camera's clone on that layer, which that camera
 * is made to see. OnCameraChanged then restores the masks and resets the clones; Start builds the
 * arrays, cameras before planes.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class DistortPlaneManager : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties = "";
    
    int[] distortedCameraCullingMasks = new int[0];
    kCameraControl[] distortedCameras = new kCameraControl[0];
    kCameraAnimated[] distortedCamerasAnimated = new kCameraAnimated[0];

    /// <summary>
    /// A layer index, not a mask: 3 stands for bit 1 &lt;&lt; 3 = 8.
    /// </summary>
    public int transitionLayer = 3;
    public GameObject distortPlane;
    GameObject[] distortPlanes = new GameObject[0];

    float screenWidth = -1;
    float screenHeight = -1;
    float fov = -1;
    float nearClipPlane = -1;
    Vector3[] nearClippingPlane = new Vector3[4];
    int lastCullingMask = -1;

    kCameraControl cameraFlyingFrom = null;
    kCameraControl cameraFlyingTo = null;

    public virtual void OnBeforeCameraChange(System.Object[] _params)
    {
        // _params[0] is the outgoing camera and _params[1] the incoming one; anything that is not
        // a kCameraControl becomes null.
        cameraFlyingFrom = _params[0] as kCameraControl;
        cameraFlyingTo = _params[1] as kCameraControl;

        RestoreCullingMasks();
        
        int fromIndex = GetCameraControlIndex(cameraFlyingFrom, distortedCameras);
        int toIndex = GetCameraControlIndex(cameraFlyingTo, distortedCameras);

        if(fromIndex > -1)
        {
            // Built from the stored baseline, not the live mask, so repeated calls never stack
            // bits: with transitionLayer 3 and a baseline of 17, the outgoing camera gets 17 & ~8
            // = 17 and the incoming one gets 17 | 8 = 25.
            cameraFlyingFrom.GetComponent<Camera>().cullingMask = distortedCameraCullingMasks[fromIndex] & ~(1 << transitionLayer);
            distortPlanes[fromIndex].layer = distortPlane.layer;
        }

        if (toIndex > -1)
        {
            cameraFlyingTo.GetComponent<Camera>().cullingMask= distortedCameraCullingMasks[toIndex] | (1 << transitionLayer);
            distortPlanes[toIndex].layer = transitionLayer;
            distortPlanes[toIndex].SetActive(true);
        }
    }

    public virtual void OnCameraChanged(System.Object[] _params)
    {
        cameraFlyingFrom = null;
        cameraFlyingTo = null;

        lastCullingMask = -1;

        RestoreCullingMasks();
        // Puts every clone back on the template's layer and matches its active state to its
        // camera's enabled flag, which undoes the transition layer.
        SetupDistortPlanes();
    }

    public virtual int GetCameraControlIndex(kCameraControl cameraControl, kCameraControl[] array)
    {
        int i = 0;
        
        for(i = 0; i < array.Length; i++)
        {
            if (cameraControl == array[i])
            {
                return i;
            }
        }

        // -1 means the camera has no clone, and both change handlers skip it.
        return -1;
    }

    public virtual void RestoreCullingMasks()
    {
        int i ;
        for(i = 0; i < distortedCameras.Length; i++)
        {
            distortedCameras[i].GetComponent<Camera>().cullingMask = distortedCameraCullingMasks[i];
        }
    }

    public virtual void InitializeDistortPlanes()
    {
        GetDistortedCameras();
        GetDistortedPlanes();
    }

    public virtual void Start()
    {
        if (distortPlane)
        {
            InitializeDistortPlanes();

            if (distortPlane.transform.parent && distortPlane.transform.parent.gameObject.GetComponent<Camera>())
            {
                MeshFilter meshFilter = distortPlane.GetComponent<MeshFilter>();

                if (meshFilter && meshFilter.mesh.name.IndexOf("Plane") > -1)
                {
                    // A mesh whose name contains "Plane" is taken to lie flat with a +Y normal;
                    // -90 degrees about X turns that normal to local -Z, back toward the parent
                    // camera. The clones already exist at this point and take this rotation the
                    // next time UpdateDistortPlane runs.
                    distortPlane.transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
                    tempVec3 = distortPlane.transform.localScale;
                    tempVec3.y = 1;
                    distortPlane.transform.localScale = tempVec3;
                }
                else if(meshFilter && meshFilter.mesh)
                {
                    print(meshFilter.mesh.name);
                }
            }
        }
    }

    public virtual void GetDistortedCameras()
    {
        int i = 0;
        
        distortedCameras = new kCameraControl[0];
        distortedCamerasAnimated = new kCameraAnimated[0];
        distortedCameraCullingMasks = new int[0];

        // Every array is rebuilt from empty, so a repeat call does not duplicate entries.
        if (k.cameraManager && distortPlane)
        {   
            for(i = 0; i < k.cameraManager.cameras.Length; i++)
            {
                if(IsLayerSeenByCamera(distortPlane.layer, k.cameraManager.cameras[i].GetComponent<Camera>()))
                {
                    distortedCameras = distortedCameras.Concat(new kCameraControl[]{k.cameraManager.cameras[i]}).ToArray();
                    // GetComponent yields null for cameras without kCameraAnimated, and that null
                    // is kept so the indices stay aligned.
                    distortedCamerasAnimated = distortedCamerasAnimated.Concat(new kCameraAnimated[]{k.cameraManager.cameras[i].GetComponent<kCameraAnimated>()}).ToArray();
                    
                    // The mask at collection time becomes the baseline that RestoreCullingMasks
                    // writes back.
                    distortedCameraCullingMasks = distortedCameraCullingMasks.Concat(new int[]{k.cameraManager.cameras[i].GetComponent<Camera>().cullingMask}).ToArray();
                }
            }
        }
    }

    public virtual void GetDistortedPlanes()
    {
        int i = 0;

        distortPlanes = new GameObject[0];
        if (distortPlane)
        {
            for(i = 0; i < distortedCameras.Length; i++)
            {
                // One clone per distorted camera, appended in the same order, so distortPlanes[i]
                // belongs to distortedCameras[i].
                GameObject tmpDistortPlane = Object.Instantiate(distortPlane);

                SetupDistortPlane(distortedCameras[i].GetComponent<Camera>(), tmpDistortPlane);
                if (distortedCameras[i].GetComponent<Camera>().enabled == false)
                    tmpDistortPlane.SetActive(false);
                
                distortPlanes = distortPlanes.Concat(new GameObject[]{tmpDistortPlane}).ToArray();
            }
        }

        // The template itself is deactivated so only the per-camera clones show.
        distortPlane.SetActive(false);
    }

    public virtual void UpdateDistortPlane(Camera cam, GameObject plane)
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        Quaternion orgCamRot = cam.transform.rotation;
        float clipDistance = cam.nearClipPlane * 1.1f;

        Vector3 a = cam.transform.position + (orgCamRot * Vector3.forward * clipDistance);

        // This is the view height at clipDistance: a near plane of 0.3 gives a distance of 0.33,
        // and with a 60 degree field of view the height is 2 * tan(30°) * 0.33 ≈ 0.381; at
        // 1920x1080 the width is 0.381 * 1920 / 1080 ≈ 0.677.
        nearClippingPlaneHeight = 2.0f * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.PI / 180.0f) * clipDistance;
        nearClippingPlaneWidth = nearClippingPlaneHeight * screenWidth / screenHeight;

        Quaternion planeRot = distortPlane.transform.localRotation;

        plane.transform.parent = cam.transform;
        plane.transform.localRotation = planeRot;
        plane.transform.localPosition = new Vector3(0, 0, clipDistance);
        // Width and height go to local x and z to match the rotated flat mesh, and y is kept; with
        // the numbers above the scale is about (0.0745, y, 0.0419).
        plane.transform.localScale = new Vector3(nearClippingPlaneWidth * 0.11f, plane.transform.localScale.y, nearClippingPlaneHeight * 0.11f);
    }
    float nearClippingPlaneHeight = 0;
    float nearClippingPlaneWidth = 0;
    Vector3 tempVec3;

    public virtual void SetupDistortPlane(Camera cam, GameObject plane)
    {
        UpdateDistortPlane(cam, plane);

        plane.layer = distortPlane.layer;
        plane.SetActive(cam.enabled);
    }

    public virtual void UpdateDistortPlanes()
    {
        int i = 0;

        for(i = 0; i < distortedCameras.Length; i++)
        {
            UpdateDistortPlane(distortedCameras[i].GetComponent<Camera>(), distortPlanes[i]);
        }
    }

    public virtual void SetupDistortPlanes()
    {
        int i = 0;

        for(i = 0; i < distortedCameras.Length; i++)
        {
            SetupDistortPlane(distortedCameras[i].GetComponent<Camera>(), distortPlanes[i]);
        }
    }

    Camera currentCamera;
    public virtual void Update()
    {
        int i = 0;
        
        currentCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

        if (Screen.width !=  screenWidth || Screen.height != screenHeight || 
            currentCamera.cullingMask != lastCullingMask ||
            fov != currentCamera.fieldOfView ||
            nearClipPlane != currentCamera.nearClipPlane)
        {
            UpdateDistortPlanes();
        }

        // Cameras with a kCameraAnimated get their baseline refreshed from the live mask every
        // frame, so later restores use that value.
        for(i = 0; i < distortedCamerasAnimated.Length; i++)
        {
            if (distortedCamerasAnimated[i])
            {
                distortedCameraCullingMasks[i] = distortedCamerasAnimated[i].GetComponent<Camera>().cullingMask;
            }
        }
    }

    public virtual bool IsLayerSeenByCamera(int layer, Camera camera)
    {

        // A bit test: for layer 8 it checks bit 1 << 8 = 256 in the mask.
        if ((camera.cullingMask & (1 << layer)) != 0)
        {
            return true;
        }

        return false;
    }
}
