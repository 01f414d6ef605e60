/*
 * Runs a location quiz in which a character walks a path before each question, and the player
 * answers by clicking colliders under clickParent. In a round, DoContinueLogic advances
 * locationIndex and switches to cameraWalk. OnCameraChanged then sets the path manager moving, and
 * UpdateCharacterPathManager waits until the destination has stayed reached for half a second
 * before showing the question. A click is raycast from the current camera and matched against
 * rightObjectIds by collider name. DoRight or DoWrong then scores it, disables the clickable
 * colliders and switches to cameraReaction, whose change event starts the feedback. The waiting
 * flags set in ChangeCamera link each camera switch to its follow-up.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

[Serializable]
public class LogicKatiAMezon : LogicQuiz
{
	public Transform characterTransform;
	public CharacterPathManager characterPathManager;
	public PathCurve[] pathCurves = new PathCurve[0];
	public GameObject clickParent;
	public int locationIndex = 0;
	public kCameraControl cameraWalk;
	public kCameraControl cameraReaction;
	public kCameraControl cameraForward;
	public kCameraControl cameraReverse;
	//
	public string question;
	public string rotate;
	//
	public string rightObjectId;
	/// <summary>
	/// Filled from the space-separated attribute of the current node. DoClick compares each entry
	/// with the clicked collider's name.
	/// </summary>
	public string[] rightObjectIds;
	public string rightObjectName;
	//
	public bool doRight = false;
	public bool doWrong = false;
	//
	private Collider[] clicks = new Collider[0];
	private string ATTR_QUESTION = "kerdes";
	private string ATTR_RIGHT_OBJECT_ID = "nolang_helyes";
	private string ATTR_RIGHT_OBJECT_NAME = "jatek";
	private string ATTR_ROTATE = "nolang_rotate";

	protected CommonClickHandler commonClickHandler;
	
	private bool waitingForReactionPosition = false;
	private bool waitingForWalkPosition = false;
	
	/// <summary>
	/// Start and end of the half-second window in which a reached destination must hold. Both being
	/// zero means no check is running.
	/// </summary>
	public float destinationReachedCheckStartTime;
	public float destinationReachedCheckEndTime;
	public bool destinationReachedStill;

	//
	// INHERITED
	//
	public override void DoEnterLogic (bool needReset)
	{
		// Chosen before the base call so the location is already set when the base logic runs.
		GetRandomLocation ();
		
		base.DoEnterLogic (needReset);
		
		if (characterPathManager) {
			characterPathManager.pathCurve = pathCurves[locationIndex];
			characterPathManager.moving = false;
			characterPathManager.destinationReached = false;
			characterPathManager.DoIdle ();
		}
		
		SetCharacterPosition ();
	}

	public override void DoExitLogic (bool needReset)
	{
		base.DoExitLogic (needReset);

		SetClicksOcclusion (true);
	}

	public override void DoContinueLogic ()
	{
		isActive = true;
		// Does not call the base. It marks the logic active itself and loads the next location's
		// questions before fetching one.
		GetNextLocation ();

		DoGetCurrentQuestion ();
		ResetWindows ();
	}
	
	public override void DoGetCurrentQuestion ()
	{
		base.DoGetCurrentQuestion ();

		SetClicksOcclusion (true);
	}
	
	public virtual void GetRandomLocation ()
	{
		// first
		if (kData.language.dataXML != null) {
			// Range with int arguments excludes the maximum, so the result is a valid index into
			// the location nodes under this logic's XML child.
			locationIndex = UnityEngine.Random.Range(0, kData.language.dataXML.children[xmlChildIndex].children.Length);
		} else {
			UnityEngine.Debug.Log("Dörp");
			locationIndex = -1;
		}
	}
	
	public virtual void GetNextLocation ()
	{
		locationIndex++;
		
		// loop
		if (locationIndex > (kData.language.dataXML.children[xmlChildIndex].children.Length-1)) {
			locationIndex = 0;
		}
		
		// Switching to the walk camera arms waitingForWalkPosition. The character only starts
		// moving once OnCameraChanged reports that switch.
		ChangeCamera (cameraWalk);
		DoGetQuestions ();
	}
	
	public virtual void UpdateCharacterPathManager ()
	{
		if (characterPathManager) {
			// The destination must stay reached while moving for 0.5 s. Reached at Time.time 10.0
			// sets the end to 10.5, and a frame after 10.5 with both flags still true fires the
			// question. If either flag drops in the meantime, both times go back to zero.
			if (destinationReachedCheckStartTime > 0 && destinationReachedCheckEndTime > 0) {
				if (characterPathManager.moving && characterPathManager.destinationReached) {
					if (Time.time > destinationReachedCheckEndTime) {
						destinationReachedStill = true;
					}
				} else {
					destinationReachedCheckStartTime = 0;
					destinationReachedCheckEndTime = 0;
				}
			} else {
				if (characterPathManager.moving && characterPathManager.destinationReached) {
					destinationReachedCheckStartTime = Time.time;
					destinationReachedCheckEndTime = destinationReachedCheckStartTime + 0.5f;
				}
			}
			
			if (destinationReachedStill) {
				DoGetCurrentQuestion ();		// get current question (q/a)
				DoShowQuestion ();				// show question (q/a) windows
				// When the character and curve points exist, this also sets moving to false
				// through SetCharacterPath, so the next frame clears the timer instead of firing
				// again.
				SetCharacterPosition ();		// reset character position
				destinationReachedStill = false;
			}
		}
	}
	
	public virtual void SetCharacterPosition ()
	{
		if (characterTransform) {
			if (locationIndex < pathCurves.Length) {
				if (pathCurves[locationIndex].points.Length > 0) {
					// Teleports only when the character is farther than two character radii from
					// the curve start, so a nearby character is not snapped. The rotation is
					// copied either way.
					if (Vector3.Distance(characterTransform.position, pathCurves[locationIndex].points[0].transform.position) > characterPathManager.characterRadius*2) {
						characterTransform.position = pathCurves[locationIndex].points[0].transform.position;
					}
					characterTransform.rotation = pathCurves[locationIndex].points[0].transform.rotation;
					
					SetCharacterPath ();
				}
			}
		}
	}

	public virtual void SetCharacterPath ()
	{
		if (characterPathManager) {
			characterPathManager.ResetClosestCurveSegmentIndex ();
			
			characterPathManager.moving = false;
			characterPathManager.destinationReached = false;
			characterPathManager.pathCurve = pathCurves[locationIndex];
		}
	}

	public override void DoGetQuestions ()
	{
		InitRandomQuestions ();

		// check main data
		if (kData.language.dataXML != null && locationIndex > -1) {
			// allNodes is the node for the current location, not the whole XML child. A
			// locationIndex of -1 takes the warning branch and leaves gotNodes as it was.
			allNodes = kData.language.dataXML.children[xmlChildIndex].children[locationIndex];
			
			RandomizeNodeIndexes();
		} else {
			// warn
			UnityEngine.Debug.LogWarning("("+GetType()+") No k.data.language.dataXML ");
			return;
		}
		
		// done!
		if (allNodes.children.Length > 0) {
			gotNodes = true;
		} else {
			// warn
			UnityEngine.Debug.LogWarning("("+GetType()+") XML children count is 0 in #" + xmlChildIndex);
		}
	}
	
	public override void DoShowQuestion ()
	{
		StartCoroutine (DoShowQuestion(25));
	}
	
	public override IEnumerator DoShowQuestion (int shuffle)
	{
		// Polls every half second, asking for the current question again each time, until one is
		// available.
		while (currentNode == null) {
			// not answered yet, something is wrong
			yield return new WaitForSeconds(0.5f);
			UnityEngine.Debug.Log("!currentNode");
			DoGetCurrentQuestion ();
		}

		if (windowQuiz && gotNodes && currentNode != null) {
			// prepare data
			question = "";
			if (allNodes.HasAttribute(ATTR_QUESTION)) {
				// The question text is the location's attribute followed by the node's own; either
				// part may be absent.
				question += allNodes.attributes[ATTR_QUESTION];
			}
			if (currentNode.HasAttribute(ATTR_QUESTION)) {
				question += currentNode.attributes[ATTR_QUESTION];
			}
			
			windowQuiz.SetQuestion (question);
			
			// rotate, rightObjectIds and rightObjectName are assigned only when their attribute is
			// present, so a node without one keeps the previous node's value.
			if (currentNode.HasAttribute(ATTR_ROTATE)) {
				rotate = currentNode.attributes[ATTR_ROTATE];
			}
			
			if (currentNode.HasAttribute(ATTR_RIGHT_OBJECT_ID)) {
				// Splits on a single space, so "A B" gives two ids; doubled spaces add empty
				// entries.
				rightObjectIds = currentNode.attributes[ATTR_RIGHT_OBJECT_ID].Split(" "[0]);
			}
			
			if (currentNode.HasAttribute(ATTR_RIGHT_OBJECT_NAME)) {
				rightObjectName = currentNode.attributes[ATTR_RIGHT_OBJECT_NAME];
			}

			// No answers are added here, because the answer is a click on a scene collider.
			windowQuiz.ClearAnswers ();
			
			DoShowScore ();
			
			if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut) {
				windowQuiz.Show ();
			}
		}
		
		// feedback
		if (feedback) {
			feedback.PrepareFeedback ();
		}

		kCameraControl destinationKamera = null;
		
		// "1" picks cameraReverse and "0" picks cameraForward. Any other value passes null, which
		// switches nothing but clears both waiting flags unless no camera is current.
		if (rotate == "1") {
			destinationKamera = cameraReverse;
		} else if (rotate == "0") {
			destinationKamera = cameraForward;
		} else {
			destinationKamera = null;
		}

		ChangeCamera (destinationKamera);
	}
	
	public virtual void ChangeCamera (kCameraControl usedCamera)
	{
		// no duplicates
		if (usedCamera != k.cameraManager.GetCurrentCamera()) {
			if (usedCamera) {
				cameraLinkManager.SwitchCamera(usedCamera.name);
			}
			
			if (usedCamera == cameraReaction) {
				// wait
				waitingForReactionPosition = true;
			} else {
				waitingForReactionPosition = false;
			}

			if (usedCamera == cameraWalk) {
				// wait
				waitingForWalkPosition = true;
			} else {
				waitingForWalkPosition = false;
			}
		}
	}

	public override void DoStartCurrentQuestion ()
	{
		if (allNodes != null && currentNode != null) {
			DoShowQuestion ();
		}
	}

	//
	// EVENTS
	//
	public virtual void OnCameraChanged (object[] _params)
	{
		// Expects at least five parameters. Index 2 is unboxed directly, so it must hold a
		// CameraChangeMethod value.
		kCameraControl cPrevious = _params[1] as kCameraControl;
		CameraChangeMethod method = (CameraChangeMethod)_params[2];
		object includeTargetTransitionPosition = _params[3];
		object onlyChangeTarget = _params[4];
		
		// Arriving from the reaction switch starts feedback with the rating set by DoRight or
		// DoWrong.
		if (waitingForReactionPosition && cPrevious == cameraReaction) {
			if (feedback) {
				feedback.StartFeedback (answerRating);
			}
			waitingForReactionPosition = false;
		}

		if (waitingForWalkPosition && cPrevious == cameraWalk) {
			if (characterPathManager) {
				characterPathManager.moving = true;
				characterPathManager.destinationReached = false;
			}
			waitingForWalkPosition = false;
		}
	}
	
	//
	// MAIN
	//
	public override void Awake ()
	{
		// Set before base.Awake so the base initialisation already sees it.
		useLogicQuestionData = false;
		base.Awake ();

		cameraLinkManager = GameObject.FindObjectOfType<CameraLinkManager>();
		
		if (characterPathManager) {
			characterPathManager.moving = false;
			characterPathManager.destinationReached = false;
		}
		// get all clicks
		if (clickParent) {
			clicks = new Collider[0];
			// GetComponentsInChildren includes clickParent's own collider and, by default, skips
			// inactive objects.
			Component[] _clicks = clickParent.GetComponentsInChildren<Collider>();
			
			foreach (Collider c in _clicks) {
				clicks = clicks.Concat(new Collider[]{c}).ToArray();
			}
		}
		
		commonClickHandler = new CommonClickHandler(10, 0.025f);
		// Only enabled colliders can be hit by the raycast. Answering disables them, and
		// DoGetCurrentQuestion enables them again.
		SetClicksOcclusion (true);
	}
	
	public virtual void SetClicksOcclusion (bool _enabled)
	{
		// check all colliders
		int i = 0;

		for (i = 0; i < clicks.Length; i++) {
			clicks[i].enabled = _enabled;
		}
	}
	
	public virtual void UpdateClickHandler ()
	{
		int i = 0;
		if (windowQuiz.enabled) {
			commonClickHandler.Update();
			
			if (commonClickHandler.leftButton.click) {
				kCameraControl currentCamera = k.cameraManager.GetCurrentCamera();
				RaycastHit[] raycastHits = null;

				// RaycastAll returns every hit along the ray, using the current camera's culling
				// mask as the layer mask.
				raycastHits = Physics.RaycastAll(currentCamera.GetComponent<Camera>().ScreenPointToRay (Input.mousePosition), Mathf.Infinity, currentCamera.GetComponent<Camera>().cullingMask);

				// get closest clickable hit
				float closestDistance = Mathf.Infinity;
				int closestIndex = -1;
				for (i = 0; i < raycastHits.Length; i++) {
					var raycastHit = raycastHits[i];
					
					// any collider?
					if (raycastHit.collider && IsColliderInArray(raycastHit.collider, clicks) && raycastHit.distance < closestDistance) {
						closestDistance = raycastHit.distance;
						closestIndex = i;
					}
				}
				
				// click
				if (closestIndex > -1) {
					DoClick (raycastHits[closestIndex].collider);
				}
			}
			
			commonClickHandler.Reset();
		}
	}
	
	public virtual bool IsColliderInArray (Collider collider, Collider[] array)
	{
		int i = 0;
		for (i = 0; i < array.Length; i++) {
			if (array[i] == collider) {
				return true;
			}
		}
		
		return false;
	}
	
	public virtual void DoClick (Collider collider)
	{
		int i = 0;
		bool correctFound = false;

		for (i = 0; i < rightObjectIds.Length; i++) {
			// Matching is by GameObject name, exact and case-sensitive.
			if (rightObjectIds[i] == collider.name) {
				correctFound = true;
				break;
			}
		}

		if (correctFound) {
			DoRight ();
		} else {
			DoWrong ();
		}
	}
	
	public override void Start ()
	{
		base.Start();
	}

	//
	// ANSWER
	//
	public override void DoWrong ()
	{
		// additional answer stuff
		if (isActive) {
			logicControl.scores.scoreWrong++;
			answerRating = QuizRating.Wrong;

			ChangeCamera (cameraReaction);
		} else {
			UnityEngine.Debug.LogWarning("DoRight() called on inactive logic");
		}
		
		// show stats for this question
		if (isActive) {
			DoShowScore ();
		}

		// Disabling the colliders stops further answers to the same question.
		SetClicksOcclusion (false);
		
		// Appends the right object's name after a blank line, so the window reveals it whatever
		// the answer was.
		windowQuiz.SetQuestion (question+"\n\n"+rightObjectName);
	}
	
	public override void DoRight ()
	{
		// additional answer stuff
		if (isActive) {
			logicControl.scores.scoreRight++;
			answerRating = QuizRating.Right;

			ChangeCamera (cameraReaction);
		} else {
			UnityEngine.Debug.LogWarning("DoRight() called on inactive logic");
		}
		
		// show stats for this question
		if (isActive) {
			DoShowScore ();
		}

		SetClicksOcclusion (false);
		
		windowQuiz.SetQuestion (question+"\n\n"+rightObjectName);
	}
	
	public override void Update ()
	{
		base.Update ();
		
		if (isActive) {
			UpdateCharacterPathManager ();
			UpdateClickHandler ();
			
			// debug right
			if (doRight) {
				DoRight ();
				doRight = false;
			}
			
			// debug wrong
			if (doWrong) {
				DoWrong ();
				doWrong = false;
			}

			// move camera
			GameObject go = GameObject.Find ("/Main Service/Temporary/"+cameraWalk.name+"/Temporary Target");
			if (go) {
				go.transform.position = cameraWalk.transform.position;
			}
			
			if (waitingForWalkPosition) {
				UnityEngine.Debug.DrawLine (cameraWalk.transform.position, cameraWalk.GetComponent<kCameraOrbit>().GetDesiredPosition(), Color.red);
				UnityEngine.Debug.DrawLine (cameraWalk.transform.position, cameraWalk.GetOriginals().cameraTransform.position, Color.yellow);
			}
		}
	}
	
	//
	// RESET METHODS
	//
	public override void ResetLogic ()
	{
		base.ResetLogic ();
	}

	public override void ResetData ()
	{
		base.ResetData ();
	}
	
	public override void ResetWindows ()
	{
		base.ResetWindows ();
	}

	public override void OnLanguageChanged ()
	{
		base.OnLanguageChanged ();
		//
		if (isActive && windowQuiz && windowQuiz.enabled) {
			// show question (q/a) windows
			DoShowQuestion ();
		}
	}
}
