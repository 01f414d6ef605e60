/*
 * A component holding a list of camera controls that reports whether a given camera control is one
 * of them.
 */
using UnityEngine;

[System.Serializable]
/// <summary>
/// Unterdrueckt die direkte Bedienung einer unpassend eingestellten Kamera.
/// </summary>
public class CameraSettingsLock : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    //----------------------------

    public kCameraControl[] lockedCameras = new kCameraControl[0];

    public virtual bool IsLocked(kCameraControl cameraControl) {
        int i = 0; i = 0;
        // A linear scan that compares with ==. An empty array or a camera not in the list gives
        // false, and duplicate entries do not change the result.
        while (i < lockedCameras.Length) {
            if (lockedCameras[i] == cameraControl) { return true; }
            i++;
        }
        return false;
    }
}
