using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Answer buttons of the component quiz: one for a high-voltage part and one for a peripheral
/// part. They are shown while a part is selected; a click answers the quiz for the selected part
/// and marks the button until the next part.
/// </summary>
[System.Serializable]
public class GUIHierarchySoldarelComponentQuiz : GUIHierarchyElement
{
	public SoldarelComponentQuiz soldarelComponentQuiz;

	public GUIHierarchyButton highvoltageButton;
	public GUIHierarchyButton peripheralButton;

	protected bool buttonsVisible;

	public override void Update()
	{
		base.Update();

		// The manager is looked up until one is found, since initialization needs it.
		if( manager == null )
		{
			manager = GameObject.FindObjectOfType< GUIHierarchyManager >();
		}

		if( !initialized && manager != null )
		{
			Initialize();
		}
	}

	public override void Initialize()
	{
		base.Initialize();

		AddHierarchyElement( highvoltageButton );
		AddHierarchyElement( peripheralButton );

		if( highvoltageButton != null )
		{
			highvoltageButton.SetClickCallbackObject( gameObject );
		}

		if( peripheralButton != null )
		{
			peripheralButton.SetClickCallbackObject( gameObject );
		}

		SetButtonsVisible( buttonsVisible );
	}

	public virtual void ShowButtons()
	{
		SetButtonsVisible( true );
	}

	public virtual void HideButtons()
	{
		SetButtonsVisible( false );
	}

	/// <summary>
	/// Clears the mark of the answer given to the previous part.
	/// </summary>
	public virtual void DoNext()
	{
		if( highvoltageButton != null )
		{
			highvoltageButton.SetActiveState( false );
		}

		if( peripheralButton != null )
		{
			peripheralButton.SetActiveState( false );
		}
	}

	public virtual void SetButtonsVisible( bool _buttonsVisible )
	{
		buttonsVisible = _buttonsVisible;

		if( highvoltageButton != null )
		{
			highvoltageButton.SetVisibility( buttonsVisible ? 1.0f : 0.0f );
		}

		if( peripheralButton != null )
		{
			peripheralButton.SetVisibility( buttonsVisible ? 1.0f : 0.0f );
		}
	}

	public virtual void OnButtonClick( object[] _params )
	{
		GUIHierarchyButton button = (GUIHierarchyButton)_params[ 1 ];

		if( soldarelComponentQuiz == null || !buttonsVisible )
		{
			return;
		}

		if( button == highvoltageButton )
		{
			button.SetActiveState( true );

			soldarelComponentQuiz.SetAnswer( SoldarelComponentType.Highvoltage, button );
		}
		else if( button == peripheralButton )
		{
			button.SetActiveState( true );

			soldarelComponentQuiz.SetAnswer( SoldarelComponentType.Peripheral, button );
		}
	}
}
