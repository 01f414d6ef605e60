/*
 * Draws an out-of-place drag-and-drop object on top of the scene through an extra camera. Update
 * creates that camera once under the drag camera, then copies the drag camera's enabled state and
 * the current camera's field of view to it. Each frame it moves the click object's mesh to the
 * inventory layer or back to a default layer. SetLogicDragAndDrop must be called before any frame
 * with a clickObject set, because UpdateClickObject reads that reference without a null check.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DragAndDropInventoryCameraManager : MonoBehaviour
{
    public DragAndDropHierarchy dragAndDropHierarchy;
    public kCameraControl dragAndDropCamera;
    public Camera inventoryCamera;
    public DragAndDropClick clickObject;

    /// <summary>
    /// With -1, Awake picks the last unrendered layer. If none is reported, it stays -1, and the
    /// shift in PlaceInventoryCamera uses only the low five bits, so 1 &lt;&lt; -1 equals 1
    /// &lt;&lt; 31.
    /// </summary>
    public int inventoryLayer = -1;

    private kCameraControl activeCamera;
    private int[] unrenderedLayers = new int[0];
    private bool clickObjectToInventoryLayer = false;
    private LogicDragAndDrop logicDragAndDrop;
    private GameObject inventoryCameraObj;

    [HideInInspector]
    public string additionalProperties = "";
    public virtual void Awake()
    {
        if (inventoryLayer == -1)
        {
            unrenderedLayers = k.cameraManager.GetUnrenderedLayers();
            if (unrenderedLayers.Length > 0)
            {
                inventoryLayer = unrenderedLayers[unrenderedLayers.Length - 1];
            }
        }
    }

    public virtual void Start()
    {
    }
    
    public virtual void Update()
    {
        if (dragAndDropCamera != null)
        {
            if (inventoryCamera == null)
            {
                inventoryCameraObj = new GameObject("inventoryCamera");
                inventoryCamera = inventoryCameraObj.AddComponent<Camera>();
                PlaceInventoryCamera();
            }

            // The current camera must carry a Camera component, because its field of view is read
            // below.
            if (activeCamera != k.cameraManager.GetCurrentCamera())
            {
                activeCamera = k.cameraManager.GetCurrentCamera();
            }

            if (inventoryCamera != null)
            {
                inventoryCamera.enabled = dragAndDropCamera.GetComponent<Camera>().enabled;
                inventoryCamera.fieldOfView = activeCamera.GetComponent<Camera>().fieldOfView;
            }
        }


        if (clickObject != null)
        {
            UpdateClickObject(clickObject);
        }
    }

    public virtual int GetDefaultLayer()
    {
        int defLayer = 0;
        if (dragAndDropHierarchy != null)
        {
            // The first click object's layer is used because CreateReferences gives every piece
            // the hierarchy's layer.
            if (dragAndDropHierarchy.clickObjects.Length > 0 && dragAndDropHierarchy.clickObjects[0] != null)
            {
                
                defLayer = dragAndDropHierarchy.clickObjects[0].gameObject.layer;
            }
            else
            {
                defLayer = dragAndDropHierarchy.gameObject.layer;
            }
        }
        else
        {
            defLayer = this.gameObject.layer;
        }
        return (defLayer);
    }

    public virtual void SetLogicDragAndDrop(LogicDragAndDrop _logicDragAndDrop)
    {
        logicDragAndDrop = _logicDragAndDrop;
    }

    public virtual void UpdateClickObject(DragAndDropClick clickObject)
    {
        // While the logic is active, an object that is not in place goes to the inventory layer.
        // Otherwise, or once it is placed, it returns to the default layer.
        if (logicDragAndDrop.IsActive())
        {
            clickObjectToInventoryLayer = !clickObject.InPlace();
        }
        else
        {
            clickObjectToInventoryLayer = false;
        }

        if (clickObjectToInventoryLayer)
        {
            clickObject.SetMeshLayer(inventoryLayer);
        }
        else
        {
            clickObject.SetMeshLayer(GetDefaultLayer());
        }
    }

    public virtual void PlaceInventoryCamera()
    {
        if (inventoryCamera != null)
        {
            inventoryCamera.transform.parent = dragAndDropCamera.transform;
            inventoryCamera.transform.localPosition = Vector3.zero;
            inventoryCamera.transform.localRotation = Quaternion.identity;
            // Renders only the inventory layer, so the overlay shows just the dragged mesh.
            inventoryCamera.cullingMask = 1 << inventoryLayer;
            // Clears depth only, drawn one depth above the drag camera, so the overlay is painted on top of
            // its image.
            inventoryCamera.clearFlags = CameraClearFlags.Depth;
            inventoryCamera.depth = dragAndDropCamera.GetComponent<Camera>().depth + 1.0f;
            // Disabled here; Update enables it whenever the drag camera is enabled.
            inventoryCamera.enabled = false;
        }
    }
}
