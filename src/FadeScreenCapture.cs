using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fade screen capture component.
/// </summary>
[AddComponentMenu("Accessories/Misc/FadeScreenCapture")]
[System.Serializable]
public class FadeScreenCapture : MonoBehaviour {

	/// <summary>
	/// The additional properties helper string.
	/// </summary>
	[HideInInspector]
	public	string			additionalProperties;
	/// <summary>
	/// The fade screen reference.
	/// </summary>
	public	FadeScreen		fadeScreen;
	/// <summary>
	/// The grey texture reference.
	/// </summary>
	public	Texture2D		greyTexture;
	/// <summary>
	/// The texture holding the last captured camera view.
	/// </summary>
	private	Texture2D		viewTexture;

	/// <summary>
	/// Gets the camera view.
	/// </summary>
	public virtual IEnumerator GetCameraView () {
		// Waits for the finished frame before reading it. The capture is taken even when
		// fadeScreen is unset.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		if (fadeScreen) {
			fadeScreen.gameObject.GetComponent<GUITexture>().texture = tex;
		}
		if (viewTexture != null) {
			Destroy(viewTexture);
		}
		viewTexture = tex;
	}

	/// <summary>
	/// Gets the grey.
	/// </summary>
	public virtual void GetGrey () {
		// Replaces any captured view on the fade screen with greyTexture.
		if (fadeScreen) {
			fadeScreen.gameObject.GetComponent<GUITexture>().texture = greyTexture;
		}
	}

}
