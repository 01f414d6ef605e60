using System;
using UnityEngine;

/// <summary>
/// One state of AnimateCornerCamera: the corner camera that the state leaves on (when enabled is
/// ticked); every other corner camera is turned off.
/// </summary>
[Serializable]
public class AnimateCornerCameraStateStruct {
    public Camera renderCamera;
    public bool enabled = true;
}
