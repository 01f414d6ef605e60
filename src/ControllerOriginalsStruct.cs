using UnityEngine;

// Holds the original position and rotation of the camera.
[System.Serializable]
public class ControllerOriginalsStruct {
	public Vector3 position = Vector3.zero;
	public Quaternion rotation = Quaternion.identity;
}
