/*
 * Publishes tint, contrast and saturation as global shader values every frame, in edit mode too,
 * each scaled by globalStrength, and resets them to neutral on disable.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class EnhanceColors : MonoBehaviour {
	[Range(0f, 1f)]
	[Space(10)]
	public float globalStrength=1.0f;
	[Space(10)]
	public Color32 tintColor=Color.grey;
	[Range(0f, 1f)]
	public float enhanceContrast;
	[Range(0f, 2f)]
	public float saturation=1.0f;

	public virtual void Update () {


		Shader.SetGlobalColor("_EnhanceColor", FixColor(tintColor));
		Shader.SetGlobalFloat("_EnhanceContrast", enhanceContrast*globalStrength);
		Shader.SetGlobalFloat("_EnhanceSaturation", (saturation-1)*globalStrength);

	}

	public virtual Color FixColor (Color c){
		//lerp based alpha
		c=Color32.Lerp(Color.grey, c, c.a*globalStrength);

		// Maps each channel as 1 - 2c, so mid-grey gives about 0, black 1 and white -1; a lower
		// tint alpha pulls the colour toward grey and so toward no tint.
		c.r=1-(c.r*2);
		c.g=1-(c.g*2);
		c.b=1-(c.b*2);

		//no alpha
		c.a=1;

		return c;
	}

	public virtual void OnDisable () {
		Shader.SetGlobalColor("_EnhanceColor", Color.black);
		Shader.SetGlobalFloat("_EnhanceContrast", (0));
		Shader.SetGlobalFloat("_EnhanceSaturation", (0));
	}
}
