/*
 * A serializable record pairing a render camera and texture with a menu button and raw image.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class KifestoMainMenuItemData : System.Object {
	public Camera renderCamera;
	public RenderTexture renderTexture;
	public Button button;
	public RawImage rawImage;
}
