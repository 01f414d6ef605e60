using UnityEngine;

/// <summary>
/// Sprite size and border data; path is never set by the copying constructor.
/// </summary>
[System.Serializable]
public class GUIHierarchyImageSpriteStructSerialized {
	public string path;
	public int width;
	public int height;
	/// <summary>
	/// The RectOffset is stored by reference, so later changes to the source border show here too.
	/// </summary>
	public RectOffset visualBorder;

	public GUIHierarchyImageSpriteStructSerialized () { }

	public GUIHierarchyImageSpriteStructSerialized (GUIHierarchyImageSpriteStruct imageSpriteStruct) {
		this.width = imageSpriteStruct.width;
		this.height = imageSpriteStruct.height;
		this.visualBorder = imageSpriteStruct.visualBorder;
	}
}

[System.Serializable]
public class GUIHierarchyImageDataStructSerialized {
	public GUIHierarchyImageSpriteStructSerialized normal;
	public GUIHierarchyImageSpriteStructSerialized active;
	public GUIHierarchyImageSpriteStructSerialized hoverNormal;
	public GUIHierarchyImageSpriteStructSerialized hoverActive;

	public GUIHierarchyImageDataStructSerialized () { }
	
	public GUIHierarchyImageDataStructSerialized (GUIHierarchyImageDataStruct imageDataStruct) {
		this.normal = new GUIHierarchyImageSpriteStructSerialized(imageDataStruct.normal);
		this.active = new GUIHierarchyImageSpriteStructSerialized(imageDataStruct.active);
		this.hoverNormal = new GUIHierarchyImageSpriteStructSerialized(imageDataStruct.hoverNormal);
		this.hoverActive = new GUIHierarchyImageSpriteStructSerialized(imageDataStruct.hoverActive);
	}
}

[System.Serializable]
public class GUIHierarchyImageDataSerialized {
	public string id;
	public GUIHierarchyImageDataStructSerialized ltr = new GUIHierarchyImageDataStructSerialized();
	public GUIHierarchyImageDataStructSerialized rtl = new GUIHierarchyImageDataStructSerialized();
	
	/// <summary>
	/// An empty id falls back to the object name.
	/// </summary>
	public GUIHierarchyImageDataSerialized (GUIHierarchyImageData imageData) {
		this.id = imageData.id != "" ? imageData.id : imageData.name;
		this.ltr = new GUIHierarchyImageDataStructSerialized(imageData.ltr);
		this.rtl = new GUIHierarchyImageDataStructSerialized(imageData.rtl);
	}
}
