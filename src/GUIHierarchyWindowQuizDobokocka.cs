using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Window of the dice exercise: a table with a header row, ten rows of rolls, a second header and
/// six rows of counts per face, and the roll button in the footer. The table index selects the
/// game: 2 (Game3) has a column for each of two dice, 4 (Game5) for each of three, the others one
/// column. Rows are laid out left to right and mirrored for right-to-left languages. The source
/// window pushes its data every frame; the table is rebuilt on RefreshData and when a label or the
/// table index changes.
/// </summary>
[System.Serializable]
public class GUIHierarchyWindowQuizDobokocka : GUIHierarchyWindow
{
	public GUIHierarchyElement tableWrapper;
	public GUIHierarchyElement[] rows = new GUIHierarchyElement[0];
	/// <summary>
	/// columnCount cells for each row, row after row.
	/// </summary>
	public GUIHierarchyLabel[] cells = new GUIHierarchyLabel[0];

	public GUIHierarchyElement dobasButtonWrapper;
	public GUIHierarchyButton dobasButton;

	public WindowFeladatDobokocka windowFeladatDobokocka;

	public float rowHeight = 16f;

	protected const int rollRowCount = 10;
	protected const int faceRowCount = 6;
	protected const int columnCount = 5;

	protected int[] cube1 = new int[rollRowCount];
	protected int[] cube2 = new int[rollRowCount];
	protected int[] cube3 = new int[rollRowCount];
	protected int[] result = new int[faceRowCount];
	protected int[] blue = new int[faceRowCount];
	protected int[] green = new int[faceRowCount];
	protected int[] yellow = new int[faceRowCount];

	protected string dobasLabel = "";
	protected string szamLabel = "";
	protected string szummaLabel = "";
	protected string kekLabel = "";
	protected string sargaLabel = "";
	protected string zoldLabel = "";
	protected string osszegLabel = "";
	protected string dobasGombLabel = "";

	protected int tableIndex = -1;
	protected bool tableChanged = true;

	public override void Update()
	{
		base.Update();

		if( windowFeladatDobokocka == null && customWindow != null )
		{
			windowFeladatDobokocka = customWindow.gameObject.GetComponent< WindowFeladatDobokocka >();
		}

		if( initialized )
		{
			if( tableChanged )
			{
				UpdateTable();

				tableChanged = false;
			}

			UpdateDobasButton();
		}
	}

	public override void Initialize()
	{
		int i = 0;

		base.Initialize();

		AddHierarchyElement( tableWrapper );
		AddHierarchyElement( dobasButtonWrapper );
		AddHierarchyElement( dobasButton );

		for( i = 0; i < rows.Length; i ++ )
		{
			AddHierarchyElement( rows[ i ] );
		}

		for( i = 0; i < cells.Length; i ++ )
		{
			AddHierarchyElement( cells[ i ] );
			AddHierarchyGraphic( cells[ i ] );
		}
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();

		if( customWindow != null )
		{
			windowFeladatDobokocka = customWindow.gameObject.GetComponent< WindowFeladatDobokocka >();
		}
	}

	public override void InitializeHierarchy()
	{
		int i = 0;
		int j = 0;
		GUIHierarchyElementRectTransformOrder rowOrder = null;
		Transform footerParent = null;

		base.InitializeHierarchy();

		if( tableWrapper == null )
		{
			tableWrapper = manager.CreateGUIHierarchyElement( "tableWrapper", contentWrapper.transform );
		}

		tableWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		tableWrapper.layoutGroupSettings.childForceExpandWidth = true;
		tableWrapper.SetVerticalLayoutGroup( tableWrapper.layoutGroupSettings );

		tableWrapper.contentSizeFitter = tableWrapper.gameObject.AddComponent< ContentSizeFitter >();
		tableWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		tableWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		// Header, the roll rows, the second header and the face rows.
		if( rows.Length != rollRowCount + faceRowCount + 2 )
		{
			rows = new GUIHierarchyElement[ rollRowCount + faceRowCount + 2 ];
			cells = new GUIHierarchyLabel[ rows.Length * columnCount ];

			for( i = 0; i < rows.Length; i ++ )
			{
				rows[ i ] = manager.CreateGUIHierarchyElement( "row_" + i, tableWrapper.transform );

				rows[ i ].layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				rows[ i ].layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
				rows[ i ].layoutGroupSettings.childAlignmentMirror = true;
				rows[ i ].layoutGroupSettings.childForceExpandWidth = true;
				rows[ i ].SetHorizontalLayoutGroup( rows[ i ].layoutGroupSettings );

				rows[ i ].layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				rows[ i ].layoutElementSettings.minHeight = rowHeight;
				rows[ i ].SetLayoutElement( rows[ i ].layoutElementSettings );

				rowOrder = new GUIHierarchyElementRectTransformOrder();

				for( j = 0; j < columnCount; j ++ )
				{
					cells[ i * columnCount + j ] = manager.CreateGUIHierarchyLabel( "cell_" + i + "_" + j, rows[ i ].transform, "label" );
					cells[ i * columnCount + j ].fontData.alignment = TextAnchor.MiddleCenter;

					cells[ i * columnCount + j ].layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					cells[ i * columnCount + j ].layoutElementSettings.flexibleWidth = 1;
					cells[ i * columnCount + j ].SetLayoutElement( cells[ i * columnCount + j ].layoutElementSettings );

					rowOrder.elements = rowOrder.elements.Concat( new GUIHierarchyElement[] { cells[ i * columnCount + j ] } ).ToArray();
				}

				rows[ i ].AddRectTransformOrder( rowOrder );
			}
		}

		footerParent = footerContent != null ? footerContent.transform : contentWrapper.transform;

		if( dobasButtonWrapper == null )
		{
			dobasButtonWrapper = manager.CreateGUIHierarchyElement( "dobasButtonWrapper", footerParent );
		}

		dobasButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		dobasButtonWrapper.layoutGroupSettings.padding = new RectOffset( 5, 5, 5, 5 );
		dobasButtonWrapper.layoutGroupSettings.paddingMirror = true;
		dobasButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		dobasButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
		dobasButtonWrapper.SetHorizontalLayoutGroup( dobasButtonWrapper.layoutGroupSettings );

		dobasButtonWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		dobasButtonWrapper.layoutElementSettings.flexibleWidth = 1;
		dobasButtonWrapper.SetLayoutElement( dobasButtonWrapper.layoutElementSettings );

		if( dobasButton == null )
		{
			dobasButton = manager.CreateGUIHierarchyButton( "dobasButton", dobasButtonWrapper.transform, "GUI Window Button Highlight" );
			dobasButton.label = manager.CreateGUIHierarchyLabel( "label", dobasButton.rectTransform, "label" );
		}

		dobasButton.label.fontData.alignment = TextAnchor.MiddleCenter;
		dobasButton.SetClickCallbackObject( gameObject );

		dobasButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		dobasButton.layoutGroupSettings.padding = new RectOffset( 10, 10, 5, 5 );
		dobasButton.layoutGroupSettings.paddingMirror = true;
		dobasButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		dobasButton.layoutGroupSettings.childAlignmentMirror = true;
		dobasButton.SetHorizontalLayoutGroup( dobasButton.layoutGroupSettings );

		tableChanged = true;
	}

	public virtual void SetCube1( int[] _cube1 )
	{
		cube1 = _cube1;
	}

	public virtual void SetCube2( int[] _cube2 )
	{
		cube2 = _cube2;
	}

	public virtual void SetCube3( int[] _cube3 )
	{
		cube3 = _cube3;
	}

	public virtual void SetResult( int[] _result )
	{
		result = _result;
	}

	public virtual void SetBlue( int[] _blue )
	{
		blue = _blue;
	}

	public virtual void SetGreen( int[] _green )
	{
		green = _green;
	}

	public virtual void SetYellow( int[] _yellow )
	{
		yellow = _yellow;
	}

	public virtual void SetDobasLabel( string _dobasLabel )
	{
		SetLabel( ref dobasLabel, _dobasLabel );
	}

	public virtual void SetSzamLabel( string _szamLabel )
	{
		SetLabel( ref szamLabel, _szamLabel );
	}

	public virtual void SetSzummaLabel( string _szummaLabel )
	{
		SetLabel( ref szummaLabel, _szummaLabel );
	}

	public virtual void SetKekLabel( string _kekLabel )
	{
		SetLabel( ref kekLabel, _kekLabel );
	}

	public virtual void SetSargaLabel( string _sargaLabel )
	{
		SetLabel( ref sargaLabel, _sargaLabel );
	}

	public virtual void SetZoldLabel( string _zoldLabel )
	{
		SetLabel( ref zoldLabel, _zoldLabel );
	}

	public virtual void SetOsszegLabel( string _osszegLabel )
	{
		SetLabel( ref osszegLabel, _osszegLabel );
	}

	/// <summary>
	/// The arrays are set every frame; the table shows their values from this call on.
	/// </summary>
	public virtual void RefreshData()
	{
		tableChanged = true;
	}

	/// <summary>
	/// 0 to 4 are Game1 to Game5; any other value shows the one-die table.
	/// </summary>
	public virtual void SetTableIndex( int _tableIndex )
	{
		if( tableIndex != _tableIndex )
		{
			tableIndex = _tableIndex;
			tableChanged = true;
		}
	}

	protected virtual void SetLabel( ref string label, string value )
	{
		if( value == null )
		{
			value = "";
		}

		if( label != value )
		{
			label = value;
			tableChanged = true;
		}
	}

	/// <summary>
	/// Fills the cells of every row. In the two-dice game the second die comes before the first,
	/// under the green header, and the first under the yellow one; in the three-dice game the dice
	/// go under blue, green and yellow. A roll of 0 is left empty.
	/// </summary>
	public virtual void UpdateTable()
	{
		int i = 0;
		int row = 0;
		bool twoDice = tableIndex == 2;
		bool threeDice = tableIndex == 4;
		bool colorGame = twoDice || threeDice;
		string[] colorHeaders = threeDice ? new string[] { kekLabel, zoldLabel, sargaLabel } : twoDice ? new string[] { zoldLabel, sargaLabel } : new string[0];

		if( cells.Length < ( rollRowCount + faceRowCount + 2 ) * columnCount )
		{
			return;
		}

		SetRow( row ++, new string[] { dobasLabel }.Concat( colorHeaders ).Concat( new string[] { colorGame ? "" : osszegLabel } ).ToArray() );

		for( i = 0; i < rollRowCount; i ++ )
		{
			if( threeDice )
			{
				SetRow( row ++, new string[] { GetRowNumber( i + 1, "." ), GetRoll( cube1, i ), GetRoll( cube2, i ), GetRoll( cube3, i ), "" } );
			}
			else if( twoDice )
			{
				SetRow( row ++, new string[] { GetRowNumber( i + 1, "." ), GetRoll( cube2, i ), GetRoll( cube1, i ), "" } );
			}
			else
			{
				SetRow( row ++, new string[] { GetRowNumber( i + 1, "." ), GetRoll( cube1, i ) } );
			}
		}

		SetRow( row ++, new string[] { szamLabel }.Concat( colorHeaders ).Concat( new string[] { szummaLabel } ).ToArray() );

		for( i = 0; i < faceRowCount; i ++ )
		{
			if( threeDice )
			{
				SetRow( row ++, new string[] { GetRowNumber( i + 1, ":" ), GetCount( blue, i ), GetCount( green, i ), GetCount( yellow, i ), GetCount( result, i ) } );
			}
			else if( twoDice )
			{
				SetRow( row ++, new string[] { GetRowNumber( i + 1, ":" ), GetCount( green, i ), GetCount( yellow, i ), GetCount( result, i ) } );
			}
			else
			{
				SetRow( row ++, new string[] { GetRowNumber( i + 1, ":" ), GetCount( result, i ) } );
			}
		}

		UpdateAutoLayout();
	}

	/// <summary>
	/// Shows as many cells of the row as there are texts and hides the others.
	/// </summary>
	protected virtual void SetRow( int row, string[] texts )
	{
		int i = 0;
		GUIHierarchyLabel cell = null;

		for( i = 0; i < columnCount; i ++ )
		{
			cell = cells[ row * columnCount + i ];

			if( cell == null )
			{
				continue;
			}

			cell.gameObject.SetActive( i < texts.Length );

			if( i < texts.Length )
			{
				cell.label.Reset();
				cell.label.SetText( texts[ i ] );
				cell.UpdateText();
			}
		}
	}

	/// <summary>
	/// With Arabic numerals in a right-to-left language the mark goes before the number, so it
	/// ends up on the reading side.
	/// </summary>
	protected virtual string GetRowNumber( int number, string mark )
	{
		if( k.data.IsRightToLeft() && k.data.HasArabNumbers() )
		{
			return mark + kConverter.TextToRTL( number.ToString() );
		}

		return kConverter.TextToRTL( number.ToString() ) + mark;
	}

	protected virtual string GetRoll( int[] values, int index )
	{
		if( values != null && index < values.Length && values[ index ] > 0 )
		{
			return kConverter.TextToRTL( values[ index ].ToString() );
		}

		return "";
	}

	protected virtual string GetCount( int[] values, int index )
	{
		if( values != null && index < values.Length )
		{
			return kConverter.TextToRTL( values[ index ].ToString() );
		}

		return "";
	}

	/// <summary>
	/// The button shows while the source window lets the dice be rolled; its text comes from the
	/// same language entry the source window reads.
	/// </summary>
	public virtual void UpdateDobasButton()
	{
		XMLNode node = null;
		string label = "";

		if( dobasButton == null || windowFeladatDobokocka == null )
		{
			return;
		}

		if( dobasButtonWrapper.gameObject.activeSelf != windowFeladatDobokocka.IsNextButtonVisible() )
		{
			dobasButtonWrapper.gameObject.SetActive( windowFeladatDobokocka.IsNextButtonVisible() );
		}

		node = kData.language.dataXML;

		if( node != null && windowFeladatDobokocka.CHILDNUM < node.children.Length )
		{
			label = kConverter.SimpleText( node.children[ windowFeladatDobokocka.CHILDNUM ].children[ 0 ].attributes[ "dobasGomb" ] );
		}

		if( label != null && label != dobasGombLabel && dobasButton.label != null )
		{
			dobasGombLabel = label;

			dobasButton.label.label.Reset();
			dobasButton.label.label.SetText( dobasGombLabel );
			dobasButton.label.UpdateText();

			UpdateAutoLayout();
		}
	}

	public override void OnButtonClick( object[] _params )
	{
		base.OnButtonClick( _params );

		GUIHierarchyButton button = (GUIHierarchyButton)_params[ 1 ];

		if( dobasButton != null && button == dobasButton && windowFeladatDobokocka != null && windowFeladatDobokocka.IsNextButtonVisible() )
		{
			windowFeladatDobokocka.DobasButtonClick();
		}
	}
}
