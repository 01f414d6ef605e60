using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable()]
public class AnaglyphRenderCamera : MonoBehaviour {
	[HideInInspector()]
	public string additionalProperties;
	public Material anaglyphMaterial = null;
	protected Material contrastMaterial = null;
	private Camera cameraComponent = null;

	void Awake () {
		cameraComponent = GetComponent<Camera>();
   	}

	public virtual void Start () {
		if (!(bool)anaglyphMaterial) {
			anaglyphMaterial = k.anaglyph.GetMaterial();
		}
		contrastMaterial = k.contrast.GetMaterial();
	}

	public virtual void SetAnaglyphMaterial (Material _anaglyphMaterial) {
		anaglyphMaterial = _anaglyphMaterial;
	}

	public virtual void OnPreRender () {
			if ((k.anaglyph.activated) &&  (bool)anaglyphMaterial) {
				GL.PushMatrix();
				GL.LoadOrtho();
				for (int i=0; i<anaglyphMaterial.passCount; i++) {
					anaglyphMaterial.SetPass(i);
					GL.Begin(GL.QUADS);
					GL.TexCoord2(0.0f, 0.0f); GL.Vertex3(0.0f, 0.0f, 0.0f);
					GL.TexCoord2(1.0f, 0.0f); GL.Vertex3(1.0f, 0.0f, 0.0f);
					GL.TexCoord2(1.0f, 1.0f); GL.Vertex3(1.0f, 1.0f, 0.0f);
					GL.TexCoord2(0.0f, 1.0f); GL.Vertex3(0.0f, 1.0f, 0.0f);
					GL.End();
				}
				GL.PopMatrix();
			}

			if (kGlobals.contrastVisible && (bool)contrastMaterial) {
				RenderTexture target = cameraComponent.targetTexture;
				if ((bool)target) {
					RenderTexture temp = RenderTexture.GetTemporary(target.width, target.height, 0, target.format);
					Graphics.Blit(target, temp);
					Graphics.Blit(temp, target, contrastMaterial);
					RenderTexture.ReleaseTemporary(temp);
				} else {
					Graphics.Blit(target, target, contrastMaterial);
				}
			}
	}
}
