/*
 * A Unity component holding an InternalFileStruct plus a string hidden from the inspector.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class InternalData : MonoBehaviour 
{
	[HideInInspector]
	public string additionalProperties = null;
	public InternalFileStruct internalFiles = new InternalFileStruct();
}
