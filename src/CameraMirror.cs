/*
 * Turns its object each frame to mirror the direction toward the viewing camera: in play mode that
 * is the camera k.cameraManager reports as current, and in the editor it is Camera.current, which
 * OnDrawGizmos fills by calling Update outside play mode.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class CameraMirror : MonoBehaviour
{

	//-----------------------------------
	// ADDITIONAL PROPERTIES
	//-----------------------------------

	[HideInInspector]
	public string additionalProperties;

	private kCameraControl cameraControl;

	private Camera cameraComponent;

	private Vector3 cameraPosition;

	private Vector3 relativePosition;

	private Quaternion rotation;

	virtual public void OnDrawGizmos()
	{
		if (Application.isPlaying==false)
		{				
			this.Update();
		}
	}

	/// <summary>
	/// Both references are cleared each call, so with no camera found the rotation is simply left
	/// as it was.
	/// </summary>
	virtual public void Update()
	{
		this.cameraControl = null;
		this.cameraComponent = null;
		if (Application.isPlaying)
		{
			// try to grab current camera
            this.cameraControl = k.cameraManager.GetCurrentCamera();
			this.cameraComponent = this.cameraControl.GetComponent<UnityEngine.Camera>();
		}
		else
		{
			// try to grab "camera.current" which is filled in when in SceneView
			this.cameraComponent = UnityEngine.Camera.current;
		}

		if (this.cameraComponent)
		{
			// update rotation
			this.cameraPosition = this.cameraComponent.gameObject.transform.position;
			this.relativePosition = (this.cameraPosition - this.transform.position);
			this.rotation = Quaternion.LookRotation(this.relativePosition);
			// LookRotation faces the camera, and negating pitch and yaw while keeping roll mirrors
			// that; for example, a yaw of 90 degrees becomes -90 degrees.
			this.transform.localRotation = Quaternion.Euler(-this.rotation.eulerAngles.x, -this.rotation.eulerAngles.y, this.rotation.eulerAngles.z);
		}
	}
}
