/*
 * Plays per-point standing animations as a character follows a path. At start it collects the
 * CharacterPathStageAnimationData on each curve point's anchor and maps every segment point to its
 * curve point. Each frame it turns the path manager's closest segment into a curve point. On
 * reaching a new point it pauses the path manager and feeds it that point's standing clips one by
 * one through idleClip, then sets the point's move clip and resumes movement. Timing uses clip
 * length over playback speed on CharacterWalk's animation.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CharacterPathStageAnimationManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public int closestCurveSegmentIndex;
	public int closestCurvePointIndex;

	public int standingAnimationIndex;
	public float nextTransitionTime;
	public float transitionTimeLeft;

	CharacterPathManager characterPathManager;
	CharacterWalk characterWalk;

	int previousCurvePointIndex;
	int nextCurveSegmentIndex;
	int nextCurvePointIndex;
	/// <summary>
	/// One entry per curve point, null where an anchor lacks the component; built once in Start,
	/// and only while still empty.
	/// </summary>
	CharacterPathStageAnimationData[] stageAnimationData	 = new CharacterPathStageAnimationData[0];
	int[] curvePointIndexes	= new int[0];

	public virtual void Start()
	{
		int index		= 0;
		int curveStage	= 0;

		if (!characterPathManager)
		{
			characterPathManager = GetComponent<CharacterPathManager>();
		}

		if (!characterWalk)
		{
			characterWalk = GetComponent<CharacterWalk>();
		}


		if (characterPathManager && characterPathManager.pathCurve && stageAnimationData.Length == 0)
		{
			for (index = 0; index < characterPathManager.pathCurve.data.curvePoints.Length; index ++)
			{
				CharacterPathStageAnimationData stageAnimationDataData = characterPathManager.pathCurve.data.curvePoints[index].anchor.gameObject.GetComponent<CharacterPathStageAnimationData>();

				stageAnimationData = stageAnimationData.Concat(new CharacterPathStageAnimationData[]{ stageAnimationDataData }).ToArray();
			}


			curveStage = 0;

			curvePointIndexes	= new int[0];


			// A segment point equal to an anchor position takes that curve point's index; points
			// between anchors keep the last one found, so A0, p, p, A1, p map to 0, 0, 0, 1, 1.
			for (index = 0; index < characterPathManager.pathCurve.data.curveSegmentPoints.Length; index ++)
			{
				int subIndex = 0;

				for (subIndex = 0; subIndex < characterPathManager.pathCurve.data.curvePoints.Length; ++ subIndex)
				{
					if (characterPathManager.pathCurve.data.curveSegmentPoints[index] == characterPathManager.pathCurve.data.curvePoints[subIndex].anchor.position)
					{
						curveStage = subIndex;
					}
				}

				curvePointIndexes = curvePointIndexes.Concat(new int[]{ curveStage }).ToArray();
			}
		}

		// -1 means no standing sequence is running.
		standingAnimationIndex	= -1;
	}

	public virtual void StartStandingAnimations()
	{
		standingAnimationIndex = 0;

		characterPathManager.SetTransitionDuration(stageAnimationData[closestCurvePointIndex].standAnimationData[standingAnimationIndex].transitionDuration);
		characterPathManager.idleClip = stageAnimationData[closestCurvePointIndex].standAnimationData[standingAnimationIndex].clip;

		// Clearing moving makes the path manager go idle, where the new idleClip is cross-faded
		// in.
		characterPathManager.moving = false;


		float length = stageAnimationData[closestCurvePointIndex].standAnimationData[standingAnimationIndex].clip.length;
		float speed = characterWalk.anim[stageAnimationData[closestCurvePointIndex].standAnimationData[standingAnimationIndex].clip.name].speed;


		// The next switch is scheduled one transition early so the fade overlaps the clip's end;
		// length 3, speed 1.5 and transition 0.5 give 3 / 1.5 - 0.5 = 1.5 seconds from now.
		nextTransitionTime = Time.time + (length / speed) - stageAnimationData[closestCurvePointIndex].standAnimationData[standingAnimationIndex].transitionDuration;
	}

	/// <summary>
	/// The path manager picks up the new clip because walkClip no longer matches its lastWalkClip.
	/// </summary>
	public virtual void SetMovingAnimation()
	{
		characterPathManager.walkClip	= stageAnimationData[closestCurvePointIndex].moveAnimationData.clip;
		characterWalk.walkClip			= stageAnimationData[closestCurvePointIndex].moveAnimationData.clip;
	}

	public virtual void UpdateStandingAnimations()
	{
		if (standingAnimationIndex > -1)
		{
			// Negative until the scheduled switch, positive after it.
			transitionTimeLeft = Time.time - nextTransitionTime;

			int nextStandingAnimationIndex = standingAnimationIndex + 1;

			if (nextStandingAnimationIndex >= stageAnimationData[closestCurvePointIndex].standAnimationData.Length)
			{
				nextStandingAnimationIndex = -1;
			}


			// After the last standing clip, the point's walk clip is set and the character resumes
			// moving. standingAnimationIndex is reset to -1.
			if (Time.time > nextTransitionTime)
			{
				if (standingAnimationIndex == -1 || nextStandingAnimationIndex == -1)
				{
					SetMovingAnimation();

					characterPathManager.moving	= true;
					standingAnimationIndex		= -1;
				}
				else
				{
					float length	= stageAnimationData[closestCurvePointIndex].standAnimationData[nextStandingAnimationIndex].clip.length;
					float speed		= characterWalk.anim[stageAnimationData[closestCurvePointIndex].standAnimationData[nextStandingAnimationIndex].clip.name].speed;

					characterPathManager.SetTransitionDuration(stageAnimationData[closestCurvePointIndex].standAnimationData[nextStandingAnimationIndex].transitionDuration);
					characterPathManager.idleClip = stageAnimationData[closestCurvePointIndex].standAnimationData[nextStandingAnimationIndex].clip;

					// Adding to the scheduled time instead of Time.time keeps the sequence from
					// drifting when a frame arrives late.
					nextTransitionTime		+= (length / speed) - stageAnimationData[closestCurvePointIndex].standAnimationData[nextStandingAnimationIndex].transitionDuration;
					standingAnimationIndex	= nextStandingAnimationIndex;
				}
			}
		}
	}

	public virtual void Update()
	{
		bool atTransition = false;

		if (characterPathManager)
		{
			closestCurveSegmentIndex	= characterPathManager.GetClosestCurveSegmentIndex();
			closestCurvePointIndex		= curvePointIndexes[closestCurveSegmentIndex];


			// Compares with last frame's next point before it is refreshed below, so arrival fires
			// once per new point; previousCurvePointIndex starts at 0, so the first point never
			// triggers.
			if (closestCurvePointIndex == nextCurvePointIndex && closestCurvePointIndex > previousCurvePointIndex)
			{
				atTransition			= true;

				previousCurvePointIndex	= closestCurvePointIndex;
			}


			nextCurveSegmentIndex	= characterPathManager.GetNextCurveSegmentIndex();
			nextCurvePointIndex		= curvePointIndexes[nextCurveSegmentIndex];


			if (closestCurvePointIndex < stageAnimationData.Length && nextCurvePointIndex < stageAnimationData.Length)
			{
				if (atTransition)
				{
					if (stageAnimationData[closestCurvePointIndex] && stageAnimationData[closestCurvePointIndex].standAnimationData.Length > 0)
					{
						StartStandingAnimations();
					}
					else if (stageAnimationData[closestCurvePointIndex])
					{
						// A point with data but no standing clips only swaps the walk clip without
						// stopping.
						SetMovingAnimation();
					}
				}
			}


			UpdateStandingAnimations();
		}
	}
}
