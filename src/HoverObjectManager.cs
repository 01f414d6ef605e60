/*
 * Gets hover requests that name GameObjects and raises each registered HoverObject that is named,
 * while lowering all the others. Requests are ignored while the current camera is excluded. A
 * camera change can reset every object.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class HoverObjectManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	// Additional properties
	public HoverObject[] hoverObjects = new HoverObject[0];
	public kCameraControl[] excludedCameras = new kCameraControl[0];
	public bool resetOnCameraChange = true;

	public virtual void DoHover(object[] _params)
	{
		if (!IsCurrentCameraExcluded())
		{
			GameObject[] gameObjectParameters = new GameObject[0];

			int i = 0;
			while (i < _params.Length)
			{
				// Entries that are not GameObjects are skipped.
				GameObject temp = _params[i] as GameObject;
				if (temp)
					gameObjectParameters = gameObjectParameters.Concat<GameObject>(new GameObject[]{temp}).ToArray();
				i++;
			}

			i = 0;
			while (i < hoverObjects.Length)
			{
				bool state = false;

				int j = 0;
				while (j < gameObjectParameters.Length)
				{
					if (hoverObjects[i].gameObject == gameObjectParameters[j])
					{
						state = true;
					}
					j++;
				}

				// Objects that are not named are sent false, so a request also lowers anything
				// hovered before.
				hoverObjects[i].DoHover(state);
				i++;
			}
		}
	}
	
	public virtual bool IsCurrentCameraExcluded()
	{
		int i = 0;
		while (i < excludedCameras.Length)
		{
			if (k.cameraManager.GetCurrentCamera() == excludedCameras[i])
				return true;
			i++;	
		}
		return false;
	}
	
	public virtual bool IsCurrentCameraExcluded(kCameraControl _camera)
	{
		int i = 0;
		while (i < excludedCameras.Length)
		{
			if (_camera == excludedCameras[i])
				return true;
			i++;	
		}
		return false;
	}
	
	public virtual void ResetHoverObjects()
	{
		int i = 0;
		while (i < hoverObjects.Length)
		{
			hoverObjects[i].DoHover(false);
			i++;
		}
	}
	
	public virtual void OnCameraChanged(object[] _params)
	{
		// The second parameter is read as the camera being left. The reset runs when leaving an
		// excluded camera, or on every change if resetOnCameraChange is set.
		kCameraControl fromCamera = _params[1] as kCameraControl;
		
		if (IsCurrentCameraExcluded(fromCamera) || resetOnCameraChange)
		{
			ResetHoverObjects();
		}
	}
}
