/*
 * Stores inspector-editable settings for creating and loading a bundle from GameObjects; the
 * component runs in edit mode but has no methods.
 */
using UnityEngine;


[System.Serializable]
public class GUIHierarchyBundleBuilderCreateStruct
{
	public GameObject[] targets = new GameObject[0];
	/// <summary>
	/// Typed as object, so Unity's serializer does not save this field.
	/// </summary>
	public object prefab;
	public bool createBundle = false;
}

[System.Serializable]
public class GUIHierarchyBundleBuilderLoadStruct
{
	public GameObject bundleInstance;
	public float loadingTime;
	public float instantiateTime;
	public bool loadBundle = false;
}

[System.Serializable]
[ExecuteInEditMode]
public class GUIHierarchyBundleBuilder : MonoBehaviour
{
	public GUIHierarchyBundleBuilderCreateStruct createBundle = new GUIHierarchyBundleBuilderCreateStruct();
	public GUIHierarchyBundleBuilderLoadStruct loadBundle = new GUIHierarchyBundleBuilderLoadStruct();

	/// <summary>
	/// Saved with the component but hidden from the default inspector.
	/// </summary>
	[HideInInspector]
	public string additionalProperties; 
}
