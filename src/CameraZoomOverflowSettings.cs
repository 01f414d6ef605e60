/*
 * Copies two overflow event objects into the kCameraControl on the same GameObject once, at Start.
 * Changes to the fields after that are not forwarded, and null fields are passed on unchanged.
 */
using UnityEngine;

[System.Serializable]
/// <summary>
/// Setzt die Zoomueberlauf-Events der Kamera am selben GameObject.
/// </summary>
public class CameraZoomOverflowSettings : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    //----------------------------

    public GameObject overflowMinEvent;
    public GameObject overflowMaxEvent;

    //--------------------

    private kCameraControl cameraControl;

    public virtual void Start() {
        cameraControl = gameObject.GetComponent<kCameraControl>();
        // Without a kCameraControl on this GameObject, both events are silently skipped.
        if (cameraControl != null) { cameraControl.SetOverflowMinEvent(overflowMinEvent); }
        if (cameraControl != null) { cameraControl.SetOverflowMaxEvent(overflowMaxEvent); }
    }
}
