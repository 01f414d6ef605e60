/*
 * Serializable component holding only a hidden additionalProperties string.
 */
using UnityEngine;

[System.Serializable]
public class TitleScript : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
}
