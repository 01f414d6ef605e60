/*
 * Groups a serialized search data object, word-to-project entries, a Hashtable index and a stored
 * size.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RenderPlayerMenuSearchDataContainer {

	public SerializableRenderPlayerMenuSearchData serializedData;

	public RenderPlayerMenuSearchDataStruct[] searchData = new RenderPlayerMenuSearchDataStruct[0];

	public Hashtable searchDataIndexTable = new Hashtable();

	public int searchDataSize;

}
