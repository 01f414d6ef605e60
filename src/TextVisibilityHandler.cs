/*
 * Shows or hides groups of kText2D texts depending on which camera is active. Each data entry
 * pairs cameras with text parents. At play start, Awake collects the kText2D components under
 * those parents. Update then applies visibility once for the camera manager's current camera. The
 * camera-change handlers hide every group before a switch and afterwards show only the groups that
 * list the destination camera by name. In the editor, Awake moves the single legacy camera into
 * the cameras array, and Update builds a label for each entry.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// One visibility group, whose texts are visible only when the target camera's name matches an
/// entry in cameras; texts is filled at runtime from textParents, and name is an editor-built
/// label.
/// </summary>
[System.Serializable]
public class TextVisibilityHandlerData
{
    [HideInInspector]
    public string name;

    [HideInInspector]
    public Camera camera;

    public Camera[] cameras = new Camera[0];

    public GameObject[] textParents = new GameObject[0];
    [HideInInspector]
    public kText2D[] texts = new kText2D[0];
}

[System.Serializable]
[ExecuteInEditMode]
public class TextVisibilityHandler : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    // Data
    public TextVisibilityHandlerData[] data = new TextVisibilityHandlerData[0];

    // Private
    private bool initialized;
    private bool cameraSwitchInProgress;

    //----------------------------------------------
    // Awake
    //----------------------------------------------

    public virtual void Awake()
    {
        int i = 0;
        int j = 0;

        // Play mode gathers texts, while edit mode runs the legacy camera migration instead.
        if(Application.isPlaying)
        {
            i = 0;
            while(i < data.Length)
            {
                // The array is emptied first, so texts holds only what the parents contain at this
                // start.
                data[i].texts = new kText2D[0];

                j = 0;
                while(j < data[i].textParents.Length)
                {
                    // A missing parent contributes nothing; GetComponentsInChildren includes the
                    // parent's own kText2D but, in this overload, skips inactive children.
                    kText2D[] temp = data[i].textParents[j] ? data[i].textParents[j].GetComponentsInChildren<kText2D>() : new kText2D[0];
                    foreach(kText2D text in temp)
                    {
                        data[i].texts = data[i].texts.Concat(new kText2D[] { text }).ToArray();
                    }

                    j++;
                }

                i++;
            }
        }
        else    UpdateDeprecated();
    }

    //----------------------------------------------
    // UpdateDeprecated
    //----------------------------------------------

    public virtual void UpdateDeprecated()
    {
        int i = 0;

        i = 0;
        while(i < data.Length)
        {
            // After the single camera becomes the whole cameras array, the field is nulled so the
            // migration does not run again.
            if(data[i].camera)
            {
                data[i].cameras = new Camera[0];
                data[i].cameras = data[i].cameras.Concat(new Camera[] { data[i].camera }).ToArray();
                data[i].camera = null;
            }

            i++;
        }
    }

    //----------------------------------------------
    // Update
    //----------------------------------------------

    public virtual void Update()
    {
        int i = 0;
        int j = 0;

        if(!Application.isPlaying)
        {
            i = 0;
            while(i < data.Length)
            {
                // Example: cameras Main and Top with parent Title give the label "Main Top - Title
                // ", and an entry with no parents ends in "- ?".
                string name = "";

                foreach(Camera camera in data[i].cameras)
                {
                    name += camera.name + " ";
                }

                if(data[i].textParents.Length == 0) data[i].name = name + "- ?";
                else
                {
                    data[i].name = name + "- ";

                    j = 0;
                    while(j < data[i].textParents.Length)
                    {
                        if(data[i].textParents[j]) data[i].name += data[i].textParents[j].name + " ";

                        j++;
                    }
                }

                i++;
            }
        }
        else
        {
            // Visibility is applied once, on the first play frame where k.cameraManager exists;
            // after that, only UpdateTextVisibility or the camera-change methods change it.
            if(!initialized && k.cameraManager)
            {
                string cameraName = k.cameraManager.cameras[k.cameraManager.cameraIndex].name;
                SwitchTextVisibility(cameraName, cameraName);

                initialized = true;
            }
        }
    }

    //----------------------------------------------
    // UpdateTextVisibility
    //----------------------------------------------

    public virtual void UpdateTextVisibility()
    {
        string cameraName = k.cameraManager.cameras[k.cameraManager.cameraIndex].name;
        SwitchTextVisibility(cameraName, cameraName);
    }

    //----------------------------------------------
    // SwitchTextVisibility
    //----------------------------------------------

    public virtual void SwitchTextVisibility(string from, string to)
    {
        int i = 0;
        int j = 0;
        // This local k is a loop index and hides the k used by the other methods.
        int k = 0;

        i = 0;
        while(i < data.Length)
        {
            // Only the destination name decides visibility; calling with empty strings hides every
            // group unless some camera has an empty name.
            bool visible = IsCameraNameInArray(to, data[i].cameras);

            j = 0;
            while(j < data[i].texts.Length)
            {
                data[i].texts[j].visible = visible;

                k = 0;
                while(k < data[i].texts[j].lines.Length)
                {
                    // Null line entries are skipped, while every text's own visible flag is always
                    // set.
                    if(data[i].texts[j].lines[k])   data[i].texts[j].lines[k].visible = visible;

                    k++;
                }

                j++;
            }

            i++;
        }
    }

    //----------------------------------------------
    // IsCameraNameInArray
    //----------------------------------------------

    public virtual bool IsCameraNameInArray(string cameraName, Camera[] cameras)
    {
        foreach(Camera camera in cameras)
        {
            // Matching is by name, so separate cameras that share a name both count.
            if(camera.name == cameraName) return true;
        }

        return false;
    }

    //----------------------------------------------
    // OnBeforeCameraChange
    //----------------------------------------------

    public virtual void OnBeforeCameraChange(object[] _params)
    {
        kCameraControl cameraFrom = _params[0] as kCameraControl;
        kCameraControl cameraTo = _params[1] as kCameraControl;

        cameraSwitchInProgress = true;
        // Every group is hidden during the switch; OnCameraChanged then shows the groups for the
        // destination.
        SwitchTextVisibility("", "");
    }

    //----------------------------------------------
    // OnCameraChanged
    //----------------------------------------------

    public virtual void OnCameraChanged(object[] _params)
    {
        // Both parameters are expected to be kCameraControl objects, because the destination's
        // name is read below.
        kCameraControl cameraFrom = _params[0] as kCameraControl;
        kCameraControl cameraTo = _params[1] as kCameraControl;

        cameraSwitchInProgress = false;
        SwitchTextVisibility(cameraFrom.name, cameraTo.name);
    }
}
