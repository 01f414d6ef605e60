/*
 * At Start, turns on dynamic minimum Y for the kCameraOrbit on the same GameObject, and does
 * nothing when there is none.
 */
using UnityEngine;

[System.Serializable]
public class CameraUseDynamicMinimumYSettings : MonoBehaviour {

    [HideInInspector]
    public string additionalProperties;

    //----------------------------

    private kCameraOrbit cameraOrbit;

    public virtual void Start() {
        cameraOrbit = gameObject.GetComponent<kCameraOrbit>();
        if (cameraOrbit != null) {
            cameraOrbit.SetUseDynamicMinimumY(true);
        }
    }
}
