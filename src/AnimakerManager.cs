/*
 * Lists and creates AnimakerCurve children of this object and marks it with a Scene view icon.
 */
using UnityEngine;

[System.Serializable]
public class AnimakerManager : MonoBehaviour
{
	public AnimationClip animakerClip;

	public virtual AnimakerCurve[] GetCurves () {
		return GetComponentsInChildren<AnimakerCurve>();
	}

	public virtual void AddCurve () {
		// The count is taken before adding, so with two curves the new one is named number 2.
		GameObject newCurveObject = new GameObject("New Animaker Curve " + GetCurves().Length, typeof(AnimakerCurve));
		newCurveObject.transform.parent = transform;
	}

	public virtual void OnDrawGizmos () {
		Gizmos.DrawIcon (transform.position, "animaker-gizmo.png", true);
	}

}
