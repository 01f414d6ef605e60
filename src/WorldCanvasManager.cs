/*
 * Moves GUI canvases into world space under canvasParent and keeps a player rig matched to
 * whichever camera the camera manager reports. OnReady runs AssignCanvases and then sets ready.
 * After that, Update reruns AssignCanvases whenever GUIHierarchyManager lists more canvases than
 * allCanvas holds. When the current camera changes, Update sends it scaling and scene messages,
 * moves the rig to its position and yaw, and copies its culling mask. playerCameras needs at least
 * three entries; index 1 is the world camera for every canvas.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class WorldCanvasManager : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public Transform canvasParent;
    public GUIHierarchyManager guiHierarchyManager;

    public Canvas[] allCanvas = new Canvas[] { };

    public kCameraControl activeCamera;
    public Transform vrPanel;
    public bool ready = false;
    public Transform playerTransform;
    public Camera[] playerCameras;
    public RenderTexture renderTexture;
    RectTransform _canvasRectTransform;
    private float requiredSize;
    private float vrPanelDistance;
    private Transform activeCameraTransform;
    private Vector3 tempVector;
    GUIHierarchyWorldSpaceCanvasHandler guiHierarchyWorldSpaceCanvasHandler;

    public Vector2 size;
    // Use this for initialization
    public virtual void Start()
    {
        guiHierarchyWorldSpaceCanvasHandler = FindObjectOfType<GUIHierarchyWorldSpaceCanvasHandler>();
        if (guiHierarchyWorldSpaceCanvasHandler != null)
        {
            // Lets the world-space canvas handler render with the same camera as the canvases.
            guiHierarchyWorldSpaceCanvasHandler.renderCamera = playerCameras[1];
        }
    }

    // Update is called once per frame
    public virtual void Update()
    {
        int i;
        if (ready)
        {
            if (guiHierarchyManager != null)
            {
                // Growth alone triggers reassignment; canvases are matched to allCanvas by index,
                // so canvasData entries must keep their order.
                if (guiHierarchyManager.canvasData.Length > allCanvas.Length)
                {
                    AssignCanvases();
                }
            }

            if (activeCamera != k.cameraManager.GetCurrentCamera())
            {
                activeCamera = k.cameraManager.GetCurrentCamera();
                // These SendMessage calls use the default option, so a camera without a matching
                // method logs an error.
                activeCamera.SendMessage("ScalePlayer");
                activeCamera.SendMessage("ScalePlayerParent");
                activeCamera.SendMessage("SwitchScenes");
                activeCameraTransform = activeCamera.GetComponent<Transform>();
                playerTransform.position = activeCameraTransform.position;
                tempVector = activeCameraTransform.eulerAngles;
                // Only the camera's yaw is copied, keeping the rig's own pitch and roll.
                playerTransform.eulerAngles = new Vector3(playerTransform.eulerAngles.x, tempVector.y, playerTransform.eulerAngles.z);
                for (i = 0; i < allCanvas.Length; i++) { allCanvas[i].worldCamera = playerCameras[1]; }
                // All three player cameras then render the same layers as the active camera.
                playerCameras[0].cullingMask = activeCamera.GetComponent<Camera>().cullingMask;
                playerCameras[1].cullingMask = activeCamera.GetComponent<Camera>().cullingMask;
                playerCameras[2].cullingMask = activeCamera.GetComponent<Camera>().cullingMask;
            }
        }
    }

    public virtual void OnReady()
    {
        AssignCanvases();

        // Set after assignment so Update does nothing before the first canvases are placed.
        ready = true;
    }

    public virtual void AssignCanvases()
    {
        int i = 0;
        // Each call reparents this object to vrPanel and zeroes its local pose.
        transform.SetParent(vrPanel);
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;

        guiHierarchyManager = FindObjectOfType<GUIHierarchyManager>();
        if (guiHierarchyManager != null)
        {
            for (i = 0; i < guiHierarchyManager.canvasData.Length; i++)
            {
                // Indices already in allCanvas are skipped, so only new canvases are converted.
                if (i >= allCanvas.Length)
                {
                    guiHierarchyManager.canvasData[i].canvas.renderMode = RenderMode.WorldSpace;
                    guiHierarchyManager.canvasData[i].canvas.worldCamera = playerCameras[1];
                    guiHierarchyManager.canvasData[i].canvas.transform.SetParent(canvasParent);
                    guiHierarchyManager.canvasData[i].canvas.transform.localPosition = Vector3.zero;
                    guiHierarchyManager.canvasData[i].canvas.transform.localEulerAngles = Vector3.zero;
                    guiHierarchyManager.canvasData[i].canvas.transform.localScale = Vector3.one;
                    // Every canvas except the one named canvas_default gets an AttachRaycast
                    // message on this GameObject.
                    if (!guiHierarchyManager.canvasData[i].canvas.gameObject.name.Equals("canvas_default")) { SendMessage("AttachRaycast", guiHierarchyManager.canvasData[i].canvas); }
                    allCanvas = allCanvas.Concat(new Canvas[] { guiHierarchyManager.canvasData[i].canvas }).ToArray();
                    _canvasRectTransform = guiHierarchyManager.canvasData[i].canvas.gameObject.GetComponent<RectTransform>();
                    Vector2 sizeDelta = _canvasRectTransform.sizeDelta;
                    sizeDelta.x = size.x;
                    sizeDelta.y = size.y;
                    _canvasRectTransform.sizeDelta = sizeDelta;
                    // Scales so a canvas of height size.y spans one world unit. For example, 1080
                    // gives about 0.000926; a size.y of zero gives an infinite scale.
                    canvasParent.localScale = Vector3.one * (1f/size.y);
                }
            }
        }
    }
}
