/*
 * Builds curved camera flight paths between pairs of cameras and hands them to a camera
 * transition. When a camera change is announced, CameraTravelManager looks up the first data entry
 * whose from and to camera lists match the pair, forwards first and then backwards. It then asks
 * that entry to assemble a point list: the start camera, the authored path points (reversed for a
 * backward match), and the destination camera's original pose. The entry turns those camera
 * positions and their look-at target positions into cubic Bezier handles and samples them into
 * segment points. For Match-type transitions, OnBeforeCameraChange copies these into the
 * transition's flying struct. A debug struct lets a scrub value move a preview object along the
 * last built path.
 */
using System;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class CameraTravelManagerDataStruct
{
	public string name;
	
	public kCameraControl[] fromCameras = new kCameraControl[0];
	public kCameraControl[] toCameras = new kCameraControl[0];
	/// <summary>
	/// Authored intermediate points, listed in from-camera to to-camera order.
	/// </summary>
	public CameraTravelManagerPathPointStruct[] path = new CameraTravelManagerPathPointStruct[0];
	public float speedMultiplier = 1f;
	
	/// <summary>
	/// Written by GetCurvePoints: handles and sampled points for the camera positions, with
	/// pathPointTargetCurve holding the same for the look-at targets.
	/// </summary>
	[HideInInspector] public CameraTravelManagerPathCurveStruct pathPointCurve = new CameraTravelManagerPathCurveStruct();
	[HideInInspector] public CameraTravelManagerPathCurveStruct pathPointTargetCurve = new CameraTravelManagerPathCurveStruct();
	
	/// <summary>
	/// Start camera, path points, end camera; rebuilt from empty on each GetCurvePoints call.
	/// </summary>
	[HideInInspector] public CameraTravelManagerPathPointStruct[] fullPath = new CameraTravelManagerPathPointStruct[0];
	
	public virtual CameraTravelManagerPathPointStruct GetPathPointStruct( kCameraControl camera )
	{
		return GetPathPointStruct( camera, false );
	}
	
	/// <summary>
	/// getOriginals only takes effect in play mode, where positions come from the camera's
	/// GetOriginals transforms instead of its current ones. A camera without a target leaves the
	/// target fields as the new struct sets them.
	/// </summary>
	public virtual CameraTravelManagerPathPointStruct GetPathPointStruct( kCameraControl camera, bool getOriginals )
	{
		CameraTravelManagerPathPointStruct val = new CameraTravelManagerPathPointStruct();
		val.pathPoint = camera.transform;
		
		if(getOriginals && Application.isPlaying) val.pathPointPosition = camera.GetOriginals().cameraTransform.position;
		else val.pathPointPosition = camera.transform.position;
		
		if(camera.target)
		{
			val.pathPointTarget = camera.target;
			
			if(getOriginals && Application.isPlaying) val.pathPointTargetPosition = camera.GetOriginals().targetTransform.position;
			else val.pathPointTargetPosition = camera.target.position;
		}

		return val;
	}
	
	public virtual CameraTravelManagerPathCurveStruct CalculateCurvePoints( CameraTravelManagerPathCurveStruct curveStruct, Transform[] pathPoints, float curveSmoothness )
	{
		Vector3[] pathPointPositions = new Vector3[0];
		for (int i = 0; i < pathPoints.Length; i++)
			pathPointPositions = Enumerable.ToArray(Enumerable.Concat(pathPointPositions, new Vector3[] { pathPoints[i].position }));
		return CalculateCurvePoints( curveStruct, pathPointPositions, curveSmoothness );
	}
	
	/// <summary>
	/// Gives each point an anchor and two handles. Neighbours wrap, so point 0 uses the last point
	/// as its previous and the last point uses point 0 as its next; GetSegmentPoints later
	/// overrides the ends for open paths. controlPoint2 leans toward the next point and
	/// controlPoint1 toward the previous one.
	/// </summary>
	public virtual CameraTravelManagerPathCurveStruct CalculateCurvePoints( CameraTravelManagerPathCurveStruct curveStruct, Vector3[] pathPointPositions, float curveSmoothness )
	{
		curveStruct.curvePoints = new CurvePointStruct[pathPointPositions.Length];
		for (int i = 0; i < pathPointPositions.Length; i++)
		{
			curveStruct.curvePoints[i] = new CurvePointStruct();
			curveStruct.curvePoints[i].originalPosition = pathPointPositions[i];
			
			int i0 = i + 1;
			int iN1 = i - 1;
			
			if(i0 >= pathPointPositions.Length) i0 = 0;
			if(iN1 < 0) iN1 = pathPointPositions.Length - 1;
			
			curveStruct.curvePoints[i].anchorPosition = pathPointPositions[i];
			
			Vector3 dirA = Vector3.Lerp( pathPointPositions[i], pathPointPositions[i0], 0.5f );
			Vector3 dirN = Vector3.Lerp( pathPointPositions[i], pathPointPositions[iN1], 0.5f );
			float dirAN = Vector3.Distance(dirA, dirN);
			
			float disA = Vector3.Distance( pathPointPositions[i], pathPointPositions[i0] );
			float disN = Vector3.Distance( pathPointPositions[i], pathPointPositions[iN1] );
			
			// The handle length is split in proportion to the two neighbour distances. For
			// example, with disA=2, disN=6 and a midpoint gap dirAN=4 at smoothness 0.5, disP1 =
			// 2*4/8*0.5 = 0.5 and disP2 = 6*4/8*0.5 = 1.5. If both neighbours coincide with the
			// point, both handle lengths are zero.
			float disSum = disA + disN;
			float disP1 = disSum > 0f ? (disA * dirAN) / disSum * curveSmoothness : 0f;
			float disP2 = disSum > 0f ? (disN * dirAN) / disSum * curveSmoothness : 0f;
			
			
			// avgDir is the centre between the two neighbour midpoints, so both handle directions
			// run along the line joining those midpoints, giving a shared tangent through the
			// point. If the midpoints coincide, the normalized zero vector collapses both handles
			// onto the point.
			Vector3 avgDir = Vector3.Lerp( dirA, dirN, 0.5f );
			
			Vector3 newDir1 = dirA - avgDir;
			Vector3 newDir2 = dirN - avgDir;
			
			curveStruct.curvePoints[i].controlPoint2 = pathPointPositions[i] + newDir1.normalized * disP1;
			curveStruct.curvePoints[i].controlPoint1 = pathPointPositions[i] + newDir2.normalized * disP2;
		}
		
		return curveStruct;
	}
	
	/// <summary>
	/// A pair found only in the reversed lists walks the path backwards, matching the backward
	/// lookup in GetCameraPathData. The start uses the from camera's current pose and the end uses
	/// the to camera's original pose in play mode. fullPath therefore always has at least two
	/// entries.
	/// </summary>
	public virtual void GetCurvePoints( kCameraControl fromCamera, kCameraControl toCamera, int segmentCount, float curveSmoothness )
	{
		int i = 0;
		fullPath = new CameraTravelManagerPathPointStruct[0];
		fullPath = Enumerable.ToArray(Enumerable.Concat(fullPath, new  CameraTravelManagerPathPointStruct[] { GetPathPointStruct( fromCamera ) }));
		
		if(IsCameraInArray( fromCamera, fromCameras ) && IsCameraInArray( toCamera, toCameras ))
		{
			for (i = 0; i < path.Length; i++)
			{
				path[i].GetPositions();
				fullPath = Enumerable.ToArray(Enumerable.Concat(fullPath, new  CameraTravelManagerPathPointStruct[] { path[i] }));
			}
		}else
		{
			for (i = path.Length - 1; i > -1; i--)
			{
				path[i].GetPositions();
				fullPath = Enumerable.ToArray(Enumerable.Concat(fullPath, new  CameraTravelManagerPathPointStruct[] { path[i] }));
			}
		}
		
		fullPath = Enumerable.ToArray(Enumerable.Concat(fullPath, new  CameraTravelManagerPathPointStruct[] { GetPathPointStruct( toCamera, true ) }));
		
		Transform[] pathPoints          = new Transform[0];
		Transform[] pathPointsTargets   = new Transform[0];
		Vector3[] pathPointsPositions        = new Vector3[0];
		Vector3[] pathPointsTargetPositions  = new Vector3[0];
		// Splits fullPath into parallel arrays with one index per path entry. Both curves thus get
		// the same number of points and, with the same segmentCount, the same number of samples.
		for (i = 0; i < fullPath.Length; i++)
		{
			pathPoints           = Enumerable.ToArray(Enumerable.Concat(pathPoints, new Transform[] { fullPath[i].pathPoint }));
			pathPointsTargets    = Enumerable.ToArray(Enumerable.Concat(pathPointsTargets, new Transform[] { fullPath[i].pathPointTarget }));
			pathPointsPositions        = Enumerable.ToArray(Enumerable.Concat(pathPointsPositions, new Vector3[] { fullPath[i].pathPointPosition }));
			pathPointsTargetPositions  = Enumerable.ToArray(Enumerable.Concat(pathPointsTargetPositions, new Vector3[] { fullPath[i].pathPointTargetPosition }));
		}
		
		pathPointCurve           = CalculateCurvePoints( pathPointCurve, pathPointsPositions, curveSmoothness );
		pathPointCurve           = GetSegmentPoints( pathPointCurve, segmentCount );
		
		pathPointTargetCurve     = CalculateCurvePoints( pathPointTargetCurve, pathPointsTargetPositions, curveSmoothness );
		pathPointTargetCurve     = GetSegmentPoints( pathPointTargetCurve, segmentCount );
	}
	
	/// <summary>
	/// Output starts with the first anchor. Each span i to i+1 then adds segmentCount samples at t
	/// = s/segmentCount, with t running from 0 up to but not reaching 1, and the last anchor closes
	/// the list. For example, 4 curve points at segmentCount 24 give 1 + 3*24 + 1 = 74 points, with
	/// the first anchor appearing twice because t=0 returns the span start. The method needs at
	/// least one curve point.
	/// </summary>
	public virtual CameraTravelManagerPathCurveStruct GetSegmentPoints( CameraTravelManagerPathCurveStruct curveStruct, int segmentCount )
	{
		int i = 0;
		
		int i0 = 0;
		
		Vector3 pos = new Vector3();
		
		// With closedPath false, the loop stops at the last point instead of joining it back to
		// the first, and the open-path end handles below apply.
		bool closedPath = false;
		
		curveStruct.curveSegmentPoints = new Vector3[0];
		curveStruct.curveSegmentPoints = Enumerable.ToArray(Enumerable.Concat(curveStruct.curveSegmentPoints, new Vector3[] { curveStruct.curvePoints[0].anchorPosition }));
		for (i = 0; i < curveStruct.curvePoints.Length; i++)
		{
			i0 = i + 1;
			
			if(i0 >= curveStruct.curvePoints.Length)
			{
				if(closedPath)
				{
					i0 = 0;
				}else
				{
					curveStruct.curveSegmentPoints = Enumerable.ToArray(Enumerable.Concat(curveStruct.curveSegmentPoints, new Vector3[] { curveStruct.curvePoints[i].anchorPosition }));
					break;
				}
			}
			
			// A segmentCount below 1 is raised to 1, leaving one sample per span: the span's start
			// anchor.
			if(segmentCount < 1) segmentCount = 1;
			for (int s = 0; s < segmentCount; s++)
			{
				float t = ((float)s + 0f) / (float)segmentCount;

				Vector3 p1 = curveStruct.curvePoints[i].anchorPosition;
				Vector3 p2 = curveStruct.curvePoints[i].controlPoint2;
				
				Vector3 p3 = curveStruct.curvePoints[i0].controlPoint1;
				Vector3 p4 = curveStruct.curvePoints[i0].anchorPosition;
				
				// On an open path, the first span's outgoing handle becomes the midpoint of p1 and
				// p3, and the last span's incoming handle the midpoint of p2 and p4. This replaces
				// handles computed from the wrapped neighbours. With only two points, both rules
				// hit span 0, and p3 uses the already replaced p2.
				if(!closedPath)
				{
					if(i == 0)
					{
						p2 = Vector3.Lerp(p1, p3, 0.5f);
					}
					
					if(i == curveStruct.curvePoints.Length - 2)
					{
						p3 = Vector3.Lerp(p2, p4, 0.5f);
					}
				}
				
				// De Casteljau evaluation of the cubic Bezier p1..p4 at t.
				Vector3 a = Vector3.Lerp(p1, p2, t);
				Vector3 b = Vector3.Lerp(p2, p3, t);
				Vector3 c = Vector3.Lerp(p3, p4, t);
				Vector3 d = Vector3.Lerp(a, b, t);
				Vector3 e = Vector3.Lerp(b, c, t);
				pos = Vector3.Lerp(d, e, t);
				
				curveStruct.curveSegmentPoints = Enumerable.ToArray(Enumerable.Concat(curveStruct.curveSegmentPoints, new Vector3[] { pos }));
			}
		}
		
		return curveStruct;
	}
	
	public virtual bool IsCameraInArray( kCameraControl camera, kCameraControl[] array )
	{
		int i = 0;
		
		for (i = 0; i < array.Length; i++)
		{
			if(camera == array[i]) return true;
		}
		return false;
	}
	
	/// <summary>
	/// Rebuilds the display name by joining path point names with " -&gt; ". An empty slot adds no
	/// name but still gets a separator. A non-positive speedMultiplier is reset to 1, which happens
	/// only when path has at least one entry.
	/// </summary>
	public virtual void SetupCameraTravelManagerData()
	{
		int i = 0;
		name = "";
		
		for (i = 0; i < path.Length; i++)
		{
			if(path[i].pathPoint)
			{
				name += path[i].pathPoint.name;
			}
			
			if(i < path.Length - 1) name += " -> ";
			
			if(speedMultiplier <= 0f)
				speedMultiplier = 1f;
		}
	}
}

[System.Serializable]
public class CameraTravelManagerDebugStruct
{
	/// <summary>
	/// Scrub position along the current path, from 0 at the start to 1 at the end.
	/// </summary>
	[Range(0f, 1f)] public float interpolation = new float();
	public GameObject interpolatedObject;
	public GameObject interpolatedObjectTarget;

	public kCameraControl fromCamera;
	public kCameraControl toCamera;

	public bool getCameraPath;
}

[System.Serializable][ExecuteInEditMode]
public class CameraTravelManager : MonoBehaviour
{
	//Version
	public static string version = "1.0.2";
	
	[HideInInspector] public string additionalProperties;
	public CameraTravelManagerDataStruct[] data = new CameraTravelManagerDataStruct[0];
	
	public CameraTravelManagerDebugStruct debug = new CameraTravelManagerDebugStruct();
	
	public int segmentCount = 24;
	public float curveSmoothness = 0.5f;
	
	/// <summary>
	/// Entry chosen by the last GetCameraPath call, or null if none matched. It refers to an
	/// element of data, so the curves built for it are stored on that entry.
	/// </summary>
	private CameraTravelManagerDataStruct currentTravelData;
	
	private CameraTravelManagerDebugLine[] debugLines = new CameraTravelManagerDebugLine[0];
	
	private kCameraManager cameraManager;
	private TransitionStruct usedTransition;
	
	/// <summary>
	/// Runs in the editor as well as in play mode because of ExecuteInEditMode.
	/// </summary>
	public virtual void Awake()
	{
		cameraManager = FindObjectOfType<kCameraManager>();
		
		CheckTargets();
	}
	
	/// <summary>
	/// Logs a warning naming each assigned from or to camera, in any entry, that has no target;
	/// empty slots are skipped.
	/// </summary>
	public virtual void CheckTargets()
	{
		int i = 0;
		int ii = 0;
		for (i = 0; i < data.Length; i++)
		{
			for (ii = 0; ii < (data[i].fromCameras .Length); ii++)
			{
				if(data[i].fromCameras[ii]) { if(!data[i].fromCameras[ii].target) Debug.LogWarning("A " + data[i].fromCameras[ii].name + " kemerának nincs target megadva. És az baj."); }
			}
			
			for (ii = 0; ii < (data[i].toCameras .Length); ii++)
			{
				if(data[i].toCameras[ii]) { if(!data[i].toCameras[ii].target) Debug.LogWarning("A " + data[i].toCameras[ii].name + " kemerának nincs target megadva. És az baj."); }
			}
		}
	}

	/// <summary>
	/// Expects the parameters in this order: old camera, new camera, change method, sender and
	/// data; only the two cameras are used. Index 2 is unboxed with a cast, so it must hold a
	/// CameraChangeMethod. Transition types other than the three Match kinds receive no path.
	/// </summary>
	public virtual void OnBeforeCameraChange(object[] _params)
	{
		kCameraControl oldCamera = _params[0] as kCameraControl;
		kCameraControl newCamera = _params[1] as kCameraControl;
		CameraChangeMethod _changeMethod = (CameraChangeMethod)_params[2];
		object sender = _params[3];
		object data_ = _params[4];

		if(cameraManager != null && enabled)
		{
			usedTransition = cameraManager.GetTransition( oldCamera, newCamera );
			GetCameraPath(oldCamera, newCamera);

			if(IsTravelDataValid(currentTravelData))
			{
				if(usedTransition.transitionType == TransitionType.Match ||
				   usedTransition.transitionType == TransitionType.FadingMatch ||
				   usedTransition.transitionType == TransitionType.TransformedFadingMatch)
				{
					usedTransition.flyingStruct.pathPoints = currentTravelData.pathPointCurve.curveSegmentPoints;
					usedTransition.flyingStruct.pathPointTargets = currentTravelData.pathPointTargetCurve.curveSegmentPoints;

					usedTransition.speedMultiplier = currentTravelData.speedMultiplier;

					bool _hasFlyingStructBundle = usedTransition.flyingStructBundle.Length > 0;
				}
			}

		}
	}
	
	public virtual void Update()
	{
	}
	
	/// <summary>
	/// Moves the preview object to the scrub position. The target preview reuses the camera curve
	/// as its distance reference, so both previews advance by the same sample index and fraction.
	/// </summary>
	public virtual void UpdateInterpolation()
	{
		if(debug.interpolatedObject && currentTravelData != null)
		{
			debug.interpolatedObject.transform.position = GetPathPoistion( currentTravelData.pathPointCurve.curveSegmentPoints,
                                                                          currentTravelData.pathPointCurve.curveSegmentPoints, debug.interpolation );

			if(debug.interpolatedObjectTarget)
			{
				debug.interpolatedObjectTarget.transform.position = GetPathPoistion( currentTravelData.pathPointTargetCurve.curveSegmentPoints,
                                                                                    currentTravelData.pathPointCurve.curveSegmentPoints, debug.interpolation );
				debug.interpolatedObject.transform.LookAt( debug.interpolatedObjectTarget.transform );
				Debug.DrawLine( debug.interpolatedObject.transform.position, debug.interpolatedObjectTarget.transform.position, Color.magenta );
			}
		}
	}
	
	/// <summary>
	/// Finds the sample index by distance rather than by index. Lengths come from pathPointsTime,
	/// while the returned point is interpolated from pathPoints, so both arrays need matching
	/// indices. With distances 2 and 3 (total 5) and smoothTime 0.6, scrub is 3. The first span
	/// ends at 2 and does not match, so the second gives s = (3-2)/3 ≈ 0.33 between points 1 and 2.
	/// A scrub of 0 matches no span and returns the first point.
	/// </summary>
	public virtual Vector3 GetPathPoistion( Vector3[] pathPoints, Vector3[] pathPointsTime, float smoothTime )
	{
		int i = 0;
		int i0 = 0;
		float s = 0f;
		
		if(pathPoints.Length > 0)
		{
			float timetotal = 0;	
			for (i = 0; i < pathPoints.Length - 1; i++)
			{
				timetotal += Vector3.Distance( pathPointsTime[i], pathPointsTime[i+1] );
			}
		
			if(pathPoints.Length > 0)
			{
				float f = 0f;
				float t = 0f;
				for (i = 0; i < pathPoints.Length - 1; i++)
				{
					float tt = Vector3.Distance( pathPointsTime[i], pathPointsTime[i+1] );
					t += tt;
					float scrub = smoothTime * timetotal;
					if(scrub > f && scrub <= t)
					{
						s = (scrub - f) / tt;
						i0 = i;
						break;
					}else
					{
						f = t;
					}
				}
				
				Vector3 p0 = pathPoints[i0];
				Vector3 p1 = pathPoints[i0 + 1];
				
				return Vector3.Lerp(p0, p1, s);
			}
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Valid means non-null with at least one from camera and one to camera.
	/// </summary>
	public virtual bool IsTravelDataValid( CameraTravelManagerDataStruct travelData )
	{
		if(travelData != null &&
		   travelData.fromCameras.Length > 0 &&
		   travelData.toCameras.Length > 0)
			return true;

		return false;
	}
	
	/// <summary>
	/// Picks the matching entry and, if it is valid, builds its curves in place using this
	/// component's segmentCount and curveSmoothness.
	/// </summary>
	public virtual void GetCameraPath( kCameraControl fromCamera, kCameraControl toCamera )
	{
		currentTravelData = new CameraTravelManagerDataStruct();
		currentTravelData = GetCameraPathData(fromCamera, toCamera);
		
		if(IsTravelDataValid(currentTravelData))
			currentTravelData.GetCurvePoints(fromCamera, toCamera, segmentCount, curveSmoothness);
	}
	
	public virtual void SetupCameraTravelManagerData()
	{
		int i = 0;
		for (i = 0; i < data.Length; i++)
		{
			data[i].SetupCameraTravelManagerData();
		}
	}
	
	/// <summary>
	/// Forward matches in any entry win over backward matches. Within each pass, the first entry in
	/// array order is returned, and null is returned when nothing matches.
	/// </summary>
	public virtual CameraTravelManagerDataStruct GetCameraPathData( kCameraControl fromCamera, kCameraControl toCamera )
	{
		int i;
		for (i = 0; i < data.Length; i++)
		{
			if(IsCameraInArray(fromCamera, data[i].fromCameras) &&
			   IsCameraInArray(toCamera, data[i].toCameras))
			{
				return data[i];
			}
		}
		
		for (i = 0; i < data.Length; i++)
		{
			if(IsCameraInArray(fromCamera, data[i].toCameras) &&
			   IsCameraInArray(toCamera, data[i].fromCameras))
			{
				return data[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Uses Unity's object equality, so a null camera matches an empty slot.
	/// </summary>
	public virtual bool IsCameraInArray( kCameraControl camera, kCameraControl[] array )
	{
		int i = 0;
		
		for (i = 0; i < array.Length; i++)
		{
			if(camera == array[i]) return true;
		}
		return false;
	}
	
	public virtual void UpdateDebugLines()
	{
	}
	
	public virtual void ResetDebugLines()
	{
	}
	
	public virtual void AddDebugLine( Vector3 from, Vector3 to, Color color )
	{
	}
}
