/*
 * Click quiz where each question has two phases. In the Map phase the map camera is shown and the
 * extra button on WindowQuizFecskefalva is hidden. A correct click there scores nothing and only
 * switches to the ThreeDimensional phase with a randomly chosen camera. A correct answer in that
 * phase scores and starts feedback. Update keeps the map opaque and the legend transparent, takes
 * the nearest raycast hit for a click, and animates flashing objects. DoShowQuestion builds the
 * right objects either from one click attribute or from numbered attributes that form an ordered
 * queue.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[System.Serializable]
public class LogicQuizClickFecskefalva : LogicQuizClick
{
	public Renderer terkep;
	public Renderer terkepBg;
	public Renderer jelmagyarazat;
	public kCameraControl cameraMap;
	public kCameraControl[] camera3Ds = new kCameraControl[0];
	public kCameraControl camera3D;
	public FadingMethod cameraFadingMethod = FadingMethod.SolidColor;
	public CameraChangeMethod cameraChangeMethod = CameraChangeMethod.Switch;
	public QuestionType questionType = QuestionType.Map;

	/// <summary>
	/// Scratch value reused by Update so that only the alpha of each material colour changes.
	/// </summary>
	private Color tempColor;

	/// <summary>
	/// Found once in Awake; hidden on exit and reset.
	/// </summary>
	WindowMapFecskefalva windowMapFecskefalva;

	public virtual void ChangeCamera (string to)
	{
		// Nothing happens when the target is already the current camera, so no fade or match runs
		// for it.
		if (to != k.cameraManager.GetCurrentCamera().name) {
			if (cameraChangeMethod == CameraChangeMethod.Switch) {
				k.cameraManager.Switch (to, cameraFadingMethod);
			} else {
				k.cameraManager.Match (to);
			}
		}
	}

	public override void DoEnterLogic (bool needReset)
	{
		base.DoEnterLogic (needReset);

		ChangeQuestionType (QuestionType.Map);
	}

	public override void DoExitLogic (bool needReset)
	{
		base.DoExitLogic (needReset);

		if (windowMapFecskefalva) {
			windowMapFecskefalva.Hide();
		}
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic ();

		ChangeQuestionType (QuestionType.Map);
	}

	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion ();
	}
	
	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion ();
	}

	public override void Awake()
	{
		base.Awake ();

		windowMapFecskefalva = FindObjectOfType<WindowMapFecskefalva>();
	}

	public override void Start()
	{
		base.Start ();
	}

	public override void ResetLogic()
	{
		base.ResetLogic ();

		if (windowMapFecskefalva) {
			windowMapFecskefalva.Hide();
		}
	}

	public override void ResetData()
	{
		base.ResetData ();
	}

	public override void ResetWindows()
	{
		base.ResetWindows ();
	}

	public override void ResetWindowQuiz()
	{
		base.ResetWindowQuiz ();
	}

	/// <summary>
	/// A right answer in the Map phase only moves to the ThreeDimensional phase. Scoring, disabling
	/// the colliders and feedback happen only for a right answer in the ThreeDimensional phase.
	/// </summary>
	public override void DoRight ()
	{
		if (isActive) {
			if (questionType == QuestionType.ThreeDimensional) {
				SetCollidersEnabled(false);
				
				logicControl.scores.scoreRight++;
				
				answerRating = QuizRating.Right;
				
				if (feedback) {
					feedback.StartFeedback (answerRating);
				}
				
				DoShowScore ();
			} else {
				ChangeQuestionType(QuestionType.ThreeDimensional);
			}
		} else {
			Debug.LogWarning("DoRight() called on inactive logic");
		}
	}

	/// <summary>
	/// The next question comes through DoWhatNext only while this logic is active.
	/// </summary>
	public override void OnFeedbackDone()
	{
		if (isActive) {
			DoWhatNext ();
		} else {
			Debug.LogWarning("OnFeedbackDone() called on inactive logic");
		}
	}

	public virtual void ChangeQuestionType (QuestionType _questionType)
	{
		questionType = _questionType;

		if (questionType == QuestionType.ThreeDimensional) {
			// The integer Random.Range excludes its upper bound, so any entry can be picked;
			// camera3Ds needs at least one entry.
			camera3D = camera3Ds [Random.Range (0, camera3Ds.Length)];
			
			ChangeCamera (camera3D.name);

			if (windowQuiz.gameObject.GetComponent<WindowQuizFecskefalva> ()) {
				windowQuiz.gameObject.GetComponent<WindowQuizFecskefalva> ().SetButtonVisibility (true);
			}
		} else if (questionType == QuestionType.Map) {
			// Leaving the ThreeDimensional phase clears feedback before the map camera returns.
			ResetFeedback ();
			
			ChangeCamera (cameraMap.name);

			if (windowQuiz.gameObject.GetComponent<WindowQuizFecskefalva> ()) {
				windowQuiz.gameObject.GetComponent<WindowQuizFecskefalva> ().SetButtonVisibility (false);
			}
		}
	}

	/// <summary>
	/// Scoring or the phase change runs first, then every right object flashes.
	/// </summary>
	public override void DoRight (LogicQuizClickObjectData[] rightClickObjects)
	{
		DoRight ();

		FlashRight (rightClickObjects);
	}

	public override void DoRight (int clickObjectRight)
	{
		DoRight ();

		FlashObject (clickObjects [clickObjectRight], rightColor, clickObjectRight);
	}

	public override void FlashRight (LogicQuizClickObjectData[] rightClickObjects)
	{
		for (int i = 0; i < rightClickObjects.Length; i++) {
			if (rightClickObjects[i].click) {
				FlashObject (rightClickObjects [i], rightColor, GetClickObjectIndexByCollider(rightClickObjects[i].click));
			}
		}
	}

	public override void Update ()
	{
		// Marks data as loaded once the language XML exists; the flag is never cleared here.
		if (!dataLoaded) {
			if (kData.language.dataXML != null) {
				dataLoaded = true;
			}
		}

		// Without a feedback component nothing calls OnFeedbackDone, so any rating other than
		// Pending advances the quiz straight from Update.
		if (!feedback && answerRating != QuizRating.Pending) {
			DoWhatNext ();
		}

		if (Application.isPlaying) {
			if (isActive) {
				// Alpha is forced every active frame, so map and background stay fully opaque and
				// the legend stays invisible.
				if (terkep && terkep.material) {
					tempColor = terkep.material.color;
					tempColor.a = 1f;
					terkep.material.color = tempColor;
				}

				if (terkepBg && terkepBg.material) {
					tempColor = terkepBg.material.color;
					tempColor.a = 1f;
					terkepBg.material.color = tempColor;
				}

				if (jelmagyarazat && jelmagyarazat.material) {
					tempColor = jelmagyarazat.material.color;
					tempColor.a = 0f;
					jelmagyarazat.material.color = tempColor;
				}

				commonClickHandler.Update();

				if (commonClickHandler.leftButton.click) {
					// Casts through the mouse position from the current camera, limited to that
					// camera's culling mask and unlimited in distance.
					kCameraControl auxiliaryCamera = k.cameraManager.GetCurrentCamera();
					RaycastHit[] hits = null;
						
					hits = Physics.RaycastAll (auxiliaryCamera.GetComponent<Camera> ().ScreenPointToRay (Input.mousePosition), float.PositiveInfinity, auxiliaryCamera.GetComponent<Camera> ().cullingMask);

					// RaycastAll does not order its hits, so the nearest one is chosen by
					// distance.
					float lowestDistance = float.PositiveInfinity;
					int lowestDistanceRaycastHit = -1;

					for(int i = 0; i < hits.Length; i++) {
						RaycastHit ray = hits[i];

						if (ray.collider && ray.distance < lowestDistance) {
							lowestDistance = ray.distance;
							lowestDistanceRaycastHit = i;
						}
					}

					// A click on a known object that isn't a right one leaves the phase and score
					// unchanged; it only refreshes the question text.
					if (lowestDistanceRaycastHit > -1 && rightClickObjects.Length > 0) {
						int index = GetClickObjectIndexByCollider (hits [lowestDistanceRaycastHit].collider);
						if (index > -1) {
							LogicQuizClickObjectData clickObject = clickObjects [index];
							if (IsClickObjectInArray (clickObject, rightClickObjects)) {
								DoRight (rightClickObjects);
							}

							windowQuiz.SetQuestion ((verticalSpace ? "\n" : "") + GetQuestion (allNodes, currentNode, true) + (verticalSpace ? "\n" : ""));
						}
					}
				}
				// The click state is cleared every active frame, so one click is handled only
				// once.
				commonClickHandler.Reset();

				for(int i = 0; i < flashingIndexes.Length; i++) {
					// PingPong(t, 0.8) + 0.1 stays within 0.1 to 0.9, e.g. t = 1.0 gives 0.6 + 0.1
					// = 0.7. The colour never reaches pure flash colour or pure original colour.
					float flashColorLerp = Mathf.PingPong (Time.time, 0.8f) + 0.1f;
					
					for(int p = 0; p < clickObjects[flashingIndexes[i]].objects.Length; p++) {
						for(int n = 0; n < clickObjects[flashingIndexes[i]].objects[p].GetComponent<Renderer>().materials.Length; n++) {
							// An object is recoloured only when its stored original colours match
							// its material count.
							if (clickObjects[flashingIndexes[i]].originalObjectColors[p].materialColor.Length == clickObjects[flashingIndexes[i]].objects[p].GetComponent<Renderer>().materials.Length) {
								clickObjects[flashingIndexes[i]].objects[p].GetComponent<Renderer>().materials[n].color = Color.Lerp (clickObjects[flashingIndexes[i]].flashObjectColor, clickObjects[flashingIndexes[i]].originalObjectColors[p].materialColor[n], flashColorLerp);
							}
						}
					}
					
				}
			}
		} else {
			// In edit mode the flag works as a one-shot button that builds references and clears
			// itself.
			if (edit.createReferences) {
				CreateReferences ();
				
				edit.createReferences = false;
			}
		}
	}

	public override IEnumerator DoShowQuestion(int shuffle)
	{
		int i = 0;
		int n = 0;

		while (currentNode == null) {
			yield return new WaitForSeconds (0.5f);
			Debug.Log ("!currentNode");
		}

		if (windowQuiz && gotNodes && currentNode != null) {
			string question = "";
			// "segitseg" becomes the button label, not part of the question text.
			if (allNodes.HasAttribute ("segitseg")) {
				question = allNodes.attributes ["segitseg"];

				if (windowQuiz.gameObject.GetComponent<WindowQuizFecskefalva> ()) {
					windowQuiz.gameObject.GetComponent<WindowQuizFecskefalva> ().SetButtonLabel (question);
				}
			}

			windowQuiz.SetQuestion ((verticalSpace ? "\n" : "") + GetQuestion (allNodes, currentNode) + (verticalSpace ? "\n" : ""));

			// Cleared for each question so that earlier right objects don't carry over.
			rightClickObjects = new LogicQuizClickObjectData[0];

			if (currentNode.HasAttribute(clickAttributeName)) {
				// Splits on the first delimiter character; a right object is any click object
				// whose collider name is in the list.
				string[] right = currentNode.attributes [clickAttributeName].Split (clickAttributeNameDelimiter [0]);

				for (i = 0; i < clickObjects.Length; i++) {
					if (clickObjects [i] != null && clickObjects [i].click && IsStringInArray (clickObjects [i].click.name, right)) {
						rightClickObjects = rightClickObjects.Concat (new LogicQuizClickObjectData[] { clickObjects [i] }).ToArray ();
					}
				}
			} else {
				// Without a single attribute, the numbered attributes clickAttributeName1, 2, …
				// form ordered steps, and the first missing number stops them. Each step holds the
				// indexes of its matching click objects, e.g. "x" then "y" give [[ix], [iy]]. The
				// one queue entry is added even with zero steps.
				LogicQuizClickObjectData queue = new LogicQuizClickObjectData();
				queue.queue = true;

				for(i = 1; i < 100; i++) {
					if(!currentNode.HasAttribute(clickAttributeName + i)) {
						break;
					}

					string[] right = currentNode.attributes [clickAttributeName + i].Split (clickAttributeNameDelimiter [0]);

					queue.queueIndexes = queue.queueIndexes.Concat(new LogicQuizClickObjectQueueIndexData[]{ new LogicQuizClickObjectQueueIndexData() }).ToArray();

					for(n = 0; n < clickObjects.Length; n++) {
						if (clickObjects[n].click && IsStringInArray (clickObjects [n].click.name, right)) {
							queue.queueIndexes[queue.queueIndexes.Length - 1].list = queue.queueIndexes[queue.queueIndexes.Length - 1].list.Concat (new int[]{ n }).ToArray ();
						}
					}
				}

				rightClickObjects = rightClickObjects.Concat (new LogicQuizClickObjectData[] { queue }).ToArray ();
			}

			DoShowScore ();

			if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut) {
				windowQuiz.Show();
			}
		}

		if (feedback) {
			feedback.PrepareFeedback();
		}
	}

	/// <summary>
	/// Every wrong overload only re-enables colliders: no flash and no score change.
	/// </summary>
	public override void DoWrong()
	{
		SetCollidersEnabled (true);
	}

	public override void DoWrong (LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
	{
		SetCollidersEnabled (true);
	}

	public override void DoWrong (int clickObjectRight, int clickObjectWrong)
	{
		SetCollidersEnabled (true);
	}
}
