/*
 * Serializable component holding only a hidden additionalProperties string.
 */
using UnityEngine;

[System.Serializable]
public class GalvoDexAppCenterDummy : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
}
