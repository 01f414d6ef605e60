using System.Collections;

using System.Collections.Generic;

using System.Linq;

using UnityEngine;



/// <summary>

/// Logic quiz forgastestek.

/// </summary>

[System.Serializable]

public class LogicQuizForgastestek : LogicQuiz {



	/// <summary>

	/// The anim.

	/// </summary>

	public Animation anim;



	/// <summary>

	/// The current object.

	/// </summary>

	private GameObject currentObject;



	/// <summary>

	/// The current image.

	/// </summary>

	private Texture2D currentImage;



	/// <summary>

	/// Starts the ani.

	/// </summary>

	public virtual void StartAnim () {

		// Does nothing when no Animation was assigned or found in Awake; anim.clip must be set,
		// since the clip state is looked up by its name.
		if (anim) {

			anim.Play ();

			// Play is called first so the state is active; rewinding to 0 with speed 1 then plays
			// the clip forward from its start.
			anim [anim.clip.name].time = 0;

			anim [anim.clip.name].speed = 1;

		}

	}



	/// <summary>

	/// Dos the right.

	/// </summary>

	public override void DoRight () {

		base.DoRight ();

		// The same clip plays after a right or a wrong answer, so the animation does not show
		// which one was given.
		StartAnim ();

	}



	/// <summary>

	/// Dos the wrong.

	/// </summary>

	public override void DoWrong () {

		base.DoWrong ();

		StartAnim ();

	}



	/// <summary>

	/// Resets the ani.

	/// </summary>

	public virtual void ResetAnim () {

		if (anim) {

			anim.Play ();

			// Jumping to the clip's length with speed 0 holds the last frame, so the scene shows
			// its end pose until StartAnim rewinds it.
			anim [anim.clip.name].time = anim [anim.clip.name].length;

			anim [anim.clip.name].speed = 0;

		}

	}



	/// <summary>

	/// Dos the enter logic.

	/// </summary>

	/// <param name="needReset">If set to <c>true</c> need reset.</param>

	public override void DoEnterLogic (bool needReset) {

		base.DoEnterLogic (needReset);

		ResetAnim ();

	}



	/// <summary>

	/// Dos the exit logic.

	/// </summary>

	/// <param name="needReset">If set to <c>true</c> need reset.</param>

	public override void DoExitLogic (bool needReset) {

		base.DoExitLogic (needReset);

		if (needReset) {

			ResetAnim ();

		}

	}



	/// <summary>

	/// Dos the continue logic.

	/// </summary>

	public override void DoContinueLogic () {

		base.DoContinueLogic ();

		ResetAnim ();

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



	public Texture2D[] images = new Texture2D[0];

	public GameObject[] objects = new GameObject[0];



	/// <summary>

	/// Awake this instance.

	/// </summary>

	public override void Awake () {

		base.Awake ();

		// Only fills anim when none is assigned: it takes the Animation on the parent of the first
		// object that has one, and stops at the first match.
		for (int i = 0; i < objects.Length; i++) {

			if (anim) {

				break;

			}

			if (objects[i] && objects[i].transform.parent && objects[i].transform.parent.gameObject.GetComponent<Animation> ()) {

				anim = objects[i].transform.parent.gameObject.GetComponent<Animation> ();

				break;

			}

		}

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



	/// <summary>

	/// Sets the current image.

	/// </summary>

	/// <param name="imageName">Image name.</param>

	public virtual void SetCurrentImage (string imageName) {

		for (int i = 0; i < images.Length; i++) {

			// Matches on the texture's asset name; with no match, currentImage and the window keep
			// the previous question's image.
			if (images [i].name == imageName) {

				currentImage = images [i];

				if (windowQuiz && windowQuiz.GetComponent<WindowQuizForgastestek> ()) {

					windowQuiz.GetComponent<WindowQuizForgastestek> ().SetImage (currentImage);

				}

				break;

			}

		}

	}



	/// <summary>

	/// Sets the current object.

	/// </summary>

	/// <param name="objectName">Object name.</param>

	public virtual void SetCurrentObject (string objectName) {

		for (int i = 0; i < objects.Length; i++) {

			if (objects [i].name == objectName) {

				currentObject = objects [i];

				if (mainCamera) {

					// The mask holds only the object's layer, so the camera renders that layer
					// alone; each object is expected on its own layer.
					mainCamera.GetComponent<Camera> ().cullingMask = 1 << currentObject.layer;

				}

				break;

			}

		}

	}



	/// <summary>

	/// Dos the show question.

	/// </summary>

	/// <returns>The show question.</returns>

	/// <param name="shuffle">Shuffle.</param>

	public override IEnumerator DoShowQuestion (int shuffle) {

		// Polls every half second until a node is set, logging each wait, so the coroutine never
		// continues with a null node.
		while (currentNode == null) {

			yield return new WaitForSeconds (0.5f);

			Debug.Log ("!currentNode");

		}



		if (windowQuiz && gotNodes && currentNode != null) {

			string question = "";

			// The shared question text from the root node goes first, and the node's own text is
			// appended after it.
			if (allNodes.HasAttribute ("kerdes")) {

				question += allNodes.attributes ["kerdes"];

			}

			if (currentNode.HasAttribute ("kerdes")) {

				question += currentNode.attributes ["kerdes"];

			}

			

			windowQuiz.SetQuestion (question);

			windowQuiz.ClearAnswers ();



			string object_name = "";

			string image_name = "";

			string[] answers = new string[0];

			int helyes = 0;

			string helyes_str = "";



			if (currentNode.HasAttribute ("nolang_obj")) {

				object_name = currentNode.attributes ["nolang_obj"];

			}



			if (currentNode.HasAttribute ("nolang_kep")) {

				image_name = currentNode.attributes ["nolang_kep"];

			}



			if (currentNode.HasAttribute ("nolang_helyes")) {

				helyes_str = currentNode.attributes ["nolang_helyes"];

			}



			SetCurrentObject (object_name);

			SetCurrentImage (image_name);



			for (int i = 0; i < 4; i++) {

				string answer = "";

				string answer_name = "nolang_valasz" + (i + 1);



				if (currentNode.HasAttribute (answer_name)) {

					answer = currentNode.attributes [answer_name];

				}



				// Answers are matched by text against nolang_helyes; helyes is only logged and
				// does not decide the correct answer.
				if (answer == helyes_str) {

					helyes = i;

				}



				// Always exactly four slots; a missing nolang_valaszN adds an empty answer rather
				// than being skipped.
				answers = answers.Concat(new string[] { answer }).ToArray();

			}



			for (int i = 0; i < answers.Length; i++) {

				windowQuiz.AddAnswer (answers [i]);

			}



			// nolang_helyes is read as a 1-based number here, e.g. "3" gives answer index 2; a
			// missing or non-numeric value sets no correct answer.
			int helyes_num;
			if (int.TryParse (helyes_str, out helyes_num)) {
				windowQuiz.SetCorrectAnswer (helyes_num - 1);
			}



			Debug.Log (object_name + " " + image_name + " " + helyes + " " + helyes_str);



			DoShowScore ();



			if (!windowQuiz.enabled || windowQuiz.GetFadingState () == GUIFadingState.FadingOut) {

				windowQuiz.Show ();

			}

		}



		if (feedback) {

			feedback.PrepareFeedback ();

		}

	}



}
