/*
 * Renders a quiz window that shows the question and, optionally, a toggle button that opens and
 * closes a WindowMapFecskefalva found in the scene at Awake. A click in ContentQuiz only flips
 * helpButtonState. On each frame, Update compares it with lastHelpButtonState, shows or hides the
 * map when they differ, and then records the new state. SetButtonState sets both fields together,
 * so it changes the displayed state without triggering Update. Hiding the button hides the map and
 * resets both states to off.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class WindowQuizFecskefalva : WindowQuiz
{
	/// <summary>
	/// The current toggle value; lastHelpButtonState holds the value that Update last acted on.
	/// </summary>
	public bool helpButtonState = false;
	public bool lastHelpButtonState = false;
	public bool showButton = false;
	public string buttonLabel = "buttonLabel";
	
	protected GUIHierarchyWindowQuizFecskefalva guiHierarchyWindowQuizFecskefalva;

	public virtual void SetButtonVisibility( bool _showButton )
	{
		showButton = _showButton;
		if( !showButton )
		{
			// Hiding the button also hides the map directly, because Update acts only while
			// showButton is true.
			if( windowMapFecskefalva )
			{
				windowMapFecskefalva.Hide( );
			}
		
			helpButtonState = false;
			lastHelpButtonState = false;
		}
	}
	
	public virtual void SetButtonState(bool _helpButtonState)
	{
		helpButtonState = _helpButtonState;
		lastHelpButtonState = _helpButtonState;
	}
	
	public virtual void SetButtonLabel(string _buttonLabel)
	{
		buttonLabel = _buttonLabel;
		// Label changes reach the hierarchy window only after one has been assigned through
		// SetGUIHierarchyWindowQuizFecskefalva.
		if( this.guiHierarchyWindowQuizFecskefalva )
		{
			this.guiHierarchyWindowQuizFecskefalva.UpdateLabels( );
		}
	}

	public WindowMapFecskefalva windowMapFecskefalva;

    public override void Awake()
    {
        base.Awake();
		// If no WindowMapFecskefalva exists, the toggle still flips but nothing is shown or
		// hidden.
		windowMapFecskefalva = FindObjectOfType<WindowMapFecskefalva>();
    }

    public override void Update()
    {
        base.Update();
		if( showButton && helpButtonState != lastHelpButtonState )
		{
			if( windowMapFecskefalva )
			{
				// Show and Hide are called only when the map's enabled flag differs from the
				// wanted state.
				if( helpButtonState && !windowMapFecskefalva.enabled )
				{
					windowMapFecskefalva.Show( );
				}
			
				if( !helpButtonState && windowMapFecskefalva.enabled )
				{
					windowMapFecskefalva.Hide( );
				}
			}
			
			lastHelpButtonState = helpButtonState;
		}
    }
	
	private Color tempColor;
	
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

		if( showButton ) {
			GUIStyle buttonStyle = new GUIStyle (GUI.skin.button);
			Vector2 buttonLabelSize = buttonStyle.CalcSize(new GUIContent(buttonLabel));
			// Adds 20 pixels of horizontal padding to the measured label width before centring.
			buttonLabelSize.x = buttonLabelSize.x+20;
			float xPos = (rect.width - buttonLabelSize.x) * 0.5f;

			// The button sits half its height below yPos, and yPos later advances by twice the
			// height, which leaves half a height of space on each side.
			Rect buttonRect = new Rect (xPos, yPos+buttonLabelSize.y*0.5f, buttonLabelSize.x, buttonLabelSize.y);
			
			tempColor = GUI.color;
			
			// Full opacity marks the on state and half opacity the off state.
			if(helpButtonState == true)
			{
				tempColor.a = 1;
			} else {
				tempColor.a = 0.5f;
			}
			GUI.color = tempColor;
			
			if (GUI.Button (buttonRect, buttonLabel, buttonStyle)) 
			{
				// The click only flips the flag; the map follows on the next Update.
				helpButtonState = !helpButtonState;
			}

			yPos += Mathf.FloorToInt(buttonLabelSize.y * 2);
		}

		if( !heightUpdated )
		{
			ResizeToContentSize( Mathf.FloorToInt( rect.width ), yPos + 4 );
			heightUpdated = true;
		}	
	}
	
	public virtual void SetGUIHierarchyWindowQuizFecskefalva( GUIHierarchyWindowQuizFecskefalva _guiHierarchyWindow )
	{
		Debug.Log("<color=white>"+gameObject.name+" SetGUIHierarchyWindowQuizFecskefalva  </color>");
		
		// Stores the GUIHierarchyWindowQuizFecskefalva component taken from the passed object's
		// GameObject.
		guiHierarchyWindowQuizFecskefalva = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowQuizFecskefalva>( );
		
	}
	
	public virtual void SetupGUIHierarchyWindowQuizFecskefalva( )
	{
		if( this.guiHierarchyWindowQuizFecskefalva )
		{
		}
	}
	
	public override System.Type GetGUIHierarchyWindowType( )
	{
		return typeof( GUIHierarchyWindowQuizFecskefalva );
	}	
}
