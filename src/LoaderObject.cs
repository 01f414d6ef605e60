using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
/// <summary>
/// This is a helper component for the loader object.
/// It binds the loader object and its camera.
/// </summary>
public class LoaderObject : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;

    /// <summary>
    /// Keeps values serialized under the old name object after the rename.
    /// </summary>
    [FormerlySerializedAs("object")]
    public GameObject objectReference;
    public kCameraControl cameraControl;
}
