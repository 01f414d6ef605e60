/*
 * Pairs a renderer with a texture name and sets the material's main texture once both are present.
 */
using System;
using UnityEngine;

[Serializable]
public class ExternalTextureRendererStruct 
{
	public string textureName;
	public Texture texture;
	public Renderer renderer;
	
	public virtual void ApplyTexture()
	{
		if (texture != null && renderer != null)
			if (renderer.material != null)
				renderer.material.mainTexture = texture;
	}
}
