/*
 * Creates, under a given parent, the scene objects a GUI hierarchy needs and wires them into a
 * GUIHierarchyManager. Each shared piece (manager, canvas with raycaster and scaler, default
 * layout, event system, asset database) is made only while its reference is still null, so a
 * second Build reuses them. For each serialized entry it makes a font database and an image data
 * manager, each paired with a serialized-data manager that fills it on its own next edit-mode
 * Update, and records the pair as a skin. The last skin becomes the manager's active font database
 * and image data manager.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyBuilderObjectData {
	public GUIHierarchyManager guiHierarchyManager;
	public GUIHierarchyManagerAssetDatabase guiHierarchyManagerAssetDatabase;
	public Canvas canvasDefault;
	public GraphicRaycaster graphicRaycaster;
	public CanvasScaler canvasScaler;
	public EventSystem eventSystem;
	public GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;
	public Transform serializedDataManagerParent;

	/// <summary>
	/// Display name of the entry being processed; after the loop it still holds the last entry's
	/// name, which also labels the universal image data's serialized-data manager.
	/// </summary>
	private string usedName;
	virtual public void Build( Transform _parent, GUIHierarchyBuilderSerializedData[] serializedData, SerializableGUIHierarchyImageDataManager serializedUniversalImageDataManager ){
		int i = 0;
		if( guiHierarchyManager == null ){
			guiHierarchyManager = new GameObject( "_manager_default" ).AddComponent<GUIHierarchyManager>();
			guiHierarchyManager.transform.parent = _parent;
		}
		if( serializedDataManagerParent == null ){
			serializedDataManagerParent = new GameObject( "serializedDataManagers" ).transform;
			serializedDataManagerParent.parent = guiHierarchyManager.transform;
		}
		if( canvasDefault == null ){
			// Passing RectTransform to the GameObject constructor gives the canvas object a
			// RectTransform from the start.
			canvasDefault = new GameObject( "canvasDefault", new System.Type[]{ typeof( RectTransform ) } ).AddComponent<Canvas>();
			canvasDefault.transform.parent = _parent;
		}
		if( canvasDefault != null && graphicRaycaster == null ){
			graphicRaycaster = canvasDefault.gameObject.AddComponent<GraphicRaycaster>();
		}
		if( canvasDefault != null ){
			if( canvasScaler == null ){
				canvasScaler = canvasDefault.gameObject.AddComponent<CanvasScaler>();
			}
			if( guiHierarchyLayoutDefault == null ){
				guiHierarchyLayoutDefault = new GameObject( "layout_default", new System.Type[]{ typeof( RectTransform ) } ).AddComponent<GUIHierarchyLayoutDefault>();
				guiHierarchyLayoutDefault.transform.parent = canvasDefault.transform;
			}
		}
		if( eventSystem == null ){
			eventSystem = new GameObject( "EventSystem" ).AddComponent<EventSystem>();
			eventSystem.transform.parent = _parent;
			eventSystem.gameObject.AddComponent<StandaloneInputModule>();
			eventSystem.gameObject.AddComponent<TouchInputModule>();
		}
		if( guiHierarchyManager != null ){
			if( guiHierarchyManagerAssetDatabase == null ){
				guiHierarchyManagerAssetDatabase = guiHierarchyManager.gameObject.AddComponent<GUIHierarchyManagerAssetDatabase>();
			}
			guiHierarchyManager.canvas = canvasDefault;
			guiHierarchyManager.usedLayout = guiHierarchyLayoutDefault;
			if( guiHierarchyManagerAssetDatabase != null ){
				guiHierarchyManager.assetDatabase = guiHierarchyManagerAssetDatabase;
			}

			GUIFontDatabase newGUIFontDatabase = null;
			GUIHierarchyImageDataManager newGUIHierarchyImageDataManager = null;
			GUIHierarchyManagerSkinDataStruct newGUIHierarchyManagerSkinDataStruct = null;

			i = 0;
			// Unlike the shared objects above, these are created on every call, so running Build
			// twice adds a second set of objects and skin entries.
			while( i < serializedData.Length ){
				usedName = serializedData[ i ].name;
				// An empty name falls back to the image data id; for example, name "" and id
				// "dark" give objects named guiFontDatabase(dark) and imageDataManager(dark).
				if( usedName == "" ){
					usedName = serializedData[ i ].serializableGUIHierarchyImageDataManager.id;
				}
				newGUIFontDatabase = new GameObject( "guiFontDatabase(" + usedName + ")" ).AddComponent<GUIFontDatabase>();
				newGUIFontDatabase.transform.parent = guiHierarchyManager.transform;
				GUIFontDatabaseSerializedDataManager newGUIFontDatabaseSerializedDataManager = new GameObject( "guiFontDatabaseSerializedDataManager(" + usedName + ")" ).AddComponent<GUIFontDatabaseSerializedDataManager>();
				newGUIFontDatabaseSerializedDataManager.transform.parent = serializedDataManagerParent.transform;
				newGUIFontDatabaseSerializedDataManager.guiFontDatabase = newGUIFontDatabase;
				// Handing over the data here does not fill the database yet; the serialized-data
				// manager copies it in its next edit-mode Update.
				newGUIFontDatabaseSerializedDataManager.serializedData = serializedData[ i ].serializableGUIFontDatabase;
				newGUIHierarchyImageDataManager = new GameObject( "imageDataManager(" + usedName + ")" ).AddComponent<GUIHierarchyImageDataManager>();
				newGUIHierarchyImageDataManager.transform.parent = guiHierarchyManager.transform;
				GUIHierarchyImageDataSerializedDataManager newGUIHierarchyImageDataSerializedDataManager = new GameObject( "imageDataManagerSerializedDataManager(" + usedName + ")" ).AddComponent<GUIHierarchyImageDataSerializedDataManager>();
				newGUIHierarchyImageDataSerializedDataManager.transform.parent = serializedDataManagerParent.transform;
				newGUIHierarchyImageDataSerializedDataManager.guiHierarchyImageDataManager = newGUIHierarchyImageDataManager;
				newGUIHierarchyImageDataSerializedDataManager.serializedData = serializedData[ i ].serializableGUIHierarchyImageDataManager;
				newGUIHierarchyManagerSkinDataStruct = new GUIHierarchyManagerSkinDataStruct();
				newGUIHierarchyManagerSkinDataStruct.name = usedName;
				newGUIHierarchyManagerSkinDataStruct.imageDataManager = newGUIHierarchyImageDataManager;
				newGUIHierarchyManagerSkinDataStruct.guiFontDatabase = newGUIFontDatabase;
				guiHierarchyManager.skinData = guiHierarchyManager.skinData.Concat( new GUIHierarchyManagerSkinDataStruct[]{ newGUIHierarchyManagerSkinDataStruct } ).ToArray();

				i++;
			}
			// Both refer to the last entry's objects, or are null when serializedData is empty.
			guiHierarchyManager.imageDataManager = newGUIHierarchyImageDataManager;
			guiHierarchyManager.guiFontDatabase = newGUIFontDatabase;
			// Made only once; when the loop did not run, usedName keeps whatever an earlier call
			// left, or is null, which concatenates as nothing between the parentheses.
			if( guiHierarchyManager.universalImageDataManager == null ){
				newGUIHierarchyImageDataManager = new GameObject( "universalImageDataManager" ).AddComponent<GUIHierarchyImageDataManager>();
				newGUIHierarchyImageDataManager.transform.parent = guiHierarchyManager.transform;
				GUIHierarchyImageDataSerializedDataManager newUNIGUIHierarchyImageDataSerializedDataManager = new GameObject( "universalImageDataManagerSerializedDataManager(" + usedName + ")" ).AddComponent<GUIHierarchyImageDataSerializedDataManager>();
				newUNIGUIHierarchyImageDataSerializedDataManager.transform.parent = serializedDataManagerParent.transform;
				newUNIGUIHierarchyImageDataSerializedDataManager.guiHierarchyImageDataManager = newGUIHierarchyImageDataManager;
				newUNIGUIHierarchyImageDataSerializedDataManager.serializedData = serializedUniversalImageDataManager;
				guiHierarchyManager.universalImageDataManager = newGUIHierarchyImageDataManager;
			}
		}
		// Applied on every call, including to a canvas that already existed: screen-space overlay
		// rendering and 50 reference pixels per unit on the scaler.
		if( canvasDefault != null ){
			canvasDefault.renderMode = RenderMode.ScreenSpaceOverlay;
		}
		if( canvasScaler != null ){
			canvasScaler.referencePixelsPerUnit = 50.0f;
		}
	}
}
