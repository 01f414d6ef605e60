/*
 * Stores table font settings, converts them to and from a draft form, and builds a
 * GUIFontDatabaseItem from them. The copy constructor copies every field, including the
 * fontDatabaseItem reference. Drafts carry only the id, size, colour, style and alignment, so
 * UseDraft leaves fontDatabaseItem as it was.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIHierarchyTableFontDataStruct
{
	public string id;
	public int fontSize = 14;
	public Color color = Color.white;
	public FontStyle fontStyle;
	public TextAnchor alignment;

	public GUIFontDatabaseItem fontDatabaseItem;

	public GUIHierarchyTableFontDataStruct()
	{

	}

	public GUIHierarchyTableFontDataStruct(GUIHierarchyTableFontDataStruct fontData)
	{
		id = fontData.id;
		fontSize = fontData.fontSize;
		color = fontData.color;
		fontStyle = fontData.fontStyle;
		alignment = fontData.alignment;
		fontDatabaseItem = fontData.fontDatabaseItem;
	}

	public virtual void UseDraft(GUIHierarchyTableFontDataDraftStruct draft)
	{
		id = draft.id;
		fontSize = draft.fontSize;
		color = draft.color;
		fontStyle = draft.fontStyle;
		alignment = draft.alignment;
	}

	public virtual GUIHierarchyTableFontDataDraftStruct GetDraft()
	{
		return new GUIHierarchyTableFontDataDraftStruct {
			id = id,
			fontSize = fontSize,
			color = color,
			fontStyle = fontStyle,
			alignment = alignment
		};
	}

	/// <summary>
	/// Builds a fresh item instead of returning the stored field. The font is looked up by style
	/// only when a manager is given; otherwise it stays unset. Overflow, rich text, line spacing
	/// and best-fit are fixed values.
	/// </summary>
	public virtual GUIFontDatabaseItem GetGUIFontDatabaseItem(GUIHierarchyManager manager)
	{
		GUIFontDatabaseItem fontDatabaseItem = new GUIFontDatabaseItem();

		fontDatabaseItem.id = id;
		if(manager != null)
		{
			fontDatabaseItem.font = manager.guiFontDatabase.GetFont(fontStyle);
		}
		fontDatabaseItem.fontSize = fontSize;
		fontDatabaseItem.color = color;
		fontDatabaseItem.fontStyle = fontStyle;
		fontDatabaseItem.horizontalOverflow = HorizontalWrapMode.Overflow;
		fontDatabaseItem.verticalOverflow = VerticalWrapMode.Overflow;
		fontDatabaseItem.supportRichText = false;
		fontDatabaseItem.alignment = alignment;
		fontDatabaseItem.lineSpacing = 1;
		fontDatabaseItem.resizeTextForBestFit = false;

		return fontDatabaseItem;
	}
}
