using UnityEngine;
using System.Linq;

/// <summary>
/// Copy of one font database font entry.
/// </summary>
[System.Serializable]
public class SerializableGUIFontDatabaseFont {
	public FontStyle fontStyle;
	public Font font;
	
	public SerializableGUIFontDatabaseFont(GUIFontDatabaseFont guiFontDatabaseFont) {
		this.fontStyle = guiFontDatabaseFont.fontStyle;
		this.font = guiFontDatabaseFont.font;
	}
}

/// <summary>
/// Copy of one text style entry; the field defaults only hold until the constructor copies the
/// source.
/// </summary>
[System.Serializable]
public class SerializableGUIFontDatabaseItem {
	public string id;
	public Font font;
	public int fontSize = 14;
	public Color color = Color.white;
	public FontStyle fontStyle;
	public HorizontalWrapMode horizontalOverflow;
	public VerticalWrapMode verticalOverflow;
	public bool supportRichText;
	public TextAnchor alignment;
	public float lineSpacing = 1.0f;
	public bool resizeTextForBestFit;
	
	public SerializableGUIFontDatabaseItem(GUIFontDatabaseItem guiFontDatabaseItem) {
		this.id = guiFontDatabaseItem.id;
		this.font = guiFontDatabaseItem.font;
		this.fontSize = guiFontDatabaseItem.fontSize;
		this.color = guiFontDatabaseItem.color;
		this.fontStyle = guiFontDatabaseItem.fontStyle;
		this.horizontalOverflow = guiFontDatabaseItem.horizontalOverflow;
		this.verticalOverflow = guiFontDatabaseItem.verticalOverflow;
		this.supportRichText = guiFontDatabaseItem.supportRichText;
		this.alignment = guiFontDatabaseItem.alignment;
		this.lineSpacing = guiFontDatabaseItem.lineSpacing;
		this.resizeTextForBestFit = guiFontDatabaseItem.resizeTextForBestFit;
	}
}

/// <summary>
/// Font database snapshot; its Apply does nothing, so this data is read but never written back.
/// </summary>
[System.Serializable]
public class SerializableGUIFontDatabase : SerializableTransformData {
	public SerializableGUIFontDatabaseFont[] fonts = new SerializableGUIFontDatabaseFont[0];
	public SerializableGUIFontDatabaseItem[] items = new SerializableGUIFontDatabaseItem[0];
	
	/// <summary>
	/// Appends to the current arrays without clearing them, so a second call duplicates every
	/// entry.
	/// </summary>
	public virtual void Setup (GUIFontDatabase gameObject) {
		int i = 0;
		
		for (i = 0; i < gameObject.fonts.Length; i++) {
			this.fonts = this.fonts.Concat(new SerializableGUIFontDatabaseFont[] { new SerializableGUIFontDatabaseFont(gameObject.fonts[i]) }).ToArray();
		}
		
		for (i = 0; i < gameObject.items.Length; i++) {
			this.items = this.items.Concat(new SerializableGUIFontDatabaseItem[] { new SerializableGUIFontDatabaseItem(gameObject.items[i]) }).ToArray();
		}
	}
	
	public virtual void Apply (GUIFontDatabase gameObject) {}
	
	public override void ResetTransformList () {}
}
