/*
 * Per-camera link settings that name, for each switch type, the other cameras reached with that
 * kind of switch, plus a flying speed setting. GetCameraListOfType and SetCameraListOfType map a
 * CameraLinkManagerSwitchType onto one of the array fields, and the link helpers read, rebuild and
 * store those arrays through them.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class CameraLinkManagerData
{

	public string name;

	public UnityEngine.Camera camera;

	[HideInInspector]
	public int cameraIndex;

	// list of cameras that should use match flying
	public UnityEngine.Camera[] matchWidth = new UnityEngine.Camera[]{};

	// list of cameras that should use reverse/move switch
	public UnityEngine.Camera[] reverseMaskSwitch = new UnityEngine.Camera[]{};

	// list of cameras that should use linear match flying
	public UnityEngine.Camera[] linearMaskSwitch = new UnityEngine.Camera[]{};

	// list of cameras that should switch with fade
	public Camera[] switchFade = new UnityEngine.Camera[]{};

	// list of cameras that should fade with solid colors
	public Camera[] solidFade = new UnityEngine.Camera[]{};

	// list of cameras that should fade using the camera view
	public Camera[] viewFade = new UnityEngine.Camera[]{};

	// list of cameras that should fade using textures
	public Camera[] textureFade = new UnityEngine.Camera[]{};

	public CameraLinkManagerFlyingSpeedData flyingSpeed = new CameraLinkManagerFlyingSpeedData();

    public virtual void SetCameraIndex( int index )
	{
		this.cameraIndex = index;
	}

    public virtual int GetCameraIndex(  )
	{
		return this.cameraIndex;
	}

    /// <summary>
    /// Maps six switch types to their arrays; any other type returns null.
    /// </summary>
    public virtual Camera[] GetCameraListOfType( CameraLinkManagerSwitchType type )
	{
		if (type == CameraLinkManagerSwitchType.Match)
		{
			return this.matchWidth;
		}
		else
		{
			if (type == CameraLinkManagerSwitchType.LinearMatch)
			{
				return this.linearMaskSwitch;
			}
			else
			{
				if (type == CameraLinkManagerSwitchType.ReverseMatch)
				{
					return this.reverseMaskSwitch;
				}
				else
				{
					if (type == CameraLinkManagerSwitchType.SolidColorFade)
					{
						return this.solidFade;
					}
					else
					{
						if (type == CameraLinkManagerSwitchType.ViewFade)
						{
							return this.viewFade;
						}
						else
						{
							if (type == CameraLinkManagerSwitchType.TextureFade)
							{
								return this.textureFade;
							}
						}
					}
				}
			}
		}
		// Callers that loop over the result, such as IsLinkedWith, AddLink and RemoveLink, assume
		// one of the mapped types.
		return null;
	}

    /// <summary>
    /// Stores the given array reference itself rather than a copy, and does nothing for types it
    /// does not map.
    /// </summary>
    public virtual void SetCameraListOfType( UnityEngine.Camera[] cameraList, CameraLinkManagerSwitchType type )
	{
		if (type == CameraLinkManagerSwitchType.Match)
		{
			this.matchWidth = cameraList;
		}
		else
		{
			if (type == CameraLinkManagerSwitchType.LinearMatch)
			{
				this.linearMaskSwitch = cameraList;
			}
			else
			{
				if (type == CameraLinkManagerSwitchType.ReverseMatch)
				{
					this.reverseMaskSwitch = cameraList;
				}
				else
				{
					if (type == CameraLinkManagerSwitchType.SolidColorFade)
					{
						this.solidFade = cameraList;
					}
					else
					{
						if (type == CameraLinkManagerSwitchType.ViewFade)
						{
							this.viewFade = cameraList;
						}
						else
						{
							if (type == CameraLinkManagerSwitchType.TextureFade)
							{
								this.textureFade = cameraList;
							}
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// True if the camera appears anywhere in the list for that type.
    /// </summary>
    public virtual bool IsLinkedWith( UnityEngine.Camera _camera, CameraLinkManagerSwitchType type )
	{
		// search array
		UnityEngine.Camera[] _cameras = this.GetCameraListOfType(type);
		foreach (UnityEngine.Camera cam in _cameras)
		{
			if (cam == _camera)
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Appends without checking, so adding a camera twice leaves two entries.
    /// </summary>
    public virtual void AddLink( UnityEngine.Camera _camera, CameraLinkManagerSwitchType type )
	{
		// get link data
		UnityEngine.Camera[] _cameras = this.GetCameraListOfType(type);
		// add
		_cameras = _cameras.Concat(new Camera[]{_camera}).ToArray();
		this.SetCameraListOfType(_cameras, type);
	}

    public virtual void RemoveLink( UnityEngine.Camera _camera, CameraLinkManagerSwitchType type )
	{
		int i = 0;
		// get link data
		UnityEngine.Camera[] _cameras = this.GetCameraListOfType(type);
		UnityEngine.Camera[] newCameras = new UnityEngine.Camera[]{};
		for (i = 0; i < _cameras.Length; i++)
		{
			// Drops every occurrence of the camera, keeping the rest in their order.
			if (_cameras[i] != _camera)
			{
				newCameras = newCameras.Concat(new Camera[]{_cameras[i]}).ToArray();
			}
		}
		_cameras = newCameras;
		this.SetCameraListOfType(_cameras, type);
	}

    /// <summary>
    /// Replaces the whole list for the type with the given array.
    /// </summary>
    public virtual void LinkCameras( Camera[] _cameras, CameraLinkManagerSwitchType type )
	{
		this.SetCameraListOfType(_cameras, type);
	}
}
