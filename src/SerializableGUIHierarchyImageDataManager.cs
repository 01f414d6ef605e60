/*
 * Snapshots a GUIHierarchyImageDataManager. Setup copies its id and image scale, then converts
 * each of its image entries into serializable form. The transform fields inherited from
 * SerializableTransformData are not filled here, because base.Setup is never called.
 */
using System.Linq;

[System.Serializable]
public class SerializableGUIHierarchyImageDataManager : SerializableTransformData
{
	public string id;
	public float imageScale = 1.0f;
	
	public GUIHierarchyImageDataSerialized[] imageData = new GUIHierarchyImageDataSerialized[0];
	public SerializableGUIHierarchyImageDataManagerPathRenameData pathRenameData = new SerializableGUIHierarchyImageDataManagerPathRenameData();
	
	public virtual void Setup(GUIHierarchyImageDataManager _object)
	{
		int i = 0;
		id = _object.id;
		imageScale = _object.imageScale;
		for (i=0; i<_object.imageData.Length; i++)
		{
			// Entries keep their source order, and each one is wrapped by the
			// GUIHierarchyImageDataSerialized constructor before it is appended.
			imageData = imageData.Concat(new GUIHierarchyImageDataSerialized[1]{new GUIHierarchyImageDataSerialized(_object.imageData[i])}).ToArray();
		}
	}
	
	public virtual void Apply(GUIHierarchyImageDataManager _object)
	{
	}
	
	public override void ResetTransformList()
	{
	}
}
