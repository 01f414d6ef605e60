/*
 * Serializable data for SoldarelText2DManager: hot-spot groups of texts, buckets of texts and
 * global settings sharing nearly one colour, and groups of link texts with their own colour.
 */
using UnityEngine;
using EasyAR;
using System.Linq;

[System.Serializable]
public class SoldarelText2DHotSpotGroup {
	public SoldarelText2D[] texts;
	public SoldarelText2DHotSpotGroup() {
		texts = new SoldarelText2D[0];
	}
}

[System.Serializable]
public class SoldarelText2DManagerColorData {
	public Color color;
	public kText2D[] text2Ds;
	public kText2DGlobalSettings[] text2DGlobalSettings;

    /// <summary>
    /// Starts with empty arrays and adds only non-null arguments, so each call fills at most one
    /// entry per array.
    /// </summary>
    public SoldarelText2DManagerColorData(Color _color, kText2D _text2D, kText2DGlobalSettings _text2DGlobalSettings) {
        text2Ds = new kText2D[0];
		text2DGlobalSettings = new kText2DGlobalSettings[0];
        color = _color;
		if(_text2D != null) {
			text2Ds = text2Ds.Concat(new kText2D[] { _text2D }).ToArray();
		}
		if(_text2DGlobalSettings != null) {
			text2DGlobalSettings = text2DGlobalSettings.Concat(new kText2DGlobalSettings[] { _text2DGlobalSettings }).ToArray();
		}
    }
}

[System.Serializable]
public class SoldarelText2DManagerLinkTextColorData {
	/// <summary>
	/// Members with a click event get linkTextColor in the manager's Awake, and no member is listed
	/// as a standard text.
	/// </summary>
	public SoldarelText2D[] texts;
	public Color linkTextColor;

	public SoldarelText2DManagerLinkTextColorData() {
		texts = new SoldarelText2D[0];
		linkTextColor = Color.gray;
	}
}
