/*
 * Activates view-change targets during play. Each frame, for every data entry with an orbit
 * camera, it picks the nearest target whose screen circle holds the orbit's look-at point. That
 * target turns on only when the current camera is that orbit and zoom sits at its in or out limit.
 * One countdown, shared by all entries, then blocks any switching for a second. Projection results
 * are stored in fields, and each call overwrites them.
 */
using UnityEngine;
using System;

[Serializable]
[ExecuteInEditMode]
public class CameraViewChangeManager : MonoBehaviour
{

	[HideInInspector]
	public string additionalProperties;

	public CameraViewChangeData[] data = new CameraViewChangeData[0];

	private float screenColliderSize;
	private float targetDistance;

	private float usedFieldOfView;
	private float usedTargetDistance;
	private float usedOrthographicSize;
	private Color gizmoColor;

	private kCameraControl currentCamera;

	/// <summary>
	/// Shared across all entries. It starts at 0, so nothing switches on the first playing frame,
	/// because the check needs a value below zero.
	/// </summary>
	private float activationCountdownTimer = 0.0f;
	private int focusedTargetIndex = 0;
	private float zoomProgressDelta;

	private Vector3 centerPointPosition;
	private Vector3 targetPointPosition;
	private Vector3 targetPointOffsetPosition;

	private float targetRadiusScreenSize;

	public virtual void Start ()
	{
	}
	
	public virtual void Update ()
	{
		int i = 0;
		int j = 0;

		if (Application.isPlaying) {
			currentCamera = k.cameraManager.GetCurrentCamera();

			for (i=0; i<data.Length; i++)
			{
				data[i].Update();
				if (data[i].GetCameraOrbit() != null)
				{
					UpdateScreenParameters(data[i].GetCameraOrbit(), CameraViewScreenType.Current);
					// A value of -1 means no target holds the look-at point, and the inner loop
					// then leaves every target's state unchanged.
					focusedTargetIndex = GetFocusedTargetIndex(data[i]);
					for (j=0; j<data[i].targets.Length; j++)
					{
						if (activationCountdownTimer < 0.0f && focusedTargetIndex > -1)
						{
							// Setting the timer to 1.0 inside this loop fails the check for the
							// remaining targets. Targets after the activated one keep their state,
							// and earlier ones have already been switched off.
							if (j == focusedTargetIndex && currentCamera.transform == data[i].GetCameraOrbit().transform && ZoomIsSufficient(data[i], j))
							{
								data[i].targets[j].SetActive(true);
								activationCountdownTimer = 1.0f;
							} else {
								data[i].targets[j].SetActive(false);
							}
						}
					}
				}
			}
			// Counts down once per frame after all entries, so the gate lasts about one second of
			// real time.
			activationCountdownTimer -= Time.deltaTime;
		}
	}

	public virtual bool ZoomIsSufficient(CameraViewChangeData data, int targetIndex)
	{
		if (data.IsCameraEnabled() && data.GetCameraOrbit() != null)
		{
			zoomProgressDelta = data.GetZoomProgressDelta();
			if (data.targets[targetIndex].targetActivationType == CameraViewChangeTargetActivationType.ZoomingIn)
			{
				// A progress value near 0 counts as fully zoomed in. For example, 0.0003 with a
				// nonzero delta returns true, while 0.0003 with a delta of 0 returns false.
				if (data.GetCameraOrbit().GetZoomProgress() < 0.0005f && zoomProgressDelta != 0.0f)
				{
					return true;
				}
			}
			if (data.targets[targetIndex].targetActivationType == CameraViewChangeTargetActivationType.ZoomingOut)
			{
				if (data.GetCameraOrbit().GetZoomProgress() > 0.9995f && zoomProgressDelta != 0.0f)
				{
					return true;
				}
			}
		}

		return false;
	}

	public virtual int GetFocusedTargetIndex(CameraViewChangeData data)
	{
		int i = 0;
		int targetIndex = -1;

		if (data.GetCameraOrbit() != null)
		{
			// Entries stay 0 for targets that fail the containment test, and the loop below skips
			// zeros. So a target exactly at the camera position is never chosen. For example,
			// distances {0, 12, 5} give index 2.
			float[] targetDistances = new float[data.targets.Length];
			for (i=0; i<data.targets.Length; i++)
			{
				if (IsCurrentScreenCotained(data, i) == true)
				{
					targetDistances[i] = Vector3.Distance(data.targets[i].targetPoint.position, data.GetCameraOrbit().transform.position);
				}
			}
			float minimoDistance = Mathf.Infinity;
			for (i=0; i < targetDistances.Length; i++)
			{
				if (targetDistances[i] > 0.0f && targetDistances[i] < minimoDistance)
				{
					targetIndex = i;
					minimoDistance = targetDistances[i];
				}
			}
		}
		return targetIndex;
	}

	public virtual bool IsCurrentScreenCotained(CameraViewChangeData data, int targetIndex)
	{
		if (data.GetCameraOrbit() != null)
		{
			centerPointPosition = data.GetCameraOrbit().GetComponent<Camera>().WorldToScreenPoint(data.GetCameraOrbit().target.position);
			targetPointPosition = data.GetCameraOrbit().GetComponent<Camera>().WorldToScreenPoint(data.targets[targetIndex].targetPoint.position);
			// A point shifted along the camera's up axis by half the target's scale magnitude
			// gives a screen-space radius. Scale (2,2,2) has magnitude about 3.46, so the shift is
			// about 1.73 world units.
			targetPointOffsetPosition = data.GetCameraOrbit().GetComponent<Camera>().WorldToScreenPoint(data.targets[targetIndex].targetPoint.position + data.GetCameraOrbit().transform.up * data.targets[targetIndex].targetPoint.localScale.magnitude * 0.5f);
			
			targetRadiusScreenSize = Vector3.Distance(targetPointPosition, targetPointOffsetPosition);
			if (Vector3.Distance(centerPointPosition, targetPointPosition) < targetRadiusScreenSize)
			{
				return true;
			}
		}
		return false;
	}

	public virtual void UpdateScreenParameters(kCameraOrbit cameraOrbit, CameraViewScreenType type)
	{
		// Starts from the live camera values. Close replaces the value that matches the zoom
		// method with its minimum, and Maximum replaces it with its maximum.
		usedFieldOfView = cameraOrbit.GetComponent<Camera>().fieldOfView;
		usedTargetDistance = Vector3.Distance(cameraOrbit.target.position, cameraOrbit.transform.position);
		usedOrthographicSize = cameraOrbit.GetComponent<Camera>().orthographicSize;
		if (type == CameraViewScreenType.Close)
		{
			gizmoColor = Color.green;
			if (cameraOrbit.zoomMethod == ZoomMethod.Position)
			{
				usedTargetDistance = cameraOrbit.zoomPositionMinimum;
			}
			if (cameraOrbit.zoomMethod == ZoomMethod.FieldOfView)
			{
				usedFieldOfView = cameraOrbit.zoomFieldOfViewMinimum;
			}
			if (cameraOrbit.zoomMethod == ZoomMethod.Orthographic)
			{
				usedOrthographicSize = cameraOrbit.zoomOrthographicMinimum;
			}
		}
		if (type == CameraViewScreenType.Current)
		{
			gizmoColor = Color.blue;
		}
		if (type == CameraViewScreenType.Maximum)
		{
			gizmoColor = Color.white;
			if (cameraOrbit.zoomMethod == ZoomMethod.Position)
			{
				usedTargetDistance = cameraOrbit.zoomPositionMaximum;
			}
			if (cameraOrbit.zoomMethod == ZoomMethod.FieldOfView)
			{
				usedFieldOfView = cameraOrbit.zoomFieldOfViewMaximum;
			}
			if (cameraOrbit.zoomMethod == ZoomMethod.Orthographic)
			{
				usedOrthographicSize = cameraOrbit.zoomOrthographicMaximum;
			}
		}
	}
}
