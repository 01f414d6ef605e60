using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Quiz window of the swallow village with a help button under the question. The button is shown
/// while its source window's showButton is set, and toggles the source window's helpButtonState,
/// which shows or hides the map; the button is dimmed to half while the help is off.
/// </summary>
[System.Serializable]
public class GUIHierarchyWindowQuizFecskefalva : GUIHierarchyWindowQuiz
{
	public GUIHierarchyElement helpButtonWrapper;
	public GUIHierarchyButton helpButton;

	public WindowQuizFecskefalva windowQuizFecskefalva;

	protected bool lastShowButton = true;
	protected bool lastHelpButtonState = true;

	/// <summary>
	/// The button follows the source window every frame; only changes are applied.
	/// </summary>
	public override void Update()
	{
		base.Update();

		if( windowQuizFecskefalva != null && helpButtonWrapper != null && helpButton != null )
		{
			if( lastShowButton != windowQuizFecskefalva.showButton )
			{
				lastShowButton = windowQuizFecskefalva.showButton;

				helpButtonWrapper.gameObject.SetActive( lastShowButton );

				UpdateAutoLayout();
			}

			if( lastHelpButtonState != windowQuizFecskefalva.helpButtonState )
			{
				lastHelpButtonState = windowQuizFecskefalva.helpButtonState;

				helpButton.SetActiveState( lastHelpButtonState );
				helpButton.SetVisibility( lastHelpButtonState ? 1.0f : 0.5f );
			}
		}
	}

	public override void Initialize()
	{
		base.Initialize();

		AddHierarchyElement( helpButtonWrapper );
		AddHierarchyElement( helpButton );
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();

		if( customWindow != null )
		{
			windowQuizFecskefalva = customWindow.gameObject.GetComponent< WindowQuizFecskefalva >();

			if( windowQuizFecskefalva != null )
			{
				windowQuizFecskefalva.SetGUIHierarchyWindowQuizFecskefalva( this );
			}
		}
	}

	public override void InitializeHierarchy()
	{
		base.InitializeHierarchy();

		if( helpButtonWrapper == null )
		{
			helpButtonWrapper = manager.CreateGUIHierarchyElement( "helpButtonWrapper", quizWrapper.transform );
		}

		helpButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		helpButtonWrapper.layoutGroupSettings.padding = new RectOffset( 5, 5, 5, 5 );
		helpButtonWrapper.layoutGroupSettings.paddingMirror = true;
		helpButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		helpButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
		helpButtonWrapper.SetHorizontalLayoutGroup( helpButtonWrapper.layoutGroupSettings );

		helpButtonWrapper.contentSizeFitter = helpButtonWrapper.gameObject.AddComponent< ContentSizeFitter >();
		helpButtonWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		helpButtonWrapper.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		if( helpButton == null )
		{
			helpButton = manager.CreateGUIHierarchyButton( "helpButton", helpButtonWrapper.transform, "GUI Window Button Highlight" );
			helpButton.label = manager.CreateGUIHierarchyLabel( "label", helpButton.rectTransform, "label" );
		}

		helpButton.label.fontData.alignment = TextAnchor.MiddleCenter;
		helpButton.SetClickCallbackObject( gameObject );

		helpButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// 10 units left and right and 5 at the top and bottom keep the text off the button edges.
		helpButton.layoutGroupSettings.padding = new RectOffset( 10, 10, 5, 5 );
		helpButton.layoutGroupSettings.paddingMirror = true;
		helpButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		helpButton.layoutGroupSettings.childAlignmentMirror = true;
		helpButton.SetHorizontalLayoutGroup( helpButton.layoutGroupSettings );

		quizWrapper.AddHierarchyElement( helpButtonWrapper );
		quizWrapper.AddHierarchyGraphic( helpButton );
		quizWrapper.AddHierarchyGraphic( helpButton.label );

		// The first Update applies the source window's state.
		lastShowButton = !lastShowButton;
		lastHelpButtonState = !lastHelpButtonState;

		UpdateLabels();
	}

	/// <summary>
	/// Takes the button text from the source window.
	/// </summary>
	public virtual void UpdateLabels()
	{
		if( windowQuizFecskefalva != null && helpButton != null && helpButton.label != null )
		{
			if( helpButton.label.label == null )
			{
				helpButton.label.label = new GUITextData();
			}

			helpButton.label.label.SetNewText( windowQuizFecskefalva.buttonLabel );

			UpdateAutoLayout();
		}
	}

	/// <summary>
	/// The help button switches the help on and off in the source window, which shows or hides the
	/// map.
	/// </summary>
	public override void OnButtonClick( object[] _params )
	{
		base.OnButtonClick( _params );

		GUIHierarchyButton button = (GUIHierarchyButton)_params[ 1 ];

		if( helpButton != null && button == helpButton && windowQuizFecskefalva != null )
		{
			windowQuizFecskefalva.helpButtonState = !windowQuizFecskefalva.helpButtonState;
		}
	}
}
