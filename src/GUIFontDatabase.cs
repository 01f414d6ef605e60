using System.Collections;
using System.Linq;
using UnityEngine;
using Debug = RenderSharp.Debug;

[System.Serializable]
[ExecuteInEditMode]
public class GUIFontDatabase : MonoBehaviour
{
	public GUIFontDatabaseLanguageFont[] languageFonts = new GUIFontDatabaseLanguageFont[0];
	public GUIFontDatabaseFont[] fonts = new GUIFontDatabaseFont[0];
	public GUIFontDatabaseItem[] items = new GUIFontDatabaseItem[0];
	
	[HideInInspector]
	public string additionalProperties;
	
	public bool updateItemData = false;
	public bool updateItemDataFont = false;
	public bool updateColors = false;
	
	public GUISkin skinLTR;
	public GUISkin skinRTL;
	protected string skinId = "Default";
	
	protected Hashtable idTable;
	protected GUIHierarchyManager manager;
	
	
	public virtual void Awake()
	{
		// The id lookup table exists only in play mode; in the editor GetFontData logs that the
		// table is null and returns null.
		if ( Application.isPlaying )
		{
			InitIdTable ();
		}else{
			UpdateFontName();	
		}
	}
	public virtual void Start()
	{
	}
	
	/// <summary>
	/// Called outside play mode from Awake so each font entry refreshes its stored name while
	/// editing.
	/// </summary>
	public virtual void UpdateFontName()
	{
		int i = 0;
		for( i = 0; i < fonts.Length; i++ )
		{
			fonts[i].UpdateFontName();
		}		
	}
	
	public virtual Font GetFont( FontStyle fontStyle )
	{
		return GetFont( fontStyle, kGlobals.languageId );		
	}
	
	public virtual Font GetFont( FontStyle fontStyle, string languageId )
	{
		int i = 0, j = 0;
		Font outFont = null;
		bool found = false;
		
		// An empty language id skips the per-language table and goes straight to the default
		// fonts.
		if( languageId != "" )
		{
			for( j = 0; j < languageFonts.Length; j++ )
			{
				// Only the first language entry that lists this id is searched; a later entry with
				// the same id is never reached.
				if( languageFonts[j].HasLanguage( languageId ) )
				{
					for( i = 0; i < languageFonts[j].fonts.Length; i++ )
					{
						if( languageFonts[j].fonts[i].fontStyle == fontStyle )
						{
							outFont = languageFonts[j].fonts[i].font;		
							found = true;
							break;
						}
					}
					// Leaves after the first matching language even when it has no font for this
					// style, so the default list below still serves as fallback.
					break;
				}
			}
		}
		
		
		if( !found )
		{
			// No break here, so when several default entries share a style the last one wins.
			for( i = 0; i < fonts.Length; i++ )
			{
				if( fonts[i].fontStyle == fontStyle )
				{
					outFont = fonts[i].font;
				}
			}			
		}
		return outFont;
	}
	
	public virtual void SetManager( GUIHierarchyManager _manager )
	{
		manager = _manager;
	}
	
	/// <summary>
	/// The flags work as one-shot buttons in the inspector: each runs its action once while editing
	/// and then resets itself.
	/// </summary>
	public virtual void Update()
	{
		if( !Application.isPlaying )
		{
			if( updateItemData )
			{
				UpdateItemData();
				updateItemData = false;
			}
			
			if( updateItemDataFont )
			{
				UpdateItemDataFont();
				updateItemDataFont = false;
			}
			
			if( updateColors )
			{
				UpdateColors();
				updateColors = false;
			}
		}

	}
	
	public virtual void UpdateItemDataFont()
	{
		int i = 0, j = 0;
		for ( i = 0; i < items.Length; i++ )
		{
			for ( j = 0; j < fonts.Length; j++ )
			{
				// A name match and a style match can both fire for one item; the style match comes
				// later in the loop and overwrites. Items with a null font still take a font by
				// style.
				if ( items[i].font != null && fonts[j].font != null && fonts[j].font.name == items[i].font.name )
				{
					items[i].font = fonts[j].font;
				}
				if ( fonts[j].fontStyle == items[i].fontStyle )
				{
					items[i].font = fonts[j].font;	
				}	
			}	
		}
	}
	
	public virtual void UpdateItemData()
	{
		int i = 0;
		for ( i = 0; i < items.Length; i++ )
		{
			if ( items[i].font != null )
			{
				// The style is inferred from the font name alone: any name containing "Bold"
				// becomes Bold, everything else Normal, so Italic styles are lost.
				if (items[i].font.name.IndexOf("Bold") > -1)
				{
					items[i].fontStyle = FontStyle.Bold;
				}else{
					items[i].fontStyle = FontStyle.Normal;	
				}
			}
			
		}
	}
	
	public virtual bool IsStringInArray( string _str, string[] array )
	{
		for ( int i = 0; i < array.Length; i++ )
		{
			if ( _str == array[i] )
			{
				return true;	
			}
		}
		
		return false;
	}
	
	public virtual void InitIdTable()
	{
		int i = 0;
		idTable = new Hashtable();
		for( i = 0; i < items.Length; i++ )
		{
			// Duplicate ids keep only the last item, and InitIdTable runs only in play mode.
			idTable[items[i].id] = items[i];
		}
	}
	
	public virtual GUIFontDatabaseItem GetFontData( string id )
	{
		int i = 0;
		if( idTable == null ) 
		{
			Debug.Log( "idTable == null" );
		}else if( id == null ){
			Debug.Log( "id == null" );
		}else if( !idTable.Contains( id ) ){
			Debug.Log( "!idTable.Contains(" + id +")");
		}else {
			// A key stored with a null value reaches this branch; the array is then searched, the
			// table is refilled, and a copy is returned instead of the shared item.
			GUIFontDatabaseItem font = (GUIFontDatabaseItem)idTable[id];
			if(font != null)
			{
				return font;
			}else{
				for( i = 0; i < items.Length; i++ )
				{
					if( items[i].id == id )
					{
						idTable[items[i].id] = items[i];
						return new GUIFontDatabaseItem( items[i] );
					}
				}
			}
		}
		
		Debug.Log("<color=red>GetFontData(" + id + ") -> NULL</color>");
		return null;
	}
	
	
	public virtual string GetSkinId()
	{
		if( skinLTR )
		{
			string name = skinLTR.name;
			string open = "(";
			string close = ") ";
			// The id is the text between the first "(" and the first ") " in the skin name. For
			// example, "UI (Dark) LTR" gives "Dark". Without both markers, skinId is returned.
			int startIndex = name.IndexOf(open);
			int endIndex = name.IndexOf(close);
			
			if( startIndex > -1 && endIndex > -1 )
			{
				// If ") " comes before "(", the length is negative and Substring throws.
				return name.Substring( startIndex+1, endIndex-startIndex-1 );
			}
		}
		return skinId;
	}
	

	public virtual GUIFontDatabaseItem GetFontFromStyle( GUIStyle style )
	{
		GUIFontDatabaseItem item = new GUIFontDatabaseItem();
		item.id = style.name;
		item.font = GetFont ( style.fontStyle );
		item.fontSize = style.fontSize;
		item.color = style.normal.textColor;
		item.fontStyle = style.fontStyle;
		item.lineSpacing = 1f;
		// Word wrap maps to Wrap; any clipping other than Clip maps to vertical Overflow.
		item.horizontalOverflow = ( style.wordWrap )? HorizontalWrapMode.Wrap : HorizontalWrapMode.Overflow;
		item.verticalOverflow = ( style.clipping == TextClipping.Clip )? VerticalWrapMode.Truncate : VerticalWrapMode.Overflow;
		item.supportRichText = style.richText;
		item.alignment = style.alignment;
		item.resizeTextForBestFit = false;
		item.SetGUIStyle( style );
		
		return item;
	}

	public virtual void AddFontFromStyle( GUIStyle style )
	{
		// Styles without their own font are skipped, so only styles that set a font become items.
		if( style.font )
		{
			items = items.Concat<GUIFontDatabaseItem>( new GUIFontDatabaseItem[]{ GetFontFromStyle(style) } ).ToArray<GUIFontDatabaseItem>();
		}
	}
	
	public virtual void UpdateColors()
	{
		int i = 0;
		if( skinLTR != null )
		{
			GUIStyle[] styles = new GUIStyle[ 0 ];
			
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.box } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.button } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.horizontalScrollbar } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.horizontalScrollbarLeftButton } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.horizontalScrollbarRightButton } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.horizontalScrollbarThumb } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.horizontalSlider } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.horizontalSliderThumb } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.label } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.scrollView } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.textArea } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.textField } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.toggle } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.verticalScrollbar } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.verticalScrollbarDownButton } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.verticalScrollbarThumb } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.verticalScrollbarUpButton } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.verticalSlider } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.verticalSliderThumb } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.window } ).ToArray<GUIStyle>();
			
			// Custom styles follow the built-in ones, so each item gets the colour of the first
			// style with its name.
			for ( i = 0; i < skinLTR.customStyles.Length; i++ )
			{
				styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skinLTR.customStyles[i] } ).ToArray<GUIStyle>();
			}
			
			for ( i = 0; i < styles.Length; i++ )
			{
				// Only items whose id matches a style name are changed. New styles are not added
				// here.
				UpdateColors( styles[i] );
			}
			
		}	
	}
	
	public virtual void UpdateColors( GUIStyle style )
	{
		int i = 0;
		for ( i = 0; i < items.Length; i++ )
		{
			if( items[i].id == style.name )
			{
				Debug.Log("style.name - " + style.name );
				items[i].color = style.normal.textColor;
				// Only the first item with this id is updated.
				break;
			}
		}	
	}
	
	
	public virtual void GetFontFromSkin( GUISkin skin )
	{
		int i = 0;
		if ( skin )
		{
			// Clears every existing item, including any edited by hand, before rebuilding from the
			// skin.
			items = new GUIFontDatabaseItem[ 0 ];
			GUIStyle[] styles = new GUIStyle[ 0 ];
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.box } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.button } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.horizontalScrollbar } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.horizontalScrollbarLeftButton } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.horizontalScrollbarRightButton } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.horizontalScrollbarThumb } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.horizontalSlider } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.horizontalSliderThumb } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.label } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.scrollView } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.textArea } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.textField } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.toggle } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.verticalScrollbar } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.verticalScrollbarDownButton } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.verticalScrollbarThumb } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.verticalScrollbarUpButton } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.verticalSlider } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.verticalSliderThumb } ).ToArray<GUIStyle>();
			styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.window } ).ToArray<GUIStyle>();
			
			for ( i = 0; i < skin.customStyles.Length; i++ )
			{
				styles = styles.Concat<GUIStyle>( new GUIStyle[]{ skin.customStyles[i] } ).ToArray<GUIStyle>();
			}
			
			for ( i = 0; i < styles.Length; i++ )
			{
				AddFontFromStyle( styles[i] );
			}
		}
	}
	


}
