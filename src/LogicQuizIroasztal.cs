using System.Collections;

using System.Collections.Generic;

using System.Linq;

using UnityEngine;



/// <summary>

/// Logic quiz iroasztal.

/// </summary>

[System.Serializable]

public class LogicQuizIroasztal : LogicQuizClick {



	/// <summary>

	/// All wrong objects.

	/// </summary>

	public LogicQuizClickObjectData[] allWrongObjects;



	/// <summary>

	/// The rotation managers.

	/// </summary>

	public RotateObjectByColliderHitJalriviaIroasztala[] rotationManagers = new RotateObjectByColliderHitJalriviaIroasztala[0];



	/// <summary>

	/// The positions.

	/// </summary>

	public Transform[] positions = new Transform[0];



	/// <summary>

	/// The images.

	/// </summary>

	public Texture2D[] images = new Texture2D[0];



	/// <summary>

	/// The current object.

	/// </summary>

	private GameObject currentObject;



	/// <summary>

	/// The current image.

	/// </summary>

	private Texture2D currentImage;



	/// <summary>

	/// The right click name.

	/// </summary>

	private string rightClickName;



	/// <summary>

	/// Sets the object visibility.

	/// </summary>

	public virtual void SetObjectVisibility () {

		// Rebuilt on each question: every click object whose collider name does not contain
		// rightClickName counts as a wrong candidate.
		allWrongObjects = new LogicQuizClickObjectData[0];

		for (int i = 0; i < clickObjects.Length; i++) {

			if (clickObjects [i].click.name.IndexOf (rightClickName) < 0) {

				allWrongObjects = allWrongObjects.Concat(new LogicQuizClickObjectData[] { clickObjects [i] }).ToArray();

			}

		}



		// Thirty random swaps in each array pick which wrong objects show and which positions they
		// take; the results are not uniform shuffles.
		ShuffleObjects (30);

		ShufflePositions (30);



		for (int i = 0; i < clickObjects.Length; i++) {

			clickObjects [i].click.gameObject.SetActive (false);

		}



		if (rightClickObjects.Length > 0) {

			Collider rightClick = rightClickObjects [0].click;
			if (!rightClick && rightClickObjects [0].queue && rightClickObjects [0].queueIndexes.Length > 0 && rightClickObjects [0].queueIndexes [0].list.Length > 0) {
				rightClick = clickObjects [rightClickObjects [0].queueIndexes [0].list [0]].click;
			}

			rightClick.gameObject.SetActive (true);

			// The right object always takes slot 2 of the shuffled positions, and the wrong ones
			// take slots 0 and 1, so the three places stay separate; positions needs at least
			// three entries.
			rightClick.transform.parent.position = positions [2].position;

			// The rotation manager at the same index as the click object is moved along with it,
			// so rotationManagers must follow the order of clickObjects.
			rotationManagers [GetIndexByClick (rightClick)].transform.position = positions [2].position;

		} else {

			Debug.Log ("Ohogyabudoskurvaeletbe");

		}



		// Needs at least two wrong candidates; only the first two after shuffling are shown.
		for (int i = 0; i < 2; i++) {

			allWrongObjects [i].click.gameObject.SetActive (true);

			allWrongObjects [i].click.transform.parent.position = positions [i].position;

			rotationManagers [GetIndexByClick (allWrongObjects [i].click)].transform.position = positions [i].position;

		}

	}



	/// <summary>

	/// Gets the index by click.

	/// </summary>

	/// <returns>The index by click.</returns>

	/// <param name="click">Click.</param>

	public virtual int GetIndexByClick (Collider click) {

		for (int i = 0; i < clickObjects.Length; i++) {

			if (clickObjects [i].click == click) {

				return i;

			}

		}



		// An unknown collider returns 0, which moves the first rotation manager.
		return 0;

	}



	/// <summary>

	/// Shuffles the objects.

	/// </summary>

	/// <param name="times">Times.</param>

	public virtual void ShuffleObjects (int times) {

		for (int i = 0; i < times; i++) {

			// Random.Range with ints excludes the upper bound, so both indexes are valid; a swap
			// of an index with itself changes nothing.
			int rand = Random.Range (0, allWrongObjects.Length);

			int rand1 = Random.Range (0, allWrongObjects.Length);

			LogicQuizClickObjectData buffer = allWrongObjects [rand];

			allWrongObjects [rand] = allWrongObjects [rand1];

			allWrongObjects [rand1] = buffer;

		}

	}



	/// <summary>

	/// Shuffles the position names.

	/// </summary>

	/// <param name="times">Times.</param>

	public virtual void ShufflePositions (int times) {

		for (int i = 0; i < times; i++) {

			int rand = Random.Range (0, positions.Length);

			int rand1 = Random.Range (0, positions.Length);

			Transform buffer = positions [rand];

			positions [rand] = positions [rand1];

			positions [rand1] = buffer;

		}

	}



	/// <summary>

	/// Dos the enter logic.

	/// </summary>

	/// <param name="needReset">If set to <c>true</c> need reset.</param>

	public override void DoEnterLogic (bool needReset) {

		base.DoEnterLogic (needReset);

		ResetRotationManagers ();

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

		ResetRotationManagers ();

	}



	/// <summary>

	/// Resets the rotation managers.

	/// </summary>

	public virtual void ResetRotationManagers () {

		for (int i = 0; i < rotationManagers.Length; i++) {

			rotationManagers [i].ResetRotation ();

		}

	}



	/// <summary>

	/// Sets the current image.

	/// </summary>

	/// <param name="imageName">Image name.</param>

	public virtual void SetCurrentImage (string imageName) {

		for (int i = 0; i < images.Length; i++) {

			if (images [i].name == imageName) {

				currentImage = images [i];

				if (windowQuiz && windowQuiz.GetComponent<WindowQuizIroasztal> ()) {

					windowQuiz.GetComponent<WindowQuizIroasztal> ().SetImage (currentImage);

				}

				break;

			}

		}

	}



	/// <summary>

	/// Sets the labels.

	/// </summary>

	/// <param name="labelElol">Label elol.</param>

	/// <param name="labelOldal">Label oldal.</param>

	/// <param name="labelFelul">Label felul.</param>

	public virtual void SetLabels (string labelElol, string labelOldal, string labelFelul) {

		if (windowQuiz && windowQuiz.GetComponent<WindowQuizIroasztal> ()) {

			windowQuiz.GetComponent<WindowQuizIroasztal> ().SetLabels (labelElol, labelOldal, labelFelul);

		}

	}



	/// <summary>

	/// Gets the node attribute.

	/// </summary>

	/// <returns>The node attribute.</returns>

	/// <param name="node">Node.</param>

	/// <param name="attributeName">Attribute name.</param>

	public virtual string GetNodeAttribute (XMLNode node, string attributeName) {

		return GetNodeAttribute (node, attributeName, false);

	}



	/// <summary>

	/// Gets the node attribute.

	/// </summary>

	/// <returns>The node attribute.</returns>

	/// <param name="node">Node.</param>

	/// <param name="attributeName">Attribute name.</param>

	/// <param name="RTLize">If set to <c>true</c> RT llize.</param>

	public virtual string GetNodeAttribute (XMLNode node, string attributeName, bool RTLize) {

		string ret = null;

		if (node.HasAttribute (attributeName)) {

			// The RTLize flag is ignored: conversion depends only on the language data's
			// direction. A missing attribute returns null.
			if (k.data.IsRightToLeft ()) {

				ret = kConverter.TextToRTL (node.attributes [attributeName], GetType ().Name + node.attributes [attributeName]);

			} else {

				ret = node.attributes [attributeName];

			}

		}

		return ret;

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

			if (allNodes.HasAttribute (questionAttributeName)) {

				question += allNodes.attributes [questionAttributeName];

			}

			if (currentNode.HasAttribute (questionAttributeName)) {

				question += currentNode.attributes [questionAttributeName];

			}

			

			windowQuiz.SetQuestion (question);



			string image_name = "";

			if (currentNode.HasAttribute ("nolang_kep")) {

				image_name = currentNode.attributes ["nolang_kep"];

			}



			string labelElol = "";

			labelElol = GetNodeAttribute (allNodes, "elol");

			string labelOldal = "";

			labelOldal = GetNodeAttribute (allNodes, "oldal");

			string labelFelul = "";

			labelFelul = GetNodeAttribute (allNodes, "felul");



			SetLabels (labelElol, labelOldal, labelFelul);

			SetCurrentImage (image_name);



			rightClickObjects = new LogicQuizClickObjectData[0];

			if (currentNode.HasAttribute (clickAttributeName)) {

				// Only the first character of clickAttributeNameDelimiter is used to split the
				// list of right object names.
				string[] clicked = currentNode.attributes [clickAttributeName].Split (clickAttributeNameDelimiter [0]);



				for (int i = 0; i < clickObjects.Length; i++) {

					if (clickObjects [i] != null && clickObjects [i].click && IsStringInArray (clickObjects [i].click.name, clicked)) {

						rightClickObjects = rightClickObjects.Concat (new LogicQuizClickObjectData[] { clickObjects [i] }).ToArray();

						// With several matches, the last one's name is kept for choosing the wrong
						// objects in SetObjectVisibility.
						rightClickName = clickObjects [i].click.name;

					}

				}

			} else {

				LogicQuizClickObjectData newObject = new LogicQuizClickObjectData ();

				

				newObject.queue = true;

				// Ordered clicks are read from numbered attributes starting at 1 and stop at the
				// first gap; each step holds the indexes of all objects matching it.
				for (int i = 1; i < 100; i++) {

					if (!currentNode.HasAttribute (clickAttributeName + i)) {

						break;

					}

					string[] clicked = currentNode.attributes [clickAttributeName + i].Split (clickAttributeNameDelimiter [0]);

					newObject.queueIndexes = newObject.queueIndexes.Concat (new LogicQuizClickObjectQueueIndexData[] { new LogicQuizClickObjectQueueIndexData ()}).ToArray();



					for (int j = 0; j < clickObjects.Length; j++) {

						if (clickObjects [j].click && IsStringInArray (clickObjects [j].click.name, clicked)) {

							if (i == 1 && newObject.queueIndexes [0].list.Length == 0) {
								rightClickName = clickObjects [j].click.name;
							}

							newObject.queueIndexes [newObject.queueIndexes.Length - 1].list = newObject.queueIndexes [newObject.queueIndexes.Length - 1].list.Concat (new int[] { j }).ToArray();

						}

					}

				}



				rightClickObjects = rightClickObjects.Concat (new LogicQuizClickObjectData[] { newObject }).ToArray();

			}



			DoShowScore ();



			if (!windowQuiz.enabled || windowQuiz.GetFadingState () == GUIFadingState.FadingOut) {

				windowQuiz.Show ();

			}

		}



		if (feedback) {

			feedback.PrepareFeedback ();

		}

		// Runs after the question is set up, since it depends on rightClickObjects and
		// rightClickName filled above.
		SetObjectVisibility ();

	}



}
