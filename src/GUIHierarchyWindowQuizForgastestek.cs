using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Quiz window for the rotating solids: the question above a picture split into four quarters. A
/// click on a quarter answers; the right quarter then gets the correct overlay and a wrong pick the
/// wrong one, and further clicks are ignored until the next image or correct answer is set.
/// Quarters are numbered left to right, top row first.
/// </summary>
[System.Serializable]
public class GUIHierarchyWindowQuizForgastestek : GUIHierarchyWindowQuiz
{
	public Texture2D questionImage;
	public GUIHierarchyImage imageElement;
	public GUIHierarchyButton[] quarterButtons = new GUIHierarchyButton[0];
	public GUIHierarchyImage[] quarterOverlays = new GUIHierarchyImage[0];

	public WindowQuizForgastestek windowQuizForgastestek;

	/// <summary>
	/// -1 until a quarter is clicked for the current image.
	/// </summary>
	protected int clickedQuarter = -1;

	public override void Awake()
	{
		base.Awake();
		useShowQuestionsButton = false;
	}

	public override void Update()
	{
		base.Update();

		if( windowQuizForgastestek == null && customWindow != null )
		{
			windowQuizForgastestek = customWindow.gameObject.GetComponent< WindowQuizForgastestek >();
		}
	}

	public override void Initialize()
	{
		int i = 0;

		base.Initialize();

		AddHierarchyElement( imageElement );

		for( i = 0; i < quarterButtons.Length; i ++ )
		{
			AddHierarchyElement( quarterButtons[ i ] );
			AddHierarchyElement( quarterOverlays[ i ] );
		}
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();

		if( customWindow != null )
		{
			windowQuizForgastestek = customWindow.gameObject.GetComponent< WindowQuizForgastestek >();
		}
	}

	public override void InitializeHierarchy()
	{
		int i = 0;

		widthReference = GUIHierarchyWindowSizeReference.Window;

		base.InitializeHierarchy();

		if( imageElement == null )
		{
			imageElement = manager.CreateGUIHierarchyImage( "imageElement", quizWrapper.transform, "" );
		}

		imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		imageElement.SetLayoutElement( imageElement.layoutElementSettings );

		if( quarterButtons.Length != 4 )
		{
			quarterButtons = new GUIHierarchyButton[ 4 ];
			quarterOverlays = new GUIHierarchyImage[ 4 ];

			for( i = 0; i < 4; i ++ )
			{
				quarterButtons[ i ] = CreateQuarterButton( i );
			}
		}

		quizWrapper.AddHierarchyElement( imageElement );
		quizWrapper.AddHierarchyGraphic( imageElement );

		SetImage( questionImage );
	}

	/// <summary>
	/// An invisible button over one quarter of the picture, with the overlay image that marks it
	/// filling it.
	/// </summary>
	public virtual GUIHierarchyButton CreateQuarterButton( int index )
	{
		GUIHierarchyButton quarterButton = manager.CreateGUIHierarchyButton( "quarterButton_" + index, imageElement.transform, "" );

		quarterButton.SetEmptyImage( true );
		quarterButton.SetClickCallbackObject( gameObject );

		quarterButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		quarterButton.layoutElementSettings.ignoreLayout = true;
		quarterButton.SetLayoutElement( quarterButton.layoutElementSettings );

		// Index 0 and 1 are the top row, 2 and 3 the bottom row; even indexes are on the left.
		quarterButton.SetDynamicRectTransform( true );
		quarterButton.rectTransform.anchorMin = new Vector2( index % 2 == 0 ? 0.0f : 0.5f, index < 2 ? 0.5f : 0.0f );
		quarterButton.rectTransform.anchorMax = new Vector2( index % 2 == 0 ? 0.5f : 1.0f, index < 2 ? 1.0f : 0.5f );
		quarterButton.rectTransform.sizeDelta = Vector2.zero;
		quarterButton.rectTransform.anchoredPosition = Vector2.zero;

		quarterOverlays[ index ] = manager.CreateGUIHierarchyImage( "quarterOverlay_" + index, quarterButton.transform, "" );
		quarterOverlays[ index ].CreateRectTransformData( TextAnchor.MiddleCenter, Vector2.zero );
		quarterOverlays[ index ].layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		quarterOverlays[ index ].layoutElementSettings.ignoreLayout = true;
		quarterOverlays[ index ].SetLayoutElement( quarterOverlays[ index ].layoutElementSettings );
		quarterOverlays[ index ].SetVisibility( 0.0f );

		return quarterButton;
	}

	/// <summary>
	/// The picture is laid out at its own size, scaled with the skin. A new picture clears the
	/// overlays and lets the quarters be clicked again.
	/// </summary>
	public virtual void SetImage( Texture2D _image )
	{
		questionImage = _image;
		clickedQuarter = -1;

		HideOverlays();

		if( imageElement != null && questionImage != null )
		{
			imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			imageElement.layoutElementSettings.preferredWidth = questionImage.width;
			imageElement.layoutElementSettings.preferredHeight = questionImage.height;
			imageElement.SetLayoutElement( imageElement.layoutElementSettings );

			manager.SetupImage( imageElement, questionImage );
			imageElement.DoUpdateSprite();
		}
	}

	public override void SetCorrectAnswer( int index )
	{
		base.SetCorrectAnswer( index );

		clickedQuarter = -1;

		HideOverlays();
	}

	public virtual void HideOverlays()
	{
		int i = 0;

		for( i = 0; i < quarterOverlays.Length; i ++ )
		{
			if( quarterOverlays[ i ] != null )
			{
				quarterOverlays[ i ].SetVisibility( 0.0f );
			}
		}
	}

	public virtual void ShowOverlay( int index, Texture2D texture )
	{
		if( index >= 0 && index < quarterOverlays.Length && quarterOverlays[ index ] != null && texture != null )
		{
			manager.SetupImage( quarterOverlays[ index ], texture );
			quarterOverlays[ index ].DoUpdateSprite();
			quarterOverlays[ index ].SetVisibility( 1.0f );
		}
	}

	/// <summary>
	/// Only the first click on a quarter counts. It raises the quiz's correct or wrong answer event
	/// and marks the right quarter, and a wrong pick as well.
	/// </summary>
	public override void OnButtonClick( object[] _params )
	{
		int i = 0;

		base.OnButtonClick( _params );

		GUIHierarchyButton button = (GUIHierarchyButton)_params[ 1 ];

		if( clickedQuarter > -1 )
		{
			return;
		}

		for( i = 0; i < quarterButtons.Length; i ++ )
		{
			if( quarterButtons[ i ] != null && quarterButtons[ i ] == button )
			{
				clickedQuarter = i;

				if( windowQuizForgastestek != null )
				{
					ShowOverlay( correctAnswer, windowQuizForgastestek.foregroundCorrent );
				}

				if( clickedQuarter == correctAnswer )
				{
					kService.events.DoCustomEvent( "OnQuizCorrectAnswerClicked", new object[ 1 ] );
				}
				else
				{
					if( windowQuizForgastestek != null )
					{
						ShowOverlay( clickedQuarter, windowQuizForgastestek.foregroundWrong );
					}

					kService.events.DoCustomEvent( "OnQuizWrongAnswerClicked", new object[ 1 ] );
				}

				break;
			}
		}
	}
}
