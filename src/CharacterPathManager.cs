/*
 * Drives a character along a PathCurve. In play mode it rotates the character toward the next
 * curve point ahead each frame and plays walk or idle. It stops when a block object is in front, a
 * non-looping path ends, or moving is cleared. Clip changes on a legacy Animation are queued as
 * cross-fades and advanced every frame, while an Animator only gets its Speed parameter. In edit
 * mode it fills default references, labels block objects and draws their radii as gizmo circles.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
[ExecuteInEditMode()]
public class CharacterPathManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public float characterRadius = 1.0f;
	public float rotatingSpeed = 1.0f;
	public float walkSpeed = 1.0f;

	public Transform characterTransform;
	public Animation characterAnimation;
	public AnimationClip idleClip;
	public AnimationClip walkClip;

	public CharacterPathBlockObject[] blockObjects = new CharacterPathBlockObject[0];

	public PathCurve pathCurve;
	public bool destinationReached;
	public bool moving = true;

	/// <summary>
	/// Cross-fades waiting to run, advanced in order by UpdateCrossFade and cleared once all report
	/// done.
	/// </summary>
	AnimationCrossFadeData[] pendingCrossfades = new AnimationCrossFadeData[0];
	/// <summary>
	/// Filled only in play mode, so UpdateCurveDraw changes nothing in the editor.
	/// </summary>
	PathCurve[] allPathCurves = new PathCurve[0];
	float transitionDuration = 0.5f;

	/// <summary>
	/// Index into the curve's segment points; UpdateRotation searches forward starting from it.
	/// </summary>
	int closestCurveSegmentIndex;
	int nextCurveSegmentIndex;

	bool walking;

	Quaternion desiredRotation;

	Animator animator = null;

	/// <summary>
	/// Clips last applied, compared with idleClip and walkClip so that assigning a new clip
	/// triggers a switch even without a walk/idle change.
	/// </summary>
	AnimationClip lastIdleClip;
	AnimationClip lastWalkClip;

	public virtual void Awake()
	{
		if (Application.isPlaying)
		{
			allPathCurves = FindObjectsOfType<PathCurve>();

			if (!animator)
			{
				animator = GetComponent<Animator>();
			}
		}
		else
		{
			if (!characterTransform)
			{
				characterTransform = transform;
			}

			if (!characterAnimation)
			{
				characterAnimation = GetComponent<Animation>();
			}

			lastIdleClip = idleClip;
			lastWalkClip = walkClip;
		}
	}

	public virtual void Start()
	{
	}

#region Set Animation
	public virtual void DoIdle()
	{
		// Acts only when switching from walking or when the idle clip changed, so calling it every
		// frame does not restart the fade.
		if (walking || lastIdleClip != idleClip)
		{
			if (animator)
			{
				animator.SetFloat("Speed", 0.0f);
			}
			else if (characterAnimation && characterAnimation.clip && idleClip)
			{
				// characterAnimation.clip is the component's default clip; a different idle clip
				// gets a queued cross-fade, the same one is just played.
				if (characterAnimation.clip != idleClip)
				{
					ForceCrossFade(characterAnimation, idleClip);
				}
				else
				{
					characterAnimation.Play();
				}

				characterAnimation[idleClip.name].enabled = true;
				characterAnimation[idleClip.name].weight = 1.0f;
			}

			lastIdleClip = idleClip;
		}

		walking = false;
	}

	public virtual void DoWalk()
	{
		// While walking with a default clip other than walkClip, clearing lastWalkClip makes the
		// block below run again on this call.
		if (characterAnimation && characterAnimation.clip && characterAnimation.clip != walkClip && walking)
		{
			lastWalkClip = null;
		}

		if (!walking || lastWalkClip != walkClip)
		{
			if (animator)
			{
				animator.SetFloat("Speed", 1.0f);
			}
			else if (characterAnimation && characterAnimation.clip && walkClip)
			{
				if (characterAnimation.clip != walkClip)
				{
					ForceCrossFade(characterAnimation, walkClip);
				}
				else
				{
					characterAnimation.Play();
				}

				characterAnimation[walkClip.name].enabled = true;
				characterAnimation[walkClip.name].weight = 1.0f;
				characterAnimation[walkClip.name].speed = walkSpeed;
			}

			lastWalkClip = walkClip;
		}

		walking = true;
	}

	public virtual void ForceCrossFade(Animation anim, AnimationClip clip)
	{
		ForceCrossFade(anim, clip, transitionDuration);
	}

	public virtual void ForceCrossFade(Animation anim, AnimationClip clip, float transitionDuration)
	{
		pendingCrossfades = pendingCrossfades.Concat(new AnimationCrossFadeData[]{ new AnimationCrossFadeData(anim, clip, transitionDuration) }).ToArray();
	}

	public virtual void UpdateCrossFade()
	{
		int index = 0;
		bool done = true;


		// Updates queued fades in order and stops at the first unfinished one, so later fades wait
		// for earlier ones; an empty queue counts as done.
		for (index = 0; index < pendingCrossfades.Length; index ++)
		{
			pendingCrossfades[index].UpdateCrossFade();

			if (!pendingCrossfades[index].done)
			{
				done = false;
				break;
			}
		}


		if (done)
		{
			pendingCrossfades = new AnimationCrossFadeData[0];
		}
	}

	public virtual void SetTransitionDuration(float _transitionDuration)
	{
		transitionDuration = _transitionDuration;
	}
#endregion
#region Closest CurvePoint
	public virtual void ResetClosestCurveSegmentIndex()
	{
		closestCurveSegmentIndex	= 0;
	}

	public virtual int GetClosestCurveSegmentIndex()
	{
		return closestCurveSegmentIndex;
	}

	public virtual int GetNextCurveSegmentIndex()
	{
		return nextCurveSegmentIndex;
	}
#endregion
#region On Update
	public virtual void UpdateRotation()
	{
		int index = 0;

		if (pathCurve)
		{
			float closestCurveSegmentDistance = float.PositiveInfinity;

			// The search window covers segmentCount points from the current index, capped at the
			// array end.
			int startIndex	= Mathf.Max(0, closestCurveSegmentIndex);
			int endIndex	= Mathf.Min(startIndex + pathCurve.segmentCount, pathCurve.data.curveSegmentPoints.Length);

			for (index = startIndex; index < endIndex; index ++)
			{
				float distance = Vector3.Distance(pathCurve.data.curveSegmentPoints[index], characterTransform.position);

				// Points within half the character radius are skipped so it aims ahead instead of
				// at the point it stands on; if none qualifies the index stays as it was.
				if (distance < closestCurveSegmentDistance && distance > characterRadius * 0.5f)
				{
					closestCurveSegmentDistance	= distance;

					closestCurveSegmentIndex	= index;
				}
			}


			if (closestCurveSegmentIndex > -1)
			{
				nextCurveSegmentIndex = closestCurveSegmentIndex + 1;

				// Past the last point a looping path wraps both indexes to 0. Otherwise, with 10
				// points, closest 9 gives next 10, which clamps to 8 and 9, and the character
				// turns along that last segment and stops.
				if (nextCurveSegmentIndex >= pathCurve.data.curveSegmentPoints.Length)
				{
					if (pathCurve.loop)
					{
						nextCurveSegmentIndex		= 0;
						closestCurveSegmentIndex	= 0;
					}
					else
					{
						closestCurveSegmentIndex	= pathCurve.data.curveSegmentPoints.Length - 2;
						nextCurveSegmentIndex		= pathCurve.data.curveSegmentPoints.Length - 1;

						destinationReached = true;
						desiredRotation = Quaternion.LookRotation(pathCurve.data.curveSegmentPoints[nextCurveSegmentIndex] - pathCurve.data.curveSegmentPoints[closestCurveSegmentIndex]);
					}
				}


				if (nextCurveSegmentIndex < pathCurve.data.curveSegmentPoints.Length && !destinationReached)
				{
					Debug.DrawLine(pathCurve.data.curveSegmentPoints[nextCurveSegmentIndex], pathCurve.data.curveSegmentPoints[closestCurveSegmentIndex], Color.yellow);
					Debug.DrawLine(pathCurve.data.curveSegmentPoints[nextCurveSegmentIndex], pathCurve.data.curveSegmentPoints[nextCurveSegmentIndex] + Vector3.up * Vector3.Distance(pathCurve.data.curveSegmentPoints[nextCurveSegmentIndex], pathCurve.data.curveSegmentPoints[closestCurveSegmentIndex]), Color.yellow);

					Vector3 lookPosition = pathCurve.data.curveSegmentPoints[nextCurveSegmentIndex] - characterTransform.position;


					// LookRotation of a zero vector has no direction, so the previous target is
					// kept while the character stands exactly on the point.
					if (lookPosition != Vector3.zero)
					{
						desiredRotation = Quaternion.LookRotation(lookPosition);
					}
				}


				// Lerping by deltaTime times rotatingSpeed eases toward the target each frame
				// instead of turning at a fixed angular rate.
				characterTransform.rotation = Quaternion.Lerp(characterTransform.rotation, desiredRotation, Time.deltaTime * rotatingSpeed);
			}
		}
	}

	public virtual void Update()
	{
		int index = 0;

		if (Application.isPlaying)
		{
			bool walk = moving && !IsBlocked() && !destinationReached;

			if (walk)
			{
				UpdateRotation();
				DoWalk();
			}
			else
			{
				DoIdle();
			}

			// DoWalk and DoIdle set Speed only on a state change, so this corrects it each frame
			// when it disagrees with walk.
			if (animator)
			{
				if (walk && animator.GetFloat("Speed") == 0.0f)
				{
					animator.SetFloat("Speed", 1.0f);
				}


				if (!walk && animator.GetFloat("Speed") == 1.0f)
				{
					animator.SetFloat("Speed", 0.0f);
				}
			}
		}
		else
		{
			// In the editor each block object's hidden name is rebuilt from its transform name and
			// radius, e.g. "Door 1.5", as its inspector label.
			for (index = 0; index < blockObjects.Length; index++)
			{
				if (blockObjects[index].transform)
				{
					blockObjects[index].name = blockObjects[index].transform.name + " " + blockObjects[index].radius;
				}
			}
		}


		UpdateCrossFade();
		UpdateCurveDraw();
	}

	public virtual void UpdateCurveDraw()
	{
		int index = 0;
		
		
		for (index = 0; index < allPathCurves.Length; index ++)
		{
			// Only this manager's own curve is marked for drawing; every other found curve is
			// switched off.
			allPathCurves[index].drawCurve = allPathCurves[index] == pathCurve;
		}
	}

	public virtual bool IsBlocked()
	{
		int index = 0;


		for (index = 0; index < blockObjects.Length; index++)
		{
			if (blockObjects[index].IsBlocked(characterTransform, characterRadius))
			{
				return true;
			}
		}

		return false;
	}
#endregion
#region On Draw Gizmos
	public virtual void OnDrawGizmos()
	{
		int index = 0;


		for (index = 0; index < blockObjects.Length; index++)
		{
			if (blockObjects[index].transform)
			{
				DrawCircle(blockObjects[index].transform, blockObjects[index].radius);
			}
		}

		if (characterTransform)
		{
			DrawCircle(characterTransform, characterRadius);
		}
	}

	/// <summary>
	/// Draws a 12-sided polygon of the given radius around the transform's vertical axis, 30
	/// degrees per side, turned with the transform. The parameters shadow the fields so block
	/// objects can use it too.
	/// </summary>
	public virtual void DrawCircle(Transform characterTransform, float characterRadius)
	{
		int index = 0;
		int linesToDraw = 12;


		for (index = 0; index < linesToDraw; index++)
		{
			float lastAnchorAngle = (360.0f / linesToDraw) * index;
			float anchorAngle = (360.0f / linesToDraw) * (index + 1);

			Quaternion lastAnchorRotation	= Quaternion.Euler(0.0f, lastAnchorAngle, 0.0f);
			Quaternion anchorRotation		= Quaternion.Euler(0.0f, anchorAngle, 0.0f);

			Vector3 lastAnchorPosition	= characterTransform.position + characterTransform.rotation * lastAnchorRotation * Vector3.forward * characterRadius;
			Vector3 anchorPosition		= characterTransform.position + characterTransform.rotation * anchorRotation * Vector3.forward * characterRadius;

			Gizmos.DrawLine(lastAnchorPosition, anchorPosition);
		}
	}
#endregion
}
