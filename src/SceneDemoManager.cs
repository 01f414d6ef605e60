using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// Runs in edit mode too, so the inspector toggles in edit can trigger setup work without entering
/// play mode.
/// </summary>
[System.Serializable][ExecuteInEditMode]

public class SceneDemoManager : MonoBehaviour
{
	/// <summary>
	/// Idle time in seconds before the demo starts; zero or below turns off the idle timer and
	/// mouse-move tracking entirely.
	/// </summary>
	public float waitInterval = -1.0f;

	/// <summary>
	/// Countdown text shown in the inspector, rounded to a tenth of a second, such as "2.4 sec.".
	/// </summary>
	public string demoStartIn = "";

	/// <summary>
	/// When false, clicks and touches no longer end the demo; leaving full screen ends it instead.
	/// </summary>
	public bool terminateOnClick = true;

	public SceneDemoManagerEdit edit = new SceneDemoManagerEdit();

	[HideInInspector]
	public string additionalProperties;

	public TemplateEventManager templateEventManager;

	public GameObject demoEventParent;

	public TemplateEvent startEvent;

	public bool fullScreenMode;

	public bool debug;

	private SceneDemoManagerState state;

	private float waitEndTime;

	private Vector3 lastMousePosition;

	/// <summary>
	/// Typing D, E, M, O in order, each within the key interval of the last, toggles the debug GUI.
	/// </summary>
	private KeyCode[] demoKeyCodes = new KeyCode[] { KeyCode.D, KeyCode.E, KeyCode.M, KeyCode.O };

	private KeyCode[] pressedKeys = new KeyCode[0];

	private int listenToKeyIndex;

	private float listenToKeyTime;

	private float listenToKeyInterval = 0.5f;

	public virtual void Start () {
	}

	/// <summary>
	/// In edit mode only the inspector toggles are handled, each cleared after one run so it fires
	/// once.
	/// </summary>
	public virtual void Update () {
		if (!Application.isPlaying) {
			if (this.edit.initialize) {
				this.Initialize();

				this.edit.initialize = false;
			}

			if (this.edit.addAnimationPlayerEvent) {
				this.AddAnimationPlayerEvent();

				this.edit.addAnimationPlayerEvent = false;
			}

			if (this.edit.getCameraData) {
				this.GetCameraData();

				this.edit.getCameraData = false;
			}

			return;
		}
		
		// Keeps rotation forced on every frame of the demo, so other code turning it off is
		// overridden while the demo runs.
		if (this.state == SceneDemoManagerState.Demo && this.edit.rotationSpeed > 0.0f && kGlobals.rotatingVisible) {
			kGlobals.rotating = true;
		}

		if (this.waitInterval > 0.0f) {
			// Any mouse movement counts as activity: it ends a running demo and pushes the start
			// time out by a full interval.
			if (Input.mousePosition != this.lastMousePosition) {
				if (this.state == SceneDemoManagerState.Demo) {
					this.EndDemo();
				}

				this.waitEndTime = Time.time + this.waitInterval;

				this.lastMousePosition = Input.mousePosition;
			} else if (this.state == SceneDemoManagerState.None) {
				this.state = SceneDemoManagerState.Wait;
			}

			if (this.state == SceneDemoManagerState.Wait) {
				this.demoStartIn = (Mathf.Round((this.waitEndTime - Time.time) * 10.0f) / 10.0f) + " sec.";
				
				// waitEndTime is zero after StartDemo, so this check stops the demo restarting
				// until the mouse moves again.
				if (Time.time > this.waitEndTime && this.waitEndTime > 0f) {
					this.StartDemo();
				}
			}
		}

		if (this.terminateOnClick && this.state == SceneDemoManagerState.Demo) {
			if (Input.GetButton("Fire1") || Input.GetButton("Fire2") || Input.GetButton("Fire3") || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)) {
				this.EndDemo();
			}
		}

		if (this.edit.startDemo) {
			this.StartDemo();

			this.edit.startDemo = false;
		}

		this.UpdateDebugInput();
	}

	/// <summary>
	/// Only the next expected key is watched, so a wrong key is ignored rather than resetting; the
	/// sequence resets half a second after the last correct key.
	/// </summary>
	public virtual void UpdateDebugInput () {
		if (Input.GetKeyUp(this.demoKeyCodes[this.listenToKeyIndex])) {
			this.pressedKeys = this.pressedKeys.Concat(new KeyCode[] { this.demoKeyCodes[this.listenToKeyIndex] }).ToArray();

			this.listenToKeyIndex++;
			this.listenToKeyTime = Time.time + this.listenToKeyInterval;
			
			// With only the expected key ever appended, the sequence check holds whenever the
			// index reaches the end.
			if (this.listenToKeyIndex >= this.demoKeyCodes.Length && this.pressedKeys.SequenceEqual(this.demoKeyCodes)) {
				this.listenToKeyIndex = 0;
				this.listenToKeyTime = 0.0f;
				this.pressedKeys = new KeyCode[0];
				
				this.debug = !this.debug;
			}
		} else if (this.listenToKeyTime < Time.time && this.listenToKeyTime > 0.0f) {
			this.listenToKeyIndex = 0;
			this.listenToKeyTime = 0.0f;
			this.pressedKeys = new KeyCode[0];
		}
	}

	/// <summary>
	/// Rebuilds the snapshot list from every kCameraOrbit in the scene, replacing any earlier
	/// snapshot.
	/// </summary>
	public virtual void GetCameraData () {
		int i = 0;

		kCameraOrbit[] cameraOrbitList = GameObject.FindObjectsOfType<kCameraOrbit>();

		this.edit.cameraData = new SceneDemoManagerCameraData[0];

		for (i = 0; i < cameraOrbitList.Length; i++) {
			this.edit.cameraData = this.edit.cameraData.Concat(new SceneDemoManagerCameraData[] { new SceneDemoManagerCameraData(cameraOrbitList[i]) }).ToArray();
		}
	}

	/// <summary>
	/// Multiplies each orbit's speed by the factor; ResetRotationSpeed restores from the snapshot,
	/// so GetCameraData must run first or speeds compound on each start.
	/// </summary>
	public virtual void SetRotationSpeed () {
		int i = 0;

		if (this.edit.rotationSpeed > 0.0f) {
			for (i = 0; i < this.edit.cameraData.Length; i++) {
				this.edit.cameraData[i].orbitCamera.rotationSpeed *= this.edit.rotationSpeed;
			}

			// Remembers the rotating flag before forcing it on, so EndDemo can restore it.
			this.edit.rotating = kGlobals.rotating;

			k.control.SetRotating(true);
		}
	}

	/// <summary>
	/// Runs even if the demo never started, restoring snapshot speeds and the remembered rotating
	/// flag.
	/// </summary>
	public virtual void ResetRotationSpeed () {
		int i = 0;

		for (i = 0; i < this.edit.cameraData.Length; i++) {
			this.edit.cameraData[i].orbitCamera.rotationSpeed = this.edit.cameraData[i].rotationSpeed;
		}

		k.control.SetRotating(this.edit.rotating);
	}

	public virtual void AddAnimationPlayerEvent () {
		if (this.templateEventManager && this.demoEventParent) {
			GameObject evGameObject = new GameObject("newDemoEvent");

			evGameObject.transform.parent = this.demoEventParent.transform;
			evGameObject.transform.localPosition = Vector3.zero;

			TemplateEventAnimationPlayer ev = evGameObject.AddComponent(typeof(TemplateEventAnimationPlayer)) as TemplateEventAnimationPlayer;

			ev.id = "demo anim";
			ev.animationIndexes = new int[1];
			ev.mode = TemplateEventAnimationPlayerMode.OnEnd;
		}
	}

	/// <summary>
	/// Builds one event per button, chains them in order with a restart event last, and makes the
	/// first the start event.
	/// </summary>
	public virtual void Initialize () {
		float x = 0.0f;
		int i = 0;

		if (this.templateEventManager) {
			if (!this.demoEventParent) {
				this.demoEventParent = new GameObject("[_demo_]");

				this.demoEventParent.transform.parent = this.templateEventManager.transform;
				this.demoEventParent.transform.localPosition = Vector3.zero;
			}

			this.edit.demoEvents = new TemplateEvent[0];
			
			for (i = 0; i < this.edit.buttons.Length; i++) {
				if (i == 0) {
					// All demo events share the first button's x minus 20, so they sit in a column
					// beside the buttons.
					x = this.edit.buttons[i].transform.localPosition.x - 20.0f;
				}

				GameObject newEventGameObject = new GameObject("newDemoEvent");

				newEventGameObject.transform.parent = this.demoEventParent.transform;

				TemplateEvent newEvent = newEventGameObject.AddComponent(typeof(TemplateEvent)) as TemplateEvent;

				newEvent.id = "demo #" + i;

				newEvent.AddLinkedEvent(this.edit.buttons[i]);

				newEvent.transform.localPosition = new Vector3(x, 0.0f, this.edit.buttons[i].transform.localPosition.z);

				this.edit.demoEvents = this.edit.demoEvents.Concat(new TemplateEvent[] { newEvent }).ToArray();
			}

			GameObject restartEventGameObject = new GameObject("demo Restart");

			restartEventGameObject.transform.parent = this.demoEventParent.transform;

			TemplateEventCallFunction restartEvent = restartEventGameObject.AddComponent(typeof(TemplateEventCallFunction)) as TemplateEventCallFunction;

			restartEvent.id = "demo Restart";

			TemplateEventWindowSettingsFunction functionSetting = new TemplateEventWindowSettingsFunction();

			functionSetting.functionName = "RestartDemo";

			restartEvent.target = this.gameObject;
			restartEvent.callFunction = restartEvent.callFunction.Concat(new TemplateEventWindowSettingsFunction[] { functionSetting }).ToArray();

			if (this.edit.demoEvents.Length > 0) {
				// Puts the restart event 3 units below the last demo event in z.
				restartEvent.transform.localPosition = (this.edit.demoEvents[this.edit.demoEvents.Length - 1].transform.localPosition + new Vector3(0.0f, 0.0f, -3.0f));
			}

			this.edit.demoEvents = this.edit.demoEvents.Concat(new TemplateEvent[] { restartEvent }).ToArray();
		}

		// Each event links to the next with a 5 second delay; with one or no events startEvent
		// stays unset.
		for (i = 0; i < this.edit.demoEvents.Length - 1; i++) {
			if (i == 0) {
				this.startEvent = this.edit.demoEvents[i];
			}

			this.edit.demoEvents[i].AddLinkedEvent(this.edit.demoEvents[i + 1]);

			this.edit.demoEvents[i + 1].delay = 5.0f;
		}
	}

	/// <summary>
	/// Restores rotation first, then turns off demo mode and leaves full screen only if the demo
	/// entered it.
	/// </summary>
	public virtual void EndDemo () {
		this.ResetRotationSpeed();

		if (this.templateEventManager) {
			k.control.SetDemo(false);

			this.templateEventManager.ResetDelay();

			if (this.fullScreenMode && kGlobals.fullScreen) {
				kService.control.SetFullScreen(false);
				kService.events.DoFullScreen(false);
			}
		}

		this.state = SceneDemoManagerState.None;
	}

	public virtual void OnFullScreen (object[] _params) {
		// The first parameter is read as the new full-screen flag; leaving full screen ends the
		// demo only when clicks do not.
		if (!this.terminateOnClick && !System.Convert.ToBoolean(_params[0])) {
			if (this.state == SceneDemoManagerState.Demo) {
				this.EndDemo();
			}
		}
	}

	public virtual void OnSetDemo (object[] _params) {
		if (System.Convert.ToBoolean(_params[0])) {
			this.StartDemo();
		}
	}

	/// <summary>
	/// Without startEvent nothing changes: the speeds stay, the state stays unchanged and the demo
	/// does not run.
	/// </summary>
	public virtual void StartDemo () {
		// A restart while the demo runs keeps the speeds and the rotating flag it already set.
		if (this.startEvent && this.state != SceneDemoManagerState.Demo) {
			this.SetRotationSpeed();
		}

		if (this.startEvent) {
			this.state = SceneDemoManagerState.Demo;

			// Zeroing the end time keeps the idle timer from starting the demo again.
			this.waitEndTime = 0.0f;

			this.startEvent.StartEvent();
			
			k.control.SetPage("settings", false);
			
			if (this.fullScreenMode) {
				kService.control.SetFullScreen(true);
				kService.events.DoFullScreen(true);
			}
		}
	}

	/// <summary>
	/// Called by the restart event at the end of the chain, so the demo loops only while still in
	/// Demo state.
	/// </summary>
	public virtual void RestartDemo () {
		if (this.state == SceneDemoManagerState.Demo) {
			this.StartDemo();
		}
	}

	/// <summary>
	/// The buttons call startEvent and each button directly, so startEvent must be set before debug
	/// is enabled.
	/// </summary>
	public virtual void OnGUI () {
		int i = 0;

		if (this.debug) {
			GUILayout.BeginHorizontal();

				if (GUILayout.Button("Start Demo!", new GUILayoutOption[] { GUILayout.ExpandWidth(false) })) {
					this.startEvent.StartEvent();
				}

			GUILayout.EndHorizontal();

			for (i = 0; i < this.edit.buttons.Length; i++) {
				GUILayout.BeginHorizontal();

					if (GUILayout.Button(this.edit.buttons[i].id, new GUILayoutOption[] { GUILayout.ExpandWidth(false) })) {
						this.ResetDelay();

						this.edit.buttons[i].StartEvent();
					}

				GUILayout.EndHorizontal();
			}
		}
	}

	public virtual void ResetDelay () {
		int i = 0;

		this.startEvent.ResetDelay();

		for (i = 0; i < this.edit.buttons.Length; i++) {
			this.edit.buttons[i].ResetDelay();
		}

		for (i = 0; i < this.edit.demoEvents.Length; i++) {
			this.edit.demoEvents[i].ResetDelay();
		}
	}
}
