/*
 * Links orbit-camera views to clickable or event-driven targets. Each frame, Update picks an
 * enabled camera from the list and sets its zoom-speed modifier from the targets' activation
 * types. It also enables the targets' click colliders only while the view is settled: more than 1
 * second with the camera enabled and no transition, followed by more than 0.25 seconds without
 * zoom change. A target fires its click handler or event once each time it switches to active.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CameraViewChangeTargetData
{
	[HideInInspector] public string name;
	
	public TemplateEvent targetEvent;
	public ColliderClickHandler targetColliderClickHandler;
	public Transform targetPoint;
	public CameraViewChangeTargetActivationType targetActivationType;
	
	public bool active;
	private bool lastActive;

	public virtual void UpdateEditor()
	{
		if(targetColliderClickHandler != null)
		{
			name = targetColliderClickHandler.name;
		}else if(targetEvent != null)
		{
			name = targetEvent.name;
		}
	}
	
	/// <summary>
	/// StartEvent runs only on a change to active, while the log appears on any change. lastActive
	/// starts false, so the first SetActive(true) fires.
	/// </summary>
	public virtual void SetActive(bool _active)
	{
		active = _active;
		
		if(lastActive != active)
		{
			Debug.Log((targetColliderClickHandler != null ? targetColliderClickHandler.name : name) + "<color=" + (_active ? "red" : "blue") + "> - SetActive </color> " + active);
			if(active) StartEvent();
			
			lastActive = active;
		}
	}
	
	/// <summary>
	/// A click handler takes precedence over the event; with neither assigned, nothing happens.
	/// </summary>
	public virtual void StartEvent()
	{
		if(targetColliderClickHandler != null )
		{
			targetColliderClickHandler.DoClick(true);
		}else if(targetEvent != null)
		{
			targetEvent.StartEvent();
		}
	}
	
	public virtual void Update()
	{
	}
}

[System.Serializable]
public class CameraViewChangeData
{
	[HideInInspector] public string name;
	
	public kCameraOrbit[] cameras = new kCameraOrbit[0];
	public CameraViewChangeTargetData[] targets = new CameraViewChangeTargetData[0];

	private CameraOrbitZoomSpeedModifierType cameraOrbitZoomSpeedModifierType;
	private bool cameraEnabled;
	private float colliderEnabledTime;
	private bool colliderEnabled;
	private float cameraEnabledTime;
	private kCameraOrbit cameraOrbit;
	private float cameraZoomProgress;
	private float cameraZoomProgressDelta;

	/// <summary>
	/// Last frame's change in zoom progress, available once Update has found an orbit camera.
	/// </summary>
	public virtual float GetZoomProgressDelta()
	{
		if(cameraOrbit != null)
		{
			return cameraZoomProgressDelta;
		}
		return 0f;
	}

	
	public virtual void UpdateEditor()
	{
		int i = 0;
		name = "";
		for (i = 0; i < cameras.Length; i++)
		{
			if(cameras[i] != null)
			{
				name += cameras[i].name + " ";
			}
		}
	}
	
	public virtual bool HasCameraInSelection()
	{
		return false;
	}
	
	/// <summary>
	/// In play mode this returns the camera found by Update, which is null until one is enabled; in
	/// the editor it returns the first listed camera.
	/// </summary>
	public virtual kCameraOrbit GetCameraOrbit()
	{
		if(Application.isPlaying)
			return cameraOrbit;
		
		if(cameras.Length > 0) return cameras[0];
		
		return null;
	}
	
	public virtual bool IsCameraEnabled()
	{
		return cameraEnabled;
	}

	/// <summary>
	/// cameraOrbit keeps the last camera found when none in the list is enabled this frame.
	/// </summary>
	public virtual void Update()
	{
		int  i = 0;
		for (i = 0; i < cameras.Length; i++)
		{
			if(cameras[i] != null && cameras[i].IsEnabled())
			{
				cameraOrbit = cameras[i];
				break;
			}
		}
		
		if(cameraOrbit != null && cameraOrbit.IsEnabled() && k.cameraManager.GetCurrentTransition() == null)
		{
			cameraEnabledTime += Time.deltaTime;
			
			// Combines all targets: ZoomingIn and ZoomingOut together give Both, and neither gives
			// None.
			cameraOrbitZoomSpeedModifierType = CameraOrbitZoomSpeedModifierType.None;
			for (i = 0; i < targets.Length; i++)
			{
				if(targets[i].targetActivationType == CameraViewChangeTargetActivationType.ZoomingIn)
				{
					if(cameraOrbitZoomSpeedModifierType == CameraOrbitZoomSpeedModifierType.ZoomingOut)
					{
						cameraOrbitZoomSpeedModifierType = CameraOrbitZoomSpeedModifierType.Both;
					}else
					{
						cameraOrbitZoomSpeedModifierType = CameraOrbitZoomSpeedModifierType.ZoomingIn;
					}
				}
				
				if(targets[i].targetActivationType == CameraViewChangeTargetActivationType.ZoomingOut)
				{
					if(cameraOrbitZoomSpeedModifierType == CameraOrbitZoomSpeedModifierType.ZoomingIn)
					{
						cameraOrbitZoomSpeedModifierType = CameraOrbitZoomSpeedModifierType.Both;
					}else
					{
						cameraOrbitZoomSpeedModifierType = CameraOrbitZoomSpeedModifierType.ZoomingOut;
					}
				}
				
				targets[i].Update();
			}
			cameraOrbit.SetZoomSpeedModifierType(cameraOrbitZoomSpeedModifierType);
		}else
		{
			cameraEnabledTime = 0f;
		}
		
		if(cameraEnabledTime > 1f)
		{
			cameraEnabled = true;
		}else
		{
			cameraEnabled = false;
		}
		
		if(cameraOrbit != null && cameraOrbit.IsEnabled() && k.cameraManager.GetCurrentTransition() == null)
		{
			// The settle timer runs only while the camera counts as enabled and its zoom progress
			// equals last frame's value. Any zoom movement restarts it.
			if(cameraEnabled && cameraZoomProgress == cameraOrbit.GetZoomProgress())
			{
				colliderEnabledTime += Time.deltaTime;
			}else
			{
				colliderEnabledTime = 0f;
			}

			cameraZoomProgressDelta = cameraOrbit.GetZoomProgress() - cameraZoomProgress;
			cameraZoomProgress = cameraOrbit.GetZoomProgress();

		}else
		{
			colliderEnabledTime = 0f;
		}
		
		if(colliderEnabledTime > 0.25f)
		{
			colliderEnabled = true;
		}else
		{
			colliderEnabled = false;
		}
		
		// SetActive is called only when the collider object's state differs from the wanted one.
		for (i = 0; i < targets.Length; i++)
		{
			if(targets[i].targetColliderClickHandler != null)
			{
				if(targets[i].targetColliderClickHandler.gameObject.activeSelf != colliderEnabled)
				{
					targets[i].targetColliderClickHandler.gameObject.SetActive(colliderEnabled);
				}
			}
		}
	}
}
