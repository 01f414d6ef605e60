/*
 * Resizes this object's RectTransform to its current width and to the parent's height minus obj's
 * height. It re-anchors to middle-centre first and keeps the original local position.
 */
using System;
using UnityEngine;
using Prototype.Scripts.HelixUI.Utility.RectTransforms.Static;

#pragma warning disable 1591

[Serializable]
public class SetScrollBasedOnObject : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;

	public GameObject obj;

	public virtual void SetScrollBasedOnObjects() {
		RectTransform scroll = gameObject.GetComponent<RectTransform>();
		RectTransform objScroll = obj.GetComponent<RectTransform>();
		Vector3 pos = scroll.localPosition;

		RectTransform parentScroll = gameObject.transform.parent.gameObject.GetComponent<RectTransform>();

		RectTransformAnchorPresets.ApplyAnchorPreset(scroll, TextAnchor.MiddleCenter, false, false);

		// Example: a parent 800 tall and an obj 120 tall give a height of 680.
		Vector2 scrollSize = new Vector2(scroll.rect.width, parentScroll.rect.height - objScroll.rect.height);

		Canvas.ForceUpdateCanvases();

		scroll.sizeDelta = scrollSize;

		// Restores the local position captured before the anchor preset and the resize.
		scroll.localPosition = pos;


	}
}
