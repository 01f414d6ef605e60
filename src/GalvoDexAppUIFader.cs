/*
 * Fades two CanvasGroups from their current alpha to a target, each with its own duration,
 * stepping once per fixed update. FadeIn stops any running fades first. A group fading in is
 * activated before its first step, and a group fading out is deactivated once it reaches its
 * target.
 */
using System.Collections;
using UnityEngine;

public class GalvoDexAppUIFader : MonoBehaviour {
	[HideInInspector] public string additionalProperties;

	public CanvasGroup uiPanel;
	public CanvasGroup uiDetails; 
	public float panelFade;
	public float detailsFade;

	public void FadeIn()
	{
		StopAllCoroutines ();
		StartCoroutine (FadeCanvasGroup (uiPanel, uiPanel.alpha, 1f, panelFade));
		StartCoroutine (FadeCanvasGroup (uiDetails, uiDetails.alpha, 1f, detailsFade));
	}

	public void FadeOut ()
	{
		StartCoroutine (FadeCanvasGroup (uiPanel, uiPanel.alpha, 0f, panelFade));
		StartCoroutine (FadeCanvasGroup (uiDetails, uiDetails.alpha, 0f, detailsFade));
	}

	public IEnumerator FadeCanvasGroup(CanvasGroup cg, float start, float end, float lerpTime = 1f)
	{
		float _timeStartedLerping = Time.time;
		float timeSinceStarted = Time.time - _timeStartedLerping;
		float percentageComplete = timeSinceStarted / lerpTime;

		if (end > start) {
			cg.gameObject.SetActive (true);
		}

		while (true)
		{
			timeSinceStarted = Time.time - _timeStartedLerping;
			// For example, with lerpTime 0.5, start 0 and end 1, alpha is 0.5 after 0.25 s. The
			// loop ends once the fraction reaches 1.
			percentageComplete = timeSinceStarted / lerpTime;

			float currentValue = Mathf.Lerp(start, end, percentageComplete);

			cg.alpha = currentValue;

			if (percentageComplete >= 1) break;

			yield return new WaitForFixedUpdate();
		}

		// Deactivation happens only on a real fade-out; equal start and end values leave the
		// active state as it is.
		if (end < start) {
			cg.gameObject.SetActive (false);
		}
	}
}
