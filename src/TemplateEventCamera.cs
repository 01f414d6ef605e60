/*
 * Switches the active camera to cameraTo when launched, optionally only if the current camera is
 * (or, negated, is not) one of cameraFrom. Camera events launched earlier and still pending form a
 * queue, built from the launch timestamps of every TemplateEventCamera found at Awake. A launch
 * waits in Update until no earlier one remains, then runs DoStartEventSpecific. SwitchCamera
 * chooses the camera manager or CameraLinkManager call. The OnBeforeCameraChange, OnCameraFadingIn
 * and OnCameraChanged messages check whether the transition under way is this event's, and they
 * drive progress, interruption and the final RegisterEventEnd.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class TemplateEventCamera : ProgressEvent
{
	public Camera[] cameraFrom = new Camera[0] {}; 
	private Camera[] lastCameraFrom = new Camera[0] {}; 

	public  Camera cameraTo;
	private Camera lastCameraTo;
	
	/// <summary>
	/// Snapshot taken in Awake, so camera events created later never appear in any queue.
	/// </summary>
	private TemplateEventCamera[] allTemplateEventCameras = new TemplateEventCamera[0] {}; 
	private TemplateEventCamera[] queueTemplateEventCameras = new TemplateEventCamera[0] {}; 

	private CameraLinkManager cameraLinkManager;

	public  bool negateCameraFromMatch = false;
	private bool skipSwitchToIdenticalPosition = true;	

	private Vector3 cameraFromOriginalPosition;
	private Vector3 cameraToOriginalPosition;	
	private float flyDistance;

	private CameraChangeMethod changeMethod;
	private FlyingStruct flyingStruct;
	private FadingStruct fadingStruct;

	private TemplateEventCameraSwitchState switchState = TemplateEventCameraSwitchState.None;

	private bool waitForTemplateEventCameraQueue;
	
	/// <summary>
	/// Set when no switch is needed, so that RegisterEventEnd runs on the next Update instead of
	/// inside the start call.
	/// </summary>
	private bool registerEventEnd;
	private TransitionStruct currentTransition;
    
    public override void Awake()
    {
        base.Awake();

		color = Color.white;

		allTemplateEventCameras = FindObjectsOfType<TemplateEventCamera>();
    }
    
    public override void SetName ()
	{
		int i = 0;

		name = "[Camera] ";
        if(id != "")
        {
            name = name + " " + id + " ";
        }

		if(cameraFrom.Length > 0)
		{
			if(negateCameraFromMatch)
			{
				name = name + "! ";
			}
			for(i = 0; i < cameraFrom.Length; i ++)
			{
				if(cameraFrom[i])
				{
					name = name + cameraFrom[i].name;
					if(i < cameraFrom.Length - 1)
					{
						name = name + " ";
					}
				}
			}
		}

		if(cameraTo)
		{
			name = name + " -> "+ cameraTo.name;
		}
	}

	public override void Start()
	{ 
		base.Start();

		if(!cameraLinkManager)
		{
			cameraLinkManager = FindObjectOfType<CameraLinkManager>();
		}
	}
	
	public override void Update ()
	{
		int i = 0;

		base.Update();

		if(isActive && switchState == TemplateEventCameraSwitchState.Switching)
		{		
			currentTransition = k.cameraManager.GetCurrentTransition();
			if(currentTransition != null)
			{					
				// During a fade, the transition's smoothTime is used directly as progress.
				progress = currentTransition.smoothTime; //fading
			}
			else if(changeMethod == CameraChangeMethod.Match)
			{					
				// Fly progress is the distance travelled from the start position recorded in
				// OnBeforeCameraChange, divided by flyDistance. With flyDistance 10 and the camera
				// 4 units from its start, progress is 0.4.
				float distance = Vector3.Distance(cameraFromOriginalPosition, k.cameraManager.GetCurrentCamera().transform.position);
				progress = distance / flyDistance;//match progress
			}
		}
		else
		{
			progress = 0;
		}

		// lastTimeStamp keeps the latest stamp among queued events still earlier than this one.
		// Because it starts at 0, only positive stamps count. When none remain, the wait ends and
		// the switch runs with comingFromQueue set, which bypasses an Interrupted state.
		if(waitForTemplateEventCameraQueue)
		{
			float lastTimeStamp = 0;
			for(i = 0; i < queueTemplateEventCameras.Length; i++)
			{
				if( queueTemplateEventCameras [i].GetEventLaunchTimeStamp() < GetEventLaunchTimeStamp())
				{
					lastTimeStamp = Mathf.Max(lastTimeStamp, queueTemplateEventCameras [i].GetEventLaunchTimeStamp());
				}
			}

			if(lastTimeStamp == 0)
			{
				waitForTemplateEventCameraQueue = false;
                DoStartEventSpecific(true);
            }
		}

		if(registerEventEnd)
		{
			registerEventEnd = false;
			RegisterEventEnd();
		}
	}   
    
    public override void ClearBrokenLinks ()
	{
		int i = 0;
 
		base.ClearBrokenLinks();

		// Rebuilds cameraFrom without null or destroyed cameras, keeping the rest in order.
		Camera[] newCamera = new Camera[0];
		
		for(i = 0; i < cameraFrom.Length; i ++)
		{
			if(cameraFrom[i])
			{
				newCamera = newCamera.Concat(new Camera[] {cameraFrom[i]}).ToArray();
			}
		}

		cameraFrom = newCamera;
	}

	public virtual void SwitchCamera ()
	{
		// The event becomes active and Switching only when there is a destination; without
		// cameraTo it ends at once. The edit-mode fast switch takes priority over
		// CameraLinkManager, which takes priority over a plain Match.
		switchState = TemplateEventCameraSwitchState.None;
		isActive = false;

		if(cameraTo)
		{		
			switchState = TemplateEventCameraSwitchState.Switching;
			isActive = true;
		
			if(templateEventManager 
			   && templateEventManager.editMode.enabled 
			   && templateEventManager.editMode.fastCameraSwitch)
			{
				k.cameraManager.Switch(cameraTo.name);
			}			
			else if(cameraLinkManager)
			{
				cameraLinkManager.SwitchCamera(cameraTo.name);
			}
			else
			{
				k.cameraManager.Match(cameraTo.name);
			}
		}
		else
		{
			RegisterEventEnd();
		}
	}
	
	public override void ResetDelay ()
	{		
		base.ResetDelay();

		// Interrupted blocks the next DoStartEventSpecific unless that call comes from the queue.
		switchState = TemplateEventCameraSwitchState.Interrupted;
	}
	
	public override void StartEvent (object[] _params)
	{
		// Clearing to None first keeps an Interrupted state left by an earlier run from carrying
		// into this launch.
		switchState = TemplateEventCameraSwitchState.None;
		base.StartEvent(_params);			
	}
	
	public override void StartEventSpecific (object[] _params)
	{
		int i = 0;
		bool originIsValid = false;
		
		// An empty cameraFrom accepts any current camera, and negateCameraFromMatch is ignored in
		// that case. With cameraFrom {A} and negation set, being on A rejects the launch and being
		// on B accepts it.
		if(cameraFrom.Length == 0)
		{
			originIsValid = true;
		}
		else
		{
			for(i = 0; i < cameraFrom.Length; i ++)
			{
				if(k.cameraManager.GetCurrentCamera().GetComponent<Camera>() == cameraFrom[i])					
				{
					originIsValid = true;
					break;
				}	
			}
			if(negateCameraFromMatch)
			{
				originIsValid = !originIsValid;
			}
		}
		
		if(originIsValid)
		{
			// If earlier camera events are still pending, the start is deferred to Update, which
			// runs it once the queue clears.
			GetQueue();
            if(!waitForTemplateEventCameraQueue)
            {
                DoStartEventSpecific();				
            }
		}
		else
		{
			// A rejected launch does not run, and its launch stamp is reset.
			ResetEventLaunchTimeStamp();
		}
	}
	
	public virtual void DoStartEventSpecific()
	{
		DoStartEventSpecific(false);
	}

	public virtual void DoStartEventSpecific(bool comingFromQueue)
	{
		if(switchState != TemplateEventCameraSwitchState.Interrupted || comingFromQueue)
		{
			RegisterEventStart();
			
			bool isSameCamera = skipSwitchToIdenticalPosition;
			bool isSamePosition = skipSwitchToIdenticalPosition;
			
			kCameraControl currentCamera = null;
			// The check uses the camera a running transition is heading to, so a launch during a
			// fade toward cameraTo counts as already being on it.
			if(cameraTo != null)
			{
				TransitionStruct transition = k.cameraManager.GetCurrentTransition();
				if(transition != null)
				{
					currentCamera = transition.toCamera;
				}
				else
				{
					currentCamera = k.cameraManager.GetCurrentCamera();
				}
				isSameCamera = (currentCamera.gameObject == cameraTo.gameObject);
				// Positions match when cameraTo lies within 0.001 units of the original transform
				// of the camera currently shown.
				isSamePosition = (Vector3.Distance(k.cameraManager.GetCurrentCamera().GetOriginals().cameraTransform.position, cameraTo.transform.position) < 0.001f);
			}
			
			// The switch is skipped only when all of these hold: the current camera is a
			// kCameraOrbit, it is cameraTo, it sits at the same position, and CameraLinkManager
			// (if present) reports the two as matching. Every other case calls SwitchCamera,
			// including a missing cameraTo.
			if((currentCamera as kCameraOrbit) != null)
			{
				if(isSameCamera 
					&& isSamePosition 
					&& (!cameraLinkManager || cameraLinkManager.IsCameraMatching(currentCamera.GetComponent<Camera>(), cameraTo.GetComponent<Camera>())))
				{
					registerEventEnd = true;					
				}
				else
				{
					SwitchCamera();
				}
			}		
			else
			{
				SwitchCamera();
			}
		}
		else
		{
			ResetEventLaunchTimeStamp();
		}
	}
	
	public virtual void GetQueue()
	{
		int i = 0;
		
		waitForTemplateEventCameraQueue = false;
		queueTemplateEventCameras = new TemplateEventCamera[0];
		
		for(i = 0; i < allTemplateEventCameras.Length; i++)
		{
			// Collects every camera event with a positive stamp earlier than this one's. This
			// event never qualifies, because its stamp is not less than itself.
			if(allTemplateEventCameras [i].GetEventLaunchTimeStamp() > 0 && allTemplateEventCameras [i].GetEventLaunchTimeStamp() < GetEventLaunchTimeStamp())
			{
				queueTemplateEventCameras = queueTemplateEventCameras.Concat(new TemplateEventCamera[] {allTemplateEventCameras [i]}).ToArray();
				Debug.Log("["+GetEventLaunchTimeStamp()+"] " + gameObject.name + " in queue :" + allTemplateEventCameras [i].name + " ["+allTemplateEventCameras [i].GetEventLaunchTimeStamp()+"]");
			}
		}
		
		if(queueTemplateEventCameras.Length > 0)
		{
			waitForTemplateEventCameraQueue = true;
		}
	}
	
	public override void RegisterEventEnd ()
	{
		base.RegisterEventEnd();

		// Recomputes the queue and the wait flag after ending, using the stamps current at that
		// moment.
		GetQueue();
	}
	
	public virtual void OnCameraFadingIn(object[] _params)
	{
		if(cameraTo)
		{
			// _params[1] is the camera the transition heads to. Cameras are compared by name, and
			// any other destination marks this event Interrupted.
			kCameraControl toToCamera = _params[1] as kCameraControl;
			
			if(toToCamera.name != cameraTo.name)
			{
				switchState = TemplateEventCameraSwitchState.Interrupted;
				return;
			}

			if(changeMethod == CameraChangeMethod.Match)
			{
				progress = 0.5f;//match
			}
		}
	}
	
	public virtual void OnBeforeCameraChange(object[] _params)
	{
		if(cameraTo)
		{				
			// Expected payload: index 1 is the destination kCameraControl, 2 the
			// CameraChangeMethod, 3 a FlyingStruct and 4 a FadingStruct.
			changeMethod = (CameraChangeMethod)_params[2];
			flyingStruct = _params[3] as FlyingStruct;
			fadingStruct = _params[4] as FadingStruct;
			
			kCameraControl toToCamera = _params[1] as kCameraControl;
			
			if(switchState == TemplateEventCameraSwitchState.Switching)
			{
				if(toToCamera.name != cameraTo.name)					
				{
					switchState = TemplateEventCameraSwitchState.Interrupted;
				}
				else
				{
					// Start and end positions are captured here for Update's fly progress. The end
					// uses the kCameraControl original transform when one exists.
					cameraFromOriginalPosition = k.cameraManager.GetCurrentCamera().transform.position;
					kCameraControl toCamera = cameraTo.GetComponent<kCameraControl>();
					if(toCamera)
					{
						cameraToOriginalPosition = toCamera.GetOriginals().cameraTransform.position;
					}
					else
					{
						cameraToOriginalPosition = cameraTo.transform.position;
					}
					flyDistance = Vector3.Distance(cameraFromOriginalPosition, cameraToOriginalPosition);
				}
			}	
			
			progress = 0;
		}
	}
	
	public virtual void OnCameraChanged(object[] _params)
	{
		if(cameraTo)
		{				
			kCameraControl toToCamera = _params[1] as kCameraControl;
			
			if(switchState == TemplateEventCameraSwitchState.Switching)
			{
				// Only the arrival of this event's own destination, while still Switching, ends
				// the event.
				if(cameraTo && cameraTo.name == toToCamera.name)
				{
					RegisterEventEnd();

					if(changeMethod == CameraChangeMethod.Match)
					{
						progress = 1;//match
					}
				}
			}		
		}
	}
}
