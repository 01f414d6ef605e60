using UnityEngine;

/// <summary>
/// A pair mapping an old path to a new one.
/// </summary>
[System.Serializable]
public class SerializableGUIHierarchyImageDataManagerPathRenameData {
	public string from;
	public string to;
}
