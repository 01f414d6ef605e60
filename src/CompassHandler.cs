/*
 * Keeps a compass oriented by whichever camera is current. At start in play mode it registers each
 * host camera with the corner camera entry that renders the compass camera. Each frame it watches
 * the camera manager's transition. Once per transition whose smoothTime exceeds 0.5, it points the
 * compass base at the destination camera. OnReady sets it from the current camera.
 */
using UnityEngine;
using System.Linq;
using System;

[Serializable]
[ExecuteInEditMode]
public class CompassHandler : MonoBehaviour {
    // #PRAGMA FIELDS BEGIN
    [HideInInspector]
    public string additionalProperties;
    public CornerCameraHandler cornerCameraHandler;
    public Camera compassCamera;
    public FollowObject compassBase;
    // #PRAGMA FIELDS END

    public kCameraControl[] hostCameras = new kCameraControl[0];

    private TransitionStruct currentTransition;
    private bool cameraSwitched;

    public virtual void Start () {
        int i = 0;

        if (Application.isPlaying) {
            // map host cameras to corner camera
            for(i = 0; i < hostCameras.Length; i++) {
                AddHostCamera(hostCameras[i]);
            }
        }
    }

    public virtual void Update () {
        // track camera transitions
        if (Application.isPlaying) {
            currentTransition = k.cameraManager.GetCurrentTransition();
            if(currentTransition != null) {
                // cameraSwitched latches after the first switch, so a transition switches the
                // compass only once; it clears when no transition is running.
                if(!cameraSwitched && currentTransition.smoothTime > 0.5f) {
                    SwitchCamera(currentTransition.toCamera);
                    cameraSwitched = true;
                }
            }else {
                cameraSwitched = false;
            }
        }
    }

    /// <summary>
    /// Adds the camera to the first corner camera entry whose render camera is the compass camera,
    /// unless it is already listed. It does nothing when the handler or the compass camera is
    /// missing.
    /// </summary>
    public virtual void AddHostCamera(kCameraControl _camera) {
        int i = 0;
        int j = 0;

        if(cornerCameraHandler != null && compassCamera != null) {

            for (i = 0; i < cornerCameraHandler.cameras.Length; i++) {

                if (cornerCameraHandler.cameras[i].renderCamera == compassCamera) {
                    bool isAdded = false;
                    for (j = 0; j < cornerCameraHandler.cameras[i].hostCameras.Length; j++) {
                        if(_camera == cornerCameraHandler.cameras[i].hostCameras[j]) {
                            isAdded = true;
                            break;
                        }
                    }
                    if (isAdded == true) {
                        break;
                    }
                    cornerCameraHandler.cameras[i].hostCameras = cornerCameraHandler.cameras[i].hostCameras.Concat(new kCameraControl[] { _camera }).ToArray();
                    break;
                }
            }
        }
    }

    public void OnReady() {
        SwitchCamera(k.cameraManager.GetCurrentCamera());
    }

    public virtual void SwitchCamera(kCameraControl camera) {
        if(compassBase != null) {
            // The compass base takes its rotation from this camera's object; camera must not be
            // null here.
            compassBase.setRotation.gameObject = camera.gameObject;
        }
    }
}
