/*
 * When matchColor is set, averages the RGB of the puzzle object's main texture over its nearly
 * opaque pixels. FixColor can then shift that average toward a target luminance. The result goes
 * to the background material's _Color and _Emission. With ExecuteInEditMode, Update also runs in
 * the editor, so ticking matchColor in the inspector triggers one recalculation.
 */
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class MatchBackgroundColorBlueprint : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public Material backMat;
	public GameObject backgroundObj;
	public GameObject puzzleObj;
	bool correctLuminance = true;
	float targetLuminance = 0.5f;
	public bool matchColor;
	public Color avgColor;
	Vector4 rawArray;
	Texture2D puzzleTex;
	Color[] puzzleColors;

	public virtual void Update()
	{
		rawArray = new Vector4();
		if (matchColor)
		{
			// Cleared before the work, so each time the flag is set yields exactly one pass.
			matchColor = false;
			if (backMat == null)
			{
				backMat = backgroundObj.GetComponent<Renderer>().sharedMaterial;
			}
			puzzleTex = puzzleObj.GetComponent<Renderer>().sharedMaterial.mainTexture as Texture2D;
			puzzleColors = puzzleTex.GetPixels(0);
			int brightTexturePixels = 0;
			for (int i = 0; i < puzzleColors.Length; i++)
			{
				// Only pixels with alpha above 0.9 enter the sums and the count.
				if (puzzleColors[i].a > 0.9f)
				{
					brightTexturePixels++;
					rawArray.x += puzzleColors[i].r;
					rawArray.y += puzzleColors[i].g;
					rawArray.z += puzzleColors[i].b;
				}
			}

			// Guards the division: a texture with no such pixels gives black.
			brightTexturePixels = Mathf.Max(1, brightTexturePixels);
			avgColor.r = rawArray.x / brightTexturePixels;
			avgColor.g = rawArray.y / brightTexturePixels;
			avgColor.b = rawArray.z / brightTexturePixels;
			avgColor.a = 1.0f;

			if (correctLuminance)
			{
				avgColor = FixColor(avgColor);
			}

			backMat.SetColor("_Color", avgColor);
			backMat.SetColor("_Emission", avgColor);
		}
	}

	public virtual Color FixColor(Color c)
	{
		float mx = 0f;
		float dif = 0f;
		float lumi = 0f;

		lumi = CalculateLuminance(c);

		if (lumi < targetLuminance)
		{
			mx = Mathf.Max(1 - c.r, Mathf.Max(1 - c.g, 1 - c.b));
			// Mathf.Lerp clamps its t, so dif never exceeds mx. Example: grey 0.2 has luminance
			// 0.2 and mx 0.8, so dif is 0.3 * 0.8 = 0.24, giving grey 0.44.
			dif = Mathf.Lerp(0, 1, (targetLuminance - lumi)) * mx;
			c = new Color(c.r + dif, c.g + dif, c.b + dif);

		}
		else if (lumi > targetLuminance)
		{
			mx = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
			dif = -Mathf.Lerp(0, 1, (lumi - targetLuminance)) * mx;
			c = new Color(c.r + dif, c.g + dif, c.b + dif);
		}

		return c;
	}

	public virtual float CalculateLuminance(Color c)
	{
		Vector3 rgb = new Vector3(c.r, c.g, c.b);
		// Rec. 709 luma weights, which sum to 1, so a neutral grey's luminance equals its channel
		// value.
		return Vector3.Dot(new Vector3(0.2126f, 0.7152f, 0.0722f), rgb);
	}
}
