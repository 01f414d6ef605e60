/*
 * Editor-enabled component that, like ProjectionImageCreator, holds only one string hidden from
 * the inspector.
 */
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class ProjectionImageCreatorManager : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
}
