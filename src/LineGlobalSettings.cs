/*
 * Collects optional scene-wide values for Line components. Each small wrapper pairs an
 * overrideProperty flag, false by default, with one value whose default matches the corresponding
 * Line field. LineColor, LineWidth, LineSymbol and LineSymbolScale are each used twice, once for
 * the base end and once for the peak end.
 */
using UnityEngine;

[System.Serializable]
public class LineColor
{
	public bool overrideProperty = false;
	public Color color = new Color(0.0f, 0.0f, 0.0f);
}

[System.Serializable]
public class LineWidth
{
	public bool overrideProperty = false;
	public float lineWidth = 0.02f;
}

[System.Serializable]
public class LineSymbol
{
	public bool overrideProperty = false;
	public PeakSymbol symbol;
}

[System.Serializable]
public class LineSymbolScale
{
	public bool overrideProperty = false;
	public Vector3 symbolScale = new Vector3(1.0f, 1.0f, 1.0f);
}

[System.Serializable]
public class LineSettingMaterialTintColor
{
	public bool overrideProperty = false;
	/// <summary>
	/// The three-argument Color gets alpha 1, so this equals Line's default tint of 0.5 grey at
	/// full alpha.
	/// </summary>
	public Color materialTintColor = new Color(0.5f, 0.5f, 0.5f);
}

[AddComponentMenu("Accessories/Dummy/LineGlobalSettings")]
[System.Serializable]
public class LineGlobalSettings : MonoBehaviour
{
	[HideInInspector] //removes the additional properties from the Inspector View
	public string additionalProperties;
	
	public LineColor baseColor;
	public LineWidth baseLineWidth;
	public LineSymbol baseSymbol;
	public LineSymbolScale baseSymbolScale;
	public LineColor peakColor;
	public LineWidth peakLineWidth;
	public LineSymbol peakSymbol;
	public LineSymbolScale peakSymbolScale;
	public LineSettingMaterialTintColor materialTintColor;
	public LineSettingRenderQueue renderQueue;
	public LineSettingVisible visible;
}
