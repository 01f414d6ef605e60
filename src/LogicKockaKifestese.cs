/*
 * Runs a painting task: clicking one of the objects paints it with the brush colour currently
 * chosen in the window. The first colour painted on each object is kept in solutionColors.
 * GetReferences, run from Awake, records each object's starting colour, and ResetObjects restores
 * those colours when the logic is entered, exited or continued. The question comes from a single
 * XML node, and DoShowQuestion fills the window's title, question and answer list from its
 * attributes. Setting showSolution paints every object with its stored solution colour and shows
 * the solution text once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

[Serializable]
public class LogicKockaKifestese : LogicQuiz
{
	public GameObject[] objects = new GameObject[0];
	public Color[] objectColors = new Color[0];
	public Color[] solutionColors = new Color[0];
	public bool showSolution = false;
	public Color brushColor;

	//
	protected string solution = "";

	//
	// INHERITED
	//
	protected WindowKockaKifestese windowKockaKifestese;
	protected CommonClickHandler commonClickHandler;
	Color tempColor;
	
	public override void DoEnterLogic (bool needReset)
	{
		base.DoEnterLogic (needReset);

		ResetObjects ();
	}

	public override void DoExitLogic (bool needReset)
	{
		base.DoExitLogic (needReset);
		
		ResetObjects ();
	}

	public override void DoContinueLogic ()
	{
		base.DoContinueLogic ();

		ResetObjects ();
	}
	
	public override void DoStartCurrentQuestion ()
	{
		base.DoStartCurrentQuestion ();
	}

	public override void Awake ()
	{
		base.Awake();
		
		GetReferences ();
	}

	public virtual void ResetObjects ()
	{
		int i = 0;
		for (i = 0; i < objects.Length; i++) {
			if (objects[i] && objects[i].GetComponent<Renderer>() && objects[i].GetComponent<Renderer>().material) {
				// Relies on objectColors holding each object's original colour at the same index,
				// as GetReferences appends them.
				objects[i].GetComponent<Renderer>().material.color = objectColors[i];
			}
		}
	}
	
	public virtual void GetReferences ()
	{
		int i = 0;
		windowKockaKifestese = windowQuiz.GetComponent<WindowKockaKifestese>();
		commonClickHandler = new CommonClickHandler(10, 0.025f);

		// add original color to object color list
		for (i = 0; i < objects.Length; i++) {
			// An object without a renderer or material records Color.clear so the indexes stay
			// aligned.
			Color color = Color.clear;
			
			if (objects[i] && objects[i].GetComponent<Renderer>() && objects[i].GetComponent<Renderer>().material) {
				color = objects[i].GetComponent<Renderer>().material.color;
			}
			
			objectColors = objectColors.Concat(new Color[]{color}).ToArray();
		}

		// solution colors
		if (solutionColors.Length == 0) {
			// An empty solution list starts with one Color.clear per object, which marks each
			// object as not yet painted.
			solutionColors = new Color[objects.Length];
		}
	}

	public override void Start ()
	{
		base.Start();
	}
	
	public virtual void ShowSolution ()
	{
		int i = 0;

		if (windowKockaKifestese) {
			windowKockaKifestese.SetQuestion (solution);
		}

		for (i = 0; i < objects.Length; i++) {
			SetColor (objects[i], solutionColors[i]);
		}
	}
	
	public override void Update ()
	{
		int i = 0;
		
		base.Update ();

		if (isActive) {
			if (showSolution) {
				ShowSolution ();
				showSolution = false;
			}
			if (windowKockaKifestese) {
				// Follows the window's currently chosen brush each frame.
				brushColor = windowKockaKifestese.brushColors[windowKockaKifestese.colorIndex].color;
			}
			
			commonClickHandler.Update();
			
			if (commonClickHandler.leftButton.click) {
				kCameraControl currentCamera = k.cameraManager.GetCurrentCamera();
				RaycastHit[] raycastHits = null;

				raycastHits = Physics.RaycastAll(currentCamera.GetComponent<Camera>().ScreenPointToRay (Input.mousePosition), Mathf.Infinity, currentCamera.GetComponent<Camera>().cullingMask);

				// get closest hit
				float closestDistance = Mathf.Infinity;
				int closestIndex = -1;
				for (i = 0; i < raycastHits.Length; i++) {
					var raycastHit = raycastHits[i];
					
					// any collider?
					if (raycastHit.collider && raycastHit.distance < closestDistance) {
						closestDistance = raycastHit.distance;
						closestIndex = i;
					}
				}
				
				// click
				if (closestIndex > -1) {
					Collider collider = raycastHits[closestIndex].collider;
					
					// check if one of the objects
					for (i = 0; i < objects.Length; i++) {
						// was clicked
						if (objects[i].GetComponent<Collider>() == collider) {
							// set as colored
							SetColor(objects[i], brushColor);

							// keep an already stored solution color
							if (solutionColors[i] != Color.clear) {
								break;
							}

							// set as solution
							solutionColors[i] = brushColor;
							break;
						}
					}
				}
			}
			
			commonClickHandler.Reset();
		}
	}
	
	public virtual void SetColor (GameObject go, Color color)
	{
		if (go && go.GetComponent<Renderer>() && go.GetComponent<Renderer>().material) {
			tempColor = go.GetComponent<Renderer>().material.color;
			
			// Only RGB is copied, so the material keeps its own alpha. Painting with Color.clear
			// turns the object black at unchanged alpha.
			tempColor.r = color.r;
			tempColor.g = color.g;
			tempColor.b = color.b;
			
			go.GetComponent<Renderer>().material.color = tempColor;
		}
	}

	public override void DoGetQuestions ()
	{
		// check main data
		if (kData.language.dataXML != null) {
			// The whole XML child is the one question node, and DoGetCurrentQuestion hands it on
			// as currentNode.
			allNodes = kData.language.dataXML.children[xmlChildIndex];
		} else {
			// warn
			UnityEngine.Debug.LogWarning("("+GetType()+") No k.data.language.dataXML ");
			return;
		}
		
		// done!
		gotNodes = true;
	}
	
	public override void DoGetCurrentQuestion ()
	{
		// called from other logics, so reset here
		answerRating = QuizRating.Pending;
		
		if (allNodes != null) {
			currentNode = allNodes;
			
			// warn
			if (currentNode == null) {
				UnityEngine.Debug.LogWarning("("+GetType()+") No question node");
			}
		}
	}
	
	public override IEnumerator DoShowQuestion (int shuffle)
	{
		int i = 0;

		// Waits in half-second steps without fetching the question again, so only another call can
		// end the wait.
		while (currentNode == null) {
			// not answered yet, something is wrong
			yield return new WaitForSeconds(0.5f);
			UnityEngine.Debug.Log("!currentNode");
		}
		
		if (windowQuiz && gotNodes && currentNode != null) {
			string title = "";
			string question = "";
			
			// get title and question texts in these cases
			if (currentNode.HasAttribute("cim")) {
				title = currentNode.attributes["cim"];
			}
			if (currentNode.HasAttribute("kerdes")) {
				question += currentNode.attributes["kerdes"];
			}
			if (currentNode.HasAttribute("solution")) {
				// solution keeps its earlier value when the attribute is missing; ShowSolution
				// puts it in the window.
				solution = currentNode.attributes["solution"];
			}

			windowKockaKifestese.SetWindowTitle (title);
			windowQuiz.SetQuestion (question);
			windowQuiz.ClearAnswers ();
			
			if (currentNode.HasAttribute("nolang_helyes")) {
				// Lists the 1-based numbers of the right valasz attributes, separated by commas.
				// Answers are added only when this attribute exists, and a non-numeric entry makes
				// Convert.ToInt32 throw.
				String[] rightAnswerIndexes = currentNode.attributes["nolang_helyes"].Split(","[0]);
				int[] rightAnswerIndexesNumber = new int[rightAnswerIndexes.Length];
				
				for (i = 0; i < rightAnswerIndexes.Length; i++) {
					rightAnswerIndexesNumber[i] = System.Convert.ToInt32(rightAnswerIndexes[i]);
				}

				int answerCount = 0;
				// Reads valasz1, valasz2 and so on up to 99, stopping at the first missing number.
				for (i = 1; i <= 99; i++) {
					string valaszIndex = "valasz"+i;
					if (!currentNode.HasAttribute(valaszIndex)) {
						break;
					}
					
					string valasz = currentNode.attributes[valaszIndex];
					
					if (!String.IsNullOrEmpty(valasz) && valasz.Trim() != "") {
						var isRightAnswer = (Array.IndexOf(rightAnswerIndexesNumber, i) > -1);
						windowQuiz.AddAnswer (valasz);
						
						// Example: with right list "3", valasz1 "a", valasz2 blank and valasz3
						// "c", "a" becomes answer 0, valasz2 is skipped, and "c" becomes answer 1
						// and is marked correct.
						if (isRightAnswer) {
							// The index counts only the answers actually added, so blank ones
							// are not counted.
							windowQuiz.SetCorrectAnswer (answerCount);
						}
						answerCount++;
					}
				}
			}
			
			// A shuffle of 0 or less keeps the attribute order.
			if (shuffle > 0) {
				windowQuiz.ShuffleAnswers (shuffle);
			}
			
			DoShowScore ();
			
			if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut) {
				windowQuiz.Show ();
			}
		}
	
		// feedback
		if (feedback) {
			feedback.PrepareFeedback ();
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

	public override void ResetWindowQuiz ()
	{
		base.ResetWindowQuiz ();
	}
}
