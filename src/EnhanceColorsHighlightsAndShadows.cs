/*
 * Publishes two tint colours as global shader colours each frame, even in edit mode, and sets both
 * to black when disabled.
 */
using UnityEngine;

[ExecuteInEditMode, System.Serializable]
public class EnhanceColorsHighlightsAndShadows : MonoBehaviour {
	[Range(0.0f, 1.0f)]
	public float globalStrength = 1.0f;

	[Space(10)]
	public Color32 tintColorDark = Color.grey;
	public Color32 tintColorBright = Color.grey;
	
	// Update is called once per frame
	public virtual void Update () {
		Shader.SetGlobalColor("_EnhanceColorDark", FixColor(tintColorDark));
		Shader.SetGlobalColor("_EnhanceColorBright", FixColor(tintColorBright));
	}
	
	public virtual Color FixColor(Color c) {
		// Alpha times globalStrength blends from grey toward the tint. Each channel v then becomes
		// 1 - 2v, so grey gives about 0 (matching the black set in OnDisable), white gives -1 and
		// black gives 1.
		c = Color32.Lerp(Color.grey, c, c.a * globalStrength);
		c.r = 1.0f - c.r * 2.0f;
		c.g = 1.0f - c.g * 2.0f;
		c.b = 1.0f - c.b * 2.0f;
		c.a = 1.0f;
		return c;
	}
	
	public virtual void OnDisable () {
		Shader.SetGlobalColor("_EnhanceColorDark", Color.black);
		Shader.SetGlobalColor("_EnhanceColorBright", Color.black);
	}
}
