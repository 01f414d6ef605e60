using System;
using UnityEngine;

[System.Serializable()]
public class GUIFontDatabaseItem {
	public string id;
	public Font font = null;
	public int fontSize = 14;
	public Color color = Color.white;
	public FontStyle fontStyle = FontStyle.Normal;
	public HorizontalWrapMode horizontalOverflow;
	public VerticalWrapMode verticalOverflow;
	public bool supportRichText;
	public TextAnchor alignment = TextAnchor.UpperLeft;
	public float lineSpacing = 1f;
	public bool resizeTextForBestFit = false;
	public GUIStyle guiStyle = null;

	public virtual void SetGUIStyle (GUIStyle _guiStyle) {
		guiStyle = new GUIStyle();
		guiStyle = GetGUIStyle();
	}
	
	public virtual GUIStyle GetGUIStyle () {
		guiStyle.font = font;
		guiStyle.fontSize = fontSize;
		guiStyle.normal.textColor = color;
		guiStyle.fontStyle = fontStyle;
		guiStyle.wordWrap = horizontalOverflow == HorizontalWrapMode.Wrap;
		guiStyle.clipping = verticalOverflow == VerticalWrapMode.Truncate ? TextClipping.Clip : TextClipping.Overflow;
		guiStyle.richText = supportRichText;
		guiStyle.alignment = alignment;
		return guiStyle;
	}

	public GUIFontDatabaseItem () {}
	public GUIFontDatabaseItem (GUIFontDatabaseItem fontData) {
		if (fontData != null) {
			id = fontData.id;
			font = fontData.font;
			fontSize = fontData.fontSize;
			color = fontData.color;
			fontStyle = fontData.fontStyle;
			horizontalOverflow = fontData.horizontalOverflow;
			verticalOverflow = fontData.verticalOverflow;
			supportRichText = fontData.supportRichText;
			alignment = fontData.alignment;
			lineSpacing = fontData.lineSpacing;
			resizeTextForBestFit = fontData.resizeTextForBestFit;
			guiStyle = fontData.guiStyle;
		} else {
			RenderSharp.Debug.Log("<color=red>fontData == NULL</color>");
		}
	}

	public void SetAlignment (TextAnchor _alignment) {
		alignment = _alignment;
	}
}

[System.Serializable()]
public class GUIFontDatabaseLanguageFont {
	public string[] languageIds = new string[]{ };
	public GUIFontDatabaseFont[] fonts = new GUIFontDatabaseFont[]{ };
	public virtual bool HasLanguage (string _id) {
		for (int i = 0; i < languageIds.Length; i ++) {
			if (languageIds[i] == _id) {
				return true;
			}
		}
		return false;
	}
}

[System.Serializable()]
public class GUIFontDatabaseFont {
	[HideInInspector()]
	public string name;
	public FontStyle fontStyle = FontStyle.Normal;
	public Font font = null;

	public virtual void UpdateFontName () {
		name = fontStyle.ToString();
		name += " - ";
		if (font != null) {
			name += font.name;
		}
	}
}
