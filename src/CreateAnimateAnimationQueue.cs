/*
 * Holds only a hidden string and does the same in edit mode.
 */
using UnityEngine;
#pragma warning disable 1591

[ExecuteInEditMode]
[System.Serializable]
public class CreateAnimateAnimationQueue : MonoBehaviour {
	[HideInInspector] public string additionalProperties;
}
