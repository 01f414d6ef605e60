/*
 * Before each cull, publishes this camera's camera-to-world and world-to-camera matrices as global
 * shader matrices.
 */
using UnityEngine;

[ExecuteInEditMode, System.Serializable]
public class pvSceneCameraHelper : MonoBehaviour {
  public virtual void OnPreCull () {
    Shader.SetGlobalMatrix("_Camera2World", GetComponent<Camera>().cameraToWorldMatrix);
    Shader.SetGlobalMatrix("_World2Camera", GetComponent<Camera>().worldToCameraMatrix);
  }
}
