/*
 * Fills a GUIHierarchyImageDataManager from serialized data while the editor is not playing,
 * applying each assignment once and then clearing it. Every serialized image entry becomes a child
 * GameObject with a GUIHierarchyImageData component whose left-to-right and right-to-left state
 * sets are built through virtual converters, which subclasses may override. A chunked string
 * buffer can collect debug text, and it is logged at the end of each load.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class GUIHierarchyImageDataSerializedDataManager : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;

	public GUIHierarchyImageDataManager guiHierarchyImageDataManager = null;

	public SerializableGUIHierarchyImageDataManager serializedData;

	private string[] debugSerializedData = new string[0];
	/// <summary>
	/// Number of calls to AddDebugSerializedDataString that share one array slot before writing
	/// moves on to the next slot.
	/// </summary>
	private int debugSerializedDataMaxLength = 100;

	private string usedPath;

	virtual public void Update(){
		if( Application.isPlaying == false ){
			if( serializedData != null && guiHierarchyImageDataManager != null ){
				UseSerializedData( serializedData );
				serializedData = null;
			}
		}
	}

	protected GUIHierarchyImageData newImageData;
	virtual public GUIHierarchyImageSpriteStruct GetGUIHierarchyImageSpriteStruct( GUIHierarchyImageSpriteStructSerialized imageSpriteStructSerialized ){
		return new GUIHierarchyImageSpriteStruct();
	}

	virtual public GUIHierarchyImageDataStruct GetGUIHierarchyImageDataStruct( GUIHierarchyImageDataStructSerialized serializedImageDataStruct ){
		GUIHierarchyImageDataStruct imageDataStruct = new GUIHierarchyImageDataStruct();
		imageDataStruct.normal = GetGUIHierarchyImageSpriteStruct( serializedImageDataStruct.normal );
		imageDataStruct.active = GetGUIHierarchyImageSpriteStruct( serializedImageDataStruct.active );
		imageDataStruct.hoverNormal = GetGUIHierarchyImageSpriteStruct( serializedImageDataStruct.hoverNormal );
		imageDataStruct.hoverActive = GetGUIHierarchyImageSpriteStruct( serializedImageDataStruct.hoverActive );
		return imageDataStruct;
	}

	private int debugSerializedDataCounter = 0;
	private int debugSerializedDataIndex = 0;
	/// <summary>
	/// Pads the array with empty strings until the current index exists, appends while the counter
	/// is below the limit, and otherwise resets the counter and advances the index; with the limit
	/// of 100, calls 1 to 100 fill slot 0.
	/// </summary>
	virtual public void AddDebugSerializedDataString( string newString ){
		while( debugSerializedData.Length <= debugSerializedDataIndex ){
			debugSerializedData = debugSerializedData.Concat( new string[]{ "" } ).ToArray();
		}
		if( debugSerializedDataCounter < debugSerializedDataMaxLength ){
			debugSerializedData[ debugSerializedDataIndex ] += newString;
		}else{
			debugSerializedDataCounter = 0;
			debugSerializedDataIndex++;
		}
		debugSerializedDataCounter++;
	}
	virtual public void PringStringArray( string[] array ){
		int i = 0;
		i = 0; while( i < array.Length ){
			Debug.Log( array[ i ] );
			i++;
		}
	}

	/// <summary>
	/// Appends to the manager's existing imageData rather than replacing it, and each new object
	/// sits at the parent's origin with zero rotation and unit scale. The debug buffer is emptied
	/// first so the log at the end covers only this load.
	/// </summary>
	virtual public void UseSerializedData( SerializableGUIHierarchyImageDataManager serializedData ){
		int i = 0;
		guiHierarchyImageDataManager.name = serializedData.name;
		guiHierarchyImageDataManager.id = serializedData.id;
		guiHierarchyImageDataManager.imageScale = serializedData.imageScale;

		debugSerializedData = new string[0];

		i = 0; while( i < serializedData.imageData.Length ){
			newImageData = new GameObject( serializedData.imageData[ i ].id ).AddComponent<GUIHierarchyImageData>();
			newImageData.id = serializedData.imageData[ i ].id;
			newImageData.transform.parent = guiHierarchyImageDataManager.transform;
			newImageData.transform.localPosition = Vector3.zero;
			newImageData.transform.localEulerAngles = Vector3.zero;
			newImageData.transform.localScale = Vector3.one;
			newImageData.ltr = GetGUIHierarchyImageDataStruct( serializedData.imageData[ i ].ltr );
			newImageData.rtl = GetGUIHierarchyImageDataStruct( serializedData.imageData[ i ].rtl );
			guiHierarchyImageDataManager.imageData = guiHierarchyImageDataManager.imageData.Concat( new GUIHierarchyImageData[]{ newImageData } ).ToArray();
			i++;
		}

		PringStringArray( debugSerializedData );
	}

	/// <summary>
	/// Replaces every occurrence of the rename source with the target, only when both are
	/// non-empty; for example, from "Old" and to "New" turn "Old/a.png" into "New/a.png".
	/// </summary>
	virtual public string ModifyPath( string path ){
		string _return = path;
		if( serializedData.pathRenameData.from != null && serializedData.pathRenameData.from != "" && serializedData.pathRenameData.to != null && serializedData.pathRenameData.to != "" ){
			_return = path.Replace( serializedData.pathRenameData.from, serializedData.pathRenameData.to );
		}
		return _return;
	}
}
