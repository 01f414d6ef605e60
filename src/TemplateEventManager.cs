/*
 * Builds and runs a tree of template events in a scene. In the editor it creates child GameObjects
 * for buttons and for camera, animation and window events. At play time it registers the root
 * template with k.events and fires auto-start entries when their timing comes up (OnStart, OnReady
 * or OnFadingIn). Control-button clicks go through OnControlButtonClick, which can reset every
 * event and wait for RegisterResetDone calls before starting the matching button. Update fires
 * DoStart once after a delay and advances the action queue strictly in order, while a comment log
 * and per-event launch timestamps record what ran.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
[System.Serializable]
// Script for mangaging "events" that makes an element active in a scene
public class TemplateEventManager : MonoBehaviour
{
	// Template event versioning
	public static string version = "1.0.16";
	
	public bool addTemplateEvent = false;
	public bool addButton = false;
	public bool addCameraEvent = false;
	public bool addAnimationEvent = false;
	public bool addWindowEvent = false;
	public bool clearComment = false;
	/// <summary>
	/// testMode and editMode.enabled are forced to false on every Awake, so anything that depends
	/// on them needs them set again afterwards.
	/// </summary>
	public bool testMode = false;
	
	
	/// <summary>
	/// Position in this array is kept equal to each button's index field by AddButton,
	/// AddButtonToggle and SetButtonIndex. The array length also sets the z offset of the next
	/// button created.
	/// </summary>
	public TemplateEventButton[] buttons = new TemplateEventButton[0];
	
	// Auto Start
	public TemplateEventManagerAutoStartStruct[] autoStart = new TemplateEventManagerAutoStartStruct[0];
	/// <summary>
	/// Worked through front to back by UpdateActions: an entry only lets later entries be updated
	/// once it has both started and ended.
	/// </summary>
	public TemplateEventManagerActionStruct[] actionQueue = new TemplateEventManagerActionStruct[0];
	public int[] globalStates = new int[0];
	
	/// <summary>
	/// Legacy field: UpdateDeprecated moves it into autoStart as a Progress entry and then sets it
	/// to null.
	/// </summary>
	[HideInInspector]
	public TemplateEventButton autoStartButton;
	/// <summary>
	/// Legacy list: UpdateDeprecated moves each non-null entry into autoStart as a Single entry and
	/// sets that slot to null.
	/// </summary>
	[HideInInspector]
	public TemplateEvent[] autoStartEvents = new TemplateEvent[0];
	
	// Templates
	[HideInInspector]
	public bool initialized = false;
	[HideInInspector]
	public GizmoLabel gizmoLabel;
	[HideInInspector]
	public string additionalProperties;
	/// <summary>
	/// Copied onto gizmoLabel.enabled on every Update.
	/// </summary>
	public bool drawGizmo = true;
	
	// Editor settings.
	public TemplateEventManagerEditorSettings editMode = new TemplateEventManagerEditorSettings();
	
	// Free buttons
	float buttonGap = 5;
	float buttonWidth = 30;
	float buttonHeight = 30;
	bool started = false;
	
	/// <summary>
	/// Id of the last button that OnControlButtonClick tried to start, recorded even when no button
	/// matched.
	/// </summary>
	string lastButtonClicked = "";
	/// <summary>
	/// -9999 means no reset is pending. During a reset it starts at buttons.Length and counts down
	/// through RegisterResetDone, and any click that arrives meanwhile is rejected.
	/// </summary>
	int waitingOnResetCount = -9999;
	/// <summary>
	/// Longest time, in seconds, that OnControlButtonClick waits for reset confirmations before
	/// starting the button anyway.
	/// </summary>
	float waitingOnResetInterval = 3;
	
	private kComment comment;
	private CameraLinkManager cameraLinkManager = null;
	private float waitingOnResetStart = 0;
	private kService service;
	private Color tempColor;
	
	public int gridSize = 1;
	public bool autoAttachEvents = true;
	
	/// <summary>
	/// Taken once at the end of Awake, so events created afterwards are not reached by ResetDelay
	/// or StopLinkedEvents.
	/// </summary>
	TemplateEvent[] allTemplateEvents = new TemplateEvent[0];
	Vector3[] autoAttachEventPositions = new Vector3[0];
	Vector3[] lastAutoAttachEventPositions = new Vector3[0];
	
	bool onReady = false;
	
	/// <summary>
	/// Time.time at which Update calls DoStart; 0 means it has already fired. The initial 0.5 makes
	/// DoStart run on the first frame after half a second of game time.
	/// </summary>
	float doStartTime = 0.5f;
	float doStartDelay = 0.5f;
	
	// dynamic data struct
	EventLaunchTimeStampData[] eventLaunchTimeStampData = new EventLaunchTimeStampData[0];
	
	
	/// <summary>
	/// Fills in the scene setup: it builds kService references in edit mode, adds the helper
	/// components if they are missing and resets test and edit mode. When no buttons exist yet it
	/// calls Initialize, and last it takes the snapshot of all TemplateEvents.
	/// </summary>
	public virtual void Awake()
	{
		// Setup quick references, NOTE: Only one required per scene!
		this.service = FindObjectOfType<kService>();
		// The reference building only happens outside play mode, and only when a kService exists
		// somewhere in the scene.
		if (!Application.isPlaying && service)
		{
			this.StartCoroutine(service.CreateScriptReferences());
			this.service.CreateQuickReferences();
		}	
		
		// Set hidden objects		
		this.SetHiddenObjects();		
		// Set hidden sounds
		this.SetHiddenSounds();
		
		// Prepare comment system to store debugging info		
		if (!gameObject.GetComponent<kComment>()) gameObject.AddComponent<kComment>();
		// Add Gizmo Label
		if (!gameObject.GetComponent<GizmoLabel>()) gameObject.AddComponent<GizmoLabel>();
		// Attach camera link manager
		if (!gameObject.GetComponent<CameraLinkManager>()) gameObject.AddComponent<CameraLinkManager>();
		// Attach audio manager
		if (!gameObject.GetComponent<AudioManager>()) gameObject.AddComponent<AudioManager>();
		// Attach camera movement manager
		if (!gameObject.GetComponent<CameraMovementManager>()) gameObject.AddComponent<CameraMovementManager>();
		
		// Turn off edit mode and test mode in Unity Editor	
		testMode = false;
		// Since this runs on every Awake, OverrideStartButton and the edit-mode branches of
		// OnReady stay inactive unless something enables editMode afterwards.
		this.editMode.enabled = false;		
		
		// The AddComponent calls above normally guarantee these lookups find the components.
		comment = gameObject.GetComponent<kComment>();
		if (!comment) gameObject.AddComponent<kComment>();
		gizmoLabel = GetComponent<GizmoLabel>();
		if (!gizmoLabel)
		{
			gameObject.AddComponent<GizmoLabel>();
			gizmoLabel = GetComponent<GizmoLabel>();
		}
		
		// Searches the whole scene first, so a CameraLinkManager on another object is reused; this
		// object's own one is used only as a fallback.
		cameraLinkManager = FindObjectOfType<CameraLinkManager>();
		if (!cameraLinkManager)
		{
			gameObject.AddComponent<CameraLinkManager>();
			cameraLinkManager = GetComponent<CameraLinkManager>();
		}
		
		// Create buttons automatically
		if (buttons.Length == 0) { this.Initialize(); this.initialized = true; }
		
		allTemplateEvents = FindObjectsOfType<TemplateEvent>();
	}
	
	// Set hidden objects
	public virtual void SetHiddenObjects()
	{
		// In play mode every listed object is switched back on. In edit mode they are switched off
		// so they stay out of the way while authoring. Null entries are skipped.
		GameObject go = null;
		if (Application.isPlaying)
		{
			// Show objects if not testing
			foreach (var item in editMode.hideObjects) { go = item; if (go != null) go.SetActive(true); }
			return;
		}
		
		// Hide objects
		foreach (var item in editMode.hideObjects) { go = item; if (go != null) go.SetActive(false); }
		
	}
	
	// Set hidden sounds
	public virtual void SetHiddenSounds()
	{
	}
	
	// Update hidden objects in editor mode
	public virtual void UpdateHiddenObjects()
	{
		// Only a change in array length triggers a refresh, so replacing one entry with another at
		// the same length is not detected here.
		if (editMode.hideObjects.Length != editMode.lastHideObjects.Length)
		{
			SetHiddenObjects();
			editMode.lastHideObjects = editMode.hideObjects;
		}
	}
	
	// Event Manager :: Start ::
	public virtual void DoAutoStart(TemplateEventManagerAutoStartTiming timing)
	{
		// Scans every auto-start entry and fires only those that have an event and whose timing
		// matches. Single entries receive the parameters {false, null}; Progress and any other
		// type receive null.
		int index = 0;
		for (index = 0; index < autoStart.Length; ++index)
		{ 
			if (autoStart[index].templateEvent && autoStart[index].timing == timing)
			{
				object[] _params = null;
				if (autoStart[index].type == TemplateEventManagerAutoStartType.Single)
				{
					// Single
					_params = new object[] { false, null };
				}
				else if (autoStart[index].type == TemplateEventManagerAutoStartType.Progress)
				{
					// Progress					
				}
				autoStart[index].templateEvent.StartEvent(_params);
			}
		}		
	}
	
	/// <summary>
	/// Matches by reference; UpdateDeprecated uses it to avoid adding the same event twice.
	/// </summary>
	public virtual bool IsEventOnAutoStart(TemplateEvent _event1)
	{
		int index = 0;
		for (index = 0; index < autoStart.Length; ++index)
		{
			if (autoStart[index].templateEvent == _event1)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Creates one button for each kControlButtons entry and copies its id. It then adds one camera
	/// event for each non-null camera in k.cameraManager. Awake calls this only when buttons is
	/// empty.
	/// </summary>
	public virtual void Initialize()
	{
		int i = 0;
		// Transfer base control buttons from Review mode template (should be deprecated) to template events
		for (i = 0; i < kControlButtons.buttons.Length; i++)
		{
			var templateButton = AddButton();
		    templateButton.id = kControlButtons.buttons[i].id;
		}
		
		// Get current camera to add view button
		var cameraManager = k.cameraManager;
		if (cameraManager)
		{
			for (i = 0; i < cameraManager.cameras.Length; i++)
			{
				if (cameraManager.cameras[i])
				{
					var templateCamera = AddCameraEvent();
					templateCamera.cameraTo = cameraManager.cameras[i].GetComponent<Camera>();
					// AddCameraEvent already called Awake once with an empty id. It runs again
					// here after cameraTo is assigned.
					templateCamera.Awake();
				}
			}
		}
	}
	
	/// <summary>
	/// The order matters here. Deprecated fields are migrated into autoStart before the OnStart
	/// auto-starts fire, and the root must be found before it can be registered with k.events.
	/// </summary>
	public virtual void Start()
	{
		// Clear comment string
		ClearComment();
		
		// Setup version note
		SetupVersionNote();
		
		// Update deprecated structures
		UpdateDeprecated();

		
		// Create texts
		gizmoLabel.SetLabel(gameObject, "v" + version, new Color(0.75f, 0.75f, 0.75f, 1), new Vector3(0.5f, 0, 1.5f));
		
		// Setup event manager to listen to callbacks
		GameObject rootTemplate = this.gameObject;		
		// Walks up the parent chain and stops at the first object named "Main Template". For Root
		// > Main Template > Manager the result is Main Template; with no such ancestor the loop
		// ends at the topmost object.
		Transform gameObjectTransform = this.transform;		
		while (gameObjectTransform)
		{
			rootTemplate = gameObjectTransform.gameObject;
			gameObjectTransform = gameObjectTransform.parent;
			if (rootTemplate.name == "Main Template")
		        break;
		}
		
		// Add events to root template listeners and start auto events
		if (Application.isPlaying)
		{		
			// Registration uses the Broadcast sending method and only happens in play mode, as
			// does firing the OnStart entries.
			if (k.events) k.events.AddToReceivers(rootTemplate, MessageSendingMethod.Broadcast, false);		
			DoAutoStart(TemplateEventManagerAutoStartTiming.OnStart);
		}		
	}
	
	/// <summary>
	/// Reached from CheckLoaderCamFadeOut when the camera being left is the "Loader Camera".
	/// </summary>
	public virtual void OnFadingIn()
	{
		DoAutoStart(TemplateEventManagerAutoStartTiming.OnFadingIn);		
	}
	
	/// <summary>
	/// Fires the OnReady entries and restarts the DoStart countdown. It then polls every 0.1 s
	/// until k.control reports its externals are set, and only after that applies the edit-mode
	/// overrides.
	/// </summary>
	public virtual IEnumerator OnReady()
	{
		// Do auto start
		DoAutoStart(TemplateEventManagerAutoStartTiming.OnReady);
		// This re-arms the countdown even if DoStart has already fired. If OnReady runs at 12.0,
		// DoStart runs on the first Update after 12.5.
		this.doStartTime = Time.time + this.doStartDelay;
		
		// Wait until image loader has finished
		while (!k.control.HasExternalsBeenSet())
			yield return new WaitForSeconds(0.1f);
		
		// Editor :: Update
		if (this.OverrideStartButton())
		{
			// Switches off the start button named in kData.dbinit settings and switches on the
			// button chosen by editMode.autoStartButtonIndex.
			k.controlButtons.SetState(kJson.JsonToString(kData.dbinit["settings"]["startButton"]), false);
			k.controlButtons.SetState(this.buttons[this.editMode.autoStartButtonIndex].id, true);
		}
		
		if (this.editMode.enabled)
		{
			var audios = FindObjectsOfType<ExternalAudio>();
			
			// Disable all scene music
			if (this.editMode.setMusicOff)
			{
				for (int i = 0; i < audios.Length; i++)
				{
					if (audios[i].type == ExternalAudioType.Music)
					{
						audios[i].GetComponent<AudioSource>().Stop();
						audios[i].playOnAwake = false;
					}
				}
			}
			
			// For every button, titles are forced visible and on, and rotation and the rotation
			// gesture are forced off, when the matching editMode flag is set.
			for (int i = 0; i < this.buttons.Length; i++)
			{
				if (this.editMode.setTextsOn)
				{
					this.buttons[i].toolButtons.titles.setVisibility = true;
					this.buttons[i].toolButtons.titles.visible = true;
					this.buttons[i].toolButtons.titles.setState = true;
					this.buttons[i].toolButtons.titles.state = true;
				}
				
				// Disable rotation (on iPad)
				if (this.editMode.setRotationOff)
				{
					this.buttons[i].toolButtons.rotating.setVisibility = true;
					this.buttons[i].toolButtons.rotating.visible = false;
					this.buttons[i].toolButtons.rotating.setState = true;
					this.buttons[i].toolButtons.rotating.state = false;
					this.buttons[i].toolButtons.rotationGesture.setState = true;
					this.buttons[i].toolButtons.rotationGesture.state = false;
				}
			}
			
			if (this.OverrideStartButton())
			{
				// Delays and launch timestamps are cleared before the override button starts, so
				// leftover state does not hold it back.
				this.ResetDelay();
				this.buttons[this.editMode.autoStartButtonIndex].StartEvent();
			}
		}
		
		onReady = true;
	}
	
	/// <summary>
	/// Copies the legacy autoStartButton and autoStartEvents into autoStart, skipping events
	/// already listed. It clears the legacy fields, so a second call adds nothing.
	/// </summary>
	public virtual void UpdateDeprecated()
	{		
		if (this.autoStartButton)
		{
			if (!IsEventOnAutoStart(this.autoStartButton))
			{
				autoStart = autoStart.Concat(new TemplateEventManagerAutoStartStruct[] { new TemplateEventManagerAutoStartStruct(autoStartButton, TemplateEventManagerAutoStartType.Progress) }).ToArray();
			}

			autoStartButton = null;		
		}
		
		for (var i = 0; i < this.autoStartEvents.Length; ++i)
		{
			if (this.autoStartEvents[i])
			{
				if (!IsEventOnAutoStart(this.autoStartEvents[i]))
				{			
					autoStart = autoStart.Concat(new TemplateEventManagerAutoStartStruct[] { new TemplateEventManagerAutoStartStruct(this.autoStartEvents[i], TemplateEventManagerAutoStartType.Single) }).ToArray();
				}
				// Only non-null slots are cleared; null slots are left as they are.
				this.autoStartEvents[i] = null;
			}
		}
	}
	
	/// <summary>
	/// Empty virtual hook called from Start.
	/// </summary>
	public virtual void SetupVersionNote()
	{
	}
	
	// Add controller event
	public virtual TemplateEvent AddTemplateEvent()
	{
		// Create event		
		GameObject go = new GameObject();
		
		// Set Position and Parent
		go.transform.parent = transform;
		// New generic events are placed 3 units in front of the manager on local z.
		go.transform.localPosition = new Vector3(0, 0, 3);
		
		// Add script component to game object
		go.AddComponent<TemplateEvent>();
		
		// Set data
		go.GetComponent<TemplateEvent>().Awake();
		
		return go.GetComponent<TemplateEvent>();
	}
	
	// Event Manager :: Buttons ::
	public virtual TemplateEventButton AddButton()
	{
		// Create event
		GameObject go = new GameObject();
		
		// Set Position and Parent
		go.transform.parent = transform;
		// Buttons are stacked along negative z by count, so the first sits at z 0 and the third at
		// z -2. The index assigned is the array length before the append, so it equals the
		// button's array position.
		go.transform.localPosition = new Vector3(0, 0, -buttons.Length);
		
		// Add script component to game object		
		go.AddComponent<TemplateEventButton>();
		TemplateEventButton button = go.GetComponent<TemplateEventButton>();
		
		// Set data
		button.index = buttons.Length;
		button.Awake();
		
		// Resize array and assign created button		
		this.buttons = this.buttons.Concat(new TemplateEventButton[] {button}).ToArray();
		
		return button;
	}
	
	// Event Manager :: Button Toggle ::
	public virtual TemplateEventButtonToggle AddButtonToggle()
	{
		// Create event
		GameObject go = new GameObject();
		
		// Set Position and Parent
		go.transform.parent = transform;
		// Placed and indexed the same way as AddButton. The toggle is stored in buttons through
		// its TemplateEventButton component.
		go.transform.localPosition = new Vector3(0, 0, -buttons.Length);
		
		// Add script component to game object		
		go.AddComponent<TemplateEventButtonToggle>();
		TemplateEventButtonToggle button = go.GetComponent<TemplateEventButtonToggle>();
		
		// Set data
		button.index = buttons.Length;
		button.Awake();
		
		// Resize array and assign created button
		this.buttons = this.buttons.Concat(new TemplateEventButton[] { button.GetComponent<TemplateEventButton>() } ).ToArray();
		
		return button;
	}
	
	// Event Camera :: Camera ::
	public virtual TemplateEventCamera AddCameraEvent()
	{
		// Get Camera Manager
		return this.AddCameraEvent(null);
	}
	
	// Event Camera :: Camera ::
	public virtual TemplateEventCamera AddCameraEvent(TemplateEventButton button)
	{
		// Create event
		GameObject go = new GameObject();
		
		// Set Position and Parent
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 0, 0);
		
		// Add script component to game object
		go.AddComponent<TemplateEventCamera>();
		TemplateEventCamera cameraEvent = go.GetComponent<TemplateEventCamera>();
		
		// Add cameraEvent to button link event list
		if (button)
		{
			// With a button, the new event is only linked to it and Awake is not called here.
			// Without one, the id is cleared and Awake runs directly. The animation and window
			// variants below follow the same rule.
			button.AddLinkedEvent(cameraEvent);
		} else {
			// Set data
			cameraEvent.id = "";
			cameraEvent.Awake();
		}
		
		return cameraEvent;
	}
	
	// Event Animation :: Animation ::
	public virtual void AddAnimationEvent()
	{
		this.AddAnimationEvent(null);
	}
	
	/// <summary>
	/// Same pattern as AddCameraEvent: the event is either linked to the given button, or given an
	/// empty id and awakened.
	/// </summary>
	public virtual TemplateEventAnimations AddAnimationEvent(TemplateEventButton button)
	{
		GameObject go = new GameObject();
		
		// Set Position and Parent
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 0, 0);
		
		// Add script component to game object
		go.AddComponent<TemplateEventAnimations>();
		TemplateEventAnimations eventAnimation = go.GetComponent<TemplateEventAnimations>();
		// Add eventAnimation to button link event list
		if (button)
		{
			button.AddLinkedEvent(eventAnimation);
		} else {
			// Set data
			eventAnimation.id = "";
			eventAnimation.Awake();
		}
		return eventAnimation;
	}
	
	// Event Window  :: Window ::
	public virtual void AddWindowEvent()
	{
		// Get Window Manager
		this.AddWindowEvent(null);
	}
	
	public virtual TemplateEventWindow AddWindowEvent(TemplateEventButton button)
	{
		GameObject go = new GameObject();
		
		// Set Position and Parent
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0, 0, 0);
		
		// Add script component to game object
		go.AddComponent<TemplateEventWindow>();
		TemplateEventWindow windowEvent = go.GetComponent<TemplateEventWindow>();
		// Add windowEvent to button link event list
		if (button)
		{
			button.AddLinkedEvent(windowEvent);
		} else {
			// Set data
			windowEvent.id = "";
			windowEvent.Awake();
		}
		return windowEvent;
	}
	
	// CLEAR COMMENT
	public virtual void ClearComment()
	{
		if (comment) comment.text = "";
	}
	
	/// <summary>
	/// With ExecuteInEditMode this also runs in the editor. When the GizmoLabel is missing it is
	/// looked up again, and drawGizmo is applied on a later frame.
	/// </summary>
	public virtual void Update()
	{
		// Fires once: doStartTime is reset to 0 here, and only OnReady sets it again.
		if (this.doStartTime > 0 && Time.time > this.doStartTime)
		{
			this.doStartTime = 0;
			this.DoStart();
		}
		
		// Gizmo
		if (gizmoLabel) gizmoLabel.enabled = drawGizmo;
		else gizmoLabel = GetComponent<GizmoLabel>();
		
		// Update Action Queue
		UpdateActions();
	}
	
	/// <summary>
	/// Each entry is updated in turn, and the loop continues only past entries that have started
	/// and ended. For a queue [A ended, B running, C], A and B are updated but C is not.
	/// </summary>
	public virtual void UpdateActions()
	{
		int index = 0;
		// Update Action Queue
		for (index = 0; index < actionQueue.Length; ++index)
		{
			bool stop = false;
			actionQueue[index].Update();
			if (actionQueue[index].started)
			{
				if (!actionQueue[index].ended)
				{ 
					stop = true;
				}
			}
			else
			{
				stop = true;
			}
			
			if (stop)
				break;
		}		
	}
	
	/// <summary>
	/// Expects a kCameraControl in slot 0; any other type becomes null, which CheckLoaderCamFadeOut
	/// ignores.
	/// </summary>
	public virtual void OnBeforeCameraChange(object[] _params)
	{
		kCameraControl cameraFrom = (_params[0] as kCameraControl);
		CheckLoaderCamFadeOut(cameraFrom);
	}
	
	public virtual void OnCameraFadedOut(object[] _params)
	{
		kCameraControl cameraFrom = (_params[0] as kCameraControl);
		CheckLoaderCamFadeOut(cameraFrom);
	}
	
	public virtual void CheckLoaderCamFadeOut(kCameraControl cameraFrom)
	{
		if (cameraFrom != null && cameraFrom.name == "Loader Camera")
		{
			// Send on fading in event
			OnFadingIn();
		}
	}
	
	/// <summary>
	/// Flags only the actions already queued; actions added later are not flagged here.
	/// </summary>
	public virtual void DoStart()
	{
		int index = 0;
		started = true;

		// Update Action Queue
		for (index = 0; index < actionQueue.Length; ++index)
		{
			actionQueue[index].doStart = true;
		}
	}
	
	/// <summary>
	/// Coroutine: slot 0 holds the clicked button and optional slot 1 holds the previously active
	/// one. For a resetOnClick button it resets all events and waits for buttons.Length
	/// confirmations, polling every 0.25 s for about 3 s at most. It then starts the matching
	/// button.
	/// </summary>
	public virtual IEnumerator OnControlButtonClick(object[] _params)
	{
		var button = _params[0] as ControlButtonStruct;
		ControlButtonStruct buttonOld = null;
		if (_params.Length > 1 && _params[1] != null)
		{
			buttonOld = _params[1] as ControlButtonStruct;
		}		
		
		// Do not allow two events to launch after each other with little delay
		if (waitingOnResetCount > -9999)
		{
			// A click that arrives during a pending reset is undone: the new button is switched
			// off and the previous one back on.
			Debug.Log ("Abort Button State");
			k.controlButtons.SetState(button.id, false);
			if (buttonOld != null) k.controlButtons.SetState(buttonOld.id, true);
		}
		else
		{
			var index = GetButtonIndexByName(button.id);
			if (index > -1 && index < buttons.Length && buttons[index].resetOnClick)
			{
				waitingOnResetStart = Time.time;
				waitingOnResetCount = buttons.Length;
				this.ResetDelay();
				
				// With 4 buttons, four RegisterResetDone calls end the wait; fewer lead to the
				// timeout.
				while (waitingOnResetCount > 0)
				{
					if (waitingOnResetStart + waitingOnResetInterval < Time.time)
					{
						Debug.Log ("Reset wait TIMEOUT!");
						break;
					}
					
					yield return new WaitForSeconds(0.25f);
				}
			}
		
			waitingOnResetCount = -9999;
			// The index is looked up again after the wait. If no button has this id, nothing is
			// started.
			var indexNow = GetButtonIndexByName(button.id);
			if (indexNow > -1)
			{
				buttons[indexNow].StartEvent(null);
			}
			lastButtonClicked = button.id;
		}
	}
	
	/// <summary>
	/// Stops the linked events of every event in the Awake snapshot, then empties autoStart so no
	/// further timings fire anything.
	/// </summary>
	public virtual void StopLinkedEvents()
	{
		// Reset all events, stop them (cannot be retracked (only way is to reload))
		int index = 0;
		
		for (index = 0; index < allTemplateEvents.Length; ++index)
		{
			allTemplateEvents[index].StopLinkedEvents();
		}
		autoStart = new TemplateEventManagerAutoStartStruct[0];
	}
	
	/// <summary>
	/// Resets each event in the snapshot and then drops every recorded launch timestamp.
	/// </summary>
	public virtual void ResetDelay()
	{		
		// Reset all events, stop them (cannot be retracked (only way is to reload))
		int index = 0;
		
		for (index = 0; index < allTemplateEvents.Length; ++index)
		{
			allTemplateEvents[index].ResetDelay();
		}
		
		ResetEventLaunchTimeStamp();
	}
	
	/// <summary>
	/// Each call counts one confirmation toward the zero that releases OnControlButtonClick.
	/// </summary>
	public virtual void RegisterResetDone()
	{
		waitingOnResetCount--;
	}
	
	/// <summary>
	/// Swaps the given button with the one at newIndex and fixes both index fields. For [A,B,C],
	/// SetButtonIndex(C,0) gives [C,B,A], with C.index 0 and A.index 2. An unknown button changes
	/// nothing; newIndex must be a valid position.
	/// </summary>
	public virtual void SetButtonIndex(TemplateEventButton button, int newIndex)
	{
		int index = -1;
		for (int i = 0; i < buttons.Length; i++) if (buttons[i] == button) { index = i; break; }
		if (index > -1)
		{
			TemplateEventButton tempButtonA = buttons[newIndex];
			buttons[newIndex] = buttons[index];
			buttons[index] = tempButtonA;
			buttons[index].index = index;
			buttons[newIndex].index = newIndex;
		}
	}
	
	// Event Manager :: General :: Tools ::
	public virtual void SetToolButtons(TemplateEventButtonToolbuttonSettings toolButtons)
	{
		// Check if tool button is listed to be set
		if (toolButtons.info.setVisibility)
		{
			// First pass: visibility. When an info id is set and its info has text, that info is
			// loaded and the info button shown, and the info page opens if the state asks for it.
			// Otherwise the page is hidden.
			k.control.SetInfoVisible(toolButtons.info.visible);
			if (toolButtons.info.id != "")
			{
				InfoStruct info = kService.infos.GetInfo(toolButtons.info.id);
				if (info != null && info.HasText())
				{
					kService.infoPage.SetInfo(info);
					k.control.SetInfoVisible(true);
					if (toolButtons.info.setState && toolButtons.info.state)
					{
						k.pageManager.ShowPage("info");
					}
				} else {
					k.pageManager.HidePage();
				}
			}
		}		
		// Sound visibility is set directly only when there is no dependence list; otherwise the
		// sound settings decide it themselves.
		if (toolButtons.anaglyph.setVisibility) k.control.SetAnaglyphVisible(toolButtons.anaglyph.visible);		
		if (toolButtons.sound.setVisibility)
		{
			if (toolButtons.sound.dependence.Length == 0)
			{
				k.control.SetVolumeVisible(toolButtons.sound.visible);								
			} else {
				// Updates sound visibility based on dependence			
				toolButtons.sound.UpdateExternalAudioDependence();
			}
		}
		
		if (toolButtons.panning.setVisibility) k.control.SetPanningVisible(toolButtons.panning.visible);
		if (toolButtons.rotating.setVisibility) k.control.SetRotatingVisible(toolButtons.rotating.visible);
		if (toolButtons.titles.setVisibility) k.control.SetTextsVisible(toolButtons.titles.visible);
		if (toolButtons.textGame.setVisibility) k.control.SetTextGameVisible(toolButtons.textGame.visible);
		if (toolButtons.textMode.setVisibility) k.control.SetTextModesVisible(toolButtons.textMode.visible);
		
		
		// Second pass: states and volume, applied after all visibility changes. Showing info runs
		// as a coroutine on this component.
		if (toolButtons.info.setState)
		{
			if (toolButtons.info.state)
			{
				this.StartCoroutine(k.infoPage.Show());
			} else {
				k.infoPage.Hide();
			}
		}
		if (toolButtons.anaglyph.setState) k.control.SetAnaglyph(toolButtons.anaglyph.state);
		if (toolButtons.sound.setVolume) k.control.SetVolume(toolButtons.sound.volume);
		if (toolButtons.panning.setState) k.control.SetPanning(toolButtons.panning.state);
		if (toolButtons.rotating.setState) k.control.SetRotating(toolButtons.rotating.state);
		if (toolButtons.rotationGesture.setState) k.control.SetRotationGesture(toolButtons.rotationGesture.state);
		if (toolButtons.titles.setState) k.control.SetTexts(toolButtons.titles.state);
		if (toolButtons.textMode.setState) k.control.SetTextMode(toolButtons.textMode.state);
	}
	
	/// <summary>
	/// Appends one line to the kComment text; nothing is logged without a kComment.
	/// </summary>
	public virtual void DebugLog(string log)
	{
		if (comment) comment.text = comment.text + log + "\n";
	}
	
	/// <summary>
	/// Adds ".." per ancestor event. An event with a parent and a grandparent logs "Event Start:
	/// ....Name".
	/// </summary>
	public virtual void RegisterEventStart(TemplateEvent _event1)
	{
		string parentStr = "";
		var parent = _event1.parentEvent;
		while (parent)
		{
			parentStr = ".." + parentStr;
			parent = parent.parentEvent;
		}
		DebugLog("Event Start: " + parentStr + _event1.name);
	}
	
	public virtual void RegisterEventEnd(TemplateEvent _event1)
	{
		string parentStr = "";
		var parent = _event1.parentEvent;
		while (parent)
		{
			parentStr = ".." + parentStr;
			parent = parent.parentEvent;
		} 
		DebugLog("Event End: " + parentStr + _event1.name);
	}
	
	// Get button reference by name
	public virtual TemplateEventButton GetButtonByName(string id) 
	{
		// Case-insensitive, skips null entries and returns the first match, or null when there is
		// none.
		TemplateEventButton button = null; for (int i = 0; i < buttons.Length; i++) {
		if (buttons[i] != null && buttons[i].id.ToLower() == id.ToLower()) {
			button = buttons[i]; break; } }
		return button;
	}
	
	/// <summary>
	/// Same matching as GetButtonByName, but it returns the position, or -1 when nothing matches.
	/// </summary>
	public virtual int GetButtonIndexByName(string id)
	{
		// Get index for button by name
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] && buttons[i].id.ToLower() == id.ToLower()) {
			return i; }
		}
		return -1;
	}
	
	/// <summary>
	/// An unknown name gives -1, which ButtonClick(int) logs as out of range.
	/// </summary>
	public virtual void ButtonClick(string buttonName)
	{
		// Launch action for specified button
		ButtonClick(GetButtonIndexByName(buttonName));
	}
	
	public virtual void ButtonClick(int index)
	{
		// Launch action at specified index
		if (index > -1 && index < buttons.Length)
		{
			buttons[index].StartEvent(null);
		} else {
			Debug.Log ("button index _out of range : " + index);
		}
	}
	
	/// <summary>
	/// True only with edit mode on and autoStartButtonIndex inside the buttons array.
	/// </summary>
	public virtual bool OverrideStartButton()
	{
		return (this.editMode.enabled && this.editMode.autoStartButtonIndex > -1 && this.editMode.autoStartButtonIndex < this.buttons.Length);
	}
	
	// OnDataLoaded
	public virtual void OnDataLoaded(object[] _params)
	{
	}
	
	/// <summary>
	/// Base version returns an empty string.
	/// </summary>
	public virtual string GetRootDir()
	{
		return "";
	}
	
	/// <summary>
	/// Replaces all auto-starts with those of one button, matched by exact, case-sensitive id. It
	/// picks a camera from the button's camera links and passes that camera's index to the service.
	/// If the id matches nothing, autoStart is simply left empty.
	/// </summary>
	public virtual void OverrideAutoStart(string buttonId)
	{
		int i = 0;
        TemplateEventButton button = null;
        autoStart = new TemplateEventManagerAutoStartStruct[0];
		for (i = 0; i < this.buttons.Length; i++)
		{
			if (this.buttons[i].id == buttonId)
			{
				button = this.buttons[i];
				break;
			}
		}
		
		if (button)
		{
			// Find cameras
			var cameraLinks = new TemplateEventCamera[0];
			for (i = 0; i < button.linkedEvents.Length; i++)
			{
				var cameraEvent = button.linkedEvents[i].GetComponent<TemplateEventCamera>();
				if (cameraEvent) cameraLinks = cameraLinks.Concat(new TemplateEventCamera[] {cameraEvent}).ToArray();
			}
			
			string cameraName = "";
			for (i = 0; i < cameraLinks.Length; i++)
			{
				// The first link with a cameraTo sets the name, and later links with
				// negateCameraFromMatch overwrite it. Links [X to CamA, Y negating to CamB] give
				// CamB.
				if (string.IsNullOrEmpty(cameraName) && cameraLinks[i].cameraTo) cameraName = cameraLinks[i].cameraTo.name;
				else if (cameraLinks[i].negateCameraFromMatch) cameraName = cameraLinks[i].cameraTo.name;
			}
			
			// Find camera that matches name
			if (!string.IsNullOrEmpty(cameraName) && k.cameraManager)
			{
				// Falls back to the current camera index when no camera has the chosen name.
				int cameraIndex = k.cameraManager.cameraIndex;
				for (i = 0; i < k.cameraManager.cameras.Length; i++)
				{
					if (k.cameraManager.cameras[i].name == cameraName)
					{
						cameraIndex = i;
						break;
					}
				}
				if (service) service.OverrideOriginalCamera(cameraIndex);				
			}
			
			// Auto start all events that are not camera event
			TemplateEvent[] buttonStart = GetRelatedEvents(button);
			// Every event in the button's tree except camera events is added as a Single entry
			// firing OnFadingIn.
			for (i = 0; i < buttonStart.Length; i++)
			{
				if (!buttonStart[i].GetComponent<TemplateEventCamera>())
				{
					// Adds auto start params
					AddAutoStart(buttonStart[i], TemplateEventManagerAutoStartType.Single, TemplateEventManagerAutoStartTiming.OnFadingIn);
				}
			}
		}
	}
	
	/// <summary>
	/// Depth-first, with the parent listed before its children. Button with links [E1 with link E2,
	/// E3] gives [Button, E1, E2, E3]. An event reached through two links is listed twice.
	/// </summary>
	public virtual TemplateEvent[] GetRelatedEvents(TemplateEvent eventReference)
	{
		var eventReferences = new TemplateEvent[0];
		eventReferences = eventReferences.Concat(new TemplateEvent[] {eventReference}).ToArray();
		
		for (int i = 0; i < eventReference.linkedEvents.Length; i++)
		{
			eventReferences = eventReferences.Concat(GetRelatedEvents(eventReference.linkedEvents[i])).ToArray();
		}
		return eventReferences;
	}
	
	/// <summary>
	/// Appends without checking for duplicates.
	/// </summary>
	public virtual void AddAutoStart(TemplateEvent eventReference, TemplateEventManagerAutoStartType type, TemplateEventManagerAutoStartTiming timing)
	{
		var tempAutoStartStruct = new TemplateEventManagerAutoStartStruct();
		tempAutoStartStruct.templateEvent = eventReference;
		tempAutoStartStruct.type = type;
		tempAutoStartStruct.timing = timing;
		
		autoStart = autoStart.Concat(new TemplateEventManagerAutoStartStruct[] {tempAutoStartStruct}).ToArray();
	}	
	
	/// <summary>
	/// Only Button actions are handled. The first button whose id matches exactly is queued at the
	/// end, so it waits behind every unfinished earlier action; other types and unmatched ids add
	/// nothing.
	/// </summary>
	public virtual void OnCreateTemplateEventAction(object[] _params)
	{
		var actionData = _params[0] as TemplateEventActionData;
		var actionType = actionData.type;
		if (actionType == TemplateEventActionType.Button)
		{
			for (int i = 0; i < this.buttons.Length; i++)
			{
				if (this.buttons[i].id == actionData.id)
				{
					actionQueue = actionQueue.Concat(new TemplateEventManagerActionStruct[] {new TemplateEventManagerActionStruct(buttons[i], actionData, false) }).ToArray();				
					break;
				}
			}
		}
	}
	
	// Event Launch Timestamp data
	public virtual void SetEventLaunchTimeStamp(float _eventLaunchTimeStamp, TemplateEvent templateEvent)
	{
		// Appends, so one event can hold several entries; GetEventLaunchTimeStamp returns the
		// first positive one.
		eventLaunchTimeStampData = eventLaunchTimeStampData.Concat(new EventLaunchTimeStampData[] {new EventLaunchTimeStampData(_eventLaunchTimeStamp, templateEvent) }).ToArray();
	}
	
	/// <summary>
	/// The only place the array shrinks.
	/// </summary>
	public virtual void ResetEventLaunchTimeStamp()
	{
		eventLaunchTimeStampData = new EventLaunchTimeStampData[0];
	}
	
	/// <summary>
	/// Zeroes an event's entries instead of removing them, so lookups skip them. With entries for E
	/// at 2.0 and 5.0, the lookup returns 2.0 before this call and 0 after it.
	/// </summary>
	public virtual void ResetEventLaunchTimeStamp(TemplateEvent templateEvent)
	{
		for (int i = 0; i < eventLaunchTimeStampData.Length; ++i)
		{
			if (eventLaunchTimeStampData[i].templateEvent == templateEvent && eventLaunchTimeStampData[i].eventLaunchTimeStamp > 0)
			{
				eventLaunchTimeStampData[i].eventLaunchTimeStamp = 0;
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when the event has no positive timestamp.
	/// </summary>
	public virtual float GetEventLaunchTimeStamp(TemplateEvent templateEvent)
	{
		for (int i = 0; i < eventLaunchTimeStampData.Length; ++i)
		{
			if (eventLaunchTimeStampData[i].templateEvent == templateEvent && eventLaunchTimeStampData[i].eventLaunchTimeStamp > 0)
			{
				return eventLaunchTimeStampData[i].eventLaunchTimeStamp;
			}
		}
		
		return 0f;	
	}
}
