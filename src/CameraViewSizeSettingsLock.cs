/*
 * Pushes a configured view size onto groups of camera controls and labels each group in the
 * Inspector. It does this only in the editor outside play mode, where Awake and every Update
 * reapply all groups. In play mode nothing here applies the sizes.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class CameraViewSizeSettingsLock : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    //----------------------------

    public CameraViewSizeSettingsStruct[] viewSizeSettings = new CameraViewSizeSettingsStruct[0];

    //----------------------------

    public virtual void Awake() {
        // The isPlaying check keeps this editor-only, so at runtime the cameras keep whatever size
        // they already have.
        if (!Application.isPlaying) {
            UpdateViewSize();
        }
    }

    public virtual void Update() {
        if (!Application.isPlaying) {
            UpdateViewSize();
        }
    }
    
    public virtual void UpdateViewSize() {
        int i = 0;
        int j = 0;

        i = 0;
        while (i < viewSizeSettings.Length) {
            // The label is rebuilt from empty on every call, so repeated editor updates never make
            // it grow.
            viewSizeSettings[i].name = "";
            j = 0;
            while (j < viewSizeSettings[i].cameras.Length) {
                viewSizeSettings[i].cameras[j].SetViewSize(viewSizeSettings[i].viewSize);
                // With cameras named A and B and a viewSize of 2, the label becomes "A B 2" after
                // the next line.
                viewSizeSettings[i].name = viewSizeSettings[i].name + viewSizeSettings[i].cameras[j].name + " ";
                j++;
            }
            viewSizeSettings[i].name = viewSizeSettings[i].name + viewSizeSettings[i].viewSize;
            i++;
        }
    }
}

[System.Serializable]
public class CameraViewSizeSettingsStruct {
    
    [HideInInspector]
    public string name;

    public kCameraControl[] cameras = new kCameraControl[0];
    
    public float viewSize = 1.0f;
}
