/*
 * Renders a multiple-choice quiz window with the question, then any question images, then a column
 * of lettered answer rows that respond to clicks. SetImage appends textures to questionTexture and
 * forwards them to the hierarchy window, which is found lazily. ContentQuiz first measures the
 * widest answer, then lays out each row centred on that width. Once clickedAnswer and
 * correctAnswer are both set, it switches styles to mark the wrong and correct answers. The window
 * is resized once per heightUpdated cycle from the final yPos plus header, footer and padding.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

[System.Serializable]
public class WindowQuizClickImage : WindowQuiz
{
	protected GUIHierarchyWindowQuizClickImage guiHierarchyWindowQuizClickImage;	
	
	/// <summary>
	/// Accumulated question textures; the array stays empty until SetImage is called.
	/// </summary>
	protected UnityEngine.Texture2D[ ] questionTexture = new UnityEngine.Texture2D[ ]{ };
	
	
	public virtual void SetImage( UnityEngine.Texture2D[] tex )
	{
		int i = 0;
		
		// Each call appends to the textures already held rather than replacing them, so two calls
		// with two textures each leave four.
		for( i = 0; i < tex.Length; i ++) 
		{
			questionTexture = questionTexture.Concat(new UnityEngine.Texture2D[] { tex[ i ] }).ToArray( );
		}
		
		if ((UnityEngine.Object) this.guiHierarchyWindowQuizClickImage == (UnityEngine.Object) null)
		{
			this.guiHierarchyWindowQuizClickImage = (GUIHierarchyWindowQuizClickImage) this.guiHierarchyWindow;
		}
		if( this.guiHierarchyWindowQuizClickImage != null )
		{
			this.guiHierarchyWindowQuizClickImage.SetImage( tex );
		}
	}
	
	protected override void ContentQuiz( UnityEngine.Rect rect, bool isRTL, UnityEngine.Event eventReference )
	{
		int i;
		float imgHeight = 0;
		int maxAnswerWidth;
		int maxLetterWidth;
		float currentAnswerWidth;
		int answerHeight;
		int answerLabelHeight;
		float positionX;	
		Rect buttonRect;

		if( !textsUpdated )
		{
			GetWindowTitle( );
			
			this.textsUpdated = true;
		}
		
		bool isLatin = kService.data.IsLatin( );
		
		GUIStyle btStyle = GUI.skin.GetStyle( "Quiz Game Button" );
		GUIStyle letterStyle = GUI.skin.GetStyle( "Quiz Game Letter Normal" );
		GUIStyle questionStyle = GUI.skin.GetStyle( "Quiz Game Question Label" );
		GUIStyle answerStyle = GUI.skin.GetStyle( "Quiz Game Answer Label Normal" );
		GUIStyle sepStyle = GUI.skin.GetStyle( "Quiz Game Button Separator" );
	
		int yPos = 0;
		
		if( !questionUpdated & isRTL )
		{
			question = kConverter.TextToRTL( this.rawQuestion, rect.width , questionStyle );
			
			this.UpdateHeight( );
			
			questionUpdated = true;
		}
		
		yPos += questionStyle.margin.top;
		int questionHeight = Mathf.FloorToInt( questionStyle.CalcHeight( new GUIContent( question ), rect.width ) );
		GUI.Label( new Rect( 0, yPos, rect.width, questionHeight ), question, questionStyle );
		yPos += questionHeight + questionStyle.margin.bottom;

		if(questionTexture.Length > 0) {
			for(i = 0; i < questionTexture.Length; i ++)
			{ 
				float imgHeightCurrent = 0;
				// Each image is scaled to the full content width while keeping its aspect ratio;
				// for example, a 200x100 texture in a 400-wide rect gets height 200.
				imgHeightCurrent = questionTexture[i].height * (rect.width * 1f / (questionTexture[ i ].width * 1f));
				
				// All images are drawn starting at the same yPos, and only the tallest height is
				// added to yPos after the loop.
				if(imgHeightCurrent >= imgHeight)
				{
					imgHeight = imgHeightCurrent;			
				}
				
				GUI.Label( new Rect(0 , yPos, rect.width, imgHeightCurrent), questionTexture[i]);
			}
		}

		// This also runs when there are no textures, and then only the bottom margin is added.
		yPos += Mathf.FloorToInt(imgHeight + questionStyle.margin.bottom);

		maxAnswerWidth = 0;
		
		// Width reserved for the letter column: the letter's fixed width plus both of its
		// horizontal margins.
		maxLetterWidth = Mathf.FloorToInt( letterStyle.fixedWidth + letterStyle.margin.left + letterStyle.margin.right );
		
		for( i = 0 ; i < this.rawAnswers.Length ; i ++ )
		{
			// Each answer's width is its natural single-line width, capped at the space left after
			// the letter column; maxAnswerWidth ends as the widest of these, floored.
			currentAnswerWidth = rect.width - maxLetterWidth;
			
			string text = isRTL?kConverter.TextToRTL( this.rawAnswers[ i ] ):this.rawAnswers[ i ];
			
			Vector2 size = answerStyle.CalcSize( new GUIContent( text ) );
			
			if( size.x <= currentAnswerWidth )
			{
				currentAnswerWidth = size.x;
			}	

			if( currentAnswerWidth > maxAnswerWidth )
			{
				maxAnswerWidth = Mathf.FloorToInt( currentAnswerWidth );
			}
		}
		
		// RTL answers are converted once and wrapped to maxAnswerWidth, which is why the width
		// pass above must run first; in LTR, answers is used as already set.
		if( !answersUpdated & isRTL )
		{
			this.answers = new string[ 0 ];
		
			for( i = 0 ; i < this.rawAnswers.Length ; i ++ )
			{
				this.answers = this.answers.Concat( new string[ ] { kConverter.TextToRTL( this.rawAnswers[ i ], maxAnswerWidth , answerStyle ) } ).ToArray( );
			}
			
			this.UpdateHeight( );
			
			answersUpdated = true;
		}	
		
		// In LTR, positionX is the left edge of the answer text, placed so that the letter and
		// text together are centred; in RTL it is the right edge. For example, width 400,
		// maxAnswerWidth 200 and maxLetterWidth 40 give 200 - 100 + 20 = 120, with the letter at
		// 80.
		positionX = isRTL ? rect.width / 2 + maxAnswerWidth / 2 + maxLetterWidth / 2 : rect.width / 2 - maxAnswerWidth / 2 + maxLetterWidth / 2;
		
		for( i = 0 ; i < this.answers.Length ; i ++ )
		{
			// Result styles apply only when an answer has been clicked and the correct one is
			// known; otherwise the Normal styles chosen above remain.
			if( clickedAnswer > -1 && correctAnswer > -1 )
			{
				if( i == clickedAnswer && i != correctAnswer )
				{
					letterStyle = GUI.skin.GetStyle( "Quiz Game Letter Wrong" );
					answerStyle = GUI.skin.GetStyle( "Quiz Game Answer Label Wrong" );
				} else if( i == correctAnswer )
				{
					letterStyle = GUI.skin.GetStyle( "Quiz Game Letter Correct" );
					answerStyle = GUI.skin.GetStyle( "Quiz Game Answer Label Correct" );
				} else
				{
					letterStyle = GUI.skin.GetStyle( "Quiz Game Letter Normal" );
					answerStyle = GUI.skin.GetStyle( "Quiz Game Answer Label Normal" );
				}
			}
			
			// Row height is the larger of the button's fixed height and the wrapped answer height,
			// plus the button's top and bottom margins.
			answerHeight = Mathf.FloorToInt( btStyle.fixedHeight );
			
			answerLabelHeight = Mathf.FloorToInt( answerStyle.CalcHeight( new GUIContent( this.answers[ i ] ), maxAnswerWidth ) );
			
			if( answerLabelHeight > answerHeight )
			{
				answerHeight = answerLabelHeight;
			}
			
			answerHeight += btStyle.margin.top;
			answerHeight += btStyle.margin.bottom;
			
			buttonRect = new Rect( 0, yPos, rect.width, answerHeight );
			
			// An invisible full-width button covers the row, and it exists only while buttons are
			// enabled and nothing has been clicked, so DoAnswerClick runs once per question.
			if( buttonsEnabled && clickedAnswer < 0 && GUI.Button( buttonRect, "", GUIStyle.none ) )
			{
				this.DoAnswerClick( i );
			}
			
			GUI.Label( new Rect( isRTL ? positionX - maxAnswerWidth - maxLetterWidth : positionX, yPos , maxAnswerWidth, answerHeight ), this.answers[ i ], answerStyle );
			
			// Latin locales label the rows A, B, C and so on; other locales show the zero-based
			// index, so the first row reads 0.
			string letter = isLatin ? "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[ i ].ToString( ) : ""+i;
			// The letter is centred vertically within the row height.
			GUI.Label( new Rect( isRTL ? positionX - maxLetterWidth + letterStyle.margin.left : positionX - maxLetterWidth,yPos + answerHeight/2 - letterStyle.fixedHeight/2, letterStyle.fixedWidth, letterStyle.fixedHeight ),letter, letterStyle); 
			
			yPos += answerHeight;
			
			// Separators are drawn only between rows, never after the last one.
			if( i < this.answers.Length - 1 )
			{
				GUI.Box( new Rect( 0, yPos, rect.width, sepStyle.fixedHeight ), "", sepStyle );
				
				yPos += Mathf.FloorToInt( sepStyle.fixedHeight );
			}
		}
		
		if( !heightUpdated )
		{
			// The height here adds header, footer and content padding to yPos and 4 pixels, and
			// SetSize applies it at the current width.
			int contentHeight = Mathf.FloorToInt( this.headerStyle.fixedHeight + this.footerStyle.fixedHeight + this.contentStyle.padding.top + this.contentStyle.padding.bottom + yPos + 4 );
			
			SetSize( width, contentHeight );
			
			heightUpdated = true;
		}	
	}
	
	public override System.Type GetGUIHierarchyWindowType( )
	{
		return typeof( GUIHierarchyWindowQuizClickImage );
	}

}
