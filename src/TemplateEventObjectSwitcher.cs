/*
 * An event that keeps a list of entries, each pairing an activator event, a hub event and the
 * GameObjects it reveals. When an entry's activator fires, its objects are shown and its hub is
 * started, and every other entry's objects are hidden. Entries can be built from an editor list of
 * GameObjects or names. Setting AddObjects makes the next Update create one activator/hub pair per
 * object and append them as entries.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// One switch entry: the activator whose GameObject selects it, the hub started when it is
/// selected, and the objects it shows.
/// </summary>
[System.Serializable]
public class SwitchObject
{
	public TemplateEvent activator;
	public TemplateEvent startEventHub;
	public GameObject[] gameObjects;

	public SwitchObject( TemplateEvent activator, TemplateEvent startEventHub, GameObject[] gameObjects )
	{
		this.activator = activator;
		this.startEventHub = startEventHub;
		this.gameObjects = gameObjects;
	}
}

[System.Serializable]
[ExecuteInEditMode()]
public class TemplateEventObjectSwitcher : TemplateEvent
{
	public SwitchObject[] switchObjects = new SwitchObject[ 0 ];
	public GameObject[] initFromGameObjects = new GameObject[ 0 ];
	public string[] initFromStrings = new string[ 0 ];
	public bool AddObjects = false;

	/// <summary>
	/// Passing null means no entry can match, so every entry's objects are deactivated and no hub
	/// is started.
	/// </summary>
	public virtual void TurnOffAllItem( object[] _params )
	{
		this.SwitchObjectEvent( null );
	}

	public override void Awake()
	{
		base.Awake();
		
		this.color = new Color( 0.635294118f, 0.870588235f, 0f, 0.5f );
	}
	
	public override void SetName()
	{
		this.name = "[ObjectSwitcher] ";
		this.name += " " + this.id;
		this.details = "";
	}
	
	public override void Update()
	{
		base.Update();

		// AddObjects acts as an inspector button: InitObjects runs once and the flag is cleared.
		if( this.AddObjects )
		{
			this.InitObjects();

			this.AddObjects = false;
		}
	}

	public virtual void InitObjects()
	{
		int i = 0;

		// Names are used only when no GameObjects were given; each name becomes a new empty
		// GameObject with that name.
		if( this.initFromStrings.Length > 0 && this.initFromGameObjects.Length == 0 )
		{
			this.initFromGameObjects = new GameObject[ this.initFromStrings.Length ];
			for( i = 0; i < this.initFromStrings.Length; ++i )
			{
				this.initFromGameObjects[ i ] = new GameObject( this.initFromStrings[ i ] );
			}
		}

		if( this.initFromGameObjects.Length > 0 )
		{
			GameObject go;
			TemplateEventCallFunction callFunction;

			GameObject hubGo;
			TemplateEventHub startEventHub;

			int index = 0;
			foreach( GameObject gameObject in this.initFromGameObjects )
			{
				/*** Add Activator ***/
				go = new GameObject();
				go.AddComponent<TemplateEventCallFunction>();
				go.transform.parent = this.transform;
				// Activators sit at x -3 and hubs at x 3, one row per object stepping z by -2;
				// e.g. the third object (index 2) gets z -4.
				go.transform.localPosition = new Vector3( -3, 0, index * -2 );
				
				callFunction = go.GetComponent<TemplateEventCallFunction>();
				callFunction.id = "Activator: " + gameObject.name;
				callFunction.AddLinkedEvent( this );
				
				callFunction.target = this.gameObject;
				
				// Appends a function entry and sets the first entry to call SwitchObjectEvent with
				// the activator's own GameObject as its parameter. SwitchObjectEvent compares that
				// parameter with each entry's activator.
				callFunction.callFunction = callFunction.callFunction.Concat( new TemplateEventWindowSettingsFunction[]{ new TemplateEventWindowSettingsFunction() } ).ToArray();
				callFunction.callFunction[ 0 ].functionName = "SwitchObjectEvent";
				callFunction.callFunction[ 0 ].gameObjectParameters = callFunction.callFunction[ 0 ].gameObjectParameters.Concat( new GameObject[]{ go } ).ToArray();

				/*** Add StartEvent ***/
				hubGo = new GameObject();
				hubGo.AddComponent<TemplateEventHub>();
				hubGo.transform.parent = this.transform;
				hubGo.transform.localPosition = new Vector3( 3, 0, index * -2 );
				
				startEventHub = hubGo.GetComponent<TemplateEventHub>();
				startEventHub.id = "StartEvent: " + gameObject.name;
				startEventHub.AddLinkedEvent( this );

				this.switchObjects = this.switchObjects.Concat( new SwitchObject[]{ new SwitchObject( callFunction, startEventHub, new GameObject[]{ gameObject } ) } ).ToArray();
				
				++index;
			}
		}
		
		// Clears both input lists so a later AddObjects run does not create the same pairs again.
		this.initFromGameObjects = new GameObject[ 0 ];
		this.initFromStrings = new string[ 0 ];
	}
	
	/// <summary>
	/// Entries are handled in order, so a GameObject listed in several entries ends in the state
	/// set by the last of them.
	/// </summary>
	public virtual void SwitchObjectEvent( object[] _params )
	{
		foreach( SwitchObject switchObject in this.switchObjects )
		{
			// Matches only when the activator still exists and its GameObject is the first
			// parameter; every other entry, and all entries when _params is null, fall to the
			// hiding branch.
			if( _params != null && switchObject.activator && switchObject.activator.gameObject == _params[ 0 ] as GameObject )
			{
				if( switchObject.gameObjects.Length > 0 )
				{
					foreach( GameObject gameObject in switchObject.gameObjects )
					{
						if( gameObject )
						{
							gameObject.SetActive( true );
						}
					}
				}

				if( switchObject.startEventHub )
				{
					switchObject.startEventHub.StartEvent();
				}
			}
			else
			{
				if( switchObject.gameObjects.Length > 0 )
				{
					foreach( GameObject gameObject in switchObject.gameObjects )
					{
						if( gameObject )
						{
							gameObject.SetActive( false );
						}
					}
				}
			}
		}
	}
}
