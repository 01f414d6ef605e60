/*
 * Names one skin and carries its serialized font and image data for the builder.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyBuilderSerializedData {
	public string name;
	public SerializableGUIFontDatabase serializableGUIFontDatabase;
	public SerializableGUIHierarchyImageDataManager serializableGUIHierarchyImageDataManager;
}
