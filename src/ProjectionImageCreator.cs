/*
 * Editor-enabled component whose only data is one string hidden from the inspector.
 */
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class ProjectionImageCreator : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
}
