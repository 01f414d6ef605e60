/*
 * Runs a molecule quiz: in play mode Awake strips the "molekula_" prefix from object names, hides
 * "nagy_" renderers, deactivates every object and hides the position markers. DoShowQuestion picks
 * one random item and its title from the node and gathers the matching right click objects.
 * SetObjectVisibility then reads rightClickObjects and clickNameFieldIndex and places the chosen
 * right object and up to three wrong ones on shuffled position slots. Answer handlers play the
 * cube animation and reveal the hidden objects, while entering, continuing and exiting reset the
 * animation and hide them again.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Awake run in the editor as well, which is why renaming and hiding are
/// guarded by Application.isPlaying.
/// </summary>
[Serializable, ExecuteInEditMode]
public class LogicQuizClickMolekulaFeladatok : LogicQuizClick
{
    /// <summary>
    /// Kept inactive while a question is open and activated by StartAnim once an answer is given.
    /// </summary>
    public GameObject[] hiddenObjects = new GameObject[0];
    /// <summary>
    /// Slots reordered by ShufflePositions; wrong objects use slots 0–2 and the right one slot 3,
    /// so at least four are needed.
    /// </summary>
    public Transform[] positions = new Transform[0];
	
	public LogicQuizClickObjectData[] allWrongObjects;
    
    public Animation cubeAnim;

	public string rightClickName;
	public string rightClickTitle;
	/// <summary>
	/// Random index into the node's items, reused to index rightClickObjects; the two line up when
	/// every item found a click object.
	/// </summary>
	protected int clickNameFieldIndex;

	public override void Awake()
	{
		int i = 0;
		base.Awake();

		if (Application.isPlaying) {
			for (i = 0; i < clickObjects.Length; i++) {
				// Replace removes every occurrence of the prefix, so names then match the item
				// names in the question data.
				if (clickObjects[i].gameObject.name.IndexOf("molekula_") > -1) {
	        		clickObjects[i].gameObject.name = clickObjects[i].gameObject.name.Replace("molekula_", "");
				}
				
				if (clickObjects[i].click.name.IndexOf("molekula_") > -1) {
	        		clickObjects[i].click.name = clickObjects[i].click.name.Replace("molekula_", "");
				}
				
				foreach (Renderer renderer in clickObjects[i].gameObject.GetComponentsInChildren<Renderer>()) {
	        		if (renderer.name.IndexOf("nagy_") > -1) {
	        			renderer.enabled = false;
	        		}
				}
				
				// Both the object and its click start inactive, and SetObjectVisibility
				// reactivates only the clicks it places.
				clickObjects[i].gameObject.gameObject.SetActive(false);
				clickObjects[i].click.gameObject.SetActive(false);
	        }
			
			// Markers serve only as transforms, so their renderer and collider are turned off.
			for (i = 0; i < positions.Length; i++) {
				if (positions[i].GetComponent<Renderer>()) {
					positions[i].GetComponent<Renderer>().enabled = false;
				}
				if (positions[i].GetComponent<Collider>()) {
					positions[i].GetComponent<Collider>().enabled = false;
				}
			}
		}
	}
	
	public override System.Collections.IEnumerator DoShowQuestion(int shuffle)
	{
		int i = 0;
		int j = 0;
		
		while (currentNode == null) {
			yield return new WaitForSeconds(0.5f);
			Debug.Log("!currentNode");
		}
		
		if (windowQuiz != null && gotNodes && currentNode != null) {
			windowQuiz.SetQuestion((verticalSpace ? "\n" : "") + GetQuestion(allNodes, currentNode) + (verticalSpace ? "\n" : ""));
			
			rightClickObjects = new LogicQuizClickObjectData[0];
			if (currentNode.HasAttribute(clickAttributeName)) {
				string[] items = currentNode.attributes[clickAttributeName].Split(clickAttributeNameDelimiter[0]);
				// Titles run parallel to items with the same delimiter: items "a;b;c" with index 1
				// give name "b" and the second title.
				string[] titles = currentNode.attributes[clickTitleAttributeName].Split(clickAttributeNameDelimiter[0]);
				
				clickNameFieldIndex = UnityEngine.Random.Range(0, items.Length);
				
				rightClickName = items[clickNameFieldIndex];
				rightClickTitle = titles[clickNameFieldIndex];
	
				// For each item, the first click object with exactly that name, case included, is
				// added, so the list follows item order.
				for (j = 0; j < items.Length; j++) {
					for (i = 0; i < clickObjects.Length; i++) {
						if (clickObjects[i] != null && clickObjects[i].click && clickObjects[i].click.name == items[j]) {
							rightClickObjects = Enumerable.Concat(rightClickObjects, new LogicQuizClickObjectData[] { clickObjects[i] } ).ToArray();
							break;
						}
					}
				}
			} else {
				LogicQuizClickObjectData rightClickObject = new LogicQuizClickObjectData();
				rightClickObject.queue = true;
				for (i = 1; i < 100; i++) {
					if (currentNode.HasAttribute(clickAttributeName + i)) {
						string[] items = currentNode.attributes[clickAttributeName + i].Split(clickAttributeNameDelimiter[0]);
						rightClickObject.queueIndexes = Enumerable.Concat(rightClickObject.queueIndexes, new LogicQuizClickObjectQueueIndexData[] { new LogicQuizClickObjectQueueIndexData() } ).ToArray();
						for (j = 0; j < clickObjects.Length; j++) {
							if (clickObjects[j].click && IsStringInArray(clickObjects[j].click.name, items)) {
								rightClickObject.queueIndexes[rightClickObject.queueIndexes.Length - 1].list = Enumerable.Concat(rightClickObject.queueIndexes[rightClickObject.queueIndexes.Length - 1].list, new int[] { j } ).ToArray();
							}
						}
					} else {
						break;
					}
				}
				rightClickObjects = Enumerable.Concat(rightClickObjects, new LogicQuizClickObjectData[] { rightClickObject } ).ToArray();
			}

			DoShowScore();
			
			if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut) {
				windowQuiz.Show();
			}
		}
		
		if (feedback) {
			feedback.PrepareFeedback();
		}
    }
	
	/// <summary>
	/// Joins the root question text and the node question text, then adds the chosen title after a
	/// blank line. Without verticalSpace a trailing newline is added here instead.
	/// </summary>
	public override string GetQuestion(XMLNode allNodes, XMLNode currentNode, bool includeClickTitle, int[] queueIndexes)
	{
		string question = "";
		if (allNodes.HasAttribute(questionAttributeName)) {
			question += allNodes.attributes[questionAttributeName];
		}
		if (currentNode.HasAttribute(questionAttributeName)) {
			question += currentNode.attributes[questionAttributeName];
		}
		if (includeClickTitle && rightClickTitle != "") {
			string title = "\n\n";
			title += rightClickTitle;
			if (!verticalSpace) {
				title += "\n";
			}
			question += title;
		}
		return question;
	}
	public override void DoEnterLogic(bool needReset)
	{
		base.DoEnterLogic(needReset);
		SetObjectVisibility();
        ResetAnim();
        HideHiddenObjects();
	}
	public override void DoExitLogic(bool needReset)
	{
		base.DoExitLogic(needReset);
        HideHiddenObjects();
	}
	public override void DoContinueLogic()
	{
		base.DoContinueLogic();
		SetObjectVisibility();
		ResetAnim();
        HideHiddenObjects();
	}
	public virtual void SetObjectVisibility()
	{
		int i = 0;

		// Wrong objects are every click object not in rightClickObjects, rebuilt for each
		// question.
		allWrongObjects = new LogicQuizClickObjectData[0];
	    
		for (i = 0; i < clickObjects.Length; i++) {
			if (!IsClickObjectInArray(clickObjects[i], rightClickObjects)) {
				allWrongObjects = Enumerable.Concat(allWrongObjects, new LogicQuizClickObjectData[] { clickObjects[i] } ).ToArray();
			}
		}
	    // Thirty random pair swaps each; a swap where both picks are equal changes nothing.
	    ShuffleObjects(30);
	    ShufflePositions(30);
	
		for (i = 0; i < clickObjects.Length; i++) {
			clickObjects[i].click.gameObject.SetActive(false);
		}
		
		// The guard skips placing the right object when fewer right objects were found than
		// clickNameFieldIndex needs.
		if (rightClickObjects.Length > clickNameFieldIndex && rightClickObjects[clickNameFieldIndex].click) {
	        rightClickObjects[clickNameFieldIndex].click.gameObject.SetActive(true);
	        rightClickObjects[clickNameFieldIndex].click.transform.position = positions[3].position;
		}

		int j = 0;
		// Stops after three placements or when wrong objects run out, so a short list shows fewer
		// distractors.
		for (i = 0; j < 3 && i < allWrongObjects.Length; i++) {
			if (!IsClickObjectInArray(allWrongObjects[i], rightClickObjects)) {
				allWrongObjects[i].click.gameObject.SetActive(true);
				allWrongObjects[i].click.transform.position = positions[i].position;
				j++;
			}
		}
		
		HideHiddenObjects();
	}
	/// <summary>
	/// Swaps in place and needs a non-empty array whenever times is above zero.
	/// </summary>
	public virtual void ShuffleObjects(int times)
	{
	    for (int i = 0; i < times; i++)
	    {
	        int a = UnityEngine.Random.Range(0, allWrongObjects.Length);
	        int b = UnityEngine.Random.Range(0, allWrongObjects.Length);

	        LogicQuizClickObjectData temp = allWrongObjects[a];
	        allWrongObjects[a] = allWrongObjects[b];
	        allWrongObjects[b] = temp;
	    }
	}

	public override void DoRight(LogicQuizClickObjectData[] rightClickObjects)
	{
		base.DoRight(rightClickObjects);
		StartAnim();
	}

	public override void FlashRight(LogicQuizClickObjectData[] rightClickObjects)
	{
		base.FlashRight(rightClickObjects);
		StartAnim();
	}

	public override void DoWrong(LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
	{
		base.DoWrong(rightClickObjects, wrongClickObject);
		StartAnim();
	}

	public override void DoRight(int clickObjectRight)
	{
		base.DoRight(clickObjectRight);
		StartAnim();
	}
	
	public override void DoWrong(int clickObjectRight, int clickObjectWrong)
	{
		base.DoWrong(clickObjectRight, clickObjectWrong);
		StartAnim();
	}
	
	/// <summary>
	/// Play followed by time 0 and speed 0 freezes the clip on its first frame.
	/// </summary>
	public virtual void ResetAnim()
	{
		if (cubeAnim) {
			cubeAnim.Play();
			cubeAnim[cubeAnim.clip.name].time = 0;
			cubeAnim[cubeAnim.clip.name].speed = 0;
		}
	}
	/// <summary>
	/// Restarts the clip from its start at normal speed, then reveals the hidden objects.
	/// </summary>
	public virtual void StartAnim()
	{
		if (cubeAnim) {
			cubeAnim.Play();
	        cubeAnim[cubeAnim.clip.name].time = 0;
	        cubeAnim[cubeAnim.clip.name].speed = 1;
		}

		RevealHiddenObjects();
	}
    public virtual void RevealHiddenObjects()
    {
		int i = 0;

    	for (i = 0; i < hiddenObjects.Length; i++) {
    		if (hiddenObjects[i]) {
				hiddenObjects[i].gameObject.SetActive(true);
    		}
    	}
    }
    public virtual void HideHiddenObjects()
    {
		int i = 0;

    	for (i = 0; i < hiddenObjects.Length; i++) {
    		if (hiddenObjects[i]) {
				hiddenObjects[i].gameObject.SetActive(false);
    		}
    	}
    }
    public virtual void ShufflePositions(int times)
    {
	    for (int i = 0; i < times; i++)
	    {
	        int a = UnityEngine.Random.Range(0, positions.Length);
	        int b = UnityEngine.Random.Range(0, positions.Length);

	        Transform temp = positions[a];
	        positions[a] = positions[b];
	        positions[b] = temp;
	    }
    }
    public virtual void ShuffleNames(string[] names, int times)
    {
	    for (int i = 0; i < times; i++)
	    {
	        int a = UnityEngine.Random.Range(0, names.Length);
	        int b = UnityEngine.Random.Range(0, names.Length);

	        string temp = names[a];
	        names[a] = names[b];
	        names[b] = temp;
	    }
    }
	
	/// <summary>
	/// These overrides only forward to the base and give points to extend the question and reset
	/// flow.
	/// </summary>
	public override void DoGetCurrentQuestion()
	{
		base.DoGetCurrentQuestion();
	}
	public override void DoStartCurrentQuestion()
	{
		base.DoStartCurrentQuestion();
	}
	public override void Update()
	{
		base.Update();
	}
	public override void ResetLogic()
	{
		base.ResetLogic();
	}
	public override void ResetData()
	{
		base.ResetData();
	}
	public override void ResetWindows()
	{
		base.ResetWindows();
	}
	public override void ResetWindowQuiz()
	{
		base.ResetWindowQuiz();
	}
}
