/*
 * Serializable pairing of a skin id with its asset-bundle text.
 */
using UnityEngine;

[System.Serializable]
public class InternalFileSkinStruct {

	public string id = "";
	public TextAsset assetBundleText;

}
