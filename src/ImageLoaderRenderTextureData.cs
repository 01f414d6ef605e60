/*
 * Keeps a render texture at its first size times a skin scale, and replaces it and retargets its
 * camera when that size changes.
 */
using System;
using UnityEngine;

[Serializable]
public class ImageLoaderRenderTextureData
{
	public RenderTexture renderTexture;
	public Vector2 baseSize;
	public Camera renderCamera;
	public int index;

	public ImageLoaderRenderTextureData(Texture _renderTexture, Camera _renderCamera, int _index)
	{
		renderTexture = _renderTexture as RenderTexture;
		renderCamera = _renderCamera;
		index = _index;
		
		if (renderTexture)
		{
			// baseSize is set only when the texture is a RenderTexture, and UpdateSize relies on
			// it.
			baseSize = new Vector2(renderTexture.width, renderTexture.height);
		}
	}
	
	public virtual void UpdateSize(float skinSize)
	{
		// Base 256×128 at skinSize 1.5 gives 384×192; when the size already matches, nothing is
		// done.
		if (renderTexture.width != Mathf.FloorToInt(baseSize.x * skinSize) || renderTexture.height != Mathf.FloorToInt(baseSize.y * skinSize))
		{
			renderTexture.Release();
			// The new texture has a 24-bit depth buffer.
			renderTexture = new RenderTexture(Mathf.FloorToInt(baseSize.x * skinSize), Mathf.FloorToInt(baseSize.y * skinSize), 24);
			renderCamera.targetTexture = renderTexture;
			renderTexture.name = renderCamera.name + "_renderTexture";
		}
	}
}
