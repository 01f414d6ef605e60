/*
 * Runs a chain of linked events, where each event can start other events once it ends. StartEvent
 * records a launch time stamp in the manager and reads an optional flag that turns chaining on or
 * off. If a delay is set, Update later calls StartEventSpecific; otherwise StartEvent calls it
 * right away. The base StartEventSpecific registers the start and end at once, and
 * RegisterEventEnd starts each linked event with its parentEvent set to this one. Start finds the
 * TemplateEventManager and GizmoLabel by walking up the parent transforms. In play mode it also
 * gives each linked event a back reference in its parentEvents.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;

/// <summary>
/// Serializable record that pairs an event with a point, a colour and a selection flag;
/// FormerlySerializedAs keeps data that was saved under the field name "event".
/// </summary>
[System.Serializable]
public class TemplateEventLinkStruct
{
	public Vector3 point;
	public Color color;
	public bool selected;
	[FormerlySerializedAs("event")]
	public TemplateEvent templateEvent;

	public TemplateEventLinkStruct()
	{
		// Color defaults to all zeros, which is transparent black, so white is set here instead.
		color = Color.white;
	}
}

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEvent : MonoBehaviour
{
	public string id = "";

	/// <summary>
	/// Outgoing links, started in array order by DoStartLinkedEvents when this event ends;
	/// ClearBrokenLinks drops empty entries.
	/// </summary>
	public TemplateEvent[] linkedEvents = new TemplateEvent[]{};

	[HideInInspector]
	public TemplateEvent[] parentEvents = new TemplateEvent[]{};

	[HideInInspector]
	public string additionalProperties;

	public TemplateEvent addEvent;
	public TemplateEvent removeEvent;

	[HideInInspector]
	public Color color = new Color(1.0F, 1.0F, 1.0F, 0.5F);

	/// <summary>
	/// interrupted stays true until StartEvent runs, and while it is true Update will not fire a
	/// pending delayed start.
	/// </summary>
	protected string lastEventName = "";
	protected bool interrupted = true;
	protected bool startLinkedEvents = true;

	public float delay;

	public bool debugMode;

	[HideInInspector]
	public TemplateEvent parentEvent;

	[HideInInspector]
	public TemplateEventManager templateEventManager;

	[HideInInspector]
	public GizmoLabel gizmoLabel;

	[HideInInspector]
	public string details;

	/// <summary>
	/// The Time.time at which a delayed start fires; 0 means no start is pending.
	/// </summary>
	protected float startSpecificEventTime = 0;
	protected float eventStartTime = 0;

	protected object[] eventParameter;

	protected bool isActive = false;

	protected Vector3 localPosition;
	protected Quaternion localRotation;
	protected Vector3 localScale;

	private Color tempColor;

	/// <summary>
	/// In edit mode parentEvents is emptied here, so back references are only ever built at play
	/// time by Start.
	/// </summary>
	virtual public void Awake()
	{
		localPosition = transform.localPosition;
		localRotation = transform.localRotation;
		localScale = transform.localScale;

		startSpecificEventTime = 0;
		SetName();
		SetLabel();

		if(!Application.isPlaying)
		{
			parentEvents = new TemplateEvent[]{};
		}
	}

	/// <summary>
	/// Walks up the ancestors of this transform, not counting the transform itself, and returns
	/// true if the given transform is one of them.
	/// </summary>
	private bool IsParent (Transform _transform)
	{
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			if (t == _transform)
				return true;
		}
		return false;
	}

	virtual public void SetName()
	{
		if(id != "")
		{
			name = "[Event] " + id;
		}
		else
		{
			name = "new Event";
		}
	}

	virtual public void SetLabel()
	{
		if(gizmoLabel)
		{
			gizmoLabel.SetLabel(gameObject, name + details, Color.white);
		}
	}

	/// <summary>
	/// The manager search stops at the nearest ancestor that has the component; the scene-wide
	/// search is used only when k.events is set and no ancestor had a manager.
	/// </summary>
	virtual public void Start()
	{
		int i = 0;

		if(Application.isPlaying)
		{
			for(i=0; i<linkedEvents.Length; i++)
			{
				if(linkedEvents[i])
				{
					linkedEvents[i].AddParentEvent(this);
				}
			}
		}

		parentEvent = null;

		Transform transformWalker = transform.parent;

		while(transformWalker && !templateEventManager)
		{
			if(transformWalker.gameObject.GetComponent<TemplateEventManager>())
			{
				templateEventManager = transformWalker.gameObject.GetComponent<TemplateEventManager>();
				break;
			}

			transformWalker = transformWalker.parent;
		}

		if(k.events != null)
		{
			if(templateEventManager == null)
			{
				templateEventManager = (TemplateEventManager) GameObject.FindObjectOfType(typeof(TemplateEventManager));
			}

			// The object is added to the receivers only when the manager is not one of its
			// ancestors.
			if(templateEventManager != null && !IsParent(templateEventManager.transform))
			{
				k.events.AddToReceivers(gameObject, MessageSendingMethod.Send, false);
			}
		}

		transformWalker = transform.parent;

		while(transformWalker && !gizmoLabel)
		{
			if(transformWalker.gameObject.GetComponent<GizmoLabel>())
			{
				gizmoLabel = transformWalker.gameObject.GetComponent<GizmoLabel>();
				// Returning here ends Start, and this is safe because the label search is its last
				// step.
				return;
			}

			transformWalker = transformWalker.parent;
		}
	}

	/// <summary>
	/// A parent that is already listed is logged and skipped, so each parent appears at most once.
	/// </summary>
	virtual public void AddParentEvent(TemplateEvent _parentEvent)
	{
		int i = 0;
		bool doubleEntry = false;

		for(i=0; i<parentEvents.Length; i++)
		{
			if(parentEvents[i] == _parentEvent)
			{
				doubleEntry = true;
				Debug.Log(gameObject.name + " - redundant parent entry: " + _parentEvent.name);
				break;
			}
		}

		if(!doubleEntry)
		{
			parentEvents = parentEvents.Concat(new TemplateEvent[]{_parentEvent}).ToArray();
		}
	}

	virtual public bool IsActive()
	{
		return isActive;
	}

	virtual public void Update()
	{
		// Fires once after the delay has passed; zeroing the time stops it firing again. Example:
		// delay 2 at Time.time 10 fires on the first frame after 12.
		if(!interrupted && startSpecificEventTime > 0.0F && Time.time > startSpecificEventTime)
		{
			StartEventSpecific(eventParameter);
			startSpecificEventTime = 0.0F;
		}
	}

	virtual public void StopLinkedEvents()
	{
		startLinkedEvents = false;
	}

	/// <summary>
	/// Cancels any pending delayed start, turns chaining back on and clears the launch stamp, then
	/// notifies the manager.
	/// </summary>
	virtual public void ResetDelay()
	{
		startSpecificEventTime = 0.0F;
		startLinkedEvents = true;
		interrupted = true;
		isActive = false;

		parentEvent = null;

		ResetEventLaunchTimeStamp();

		if(templateEventManager)
		{
			templateEventManager.RegisterResetDone();
		}
	}

	/// <summary>
	/// The Unity bool conversion treats destroyed objects as false, so these are dropped together
	/// with true nulls; the order of the remaining links is kept.
	/// </summary>
	virtual public void ClearBrokenLinks()
	{
		int i = 0;
		TemplateEvent[] cleanArray = new TemplateEvent[]{};

		for(i=0; i<linkedEvents.Length; i++)
		{
			if(linkedEvents[i])
			{
				cleanArray = cleanArray.Concat(new TemplateEvent[]{linkedEvents[i]}).ToArray();
			}
		}

		linkedEvents = cleanArray;
	}

	/// <summary>
	/// Removes every entry equal to the reference, not just the first one.
	/// </summary>
	virtual public void RemoveLinkedEvent(TemplateEvent eventReference)
	{
		TemplateEvent[] cleanArray = new TemplateEvent[]{};

		for(int r=0; r<linkedEvents.Length; r++)
		{
			if(linkedEvents[r] != eventReference)
			{
				cleanArray = cleanArray.Concat(new TemplateEvent[]{linkedEvents[r]}).ToArray();
			}
		}

		linkedEvents = cleanArray;
	}

	virtual public void AddLinkedEvent(TemplateEvent eventReference)
	{
		int i = 0;
		bool isAlreadyLinkedEvent = false;
		bool isParent = false;

		for(i=0; i<linkedEvents.Length; i++)
		{
			if(linkedEvents[i] == eventReference)
			{
				isAlreadyLinkedEvent = true;
				break;
			}
		}

		if(!isAlreadyLinkedEvent && !isParent)
		{
			linkedEvents = linkedEvents.Concat(new TemplateEvent[]{eventReference}).ToArray();

			// Awake on the target refreshes its name and label and, in edit mode, clears its
			// parentEvents.
			eventReference.Awake();
		}
	}

	/// <summary>
	/// Returns 0.33 normally. While a delayed start is pending it returns PingPong over 0.5 plus
	/// 0.1, which swings between 0.1 and 0.6.
	/// </summary>
	virtual public float GetTestModeGizmoAlpha()
	{
		float alpha = 0.1f;
		float alphaMax = 0.6f;
		float activeTouchAlpha = 0.33f;
		if( startSpecificEventTime > 0.0F && Time.time < startSpecificEventTime )
		{
			activeTouchAlpha = Mathf.PingPong(Time.time, alphaMax-alpha) + alpha;
		}
		return activeTouchAlpha;
	}

	/// <summary>
	/// Spaces the link start points evenly back from the front corner along the local z edge.
	/// Example: scale.z 4 with 3 links gives offsets 1, 2 and 3.
	/// </summary>
	virtual public Vector3 GetGizmoLinkFrom(int i)
	{
		float linkOffset = transform.localScale.z / (linkedEvents.Length + 1) * (i+1);
		return transform.position + transform.right*transform.localScale.x*0.5f + transform.forward*transform.localScale.z*0.5f - transform.forward*linkOffset;
	}

	virtual public void ResetEventLaunchTimeStamp()
	{
		eventLaunchTimeStamp = 0.0F;

		templateEventManager.ResetEventLaunchTimeStamp(this);
	}

	virtual public void SetEventLaunchTimeStamp(float _eventLaunchTimeStamp)
	{
		eventLaunchTimeStamp = _eventLaunchTimeStamp;

		templateEventManager.SetEventLaunchTimeStamp(_eventLaunchTimeStamp, this);
	}
	/// <summary>
	/// Reads the stamp from the manager, not from the local field.
	/// </summary>
	virtual public float GetEventLaunchTimeStamp()
	{
		return templateEventManager.GetEventLaunchTimeStamp(this);
	}

	virtual public void StartEvent()
	{
		StartEvent((object[]) null);
	}

	protected float eventLaunchTimeStamp;
	protected GameObject startEventCallbackObject;

	virtual public void SetStartEventCallbackObject(GameObject _startEventCallbackObject)
	{
		startEventCallbackObject = _startEventCallbackObject;
	}

	/// <summary>
	/// The launch stamp uses unscaled realtimeSinceStartup, while the delay uses Time.time. A first
	/// parameter of false starts this event but stops it from starting its links.
	/// </summary>
	virtual public void StartEvent(object[] _params)
	{
		if (startEventCallbackObject != null)
		{
			startEventCallbackObject.SendMessage("StartEventCallback", new TemplateEvent [] {this, null}, SendMessageOptions.DontRequireReceiver);
		}

		SetEventLaunchTimeStamp(Time.realtimeSinceStartup);

		startLinkedEvents = true;

		if(_params != null && _params.Length > 0)
		{
			startLinkedEvents = System.Convert.ToBoolean(_params[0]);
		}

		interrupted = false;

		isActive = true;

		if(delay > 0)
		{
			eventParameter = _params;
			startSpecificEventTime = Time.time + delay;
		}
		else
		{
			StartEventSpecific(_params);
		}
	}

	virtual public void RegisterEventStart()
	{
		if(templateEventManager)
		{
			templateEventManager.RegisterEventStart(this);
		}

		eventStartTime = Time.time;
	}

	/// <summary>
	/// The parameter hides the field. Each linked event is started with null parameters, so its own
	/// chaining defaults to on.
	/// </summary>
	virtual public void DoStartLinkedEvents(TemplateEvent[] linkedEvents)
	{
		for(int i=0; i<linkedEvents.Length; i++)
		{
			linkedEvents[i].parentEvent = this;
			linkedEvents[i].StartEvent((object[]) null);
		}
	}

	/// <summary>
	/// Linked events are started before the manager is told that this event has ended, and only
	/// after that is this event's own state cleared.
	/// </summary>
	virtual public void RegisterEventEnd()
	{
		if(startLinkedEvents)
		{
			DoStartLinkedEvents(linkedEvents);
		}

		if(templateEventManager)
		{
			templateEventManager.RegisterEventEnd(this);
		}

		eventStartTime = 0;
		interrupted = false;
		isActive = false;

		ResetEventLaunchTimeStamp();
	}

	/// <summary>
	/// The base version ends at once; subclasses replace it to make the event last longer.
	/// </summary>
	virtual public void StartEventSpecific(object[] _params)
	{
		RegisterEventStart();
		RegisterEventEnd();
	}
}
