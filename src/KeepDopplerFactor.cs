/*
 * A component holding only a hidden additionalProperties string, with no behavior.
 */
using UnityEngine;

[System.Serializable]
public class KeepDopplerFactor : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
}
