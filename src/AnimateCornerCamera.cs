/*
 * Switches which corner cameras are enabled according to a float state that is rounded to an index
 * into the states table. Each frame Update fetches the handler's corner data for the animated
 * camera. Only when the rounded index differs from the last one applied does it walk all of the
 * handler's cameras. The camera whose render camera matches the chosen entry takes that entry's
 * enabled flag, and every other camera is disabled.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimateCornerCamera : MonoBehaviour {
    // #PRAGMA FIELDS BEGIN
    [HideInInspector]
    public string additionalProperties;
    public AnimateCornerCameraStateStruct[] states = new AnimateCornerCameraStateStruct[0];
    public CornerCameraHandler cornerCameraHandler;
    public kCameraControl animatedCamera;
    [HideInInspector]
    public Camera[] renderCameras = new Camera[0];
    public float state;
    // #PRAGMA FIELDS END
    private float lastState;
    private CornerCameraClass cornerCameraData;

    public virtual void Awake() {
        if (!cornerCameraHandler) {
            Debug.LogWarning("no CornerCameraHandler");
        }
    }

    public virtual void Update() {
        int i = 0;

        if (cornerCameraHandler) {
            // Rounds to the nearest index, so a state of 1.6 selects entry 2; this lets a float be
            // animated while whole entries are picked.
            int rState = Mathf.RoundToInt(state);
            cornerCameraData = cornerCameraHandler.GetCornerCameraData(animatedCamera);
            // lastState starts at 0, so a state that rounds to 0 changes nothing until a different
            // value has been seen first.
            if(cornerCameraData != null && rState != lastState) {
                if(rState > -1 && rState < states.Length) {
                    // enable and disable camers according to the config
                    for (i = 0; i < cornerCameraHandler.cameras.Length; i++) {
                        if (cornerCameraHandler.cameras[i].renderCamera == states[rState].renderCamera) {
                            cornerCameraHandler.cameras[i].enabled = states[rState].enabled;
                        } else {
                            cornerCameraHandler.cameras[i].enabled = false;
                        }
                    }


                }
                // Stored even when the index is outside the states table, so an out-of-range value
                // is not retried every frame.
                lastState = rState;
            }
        }
    }
}
