using System;
using UnityEngine;

/// <summary>
/// Screenshot post effect.
/// </summary>
[System.Serializable]
public class ScreenshotPost : MonoBehaviour {

	/// <summary>
	/// The additional properties helper string.
	/// </summary>
	[HideInInspector]
	public	string			additionalProperties;
	/// <summary>
	/// The material reference.
	/// </summary>
	public	Material		material;

	/// <summary>
	/// Called when image is rendered.
	/// </summary>
	/// <param name="source">Image data source.</param>
	/// <param name="destination">Image data destination.</param>
	public virtual void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// Works only on a camera object. Every rendered frame passes through material on its way
		// to destination.
		Graphics.Blit(source, destination, material);
	}

}
