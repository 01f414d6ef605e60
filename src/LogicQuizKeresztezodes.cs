using System.Collections;

using System.Collections.Generic;


using UnityEngine;



/// <summary>

/// Logic quiz keresztezodes.

/// </summary>

[System.Serializable]

public class LogicQuizKeresztezodes : LogicQuiz {



	/// <summary>

	/// Dos the enter logic.

	/// </summary>

	/// <param name="needReset">If set to <c>true</c> need reset.</param>

	public override void DoEnterLogic (bool needReset) {

		base.DoEnterLogic (needReset);

	}



	/// <summary>

	/// Dos the exit logic.

	/// </summary>

	/// <param name="needReset">If set to <c>true</c> need reset.</param>

	public override void DoExitLogic (bool needReset) {

		base.DoExitLogic (needReset);

	}



	/// <summary>

	/// Dos the continue logic.

	/// </summary>

	public override void DoContinueLogic () {

		base.DoContinueLogic ();

	}



	/// <summary>

	/// Dos the get current question.

	/// </summary>

	public override void DoGetCurrentQuestion () {

		base.DoGetCurrentQuestion ();

	}



	/// <summary>

	/// Dos the start current question.

	/// </summary>

	public override void DoStartCurrentQuestion () {

		base.DoStartCurrentQuestion ();

	}



	/// <summary>

	/// Awake this instance.

	/// </summary>

	public override void Awake () {

		base.Awake ();

	}



	/// <summary>

	/// The cameras.

	/// </summary>

	public Camera[] cameras = new Camera[0];



	/// <summary>

	/// The name of the camera.

	/// </summary>

	public string cameraName = "";



	/// <summary>

	/// Switchs the camera.

	/// </summary>

	public virtual void SwitchCamera () {

		DoSwitchCamera (cameraName);

	}



	/// <summary>

	/// Start this instance.

	/// </summary>

	public override void Start () {

		base.Start ();

	}



	/// <summary>

	/// Update this instance.

	/// </summary>

	public override void Update () {

		base.Update ();

	}

	

	/// <summary>

	/// Dos the show question.

	/// </summary>

	/// <returns>The show question.</returns>

	/// <param name="shuffle">Shuffle.</param>

	public override IEnumerator DoShowQuestion (int shuffle) {

		while (currentNode == null) {

			yield return new WaitForSeconds (0.5f);

			Debug.Log ("!currentNode");

		}



		if (windowQuiz && gotNodes && currentNode != null) {

			string question = "";



			if (currentNode.HasAttribute ("nolang_camera")) {

				cameraName = currentNode.attributes ["nolang_camera"];

			}

			for (int i = 0; i < cameras.Length; i++) {

				// A substring match: the first camera whose name contains the value wins. When no
				// attribute is given, the previous question's cameraName is searched.
				if (cameras [i].name.IndexOf (cameraName) > -1) {

					cameraName = cameras [i].name;

					break;

				}

			}



			if (allNodes.HasAttribute ("kerdes")) {

				question += allNodes.attributes ["kerdes"];

			}

			if (currentNode.HasAttribute ("kerdes")) {

				question += currentNode.attributes ["kerdes"];

			}

			windowQuiz.SetQuestion (question);

			windowQuiz.ClearAnswers ();



			if (currentNode.HasAttribute ("nolang_helyes")) {

				// nolang_helyes holds 1-based answer numbers separated by commas, e.g. "1,3" marks
				// the first and third answers.
				string[] splittedCorrectAnswers = currentNode.attributes ["nolang_helyes"].Split ("," [0]);

				int[] correctAnswers = new int[splittedCorrectAnswers.Length];

				for (int i = 0; i < splittedCorrectAnswers.Length; i++) {

					correctAnswers [i] = System.Convert.ToInt32 (splittedCorrectAnswers [i]);

				}

				// Reads valasz1 up to valasz99 and stops at the first missing one; blank answers
				// are skipped, and the correct answer's index counts only the answers added.
				int answerCount = 0;
				for (int i = 1; i <= 99; i++) {

					string checkString = "valasz" + i;

					if (!currentNode.HasAttribute (checkString)) {

						break;

					}

					string answerString = currentNode.attributes [checkString];

					if (!string.IsNullOrEmpty (answerString) && answerString.Trim () != "") {

						bool isAnswerCorrect = System.Array.IndexOf (correctAnswers, i) > -1;

						windowQuiz.AddAnswer (answerString);

						if (isAnswerCorrect) {

							windowQuiz.SetCorrectAnswer (answerCount);

						}

						answerCount++;

					}

				}

			}



			if (shuffle > 0) {

				windowQuiz.ShuffleAnswers (shuffle);

			}



			DoShowScore ();



			if (!windowQuiz.enabled || windowQuiz.GetFadingState () == GUIFadingState.FadingOut) {

				windowQuiz.Show ();

			}

		}



		if (feedback) {

			feedback.PrepareFeedback ();

		}



		// The camera switches only after the window and feedback are prepared.
		SwitchCamera ();

	}



	/// <summary>

	/// Resets the logic.

	/// </summary>

	public override void ResetLogic () {

		base.ResetLogic ();

	}



	/// <summary>

	/// Resets the data.

	/// </summary>

	public override void ResetData () {

		base.ResetData ();

	}



	/// <summary>

	/// Resets the windows.

	/// </summary>

	public override void ResetWindows () {

		base.ResetWindows ();

	}



	/// <summary>

	/// Resets the window quiz.

	/// </summary>

	public override void ResetWindowQuiz () {

		base.ResetWindowQuiz ();

	}



}
