/*
 * Each frame, in edit mode as well as play mode, turns on depth texture rendering for the camera
 * that k.cameraManager reports as current.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class VelletiaRenderDepth : MonoBehaviour
{

    Camera c;
    kCameraControl currentCamera;
    public virtual void Update()
    {
        if (k.cameraManager != null)
        {
            currentCamera = k.cameraManager.GetCurrentCamera();
            if (currentCamera != null)
            {
                // The mode is set again on every Update, so whichever camera becomes current also
                // gets it.
                currentCamera.gameObject.GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
            }
        }
    }

}
