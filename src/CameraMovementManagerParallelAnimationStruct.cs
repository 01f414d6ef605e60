/*
 * Pairs one kCameraControl with a list of animation data entries.
 */
using UnityEngine;

[System.Serializable]
public class CameraMovementManagerParallelAnimationStruct
{

	// hide
	[HideInInspector]
	public string name;

	public kCameraControl camera;

	public CameraMovementManagerParallelAnimationDataStruct[] animationData = new CameraMovementManagerParallelAnimationDataStruct[]{};
}
