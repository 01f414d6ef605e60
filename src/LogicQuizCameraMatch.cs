/*
 * Quiz logic that hides every text held by the scene's kTextManager, along with each of its lines,
 * while it is active, and shows them again on exit. DoShowQuestion waits for a current node and
 * builds the question from the shared and per-node "kerdes" text. It then moves the camera to the
 * one whose configured name equals the node's "nolang_camera". Last, it adds the numbered "valasz"
 * answers, marking as correct those whose numbers are listed in "nolang_helyes".
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LogicQuizCameraMatch : LogicQuiz
{
	public kCameraControl[] cameras = new kCameraControl[0];
	public string[] cameraNames = new string[0];

	/// <summary>
	/// Index shared by cameras and cameraNames for the current question, or -1 when no name
	/// matched.
	/// </summary>
	private int currentCameraId;

	/// <summary>
	/// Found on the first enter and kept; DoExitLogic restores visibility only through this cached
	/// reference.
	/// </summary>
	private kTextManager textManager;

	public override void DoEnterLogic (bool needReset)
	{
		int i = 0;
		int n = 0;

		base.DoEnterLogic (needReset);

		if (!textManager) {
			textManager = FindObjectOfType<kTextManager> ();
		}

		if (textManager) {
			for (i = 0; i < textManager.text2Ds.Length; i++) {
				textManager.text2Ds [i].visible = false;
				for (n = 0; n < textManager.text2Ds [i].lines.Length; n++) {
					if (textManager.text2Ds [i].lines [n]) {
						textManager.text2Ds [i].lines [n].visible = false;
					}
				}
			}
		}
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic ();
	}

	public override void DoExitLogic (bool needReset)
	{
		int i = 0;
		int n = 0;

		base.DoExitLogic (needReset);

		if (textManager) {
			for (i = 0; i < textManager.text2Ds.Length; i++) {
				textManager.text2Ds [i].visible = true;
				for (n = 0; n < textManager.text2Ds [i].lines.Length; n++) {
					if (textManager.text2Ds [i].lines [n]) {
						textManager.text2Ds [i].lines [n].visible = true;
					}
				}
			}
		}
	}

	public override IEnumerator DoShowQuestion(int shuffle)
	{
		int i = 0;

		// Polls every half second, so the coroutine never reaches the question while currentNode
		// stays null.
		while (currentNode == null) {
			yield return new WaitForSeconds (0.5f);
			Debug.Log ("!currentNode");
		}

		if (windowQuiz && gotNodes && currentNode != null) {
			string question = "";
			// The common prefix from allNodes comes first, then the node's own text, e.g. "Which
			// view? " + "Tower".
			if (allNodes.HasAttribute ("kerdes")) {
				question += allNodes.attributes ["kerdes"];
			}
			if (currentNode.HasAttribute ("kerdes")) {
				question += currentNode.attributes ["kerdes"];
			}
			windowQuiz.SetQuestion (question);

			windowQuiz.ClearAnswers ();

			if (currentNode.HasAttribute ("nolang_camera")) {
				currentCameraId = -1;

				// cameraNames[i] pairs with cameras[i], so only the shorter array's length is
				// searched; the match uses cameras[i].name, not the configured name.
				for (i = 0; i<cameraNames.Length && i<cameras.Length; i++) {
					if (currentNode.attributes ["nolang_camera"] == cameraNames [i]) {
						currentCameraId = i;
						break;
					}
				}

				if (currentCameraId > -1) {
					k.cameraManager.Match (cameras [currentCameraId].name);
				}
			}

			if (currentNode.HasAttribute ("nolang_helyes")) {
				// E.g. "1,3" gives {1, 3}; a non-numeric entry makes Convert.ToInt32 throw a
				// FormatException.
				string[] helyesTemp = currentNode.attributes["nolang_helyes"].Split(new char[]{','});
				int[] helyes = new int[helyesTemp.Length];

				for (i = 0; i < helyesTemp.Length; i++) {
					helyes[i] = System.Convert.ToInt32(helyesTemp[i]);
				}

				int answerCount = 0;
				// Reads valasz1, valasz2, … up to valasz99 and stops at the first missing number,
				// so a gap ends the list. If valasz1 is blank and valasz2 is correct, valasz2 is
				// added at index 0.
				for (i = 1; i <= 99; i++) {
					string answerAttribute = "valasz" + i;

					if (!currentNode.HasAttribute(answerAttribute)) {
						break;
					}

					string answer = currentNode.attributes[answerAttribute];

					if (!string.IsNullOrEmpty(answer) && answer.Trim() != "") {
						bool iscorrect = System.Array.IndexOf(helyes, i) > -1;

						windowQuiz.AddAnswer(answer);
						if (iscorrect) {
							// Blank answers are skipped without being added, so the index counts
							// only the answers added.
							windowQuiz.SetCorrectAnswer(answerCount);
						}
						answerCount++;
					}
				}
			}

			// Zero or a negative value keeps the attribute order.
			if (shuffle > 0) {
				windowQuiz.ShuffleAnswers (shuffle);
			}

			DoShowScore ();

			// Shown when the window is disabled or fading out, so an already visible window isn't
			// faded in again.
			if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut) {
				windowQuiz.Show();
			}
		}

		if (feedback) {
			feedback.PrepareFeedback();
		}
	}
}
