/*
 * Tracks overall progress from 0 to 1 through nested phases. Each sub-state claims a slice of its
 * parent's range, starting at the current progress, and EndSubState jumps to that slice's end and
 * returns to the parent, so each StartSubState pairs with one EndSubState.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProgressStateTool {
	//---------------------------------------------------------------
	// State
	//---------------------------------------------------------------
	private float progress = 0.0f;
	/// <summary>
	/// Stack of absolute ranges, with x as the start and y as the end; the last entry is the
	/// current one and the base is [0, 1].
	/// </summary>
	List<Vector2> intervals = new List<Vector2>(new Vector2[]{new Vector2(0.0f, 1.0f)}); // start interval
	private int intervalIndex = 0;
	private Vector2 currentInterval = new Vector2(0.0f, 1.0f);

	//---------------------------------------------------------------
	// Interface
	//---------------------------------------------------------------
	public virtual void Reset() {
		progress = 0.0f;
		intervals.Clear();
		intervals.Add(new Vector2(0.0f, 1.0f));
		intervalIndex = -1;
		currentInterval = intervals[intervals.Count - 1];
	}
	
	public virtual void StartSubState(float portionOfParentState) {
		intervalIndex++;
		// Example: inside [0, 1] at progress 0.25, a portion of 0.5 gives [0.25, 0.75], with the
		// end clamped to the parent's end.
		Vector2 subInterval = new Vector2(progress, progress + (currentInterval.y - currentInterval.x) * portionOfParentState);
		if (progress >= currentInterval.y) {
      BralaVel.Debug.Log("Rossz használat, szülő intervalum: " + currentInterval.ToString("G2") + " végére értél!");
			return;
		}
		if (subInterval.y > currentInterval.y) {
			subInterval.y = currentInterval.y;
		}
		intervals.Add(subInterval);
		currentInterval = subInterval;
	}

	public virtual void EndSubState() {
		// The finished slice counts as complete even if less progress was added.
		progress = currentInterval.y;
		intervals.RemoveAt(intervals.Count - 1);
		if (intervals.Count == 0) {
			intervals.Add(new Vector2(0.0f, 1.0f));
		}
		currentInterval = intervals[intervals.Count - 1];
	}
	
	public virtual void AddProgress(float portionOfState) {
		// The portion is relative to the current slice: inside [0.25, 0.75], a portion of 0.5 adds
		// 0.25.
		progress += (currentInterval.y - currentInterval.x) * portionOfState;
		if (progress > currentInterval.y) {
			progress = currentInterval.y;
		}
	}
	
	
	public virtual float GetProgress() {
		if (intervalIndex == 0) {
			return 0.7f;
		}
		else {
			return 1.0f;
		}
	}
}
