using System.Collections;

using System.Collections.Generic;


using UnityEngine;



/// <summary>

/// Logic quiz kocka elei.

/// </summary>

[System.Serializable]

public class LogicQuizKockaElei : LogicQuiz {



	/// <summary>

	/// The anim.

	/// </summary>

	public Animation anim;



	/// <summary>

	/// The objects.

	/// </summary>

	public GameObject[] objects = new GameObject[0];



	/// <summary>

	/// The index of the object.

	/// </summary>

	public int objectIndex;



	/// <summary>

	/// The tetel XML child index.

	/// </summary>

	public int tetelXmlChildIndex = 1;



	/// <summary>

	/// The tetel valasz index.

	/// </summary>

	public int tetelValaszIndex = 0;



	/// <summary>

	/// Dos the enter logic.

	/// </summary>

	/// <param name="needReset">If set to <c>true</c> need reset.</param>

	public override void DoEnterLogic (bool needReset) {

		// Starts at the first object; the index is set before SetObjectsVisibility and before the
		// base picks the question through DoGetCurrentQuestion.
		objectIndex = 0;

		SetObjectsVisibility ();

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

		// Each continue moves to the next object and child node; objects and allNodes.children
		// must have enough entries.
		objectIndex++;

		SetObjectsVisibility ();

		base.DoContinueLogic ();

	}



	/// <summary>

	/// Sets the objects visibility.

	/// </summary>

	public virtual void SetObjectsVisibility () {

		for (int i = 0; i < objects.Length; i++) {

			if (i == objectIndex) {

				objects [i].SetActive (true);

			} else {

				objects [i].SetActive (false);

			}

		}

		

		if (anim) {

			anim.Play ();

			anim [anim.clip.name].time = 0;

		}

	}



	/// <summary>

	/// Dos the get current question.

	/// </summary>

	public override void DoGetCurrentQuestion () {

		// Replaces the base selection: the question is the root child at objectIndex, not a random
		// one, so the object and question stay in step.
		answerRating = QuizRating.Pending;

		if (allNodes != null) {

			currentNode = allNodes.children [objectIndex];

			SetObjectIdToGiven ("" + objectIndex);

		}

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



			if (currentNode.children.Length > 0) {

				// When the node has children, one of them is picked at random as the question
				// actually shown.
				currentNode = currentNode.children [Random.Range (0, currentNode.children.Length)];

			}



			if (currentNode.HasAttribute ("nolang_megoldas")) {

				

				// nolang_megoldas is 1-based, e.g. "2" selects child 1 under tetelXmlChildIndex in
				// ShowTetel.
				tetelValaszIndex = System.Convert.ToInt32 (currentNode.attributes ["nolang_megoldas"]) - 1;

			}

			

			string question = "";

			if (allNodes.HasAttribute ("kerdes")) {

				question += allNodes.attributes ["kerdes"];

			}

			if (currentNode.HasAttribute ("kerdes")) {

				question += currentNode.attributes ["kerdes"];

			}

			windowQuiz.SetQuestion (question);

			windowQuiz.ClearAnswers ();



			if (currentNode.HasAttribute ("nolang_helyes")) {

				string[] splittedCorrectAnswers = currentNode.attributes ["nolang_helyes"].Split ("," [0]);

				int[] correctAnswers = new int[splittedCorrectAnswers.Length];

				for (int i = 0; i < splittedCorrectAnswers.Length; i++) {

					correctAnswers [i] = System.Convert.ToInt32 (splittedCorrectAnswers [i]);

				}

				int answerCount = 0;
				for (int i = 1; i <= 99; i++) {

					string checkString = "nolang_valasz" + i;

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

	}



	/// <summary>

	/// Raises the quiz correct answer clicked event.

	/// </summary>

	public override void OnQuizCorrectAnswerClicked () {

		base.OnQuizCorrectAnswerClicked ();

		ShowTetel ();

	}



	/// <summary>

	/// Raises the quiz wrong answer clicked event.

	/// </summary>

	public override void OnQuizWrongAnswerClicked () {

		base.OnQuizWrongAnswerClicked ();

		ShowTetel ();

	}



	/// <summary>

	/// Shows the tetel.

	/// </summary>

	public virtual void ShowTetel () {

		if (windowQuiz) {

			string tetelString = "";

			string eulerString = "";

			string megoldasString = "";

			int value1;

			int value2;

			int value3;



			eulerString = kData.language.dataXML.children [tetelXmlChildIndex].attributes ["euler"];

			megoldasString = kData.language.dataXML.children [tetelXmlChildIndex].attributes ["megoldas"];

			value1 = System.Convert.ToInt32 (kData.language.dataXML.children [tetelXmlChildIndex].children [tetelValaszIndex].attributes ["nolang_euler_megoldas_1"]);

			value2 = System.Convert.ToInt32 (kData.language.dataXML.children [tetelXmlChildIndex].children [tetelValaszIndex].attributes ["nolang_euler_megoldas_2"]);

			value3 = System.Convert.ToInt32 (kData.language.dataXML.children [tetelXmlChildIndex].children [tetelValaszIndex].attributes ["nolang_euler_megoldas_3"]);



			// Puts the three values into Euler's formula, e.g. 8, 6 and 12 give "8+6-12=2"; the
			// "=2" is fixed text and is not computed.
			tetelString = eulerString + "\n\n" + megoldasString + ": " + value1 + "+" + value2 + "-" + value3 + "=2";

			windowQuiz.SetQuestion (tetelString, true);

		}

	}



}
