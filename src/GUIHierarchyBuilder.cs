/*
 * Lets the editor build the default GUI hierarchy on demand: ticking build outside play mode makes
 * the next Update call Build once and clear the flag. Build logs the object's name and hands this
 * object's transform and serialized data to objectData.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class GUIHierarchyBuilder : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	public GUIHierarchyBuilderSerializedData[] serializedData = new GUIHierarchyBuilderSerializedData[0];
	public SerializableGUIHierarchyImageDataManager serializedUniversalImageDataManager;
	public GUIHierarchyBuilderObjectData objectData = new GUIHierarchyBuilderObjectData();
	public bool build = false;

	virtual public void Start(){
	}

	virtual public void Update(){
		if( Application.isPlaying == false ){
			if( build == true ){
				Build();
				build = false;
			}
		}
	}

	virtual public void Build(){
		Debug.Log( "" + gameObject.name + " - Build" );
		objectData.Build( transform, serializedData, serializedUniversalImageDataManager );
    }
}
