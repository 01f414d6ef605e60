/*
 * Turns on depth texture rendering for the attached camera and keeps any modes already set.
 */
using UnityEngine;

public class CameraDepthComponent : MonoBehaviour {

    void Awake()
    {
        GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
    }
   
}
