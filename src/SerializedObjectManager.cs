/*
 * Editor-enabled component holding a list of snapshot-and-GameObject pairs and two flags; it has
 * no methods of its own that read them.
 */
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class SerializedObjectManager : MonoBehaviour
{
	public static string version = "1.0.1";
	[HideInInspector]
	public string additionalProperties;
	
	public bool updateSerializedObject = false;
	public bool restoreSerializedData = false;
	public SerializedObjectDataDirectory[] data = new SerializedObjectDataDirectory[0];
}
