/*
 * Serializable component holding only a hidden additionalProperties string.
 */
using UnityEngine;

[System.Serializable]
public class ScreenshotHolder : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
}
