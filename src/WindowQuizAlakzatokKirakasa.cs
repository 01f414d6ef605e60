/*
 * Renders a quiz window with a question followed by a vertical stack of labels, and each label can
 * have an image above it. SetImages, SetImage and SetLabels store the content here and forward it
 * to the hierarchy window, which is found lazily from guiHierarchyWindow. On every GUI pass,
 * ContentQuiz lays the content out from top to bottom, advancing yPos by each item's height plus
 * the scaled gap. It resizes the window to the final yPos once for each heightUpdated cycle. Each
 * label's image comes from images at the same index, or else from the single shared image.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class WindowQuizAlakzatokKirakasa : WindowQuiz
{
	/// <summary>
	/// Shared texture used for labels that have no texture in images; it is drawn only above label
	/// 0, and later labels that use it are shifted by imageHeightOffsets instead.
	/// </summary>
	public UnityEngine.Texture2D image;
	/// <summary>
	/// Vertical spacing in unscaled pixels, multiplied by kGlobals.skinSize and added after the
	/// question and after every label.
	/// </summary>
	public int gap = 10;
	public string[] labels = new string[0];
	public UnityEngine.Texture2D[] images = new UnityEngine.Texture2D[0];
	/// <summary>
	/// Per-label downward shift, scaled by skinSize and indexed by label position, read for each
	/// label that falls back to the shared image.
	/// </summary>
	public int[] imageHeightOffsets = new int[0];

	protected GUIHierarchyWindowQuizAlakzatokKirakasa guiHierarchyWindowQuizAlakzatokKirakasa;
	
	public override void SetCorrectAnswer( int index )
	{
		// Setting clickedAnswer to -1 marks the new question as not yet answered.
		correctAnswer = index;
		clickedAnswer = -1;
	}
	
	public virtual void SetImages( UnityEngine.Texture2D[] _images )
	{
		images = _images;
		// The typed reference is cast from the base guiHierarchyWindow the first time it is
		// needed; if that is still null, the forward below is skipped.
		if ((UnityEngine.Object) this.guiHierarchyWindowQuizAlakzatokKirakasa == (UnityEngine.Object) null)
		{
			this.guiHierarchyWindowQuizAlakzatokKirakasa = (GUIHierarchyWindowQuizAlakzatokKirakasa) this.guiHierarchyWindow;
		}
		if( this.guiHierarchyWindowQuizAlakzatokKirakasa != null )
		{
			this.guiHierarchyWindowQuizAlakzatokKirakasa.SetImages( _images );
		}
	}
	
	public virtual void SetImage( UnityEngine.Texture2D _image )
	{
		// Clearing images makes every label fall back to the shared image, and the hierarchy
		// window gets the empty array before the new image.
		images = new UnityEngine.Texture2D[0];
		image = _image;
		if ((UnityEngine.Object) this.guiHierarchyWindowQuizAlakzatokKirakasa == (UnityEngine.Object) null)
		{
			this.guiHierarchyWindowQuizAlakzatokKirakasa = (GUIHierarchyWindowQuizAlakzatokKirakasa) this.guiHierarchyWindow;
		}
		if( this.guiHierarchyWindowQuizAlakzatokKirakasa != null )
		{
			this.guiHierarchyWindowQuizAlakzatokKirakasa.SetImages( this.images );
		}
		if( this.guiHierarchyWindowQuizAlakzatokKirakasa != null )
		{
			this.guiHierarchyWindowQuizAlakzatokKirakasa.SetImage( image );
		}
	}
	
	public virtual void SetLabels( string[] _labels )
	{
		int i = 0;		
		labels = _labels;		
		for( i = 0; i < labels.Length ; i++ )
		{
			// In right-to-left mode each label is converted in place, wrapped to the content width
			// with the current skin's label style; labels and _labels are the same array, so the
			// hierarchy window receives the converted strings.
			if( k.data.IsRightToLeft( ) )
			{
				labels[ i ] = kConverter.TextToRTL( labels[ i ], contentRect.width, k.skinManager.GetCurrentGUISkin().label );
			}
		}
		if ((UnityEngine.Object) this.guiHierarchyWindowQuizAlakzatokKirakasa == (UnityEngine.Object) null)
		{
			this.guiHierarchyWindowQuizAlakzatokKirakasa = (GUIHierarchyWindowQuizAlakzatokKirakasa) this.guiHierarchyWindow;
		}
		if( this.guiHierarchyWindowQuizAlakzatokKirakasa != null )
		{
			this.guiHierarchyWindowQuizAlakzatokKirakasa.SetLabels( _labels );
		}
	}	
	
	protected override void ContentQuiz( UnityEngine.Rect rect, bool isRTL, UnityEngine.Event eventReference )
	{
		float imageWidth = 0;
		float imageHeight = 0;
		
		// The title is fetched once per textsUpdated cycle, not on every GUI pass.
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
		
		int xPos = 0;
		int yPos = 0;
		int i = 0;		
		
		// The raw question is converted to RTL only once while questionUpdated is false, and
		// UpdateHeight follows; in LTR the question is drawn as already set.
		if( !questionUpdated & isRTL )
		{
			question = kConverter.TextToRTL( this.rawQuestion, rect.width , questionStyle );
			
			this.UpdateHeight( );
			
			questionUpdated = true;
		}
		
		yPos += questionStyle.margin.top;
		// Height is measured at the full content width so that a wrapped question gets all the
		// lines it needs.
		int questionHeight = Mathf.FloorToInt( questionStyle.CalcHeight( new GUIContent( question ), rect.width ) );
		GUI.Label( new Rect( 0, yPos, rect.width, questionHeight ), question, questionStyle );
		yPos += questionHeight + questionStyle.margin.bottom;
		
		yPos += Mathf.FloorToInt( gap * kGlobals.skinSize );
		
		
		for( i = 0 ; i < labels.Length ; i ++ )
		{
			// A per-label texture takes precedence: it is centred at skin scale and yPos moves
			// past its full height. For example, width 300, a texture 100 wide and skinSize 1.5
			// give imageWidth 150 and xPos 75.
			if( i < images.Length && images[i] )
			{
				imageWidth = images[ i ].width * kGlobals.skinSize;
				imageHeight = images[ i ].height * kGlobals.skinSize;
				
				xPos = Mathf.FloorToInt( ( rect.width - imageWidth ) * 0.5f );
				
				GUI.DrawTexture( new Rect( xPos, yPos, imageWidth, imageHeight ), images[ i ] );
				
				yPos += Mathf.FloorToInt( imageHeight );
			} else if( image )
			{
				// Fallback: the shared image is drawn once above label 0, and each label that uses
				// it advances yPos by its scaled offset instead of by the image height.
				imageWidth = image.width * kGlobals.skinSize;
				imageHeight = image.height * kGlobals.skinSize;
				
				if( i == 0 )
				{
					xPos = Mathf.FloorToInt( ( rect.width - imageWidth ) * 0.5f );
					
					GUI.DrawTexture( new Rect( xPos, yPos, imageWidth, imageHeight ), image );
				}
				
				yPos += Mathf.FloorToInt( imageHeightOffsets[ i ] * kGlobals.skinSize );
			}
			
			// Labels use the question style, measured at full width.
			int labelHeight = Mathf.FloorToInt( questionStyle.CalcHeight( new GUIContent( labels[ i ] ), rect.width ) );
			GUI.Label( new Rect( 0, yPos, rect.width, labelHeight ), labels[ i ], questionStyle );
			yPos += labelHeight;
			
			yPos += Mathf.FloorToInt( gap * kGlobals.skinSize );
		}		
		
		if( !heightUpdated )
		{
			// Resizes once to the laid-out width and the final yPos plus 4 pixels; later passes
			// keep that size until heightUpdated is cleared.
			ResizeToContentSize( Mathf.FloorToInt( rect.width ), yPos + 4 );
			heightUpdated = true;
		}	
	}
	
	public override System.Type GetGUIHierarchyWindowType( )
	{
		return typeof( GUIHierarchyWindowQuizAlakzatokKirakasa );
	}
}
