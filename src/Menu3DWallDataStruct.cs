/*
 * Serializable settings pairing wall data text with a build flag and excluded elements.
 */
using UnityEngine;

[System.Serializable]
public class Menu3DWallDataStruct
{
	public UnityEngine.TextAsset wallData;
	public bool createWall;

	public Menu3DElement[] excludedElements = new Menu3DElement[0];
}
