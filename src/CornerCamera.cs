/*
 * Renders a corner camera view. Before rendering it fills its target texture with a background
 * texture, and after rendering it applies the contrast material when one is available. Each frame
 * it turns toward the target.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class CornerCamera : MonoBehaviour {
	// #PRAGMA FIELDS BEGIN
	[HideInInspector]
	public string additionalProperties;
	public Texture2D BGTexture;
	public Transform target;
	// #PRAGMA FIELDS END
	[HideInInspector]
	public bool enableContrast;

	public virtual void OnPreRender () {
		if (BGTexture) {
			Graphics.Blit(BGTexture, GetComponent<Camera>().targetTexture);
		}
	}

	public virtual void OnPostRender() {
		if (k.contrast) {
			Material material = k.contrast.GetMaterial();
			if (material) {
				// Applies the contrast material to the finished image via a temporary copy.
				RenderTexture source = RenderTexture.active;
				Camera cam = GetComponent<Camera>();
				// Sized to the camera's pixel size; the copy lets the material read the image
				// while writing back into the same texture.
				RenderTexture temp = RenderTexture.GetTemporary(cam.pixelWidth, cam.pixelHeight, 0);
				Graphics.Blit(source, temp);
				Graphics.Blit(
					temp,
					source,
					material
				);
				// Released every frame right after use, so no texture is kept between renders.
				RenderTexture.ReleaseTemporary(temp);
			}
		}
	}

    public virtual void Update () {
		if (target) {
			// Runs in edit mode too, so the view follows the target while editing.
			transform.LookAt(target);
		}
	}

}
