/*
 * Holds one hidden serialized string and runs in edit mode too.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class SpriteManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties = null;
}
