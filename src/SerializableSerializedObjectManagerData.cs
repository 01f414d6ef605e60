/*
 * Snapshots a SerializedObjectManager's list of snapshot-and-GameObject pairs, together with its
 * transform. Setup rebuilds the list from new SerializedObjectDataDirectory entries and copies
 * only the serializedObject and gameObject references. Names and flags are therefore not kept.
 * Apply writes the list back to the manager position by position.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class SerializableSerializedObjectManagerData : SerializableTransformData
{
	public SerializedObjectDataDirectory[] data;
	
	/// <summary>
	/// Starting with an empty list means Apply loops zero times if Setup has never run.
	/// </summary>
	public SerializableSerializedObjectManagerData() : base()
	{
		data = new SerializedObjectDataDirectory[0];
	}
	
	public override void Setup(GameObject objectReference)
	{
		if(objectReference.GetComponent<SerializedObjectManager>())
		{
			Setup(objectReference.GetComponent<SerializedObjectManager>());
			return;
		}
		else
		{
			base.Setup(objectReference);
		}
	}
	
	public override void Apply(GameObject objectReference)
	{
		if(objectReference.GetComponent<SerializedObjectManager>())
		{
			Apply(objectReference.GetComponent<SerializedObjectManager>());
			return;
		}
		
		base.Apply(objectReference);
	}
	
	public virtual void Setup(SerializedObjectManager serializedObjectManager)
	{
		int i = 0;
		base.Setup(serializedObjectManager.gameObject);
		// The list is cleared first, so calling Setup again replaces the earlier entries instead
		// of adding to them.
		data = new SerializedObjectDataDirectory[0];
		for (i=0; i<serializedObjectManager.data.Length; i++)
		{
			data = data.Concat(new SerializedObjectDataDirectory[1] { new SerializedObjectDataDirectory(serializedObjectManager.data[i].serializedObject, serializedObjectManager.data[i].gameObject) }).ToArray();
		}
	}
	
	public virtual void Apply(SerializedObjectManager serializedObjectManager)
	{
		int i = 0;
		base.Apply(serializedObjectManager.gameObject);
		// Position i here maps to position i in the manager: existing slots are overwritten,
		// missing ones are appended, and manager entries past data.Length are left alone. Example:
		// with 5 in the manager and 3 here, slots 0 to 2 are overwritten and 3 to 4 are kept; with
		// 2 there and 4 here, slots 0 to 1 are overwritten and 2 to 3 are appended.
		for (i=0; i<data.Length; i++)
		{
			if(i < serializedObjectManager.data.Length)
			{
				serializedObjectManager.data[i].serializedObject = data[i].serializedObject;
				serializedObjectManager.data[i].gameObject = data[i].gameObject;
			}
			else
			{
				serializedObjectManager.data = serializedObjectManager.data.Concat(new SerializedObjectDataDirectory[1] { new SerializedObjectDataDirectory(data[i].serializedObject, data[i].gameObject) }).ToArray();
			}
		}
	}
}
