/*
 * Holds one set of host camera index, camera group index, size and offset values.
 */
using UnityEngine;

[System.Serializable]
public class CornerCameraHandlerSwitchData{
    public int hostCameraIndex;
    public int cameraGroupIndex;
    public Vector2 sizeVector;
    public Vector2 offsetVector;
}
