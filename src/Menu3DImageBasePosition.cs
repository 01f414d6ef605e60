/*
 * Places a menu tile along its row's curve by a fractional curve segment index. The move happens
 * at once, or in play mode eases between indices over time, with a slide along the forward axis
 * when the hidden state changes. After each placement UpdateViewDepth moves the object along the
 * line toward a camera point computed on the camera rail, and rescales it by the change in
 * distance. baseScale is captured on first use, and basePosition is read again before each forced
 * calculation. Row, manager and Menu3DCamera must be set through SetRow, SetManager or Start
 * before positions can be computed.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class Menu3DImageBasePosition : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public float curveSegmentIndex = -1;
	public float railSegmentIndex = -1;

	public Menu3DRow row;
	public Menu3DManager manager;

	protected Transform baseTransform;

	protected float viewDepth;
	/// <summary>
	/// Reset to 1 in UpdateViewDepth if it is NaN.
	/// </summary>
	protected float viewDepthStrength = 1;

	/// <summary>
	/// Derived in UpdateViewDepth as the relative change in camera distance, so a value from the
	/// setter is overwritten by the next calculation.
	/// </summary>
	protected float viewSize;

	/// <summary>
	/// Not assigned in this class. lastHidden keeps the value seen by the previous timed
	/// SetCurveSegmentIndex, so a change there triggers the forward slide.
	/// </summary>
	protected bool hidden;
	bool lastHidden;

	protected Vector3 basePosition;
	protected Vector3 baseScale;
	protected Vector3 currentCameraPosition;

	protected Menu3DCamera menu3DCamera;

	//transition between segments
	protected float segmentIndexTransitionZOffsetFrom;
	/// <summary>
	/// Blended with segmentIndexTransitionTime. After a transition the time stays above 1 and Lerp
	/// clamps, so the end offset persists.
	/// </summary>
	protected float segmentIndexTransitionZOffsetTo;

	protected bool segmentIndexTransition;
	protected float segmentIndexTransitionTime;

	protected float segmentIndexTransitionStartTime;
 	protected float segmentIndexTransitionEndTime;
	protected float segmentIndexTransitionFrom;
	protected float segmentIndexTransitionTo;

    public virtual void SetManager(Menu3DManager _manager)
	{
		manager = _manager;
	}

	public virtual void SetRow(Menu3DRow _row)
	{
		row = _row;
		if (row && row.wall)
		{
			menu3DCamera = row.wall.menu3DCamera;
		}
	}

	public virtual void SetViewDepth(float _viewDepth)
	{
		viewDepth = _viewDepth;
	}

	public virtual float GetViewDepth()
	{
		return viewDepth;
	}

	public virtual void SetViewDepthStrength(float _viewDepthStrength)
	{
		viewDepthStrength = _viewDepthStrength;
	}

	public virtual float GetViewDepthStrength()
	{
		return viewDepthStrength;
	}

	public virtual void SetViewSize(float _viewSize)
	{
		viewSize = _viewSize;
	}

	public virtual float GetViewSize()
	{
		return viewSize;
	}

	/// <summary>
	/// Editor only: derives the rail index from the current position.
	/// </summary>
	public virtual void Awake()
	{
		baseTransform = transform;
		if (!Application.isPlaying)
		{
			railSegmentIndex = GetRailSegmentIndex(true);
		}
	}

	public virtual void Start()
	{
		if (row && row.wall)
		{
			menu3DCamera = row.wall.menu3DCamera;
		}
	}

	public virtual void Update()
	{
		if (Application.isPlaying)
		{
			UpdateSegmentIndexTransition();
		}
	}

	public virtual void UpdateViewDepth()
	{
		UpdateViewDepth(false);
	}

	/// <summary>
	/// Zero vectors mean not yet calculated, so the first call captures the scale and forces a
	/// camera calculation, and an object exactly at the world origin counts as uncalculated.
	/// Example: viewDepth 0.5, baseScale.y 2 and strength 1 move the object 1 unit toward the
	/// camera; if its distance drops from 10 to 9, viewSize is 9/10−1 = −0.1 and each scale axis
	/// shrinks by 0.2.
	/// </summary>
	public virtual void UpdateViewDepth(bool forceCalculation)
	{
		if (baseTransform)
		{
			if (basePosition == Vector3.zero && baseScale == Vector3.zero)
			{
				baseScale = baseTransform.localScale;
				forceCalculation = true;
			}

			if ((forceCalculation) || (currentCameraPosition == Vector3.zero))
			{
				if (menu3DCamera && manager)
				{
					CalculateCameraPosition();
				}
			}

			if (currentCameraPosition != Vector3.zero)
			{
				Vector3 directionVector = currentCameraPosition - baseTransform.position;

				Debug.DrawLine(baseTransform.position, baseTransform.position + directionVector, new Color(1, 1, 1, 0.4f));

				if (basePosition != Vector3.zero)
				{
					if (float.IsNaN(viewDepthStrength))
					{
						viewDepthStrength = 1;
					}
					baseTransform.position = basePosition + (directionVector.normalized * viewDepth * baseScale.y * viewDepthStrength);

					float distance = Vector3.Distance(menu3DCamera.transform.position, basePosition);
					float newDistance = Vector3.Distance(menu3DCamera.transform.position, baseTransform.position);

					viewSize = (newDistance / distance) - 1;

					baseTransform.localScale = baseScale + (Vector3.one * viewSize * baseScale.y);
				}
			}
		}
	}

	/// <summary>
	/// Finds the rail index nearest the object and takes the rail direction toward the next point.
	/// It builds a rotation facing along the rail normal with the binormal as up, and places the
	/// camera point targetDistance behind the rail point along that facing.
	/// </summary>
	public virtual void CalculateCameraPosition()
	{
		if (baseTransform)
		{
			basePosition = baseTransform.position;

			railSegmentIndex = manager.GetRailSegmentIndex(baseTransform.position, row.wall.curve);

			float nextRailSegmentIndex = railSegmentIndex + 1;
			// Wraps past the end of the looped rail: with 10 points, index 9.4 gives 10.4, which
			// becomes 0.4.
			while (nextRailSegmentIndex >= menu3DCamera.railCurve.data.curveSegmentPoints.Length)
			{
				nextRailSegmentIndex = nextRailSegmentIndex - menu3DCamera.railCurve.data.curveSegmentPoints.Length;
			}

			Vector3 curveCursorPointDirection =
				(menu3DCamera.GetVectorByFloatIndex(menu3DCamera.railCurve.data.curveSegmentPoints, railSegmentIndex)
				 	- menu3DCamera.GetVectorByFloatIndex(menu3DCamera.railCurve.data.curveSegmentPoints, nextRailSegmentIndex));

			Vector3 curveCursorPointNormal = menu3DCamera.GetVectorByFloatIndex(menu3DCamera.railCurve.data.curveSegmentNormals, railSegmentIndex);

			Vector3 curveCursorBinormalVector = Vector3.Cross(curveCursorPointDirection, curveCursorPointNormal);

			Quaternion curveCursorRotation = Quaternion.LookRotation(menu3DCamera.GetVectorByFloatIndex(menu3DCamera.railCurve.data.curveSegmentNormals,
				railSegmentIndex), curveCursorBinormalVector);

			Vector3 cameraTargetPosition =	menu3DCamera.GetVectorByFloatIndex(menu3DCamera.railCurve.data.curveSegmentPoints, railSegmentIndex);

			currentCameraPosition =  cameraTargetPosition - ((curveCursorRotation * Vector3.forward) * menu3DCamera.targetDistance);
		}
	}

	public virtual float GetRailSegmentIndex()
	{
		return GetRailSegmentIndex(false);
	}

	/// <summary>
	/// Recalculates only when update is true and row, wall curve, transform and manager are
	/// present; otherwise returns the stored value, which may be -1.
	/// </summary>
	public virtual float GetRailSegmentIndex(bool update)
	{
		if (row && row.wall && row.wall.curve && baseTransform && update && manager)
		{
			railSegmentIndex = manager.GetRailSegmentIndex(baseTransform.position, row.wall.curve);
		}
		return railSegmentIndex;
	}

	/// <summary>
	/// Elapsed time is normalized to 0–1 and eased with SmoothStep. Past 1 the raw value ends the
	/// transition by snapping to segmentIndexTransitionTo, which is not wrapped. Intermediate
	/// indices are wrapped by the manager over the rail point count, so a transition across the
	/// loop's end stays in range.
	/// </summary>
	public virtual void UpdateSegmentIndexTransition()
	{
		if (segmentIndexTransition)
		{
			if (menu3DCamera)
			{
				if (segmentIndexTransitionStartTime >= 0 && segmentIndexTransitionEndTime >= 0)
				{
					segmentIndexTransitionTime = (Time.time - segmentIndexTransitionStartTime) / (segmentIndexTransitionEndTime - segmentIndexTransitionStartTime);
					if (segmentIndexTransitionTime <= 1)
					{
						segmentIndexTransitionTime = Mathf.SmoothStep(0, 1, segmentIndexTransitionTime);
					}
				}

				if (segmentIndexTransitionTime >= 0 && segmentIndexTransitionTime <= 1)
				{
					curveSegmentIndex = Mathf.Lerp(segmentIndexTransitionFrom, segmentIndexTransitionTo, segmentIndexTransitionTime);
					curveSegmentIndex = manager.GetModuloIndex(curveSegmentIndex, menu3DCamera.railCurve.data.curveSegmentPoints.Length);
				}
				else
				{
					curveSegmentIndex = segmentIndexTransitionTo;
					segmentIndexTransition = false;
				}

				SetTransformBySegmentIndex(curveSegmentIndex);
			}
		}
	}

	/// <summary>
	/// The forward offset is applied before the new rotation is set, so it follows the previous
	/// facing. UpdateViewDepth then measures the depth offset from the new position.
	/// </summary>
	public virtual void SetTransformBySegmentIndex(float curveSegmentIndex)
	{
		if (row && baseTransform)
		{
			baseTransform.position = row.GetImageObjectPosition(this, curveSegmentIndex);
			baseTransform.position = baseTransform.position + (baseTransform.forward * Mathf.Lerp(segmentIndexTransitionZOffsetFrom, segmentIndexTransitionZOffsetTo, 
				segmentIndexTransitionTime));
			baseTransform.rotation = row.GetImageObjectRotation(this, curveSegmentIndex);
		}
		UpdateViewDepth(true);
	}

	public virtual float GetCurveSegmentIndex()
	{
		return curveSegmentIndex;
	}
	
	/// <summary>
	/// Immediate placement. An active transition is not stopped and overrides this on the next
	/// Update.
	/// </summary>
	public virtual void SetCurveSegmentIndex(float _curveSegmentIndex)
	{
		curveSegmentIndex = _curveSegmentIndex;
		SetTransformBySegmentIndex(curveSegmentIndex);
	}

	/// <summary>
	/// Needs row and row.wall. Becoming hidden slides from 0 to hiddenImageZOffset and becoming
	/// visible slides back; staying hidden holds the offset. The tile moves only when the index or
	/// hidden state changes, and always in the editor. In the editor, or with a non-positive time,
	/// the move is instant.
	/// </summary>
	public virtual void SetCurveSegmentIndex(float _curveSegmentIndex, float transitionTime)
	{
		menu3DCamera = row.wall.menu3DCamera;

		segmentIndexTransitionZOffsetFrom = 0;
		segmentIndexTransitionZOffsetTo = 0;
		
		if (lastHidden != hidden)
		{
			if (hidden)
			{
				segmentIndexTransitionZOffsetFrom = 0;
				segmentIndexTransitionZOffsetTo = row.hiddenImageZOffset;
			}
			else
			{
				segmentIndexTransitionZOffsetFrom = row.hiddenImageZOffset;
				segmentIndexTransitionZOffsetTo = 0;
			}
		}
		else if (hidden == true)
		{
			segmentIndexTransitionZOffsetFrom = row.hiddenImageZOffset;
			segmentIndexTransitionZOffsetTo = row.hiddenImageZOffset;
		}
		else
		{
			segmentIndexTransitionZOffsetFrom = 0;
			segmentIndexTransitionZOffsetTo = 0;
		}

		if ((curveSegmentIndex != _curveSegmentIndex) || (lastHidden != hidden) || !Application.isPlaying)
		{
			if (transitionTime <= 0 || !Application.isPlaying)
			{
				segmentIndexTransition = false;
				curveSegmentIndex = _curveSegmentIndex;
				SetTransformBySegmentIndex(curveSegmentIndex);
			}
			else
			{
				segmentIndexTransition = true;
				segmentIndexTransitionTime = 0;

				segmentIndexTransitionStartTime = Time.time;
				segmentIndexTransitionEndTime = Time.time + transitionTime;

				// A current index of 0 counts as unset and is replaced by the rail index.
				if (curveSegmentIndex == 0)
				{
					curveSegmentIndex = GetRailSegmentIndex();
				}
				segmentIndexTransitionFrom = curveSegmentIndex;
				segmentIndexTransitionTo = _curveSegmentIndex;

				// The target becomes the start plus the manager's index distance over the rail
				// point count, rather than the raw target.
				if (menu3DCamera)
				{
					segmentIndexTransitionTo = segmentIndexTransitionFrom + manager.GetIndexDistance(segmentIndexTransitionFrom, segmentIndexTransitionTo,
						menu3DCamera.railCurve.data.curveSegmentPoints.Length);
				}
			}
		}

		// Updated whether or not a move happened.
		lastHidden = hidden;
	}
}
