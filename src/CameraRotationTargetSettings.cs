/*
 * Copies the rotation target and axis settings to the kCameraOrbit on the same object once in
 * Awake; later inspector changes are not applied.
 */
using UnityEngine;

[System.Serializable]
public class CameraRotationTargetSettings : MonoBehaviour {
	[HideInInspector] public string additionalProperties;
	public Transform rotationTarget;
	public Transform rotationTargetAxisReference;
	public bool useCameraRotaionX;
	public bool useCameraRotaionY = true;
	
	private kCameraOrbit cameraOrbit;
	
	public virtual void  Awake () {
		cameraOrbit = gameObject.GetComponent<kCameraOrbit>();
		if(cameraOrbit != null){
			cameraOrbit.SetRotationTarget(rotationTarget);
			cameraOrbit.SetRotationTargetAxisReference(rotationTargetAxisReference);
			cameraOrbit.SetUseCameraRotaionX(useCameraRotaionX);
			cameraOrbit.SetUseCameraRotaionY(useCameraRotaionY);
		}
	}
}
