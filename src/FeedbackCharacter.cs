/*
 * Drives a quiz character's reaction to an answer. On a right or wrong answer it sets the quiz
 * window's button state, plays a matching animation clip and sound, then cross-fades back to the
 * default clip and ends the feedback. It also builds a rig of helper objects under the character
 * camera so that the character's neck and two eye LookAtTheCamera components aim at that camera.
 * Each frame, Update enables, disables and re-damps those components as the current camera flies
 * or rests. The camera-change callbacks move the rig's base between the character camera and a
 * saved copy of its start pose, and Update's tracking only runs once SetupLookAt has found a neck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class FeedbackCharacter : Feedback 
{
	/// <summary>
	/// Camera the character faces; the look-at rig is built under it, and PrepareFeedback can
	/// switch to it.
	/// </summary>
	public kCameraControl characterCamera;
	public bool resetCamera;
	public Animation animatingObject;
	public AnimationClip defaultClip;
	public AnimationClip rightClip;
	public AnimationClip wrongClip;
	public AnimationClip perfectClip;
	public AnimationClip verybadClip;
	public AudioSource rightSound;
	public AudioSource wrongSound;
	/// <summary>
	/// Vertical offset added every frame to the eye base's saved local position, which moves only
	/// the eyes' targets up or down.
	/// </summary>
	public float eyeHeightCorrection = 0.0f;
	/// <summary>
	/// Snapshot of characterCamera's starting pose, filled by CreateOriginalCameraTransform; the
	/// rig's base parks here while another camera is active, and Update measures angles against it.
	/// </summary>
	public GameObject originalCharacterCameraPosition;

	/// <summary>
	/// The look-at component with the lowest damping at setup, and that damping, which the resting
	/// neck eases back to.
	/// </summary>
	private LookAtTheCamera neck = null;
	private float neckDamping = 0.0f;
	/// <summary>
	/// slowLook means the dampings are easing back toward their setup values; startSlowLook means
	/// the rig is armed to attach to a flying camera once it comes within 60 degrees.
	/// </summary>
	private bool slowLook;
	private bool startSlowLook;
	private GameObject lookAtBaseObject = null;
	private GameObject lookAtRootObject = null;
	private GameObject lookAtEyeBaseObject = null;
	/// <summary>
	/// Neck forward direction at its last refresh; Update measures how far the neck's target lies
	/// from it.
	/// </summary>
	private Vector3 neckForward;
	/// <summary>
	/// Last seen position of the current camera, used to detect whether it moved this frame.
	/// </summary>
	private Vector3 lastCurrentCameraPosition;
	private Vector3 originalEyeBaseObjectPosition;

	private WindowQuiz windowQuiz;

	/// <summary>
	/// Angle in degrees under which the resting-camera branch treats the neck as already aimed and
	/// switches it off.
	/// </summary>
	public float minEyeAngle = 2.0f;

	/// <summary>
	/// Largest pitch and yaw differences, in degrees, between the neck reference direction and its
	/// target; beyond them the eyes switch off while flying, or a disabled neck is switched back on
	/// while resting.
	/// </summary>
	public float maxVerticalEyeAngle = 8.0f;
	public float maxHorizontalEyeAngle = 24.0f;
	/// <summary>
	/// Parallel arrays with the same indexing: every look-at component found, its target and its
	/// damping at setup.
	/// </summary>
	private LookAtTheCamera[] lookAtCameras = new LookAtTheCamera[0];
	private LookAtTheCamera[] eyes = new LookAtTheCamera[0];
	private GameObject[] originalLookAtObject = new GameObject[0];
	private float[] originalLookAtDamping = new float[0];

	private CameraLinkManager cameraLinkManager = null;

	/// <summary>
	/// A camera counts as moving only if it is not flying and its position changed within the last
	/// 0.15 s.
	/// </summary>
	private float movementMomentWaitTime = 0.15f;
	private bool cameraMoving = true;
	private float lastMovementMoment = 0.0f;
	private bool neckEnabled = true;
	private bool eyesEnabled = true;

	private Vector3 tempVec3;
	private kCameraControl currentCamera;
	private Vector3 towardsCamera;

	public override void SetLogic(Logic _logic)
	{
		base.SetLogic(_logic);
	}

	public override void Awake()
	{
		base.Awake();
		cameraLinkManager = FindObjectOfType<CameraLinkManager>();
	}

	public override void Start()
	{
		base.Start();
		SetupLookAt();
	}
	
	/// <summary>
	/// Finds the neck and eye look-at components and records their targets and dampings. When there
	/// are exactly two eyes and a character camera, it also builds the helper rig and retargets all
	/// three joints to it.
	/// </summary>
	public virtual void SetupLookAt()
	{
		int i = 0;
		if (animatingObject) {
			Component[] neckAndEyes = animatingObject.gameObject.GetComponentsInChildren<LookAtTheCamera>();
			// With fewer than three components under the animated object, each ancestor's subtree
			// is searched in turn. The search stops at the first ancestor holding three or more,
			// or at the root with whatever the last search found.
			if (neckAndEyes.Length < 3) {
				Transform t = animatingObject.transform;
				while (t && neckAndEyes.Length < 3) {
					neckAndEyes = t.gameObject.GetComponentsInChildren<LookAtTheCamera>();
					t = t.parent;
				}
			}

			lookAtCameras = new LookAtTheCamera[0];
			originalLookAtObject = new GameObject[0];
			originalLookAtDamping = new float[0];
			float neckDampingDistance = Mathf.Infinity;
			foreach (LookAtTheCamera c in neckAndEyes) {
				lookAtCameras = lookAtCameras.Concat(new LookAtTheCamera[]{c}).ToArray();
				originalLookAtObject = originalLookAtObject.Concat(new GameObject[]{c.targetCam}).ToArray();
				originalLookAtDamping = originalLookAtDamping.Concat(new float[]{c.damping}).ToArray();
				// Strict less-than makes the neck the first component with the lowest damping; for
				// example, dampings 5, 2 and 8 pick the second.
				if (c.damping < neckDampingDistance) {
					neckDampingDistance = c.damping;
					neck = c;
					neckForward = neck.transform.forward;
					neckDamping = neck.damping;
				}
			}

			// Eyes are refilled only when exactly three components were found; otherwise eyes
			// keeps its previous contents.
			if (lookAtCameras.Length == 3) {
				eyes = new LookAtTheCamera[0];
				for (i = 0; i < lookAtCameras.Length; i++) {
					if (lookAtCameras[i] != neck) {
						eyes = eyes.Concat(new LookAtTheCamera[]{lookAtCameras[i]}).ToArray();
					}
				}
			}

			if (eyes.Length == 2 && characterCamera) {
				// The anaglyph eye distance is half the gap between the eyes (eyes 0.06 apart give
				// 0.03), and the focal distance is the camera-to-target distance.
				characterCamera.anaglyphSettings.eyeDistance = Vector3.Distance(eyes[0].transform.position, eyes[1].transform.position) * 0.5f;
				characterCamera.anaglyphSettings.focalPointDistance = Vector3.Distance(characterCamera.transform.position, characterCamera.target.transform.position);
				GameObject referenceObject = null;
				lookAtEyeBaseObject = new GameObject();
				lookAtEyeBaseObject.name = "eyeBaseObject";
				// A new object has identity rotation, so at this point the eye base's local axes
				// match the world axes.
				lookAtEyeBaseObject.transform.position = Vector3.Lerp(eyes[0].transform.position, eyes[1].transform.position, 0.5f);
				// Each eye gets a reference object at its current position under the eye base, so
				// its target keeps the eye's offset from the midpoint wherever the base goes.
				for (i = 0; i < lookAtCameras.Length; i++) {
					if (lookAtCameras[i] != neck) {
						referenceObject = new GameObject();
						referenceObject.name = lookAtCameras[i].name + "objectReference";
						referenceObject.transform.parent = lookAtEyeBaseObject.transform;
						referenceObject.transform.position = lookAtCameras[i].transform.position;
						lookAtCameras[i].targetCam = referenceObject;
						lookAtCameras[i].lookAtObject = true;
						originalLookAtObject[i] = referenceObject;
					}
				}

				lookAtBaseObject = new GameObject();
				lookAtRootObject = new GameObject();
				neck.targetCam = lookAtRootObject;
				neck.lookAtObject = true;
				lookAtBaseObject.name = "baseObject";
				lookAtRootObject.name = "rootObject";
				if (neck) {
					lookAtRootObject.transform.position = neck.transform.position;
				}
				lookAtRootObject.transform.parent = lookAtEyeBaseObject.transform;
				// Zeroing local x and z keeps only the height difference between the neck and the
				// eye midpoint. For example, a neck at (0.1,1.5,0) and a midpoint at (0,1.6,0)
				// leave the root at local (0,-0.1,0).
				tempVec3 = lookAtRootObject.transform.localPosition;
				tempVec3.x = 0.0f;
				tempVec3.z = 0.0f;
				lookAtRootObject.transform.localPosition = tempVec3;
				// Moving the eye base to the camera origin carries the root and the eye references
				// along with it.
				lookAtEyeBaseObject.transform.parent = characterCamera.transform;
				lookAtEyeBaseObject.transform.localPosition = Vector3.zero;
				lookAtBaseObject.transform.parent = characterCamera.transform;
				lookAtBaseObject.transform.localPosition = Vector3.zero;
				lookAtBaseObject.transform.localRotation = Quaternion.identity;

				// Reparenting keeps world positions, so the chain becomes camera, base, root, eye
				// base, with the eye base still at the camera origin; its local offset from the
				// root is saved for Update.
				lookAtRootObject.transform.parent = lookAtBaseObject.transform;
				lookAtEyeBaseObject.transform.parent = lookAtRootObject.transform;
				originalEyeBaseObjectPosition = lookAtEyeBaseObject.transform.localPosition;
			}
			
			// Rebuilt from the joints' current targets, which after the rig step are the reference
			// and root objects.
			originalLookAtObject = new GameObject[0];
			foreach (LookAtTheCamera c in neckAndEyes) {
				originalLookAtObject = originalLookAtObject.Concat(new GameObject[]{c.targetCam}).ToArray();
			}
			
			if (characterCamera) {
				originalCharacterCameraPosition = CreateOriginalCameraTransform(characterCamera);
			}
		}
	}

	/// <summary>
	/// Returns the existing snapshot if one is set. Otherwise it finds or creates an object named
	/// after the camera and copies the camera's parent, world position and rotation onto it, so a
	/// found object is realigned too.
	/// </summary>
	public virtual GameObject CreateOriginalCameraTransform(kCameraControl characterCamera)
	{
		if (!originalCharacterCameraPosition) {
			string name = "originalCharacterCameraPosition_" + characterCamera.name;
			GameObject cameraPosition = GameObject.Find(name);
			if (!cameraPosition) {
				cameraPosition = new GameObject(name);
			}
			cameraPosition.transform.parent = characterCamera.transform.parent;
			cameraPosition.transform.position = characterCamera.transform.position;
			cameraPosition.transform.rotation = characterCamera.transform.rotation;
            return cameraPosition;
		} else {
			return originalCharacterCameraPosition;
		}
	}

	public override void Initialize()
	{
		base.Initialize();
		// Takes the quiz window whose answer button this feedback drives.
		windowQuiz = (logic as LogicQuiz).windowQuiz;
	}

	public override void PrepareFeedback()
	{
		base.PrepareFeedback();
		if (windowQuiz) {
			windowQuiz.SetButtonState(QuizButtonState.Waiting);
		}
		// Switches only when the character camera is neither current nor already the destination
		// of the transition in progress; the link manager is used when the scene has one.
		if (resetCamera && k.cameraManager.GetCurrentCamera() != characterCamera) {
			if (k.cameraManager.GetCurrentTransition() != null) {
				if (k.cameraManager.GetCurrentTransition().toCamera != characterCamera) {
					if (cameraLinkManager) {
						cameraLinkManager.SwitchCamera(characterCamera.name);
					} else {
						k.cameraManager.Match(characterCamera.name);
					}
				}
			} else {
				if (cameraLinkManager) {
					cameraLinkManager.SwitchCamera(characterCamera.name);
				} else {
					k.cameraManager.Match(characterCamera.name);
				}
			}
		}
	}

	public override void ResetFeedback()
	{
		base.ResetFeedback();
	}
	
	public override IEnumerator DoFeedbackRight()
	{
		if (windowQuiz) {
			windowQuiz.SetButtonState(QuizButtonState.Correct);
		}
		DoAnimation(QuizRating.Right);
		yield return null;
	}

	public override IEnumerator DoFeedbackWrong()
	{
		if (windowQuiz) {
			windowQuiz.SetButtonState(QuizButtonState.Wrong);
		}
		DoAnimation(QuizRating.Wrong);
		yield return null;
	}

	public override void EndFeedback()
	{
		base.EndFeedback();
		// Only a Correct or Wrong button moves on to Next, so a button left Waiting, for example
		// when StartFeedback runs before initialization, stays as it is.
		if (windowQuiz && (windowQuiz.GetButtonState() == QuizButtonState.Correct || windowQuiz.GetButtonState() == QuizButtonState.Wrong)) {
			windowQuiz.SetButtonState(QuizButtonState.Next);
		}
	}

	public override void StartFeedback(QuizRating rating)
	{
		// Ratings other than Right or Wrong start no coroutine but still mark the feedback active;
		// before initialization the feedback ends at once.
		if (initialized) {
			if (rating == QuizRating.Right) {
				StartCoroutine(DoFeedbackRight());
			} else if (rating == QuizRating.Wrong) {
				StartCoroutine(DoFeedbackWrong());
			}
			isActive = true;
		} else {
			EndFeedback();
		}
	}

	public override void Update()
	{
		int i = 0;
		currentCamera = k.cameraManager.GetCurrentCamera();

		// Tracking runs only while the logic is active; the neck branch further needs a neck and
		// at least two look-at components.
		if (logic && logic.IsActive() && lookAtCameras != null && originalLookAtDamping != null && originalLookAtObject != null) {
			if (lookAtEyeBaseObject) {
				// Reapplied every frame so changes to eyeHeightCorrection take effect immediately.
				lookAtEyeBaseObject.transform.localPosition = originalEyeBaseObjectPosition + (Vector3.up * eyeHeightCorrection);
			}
			if (slowLook) {
				// Eases each damping toward its setup value by a tenth of the frame time per
				// frame, undoing the one-sixth damping set when the rig attached to a flying
				// camera.
				for (i = 0; i < lookAtCameras.Length; i++) {
					lookAtCameras[i].damping = Mathf.Lerp(lookAtCameras[i].damping, originalLookAtDamping[i], Time.deltaTime * 0.10f);
				}
			}
			if (neck && lookAtCameras.Length > 1) {
				towardsCamera = neck.targetCam.transform.position - neck.transform.position;
				float neckAngle = Vector3.Angle(neckForward, towardsCamera);
				Debug.DrawLine(neck.transform.position, neck.transform.position + (neckForward * 100));
				// Pitch and yaw differences are plain absolute differences of Euler angles in the
				// 0 to 360 range, so a yaw of 350 against 10 gives 340.
				float neckYEulerAngles = Quaternion.LookRotation(neckForward).eulerAngles.y;
				float towardsCameraYEulerAngles = Quaternion.LookRotation(towardsCamera).eulerAngles.y;
				float deltaYEuler = Mathf.Abs(neckYEulerAngles - towardsCameraYEulerAngles);
				float neckXEulerAngles = Quaternion.LookRotation(neckForward).eulerAngles.x;
				float towardsCameraXEulerAngles = Quaternion.LookRotation(towardsCamera).eulerAngles.x;
				float deltaXEuler = Mathf.Abs(neckXEulerAngles - towardsCameraXEulerAngles);
				// Net effect: cameraMoving is true only when the camera is not flying and its
				// position changed within the last movementMomentWaitTime seconds.
				cameraMoving = !currentCamera.IsFlying();
				if (currentCamera.transform.position != lastCurrentCameraPosition) {
					lastMovementMoment = Time.time;
					lastCurrentCameraPosition = currentCamera.transform.position;
				}
				if (Time.time > lastMovementMoment + movementMomentWaitTime) {
					cameraMoving = false;
				}
				if (currentCamera.IsFlying()) {
					// When armed, and the flying camera is within 60 degrees of the start pose's
					// direction as seen from the neck, the base attaches to the flying camera. The
					// dampings drop to a sixth (6 becomes 1) and then ease back under slowLook.
					if (startSlowLook && Vector3.Angle(originalCharacterCameraPosition.transform.position - neck.transform.position, currentCamera.transform.position - neck.transform.position) < 60.0f) {
						MoveBaseUnderParent(currentCamera.transform);
						for (i = 0; i < lookAtCameras.Length; i++) {
							lookAtCameras[i].damping = originalLookAtDamping[i] / 6.0f;
						}
						slowLook = true;
						startSlowLook = false;
						eyesEnabled = true;
					}
					// Leaving that 60-degree cone re-arms the attach and turns the eyes off.
					if (slowLook && Vector3.Angle(originalCharacterCameraPosition.transform.position - neck.transform.position, currentCamera.transform.position - neck.transform.position) >= 60.0f) {
						slowLook = false;
						startSlowLook = true;
						eyesEnabled = false;
					}
					// This eye-range test overrides any eye flag set above in the same frame.
					if (deltaXEuler > maxVerticalEyeAngle || deltaYEuler > maxHorizontalEyeAngle) {
						eyesEnabled = false;
					} else {
						eyesEnabled = true;
					}
					neckEnabled = true;
				} else {
					// With the camera not flying, a neck already within minEyeAngle of its target
					// is switched off with zero damping.
					if (neckAngle < minEyeAngle) {
						neckEnabled = false;
						neck.damping = 0.0f;
					}
					if (deltaXEuler > maxVerticalEyeAngle || deltaYEuler > maxHorizontalEyeAngle) {
						// neck.enabled still holds last frame's choice, so a switched-off neck
						// comes back once the target leaves the eye range.
						if (!neck.enabled) {
							neckEnabled = true;
						}
					}
					// While the neck is on, its forward becomes the new reference and its damping
					// eases back to neckDamping.
					if (neck.enabled) {
						neckForward = neck.transform.forward;
						neck.damping = Mathf.Lerp(neck.damping, neckDamping, Time.deltaTime);
					}
				}
				// A camera that has rested for movementMomentWaitTime forces the neck back on,
				// overriding the switch-off above.
				if (!cameraMoving) {
					slowLook = true;
					neckEnabled = true;
				}
				SetNeckEnabled(neckEnabled);
				SetEyesEnabled(eyesEnabled);
			}
		}
	}

	/// <summary>
	/// Does nothing unless SetupLookAt built the rig; otherwise it snaps the base to the given
	/// transform so every joint target follows it.
	/// </summary>
	public virtual void MoveBaseUnderParent(Transform t)
	{
		if (lookAtEyeBaseObject) {
			lookAtBaseObject.transform.parent = t;
			lookAtBaseObject.transform.localPosition = Vector3.zero;
			lookAtBaseObject.transform.localRotation = Quaternion.identity;
		}
	}

	public virtual LookAtTheCamera GetNeck()
	{
		return neck;
	}

	public virtual LookAtTheCamera[] GetEyes()
	{
		return eyes;
	}

	public virtual GameObject GetRootObject()
	{
		return lookAtRootObject;
	}

	public virtual GameObject GetEyeBaseObject()
	{
		return lookAtEyeBaseObject;
	}

	public virtual void ResetLookAt()
	{
		// Restores each setup damping and clears both slow-look flags; with no look-at components
		// the loop body never runs, so nothing changes.
		for (int i = 0; i < lookAtCameras.Length; i++) {
			MoveBaseUnderParent(characterCamera.transform);
			lookAtCameras[i].damping = originalLookAtDamping[i];
			slowLook = false;
			startSlowLook = false;
			SetNeckEnabled(true);
		}
	}

	public virtual void ResetAnimations()
	{
		animatingObject.CrossFade(defaultClip.name, 0.5f);
		// Stopping by name works because DoAnimation starts the idle coroutine with the same
		// string.
		StopCoroutine("DoIdleAnimation");
		ResetLookAt();
	}

	public virtual void InitAnimation()
	{
		if (animatingObject && animatingObject.GetComponent<Animation>()) {
			animatingObject.clip = defaultClip;
			animatingObject.GetComponent<Animation>().Play();
		}
	}

	public virtual void DoAnimation(QuizRating rating)
	{
		int current = logic.logicControl.scores.current;
		int max = logic.logicControl.scores.maxQuestion;
		float scoreR = logic.logicControl.scores.scoreRight;
		float scoreW = logic.logicControl.scores.scoreWrong;

		Animation a = animatingObject;
		AnimationClip r = rightClip;
		AnimationClip w = wrongClip;
		AnimationClip d = defaultClip;
		AnimationClip p = perfectClip;
		AnimationClip v = verybadClip;

		// Missing perfect or very-bad clips fall back to the right and wrong clips, so only the
		// animation and the right, wrong and default clips are required.
		if (!p) {
			p = r;
		}
		if (!v) {
			v = w;
		}
		if (a && r && w && d && p && v) {
			if (rating == QuizRating.Right) {
				// The special clip plays only when current is max - 1 and that score equals max;
				// for example, with max 10 that means current 9 and scoreRight 10.
				if (current == max - 1 && scoreR == max) {
					a.clip = p;
					a.CrossFade(p.name, 0.5f);
					// The idle coroutine waits the clip's length, then returns to the default clip
					// and ends the feedback.
					StartCoroutine("DoIdleAnimation", p.length);
				} else {
					a.clip = r;
					a.CrossFade(r.name, 0.5f);
					StartCoroutine("DoIdleAnimation", r.length);
				}
				if (rightSound) {
					rightSound.Play();
				}
				if (wrongSound) {
					wrongSound.Stop();
				}
			} else {
				if (current == max - 1 && scoreW == max) {
					a.clip = v;
					a.CrossFade(v.name, 0.5f);
					StartCoroutine("DoIdleAnimation", v.length);
				} else {
					a.clip = w;
					a.CrossFade(w.name, 0.5f);
					StartCoroutine("DoIdleAnimation", w.length);
				}
				if (wrongSound) {
					wrongSound.Play();
				}
				if (rightSound) {
					rightSound.Stop();
				}
			}
		} else {
			// Without the required animation and clips, the feedback ends immediately.
			EndFeedback();
		}
		SetNeckEnabled(true);
	}

	public virtual void SetNeckEnabled(bool neckEnabled)
	{
		if (neck) {
			neck.enabled = neckEnabled;
		}
	}

	public virtual void SetEyesEnabled(bool eyesEnabled)
	{
		for (int i = 0; i < eyes.Length; i++) {
			eyes[i].enabled = eyesEnabled;
		}
	}

	/// <summary>
	/// Waits the given seconds, cross-fades to defaultClip and waits out the 0.5 s fade before
	/// EndFeedback; without an animation or default clip it ends right after the first wait.
	/// </summary>
	public virtual IEnumerator DoIdleAnimation(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (animatingObject != null) {
			if (defaultClip) {
				animatingObject.CrossFade(defaultClip.name, 0.5f);
				animatingObject.clip = defaultClip;
				yield return new WaitForSeconds(0.5f);
			}
		}
		EndFeedback();
	}

	/// <summary>
	/// _params[1] is read as the camera being switched to. Switching to the character camera arms
	/// the slow attach that Update performs once the flying camera is within 60 degrees. Any other
	/// destination parks the base at the saved start pose. Acts only while the logic is active.
	/// </summary>
	public virtual void OnBeforeCameraChange(object[] _params)
	{
		kCameraControl cameraControl = null;
		cameraControl = _params[1] as kCameraControl;
		if (logic && logic.IsActive() && characterCamera) {
			if (cameraControl.name == characterCamera.name) {
				startSlowLook = true;
				slowLook = false;
				SetNeckEnabled(true);
				SetEyesEnabled(true);
			} else {
				startSlowLook = false;
				slowLook = false;
				SetNeckEnabled(true);
				SetEyesEnabled(true);
				MoveBaseUnderParent(originalCharacterCameraPosition.transform);
			}
		}
	}

	/// <summary>
	/// Runs after the switch whether or not the logic is active: dampings are restored, then the
	/// base attaches to the character camera if that camera is now current, or to the saved start
	/// pose otherwise.
	/// </summary>
	public virtual void OnCameraChanged(object[] _params)
	{
		kCameraControl cameraControl = null;
		cameraControl = _params[1] as kCameraControl;
		ResetLookAt();
		if (characterCamera) {
			if (cameraControl.name == characterCamera.name) {
				startSlowLook = false;
				slowLook = false;
				MoveBaseUnderParent(characterCamera.transform);
			} else {
				startSlowLook = false;
				slowLook = false;
				SetNeckEnabled(true);
				SetEyesEnabled(true);
				MoveBaseUnderParent(originalCharacterCameraPosition.transform);
			}
		}
		// Lets the next Update start with the eyes allowed.
		eyesEnabled = true;
	}

}
