using UnityEngine;

[System.Serializable]
public class CameraMovementManagerFieldCameraStruct
{

	// hide name
	[HideInInspector]
	public string name;

	// list of cameras that should use the field camera
	public kCameraControl[] cameras = new kCameraControl[]{};

	// parent to hold the virtual camera
	public Transform fieldTransform;

	private kCameraControl virtualCamera;

    /// <summary>
    /// Does nothing until SetVirtualCamera has set a camera; fieldTransform and the camera's target
    /// must be set.
    /// </summary>
    virtual public void SetVirtualCameraPosfix( string VIRTUAL_CAMERA_NAME, string VIRTUAL_CAMERA_TARGET_NAME, string postfix )
	{		
		// virtual camera found ?
		if (this.virtualCamera)
		{
			// rename
			this.virtualCamera.name = ""+VIRTUAL_CAMERA_NAME+"_"+this.fieldTransform.name+"_"+postfix;

			// rename target
			this.virtualCamera.target.name = ""+VIRTUAL_CAMERA_NAME+"_"+this.fieldTransform.name+"_"+VIRTUAL_CAMERA_TARGET_NAME+"_"+postfix;
		}
	}

	/// <summary>
	/// Returns null when the stored camera is not a kCameraFixed.
	/// </summary>
	virtual public kCameraFixed GetVirtualCamera(  )
	{
		return this.virtualCamera as kCameraFixed;
	}
	
	virtual public void SetVirtualCamera( kCameraControl _virtualCamera )
	{
		this.virtualCamera = _virtualCamera;
	}
}
