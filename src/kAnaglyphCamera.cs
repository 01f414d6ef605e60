using System;
using UnityEngine;

[System.Serializable()]
[AddComponentMenu("Teltatix Assets NG/Dynamic/AnaglyphCamera")]
public class kAnaglyphCamera : kAsset {
	private Texture2D texture = null;
	private Camera m_camera = null;
	void Awake () {
		m_camera = GetComponent<Camera>();
   	}

	public virtual void SetBackgroundTexture (Texture2D _texture) {
		texture = _texture;
	}

	public virtual void OnPreRender () {
		if ((bool)texture) {
           Graphics.Blit(texture, m_camera.targetTexture);
		}
	}
}
