/*
 * One entry in a SerializedObjectManager's list: a transform snapshot paired with its GameObject,
 * plus a name and four action flags.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class SerializedObjectDataDirectory
{
	public string name;
	public bool addTransform = false;
	public bool resetTransformList = false;
	public bool updateSerializedObject = false;
	public bool restoreSerializedData = false;
	
	public SerializableTransformData serializedObject;
	
	/// <summary>
	/// FormerlySerializedAs lets data saved under the key object load into gameObject.
	/// </summary>
	[FormerlySerializedAs("object")]
	public GameObject gameObject;
	
	/// <summary>
	/// Only the two references are set; the name stays null and every flag stays false.
	/// </summary>
	public SerializedObjectDataDirectory(SerializableTransformData _serializedObject, GameObject _object)
	{
		serializedObject = _serializedObject;
		gameObject = _object;
	}
}
