/*
 * Reads a drag-and-drop setting at initialization and either enables this component or deactivates
 * the scene's export objects. Once enabled, each method first checks that an object named "Export
 * Manager" carrying an ExportManager component exists. It then either toggles drag-drop through
 * k.control or forwards a named request to that object by SendMessage, with no receiver required.
 * Initialize must run first: until it succeeds, every getter returns false and every request does
 * nothing.
 */
using System;
using UnityEngine;

[UnityEngine.AddComponentMenu("Teltatix Assets NG/Service/System/DragDrop")]
[System.Serializable]
public class kDragDrop : kAsset
{
    public override void Initialize()
    {
        base.Initialize();

        // Drag-drop is off when neither source has the key, or dbinit has it set false, or only
        // the service has it and it is false; dbinit outranks the service, so dbinit true with
        // service false stays enabled.
        if (
            (!kJson.JsonContainsKey(kData.dbinit, "settings/dragDrop") && !kJson.JsonContainsKey(kData.service, "settings/dragDrop"))
            || (kJson.JsonContainsKey(kData.dbinit, "settings/dragDrop") && !kJson.JsonToBoolean(kData.dbinit["settings"]["dragDrop"]))
            || (!kJson.JsonContainsKey(kData.dbinit, "settings/dragDrop") && kJson.JsonContainsKey(kData.service, "settings/dragDrop") && !kJson.JsonToBoolean(kData.service["settings"]["dragDrop"]))
        )
        {
            DestroyExports();
            return;
        }

        // Reached only on the enabled path, so after DestroyExports every later call is a no-op.
        this.initialized = true;
    }

    public virtual bool Exists()
    {
        bool exists = false;

        if (this.initialized)
        {
            GameObject exportManager = GetExportManagerObject();
            // The component is looked up by its type name as a string.
            if ((bool)exportManager && exportManager.GetComponent("ExportManager") != null)
            {
                exists = true;
            }
        }

        return exists;
    }

    public virtual GameObject GetExportObject()
    {
        GameObject exportObject = GameObject.Find("export");

        // An "export" object with no children is returned unchecked; with children, it is kept
        // only if it or an active descendant has a component whose type name is DragComponent.
        bool hasDragDropComponent = false;
        if ((bool)exportObject && exportObject.transform.childCount > 0)
        {
            foreach (var component in exportObject.GetComponentsInChildren<Component>())
            {
                if (component.GetType().ToString() == "DragComponent")
                {
                    hasDragDropComponent = true;
                    break;
                }
            }

            if (!hasDragDropComponent)
            {
                exportObject = null;
            }
        }

        return exportObject;
    }

    public virtual GameObject GetExportManagerObject()
    {
        return GameObject.Find("Export Manager");
    }

    public virtual void SetIconVisible(bool visible)
    {
        if (this.initialized && this.Exists())
        {
            k.control.SetDragDrop(visible);
        }
    }

    public virtual bool GetIconVisible()
    {
        // Visibility and state both report the same kGlobals.dragDrop flag.
        return (this.initialized && this.Exists() && kGlobals.dragDrop);
    }

    public virtual void SetIconState(bool state)
    {
        if (this.initialized && this.Exists())
        {
            k.control.SetDragDrop(state);
        }
    }

    public virtual bool GetIconState()
    {
        return (this.initialized && this.Exists() && kGlobals.dragDrop);
    }

    public virtual void GetDragDropInformation()
    {
        if (this.initialized && this.Exists())
        {
            k.dragDrop.GetExportManagerObject().SendMessage("GetDragDropInformation", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void GetDragDropAvailable()
    {
        if (this.initialized && this.Exists())
        {
            kService.dragDrop.GetExportManagerObject().SendMessage("GetDragDropAvailable", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void GetDragDropAvailableOnCamera(Camera cam)
    {
        if (this.initialized && this.Exists() && (bool)cam)
        {
            // SendMessage carries one argument, so the camera travels inside an array.
            kService.dragDrop.GetExportManagerObject().SendMessage("GetDragDropAvailableOnCamera", new Camera[] { cam, null }, SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void GetDragDropAvailableOnCamera(kCameraControl camControl)
    {
        if ((bool)camControl && (bool)camControl.GetComponent<Camera>())
        {
            GetDragDropAvailableOnCamera(camControl.GetComponent<Camera>());
        }
    }

    public virtual void SetDragDropEnabled(bool _enabled, bool immediate)
    {
        if (this.initialized && this.Exists())
        {
            // Rotation is stopped first, whichever way drag-drop is being switched.
            if (kGlobals.rotating)
            {
                k.control.SetRotating(false);
            }
            kService.dragDrop.GetExportManagerObject().SendMessage("SetDragDropEnabled", new object[] { _enabled, immediate, null }, SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void SetDragDropEnabled(bool _enabled)
    {
        // Defaults to a non-immediate change.
        SetDragDropEnabled(_enabled, false);
    }

    /// <summary>
    /// Objects are deactivated, not destroyed, and GameObject.Find only locates active ones.
    /// </summary>
    private void DestroyExports()
    {
        GameObject exportManager = GetExportManagerObject();
        if ((bool)exportManager)
        {
            exportManager.SetActive(false);
        }
        // If the export object has children but no DragComponent, this yields null and the object
        // stays active.
        GameObject exportObject = GetExportObject();
        if ((bool)exportObject)
        {
            exportObject.SetActive(false);
        }
    }
}
