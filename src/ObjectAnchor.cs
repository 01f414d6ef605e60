/*
 * Marker component that holds only a hidden additionalProperties string.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class ObjectAnchor : MonoBehaviour
{
    [HideInInspector]
	public string additionalProperties;

}
