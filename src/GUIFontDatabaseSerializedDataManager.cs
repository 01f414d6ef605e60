/*
 * Copies a serialized font database into a live GUIFontDatabase while the editor is not in play
 * mode. Once both the source data and the target are assigned, Update converts the data in one
 * pass and then clears it, so each assignment is copied a single time. Each font and item entry is
 * rebuilt as a new object through the two converter methods.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class GUIFontDatabaseSerializedDataManager : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;

	public GUIFontDatabase guiFontDatabase = null;

	public SerializableGUIFontDatabase serializedData;

	virtual public void Start(){
	}

	/// <summary>
	/// Clearing serializedData after the copy is what stops the target from being rebuilt every
	/// editor frame; assigning new data triggers exactly one more copy.
	/// </summary>
	virtual public void Update(){
		if( Application.isPlaying == false ){
			if( serializedData != null && guiFontDatabase != null ){
				UseSerializedData( serializedData );
				serializedData = null;
			}
		}
	}

	/// <summary>
	/// Builds a fresh font entry that carries only the style and the font reference of the
	/// serialized entry.
	/// </summary>
	virtual public GUIFontDatabaseFont GetGUIFontDatabaseFont( SerializableGUIFontDatabaseFont serializableGUIFontDatabaseFont ){
		GUIFontDatabaseFont newGUIFontDatabaseFont = new GUIFontDatabaseFont();

		newGUIFontDatabaseFont.fontStyle = serializableGUIFontDatabaseFont.fontStyle;
		newGUIFontDatabaseFont.font = serializableGUIFontDatabaseFont.font;
		
		return newGUIFontDatabaseFont;
	}

	virtual public GUIFontDatabaseItem GetGUIFontDatabaseItem( SerializableGUIFontDatabaseItem serializableGUIFontDatabaseItem ){
		GUIFontDatabaseItem newGUIFontDatabaseItem = new GUIFontDatabaseItem();

		newGUIFontDatabaseItem.id = serializableGUIFontDatabaseItem.id;
		newGUIFontDatabaseItem.font = serializableGUIFontDatabaseItem.font;
		newGUIFontDatabaseItem.fontSize = serializableGUIFontDatabaseItem.fontSize;
		newGUIFontDatabaseItem.color = serializableGUIFontDatabaseItem.color;
		newGUIFontDatabaseItem.fontStyle = serializableGUIFontDatabaseItem.fontStyle;
		newGUIFontDatabaseItem.horizontalOverflow = serializableGUIFontDatabaseItem.horizontalOverflow;
		newGUIFontDatabaseItem.verticalOverflow = serializableGUIFontDatabaseItem.verticalOverflow;
		newGUIFontDatabaseItem.supportRichText = serializableGUIFontDatabaseItem.supportRichText;
		newGUIFontDatabaseItem.alignment = serializableGUIFontDatabaseItem.alignment;
		newGUIFontDatabaseItem.lineSpacing = serializableGUIFontDatabaseItem.lineSpacing;
		newGUIFontDatabaseItem.resizeTextForBestFit = serializableGUIFontDatabaseItem.resizeTextForBestFit;
		
		return newGUIFontDatabaseItem;
	}

	/// <summary>
	/// Overwrites the target's name and replaces both arrays with new ones in source order, so
	/// entries from an earlier copy are dropped; nothing changes when guiFontDatabase is unset.
	/// </summary>
	virtual public void UseSerializedData( SerializableGUIFontDatabase serializedData ){
		int i = 0;
		if( guiFontDatabase ){
			guiFontDatabase.name = serializedData.name;
			guiFontDatabase.fonts = new GUIFontDatabaseFont[0];
			i = 0; while( i < serializedData.fonts.Length ){ guiFontDatabase.fonts = guiFontDatabase.fonts.Concat( new GUIFontDatabaseFont[]{ GetGUIFontDatabaseFont( serializedData.fonts[ i ] ) } ).ToArray(); i++; }
			guiFontDatabase.items = new GUIFontDatabaseItem[0];
			i = 0; while( i < serializedData.items.Length ){ guiFontDatabase.items = guiFontDatabase.items.Concat( new GUIFontDatabaseItem[]{ GetGUIFontDatabaseItem( serializedData.items[ i ] ) } ).ToArray(); i++; }
		}
	}
}
