/*
 * An event that acts on a kCustomWindow when started: it can show, hide or toggle the window,
 * resize it, and send it configured function calls. SetName keeps windowObject and window
 * consistent and builds the editor label and details. OnWindowShow and OnWindowHide take
 * notifications about a window and start this event's linked events when they refer to this window
 * and match its settings.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode()]
public class TemplateEventWindow : TemplateEvent
{
	public TemplateEventWindowSettingsVisible visible = new TemplateEventWindowSettingsVisible();
	public TemplateEventWindowSettingsSize size = new TemplateEventWindowSettingsSize();
	public TemplateEventWindowSettingsFunction[] callFunction = new TemplateEventWindowSettingsFunction[ 0 ];
	public string windowType;
	public GameObject windowObject;
	public kCustomWindow window;
	
	/// <summary>
	/// Chooses which window notification starts the linked events: OnActive for the show
	/// notification, OnAny to accept any hide notification.
	/// </summary>
	public TemplateEventWindowLinkedEventStart linkedEventStart;

	public override void Awake()
	{
		base.Awake();

		this.color = Color.yellow;	
	}

	public override void SetName()
	{
		int i = 0;
		int ii = 0;

		this.name = "[Window] ";

		// The window is looked up on windowObject by the component type name in windowType. If
		// that fails, an existing window reference supplies windowObject instead.
		if( this.windowObject != null && this.windowObject.GetComponent( this.windowType ) )
		{
			this.window = (kCustomWindow)this.windowObject.GetComponent( this.windowType );
		}
		else if( this.window != null )
		{
			this.windowObject = this.window.gameObject;
		}

		if( this.window != null )
		{
			this.name += "(" + this.window.GetType().Name + ")";
		}

		if( this.id != "" )
		{
			this.name += " " + this.id;
		}

		this.details = "";
		
		if( this.visible.setVariable )
		{
			if( this.visible.negate )
			{
				this.details += "|set Visible: <- !visible";
			}
			else
			{
				this.details += "|set Visible <- " + this.visible.value.ToString() + " ";
			}
		}
		
		if( this.size.setVariable )
		{
			// Only positive sizes are shown, matching StartEventSpecific, where zero or less keeps
			// the window's current dimension.
			string ws = this.size.value.x > 0 ? "W: " + this.size.value.x : "";
			string hs = this.size.value.y > 0 ? "H: "  + this.size.value.y : "";
			this.details += "|set Size: <- " + ws + " " + hs;
		}
		
		if( this.callFunction.Length > 0 )
		{
			for( i = 0; i < this.callFunction.Length; ++i )
			{
				this.details += "|call Function: " + this.callFunction[ i ].functionName + " ";
				this.details += "[ ";

				for( ii = 0; ii < this.callFunction[ i ].booleanParameters.Length; ++ii )
				{
					this.details += ( this.callFunction[ i ].booleanParameters[ ii ] ? "true" : "false" ) + " ";
				}

				for( ii = 0; ii < this.callFunction[ i ].intParameters.Length; ++ii )
				{
					this.details += this.callFunction[ i ].intParameters[ ii ] + " ";
				}

				for( ii = 0; ii < this.callFunction[ i ].floatParameters.Length; ++ii )
				{
					this.details += this.callFunction[ i ].floatParameters[ ii ] + " ";
				}

				for( ii = 0; ii < this.callFunction[ i ].stringParameters.Length; ++ii )
				{
					this.details += "\"" + this.callFunction[ i ].stringParameters[ ii ] + "\" ";
				}

				for( ii = 0; ii < this.callFunction[ i ].gameObjectParameters.Length; ++ii )
				{
					this.details += this.callFunction[ i ].gameObjectParameters[ ii ].name + " ";
				}

				this.details += "]";
			}
		}
	}
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	/// <summary>
	/// If the window is still fading, or a kPlayer on the same object is not opaque, Hide is
	/// followed by HideImmediate; otherwise only Hide is called.
	/// </summary>
	public virtual void HideWindow()
	{
		GUIFadingState fs = this.window.GetFadingState();
		kPlayer player = this.windowObject.GetComponent<kPlayer>();

		if( fs != GUIFadingState.NONE || ( player != null && !player.IsOpaque() ) )
		{
			this.window.Hide();
			this.window.HideImmediate();
		}
		else
		{
			this.window.Hide();
		}
	}
	
	public override void StartEventSpecific( object[] param )
	{
		int i = 0, ii = 0;
		this.RegisterEventStart();
		
		if( this.window )
		{
			if( this.visible.setVariable )
			{
				// With negate set, the window's enabled state decides: an enabled window is hidden
				// and a disabled one is shown.
				if( this.visible.negate )
				{
					if( this.window.enabled )
					{
						this.HideWindow();
					}
					else
					{
						this.window.Show();
					}
				}
				else
				{
					if( this.visible.value == false )
					{
						this.HideWindow();
					}
					else
					{
						this.window.Show();
					}
				}
			}
			
			if( this.size.setVariable )
			{
				// A non-positive component keeps the current dimension; e.g. value (0, 300) on a
				// window 640 wide gives SetSize(640, 300).
				int w = Mathf.FloorToInt( this.size.value.x > 0 ? this.size.value.x : this.window.width );
				int h = Mathf.FloorToInt( this.size.value.y > 0 ? this.size.value.y : this.window.height );
				this.window.SetSize( w, h );
			}

			for( i = 0; i < this.callFunction.Length; ++i )
			{
				// Parameters are flattened in a fixed order (bools, ints, floats, strings,
				// GameObjects) into one object[] sent as a single message argument. The receiver
				// must read them by position.
				var parameters = new List<object>();

				for( ii = 0; ii < this.callFunction[ i ].booleanParameters.Length; ++ii )
				{
					parameters.Add( this.callFunction[ i ].booleanParameters[ ii ] );
				}

				for( ii = 0; ii < this.callFunction[ i ].intParameters.Length; ++ii )
				{
					parameters.Add( this.callFunction[ i ].intParameters[ ii ] );
				}
				
				for( ii = 0; ii < this.callFunction[ i ].floatParameters.Length; ++ii )
				{
					parameters.Add( this.callFunction[ i ].floatParameters[ ii ] );
				}

				for( ii = 0; ii < this.callFunction[ i ].stringParameters.Length; ++ii )
				{
					parameters.Add( this.callFunction[ i ].stringParameters[ ii ] );
				}

				for( ii = 0; ii < this.callFunction[ i ].gameObjectParameters.Length; ++ii )
				{
					parameters.Add( this.callFunction[ i ].gameObjectParameters[ ii ] );
				}

				object[] pars = parameters.ToArray();


				// DontRequireReceiver lets a function name with no matching method on windowObject
				// pass without an error.
				this.windowObject.SendMessage( this.callFunction[ i ].functionName, pars, SendMessageOptions.DontRequireReceiver );
			}
		}

		this.RegisterEventEnd();
	}


	/// <summary>
	/// Linked events start only when the shown window is this one, visible is set to true,
	/// startLinkedEvents is on and linkedEventStart is OnActive.
	/// </summary>
	public virtual void OnWindowShow( object[] _params )
	{
		int i = 0;
		
		if( _params[ 0 ] as kCustomWindow == this.window )
		{
			if( this.visible.setVariable )
			{
				if( this.visible.value == true )
				{
					if( this.startLinkedEvents && this.linkedEventStart == TemplateEventWindowLinkedEventStart.OnActive )
					{
						for( i = 0; i < this.linkedEvents.Length; ++i )
						{
							this.linkedEvents[ i ].StartEvent();
						}
					}
				}
			}
		}
	}

	public virtual void OnWindowHide( object[] _params )
	{
		int i = 0;
		kCustomWindow window = _params[ 0 ] as kCustomWindow;
		// The second parameter is a flag converted to bool; it lets a hide notification through
		// even when linkedEventStart is not OnAny.
		bool match = System.Convert.ToBoolean( _params[ 1 ] );

		if( ( this.linkedEventStart == TemplateEventWindowLinkedEventStart.OnAny || match ) && window == this.window )
		{
			if( this.visible.setVariable )
			{
				if( this.visible.value == false )
				{
					if( this.startLinkedEvents )
					{
						for( i = 0; i < this.linkedEvents.Length; ++i )
						{
							this.linkedEvents[ i ].StartEvent();
						}
					}
				}
			}
		}
	}
}
