/*
 * Renders a quiz where the answer is picked by clicking one of four image quarters: 0 top-left, 1
 * top-right, 2 bottom-left and 3 bottom-right. SetImage loads a new image, clears the highlight
 * rects and re-enables buttons. SetCorrectAnswer stores the answer and clears the click, and both
 * methods forward to the hierarchy window, which is found lazily. In ContentQuiz a click only
 * records clickedAnswer. On a later pass, while buttons are still enabled, the code picks the
 * correct and wrong quarters, raises a custom event and disables buttons. The overlays are then
 * drawn over the image on every pass.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class WindowQuizForgastestek : WindowQuiz
{
	public UnityEngine.Texture2D image;
	
	/// <summary>
	/// Overlay drawn over the correct quarter once an answer has been judged; foregroundWrong
	/// covers a clicked wrong quarter.
	/// </summary>
	public UnityEngine.Texture2D foregroundCorrent;
	public UnityEngine.Texture2D foregroundWrong;
	/// <summary>
	/// A zero-width rect means no overlay is drawn; SetImage resets both rects to zero.
	/// </summary>
	Rect correctRect;
	Rect wrongRect;
	
	protected GUIHierarchyWindowQuizForgastestek guiHierarchyWindowQuizForgastestek;


	public virtual void SetImage(UnityEngine.Texture2D _image)
	{
		image = _image;
		wrongRect = new Rect (0, 0, 0, 0);
		correctRect = new Rect (0, 0, 0, 0);
		
		// Re-enabling buttons lets the next click be judged; the judging branch in ContentQuiz
		// disables them again.
		SetButtonsEnabled( true );
		
		if ((UnityEngine.Object) this.guiHierarchyWindowQuizForgastestek == (UnityEngine.Object) null)
		{
			this.guiHierarchyWindowQuizForgastestek = (GUIHierarchyWindowQuizForgastestek) this.guiHierarchyWindow;
		}
		if( this.guiHierarchyWindowQuizForgastestek != null )
		{
			this.guiHierarchyWindowQuizForgastestek.SetImage( _image );
		}
	}
	
	public override void SetCorrectAnswer( int index )
	{
		correctAnswer = index;
		// Setting clickedAnswer to -1 makes the quarter buttons clickable again.
		clickedAnswer = -1;
		
		if ((UnityEngine.Object) this.guiHierarchyWindowQuizForgastestek == (UnityEngine.Object) null)
		{
			this.guiHierarchyWindowQuizForgastestek = (GUIHierarchyWindowQuizForgastestek) this.guiHierarchyWindow;
		}
		if( this.guiHierarchyWindowQuizForgastestek != null )
		{
			this.guiHierarchyWindowQuizForgastestek.SetCorrectAnswer( index );
		}
	}
	
	protected override void ContentQuiz( UnityEngine.Rect rect, bool isRTL, UnityEngine.Event eventReference )
	{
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
		
		// When there is an image, the layout width becomes its pixel width and every width below
		// is multiplied by skinSize, so the window fits the scaled image.
		if( image )
		{
			rect.width=image.width;
		}
		
		if( !questionUpdated & isRTL )
		{
			question = kConverter.TextToRTL( this.rawQuestion, rect.width*kGlobals.skinSize, questionStyle );
			
			this.UpdateHeight( );
			
			questionUpdated = true;
		}
		
		yPos += questionStyle.margin.top;
		int questionHeight = Mathf.FloorToInt( questionStyle.CalcHeight( new GUIContent( question ), rect.width*kGlobals.skinSize ) );
		
		GUI.Label( new Rect( 0, yPos, rect.width*kGlobals.skinSize, questionHeight ), question, questionStyle );
		yPos += questionHeight + questionStyle.margin.bottom;
		
		if(image)
		{
			// Half of the scaled size splits the image into four equal quarters; for example, a
			// 400x300 texture at skinSize 1 gives 200x150 quarters.
			Vector2 imageHalf = new Vector2(image.width * kGlobals.skinSize * 0.5f, image.height * kGlobals.skinSize * 0.5f);
			
			Rect rectPreviewFrame = new Rect( 0, yPos,  image.width*kGlobals.skinSize, image.height*kGlobals.skinSize);
		
			//RECT
			Rect quarterRectOneFrame = new Rect(rectPreviewFrame.x, rectPreviewFrame.y, imageHalf.x , imageHalf.y );
			Rect quarterRectTwoFrame = new Rect(rectPreviewFrame.x + imageHalf.x, rectPreviewFrame.y, imageHalf.x , imageHalf.y  );
			Rect quarterRectThreeFrame = new Rect(rectPreviewFrame.x, rectPreviewFrame.y + imageHalf.y, imageHalf.x , imageHalf.y );
			Rect quarterRectFourFrame = new Rect(rectPreviewFrame.x+ imageHalf.x , rectPreviewFrame.y+ imageHalf.y, imageHalf.x , imageHalf.y);
			
			// The quarter buttons exist only until an answer is clicked, and each one sets
			// clickedAnswer directly to its index.
			if(clickedAnswer<0)
			{
				if( GUI.Button( quarterRectOneFrame, "", GUIStyle.none ) ) 
				{
					clickedAnswer = 0;
					Debug.Log(clickedAnswer);
				}
				
				if( GUI.Button( quarterRectTwoFrame, "", GUIStyle.none ) ) 
				{
					clickedAnswer = 1;
					Debug.Log(clickedAnswer);
				}
					
				if( GUI.Button( quarterRectThreeFrame, "", GUIStyle.none ) ) 
				{
					clickedAnswer = 2;
					Debug.Log(clickedAnswer);
				}
				
				if( GUI.Button( quarterRectFourFrame, "", GUIStyle.none ) ) 
				{
					clickedAnswer = 3;
					Debug.Log(clickedAnswer);
				}
			} else {
				// Judging runs on a pass after the click and only while buttons are enabled, so
				// the events fire once per image until SetImage enables buttons again.
				if (buttonsEnabled)
				{
					if(correctAnswer == 0)
					{
						correctRect = quarterRectOneFrame;
					}
					if(correctAnswer == 1)
					{
						correctRect = quarterRectTwoFrame;
					}
					if(correctAnswer == 2)
					{
						correctRect = quarterRectThreeFrame;
					}
					if(correctAnswer == 3)
					{
						correctRect = quarterRectFourFrame;
					}
					
					// Either event is raised with a one-element object array whose element is
					// null.
					if(clickedAnswer == correctAnswer)
					{
						kService.events.DoCustomEvent( "OnQuizCorrectAnswerClicked", new object[ 1 ] );
					} else {
					
						if(clickedAnswer == 0)
						{
							wrongRect = quarterRectOneFrame;
						}
						if(clickedAnswer == 1)
						{
							wrongRect = quarterRectTwoFrame;
						}
						if(clickedAnswer == 2)
						{
							wrongRect = quarterRectThreeFrame;
						}
						if(clickedAnswer == 3)
						{
							wrongRect = quarterRectFourFrame;
						}
						
						kService.events.DoCustomEvent( "OnQuizWrongAnswerClicked", new object[ 1 ] );
					}
					
					SetButtonsEnabled( false );
				}
			}
			
			// The image is drawn after the invisible buttons and before the overlays, so the
			// overlays appear on top.
			GUI.DrawTexture( rectPreviewFrame, image );		
		

			if(correctRect.width > 0 && foregroundCorrent)
			{
				GUI.DrawTexture( correctRect, foregroundCorrent );
			}

			if(wrongRect.width > 0 && foregroundWrong)
			{
				GUI.DrawTexture( wrongRect, foregroundWrong );
			}
			
			yPos += Mathf.FloorToInt( image.height* kGlobals.skinSize );
		}
		
		if( !heightUpdated )
		{
			// Sizes the window to the scaled image width and the final yPos plus 4 pixels, once
			// per heightUpdated cycle.
			ResizeToContentSize( Mathf.FloorToInt( rect.width*kGlobals.skinSize ), yPos + 4 );
			heightUpdated = true;
		}	
	}
	
	public override System.Type GetGUIHierarchyWindowType( )
	{
		return typeof( GUIHierarchyWindowQuizForgastestek );
	}

}
