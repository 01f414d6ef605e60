/*
 * Reveals scene objects, effects and labels as quiz answers come in. In play mode Awake gathers
 * objects, effects and kText2D texts under three parent objects; in edit mode it pairs each click
 * collider with a kText2D under it into textData. DoShowQuestion reads the current node's
 * attributes to pick the current object, effect and image and to build rightClickObjects. Every
 * answer path runs ShowAnswer, which adds the current object to visibleObjects. Revealed objects
 * therefore build up across questions until DoEnterLogic or OnEvaluateRestartClicked empties the
 * list.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;

[ExecuteInEditMode]
[Serializable]
public class LogicQuizTestekCsoportositasa : LogicQuizClick {
	/// <summary>
	/// Searched by texture name in SetCurrentImage.
	/// </summary>
	public Texture2D[] images = new Texture2D[] {};
	/// <summary>
	/// Filled in play mode from the direct children of objectsParent.
	/// </summary>
	private GameObject[] objects = new GameObject[] {};
	private GameObject[] effects = new GameObject[] {};
	public LogicQuizTestekCsoportositasaTextData[] textData = new LogicQuizTestekCsoportositasaTextData[] {};
	private kText2D[] texts = new kText2D[] {};
	
	/// <summary>
	/// Objects revealed by answers so far; ShowAnswer appends to it, and entering or restarting
	/// empties it.
	/// </summary>
	private GameObject[] visibleObjects = new GameObject[] {};
	
	/// <summary>
	/// Enables renderers of each entry in objects that appears in _objects and disables the rest,
	/// so an empty array hides every object.
	/// </summary>
	public virtual void SetObjectVisibility(GameObject[] _objects) {
		int a = 0;
		for (a = 0; a < objects.Length; a++) {
			if (IsGameObjectInArray(objects[a], _objects)) {
				SetRenderer(objects[a], true);
			}
			else {
				SetRenderer(objects[a], false);
			}
		}
	}
	
	/// <summary>
	/// Shows only the given object; passing null hides all of them.
	/// </summary>
	public virtual void SetObjectVisibility(GameObject objectReference) {
		int a = 0;
		for (a = 0; a < objects.Length; a++) {
			if (objectReference && objectReference == objects[a]) {
				SetRenderer(objects[a], true);
			}
			else {
				SetRenderer(objects[a], false);
			}
		}
	}
	
	/// <summary>
	/// GetComponentsInChildren includes the object itself, so its own renderer is toggled along
	/// with those of its descendants.
	/// </summary>
	public virtual void SetRenderer(GameObject objectReference, bool _enabled) {
		Component[] transforms = objectReference.GetComponentsInChildren<Transform>();
		foreach (Transform transform in transforms) {
			if (transform.GetComponent<Renderer>()) {
				transform.GetComponent<Renderer>().enabled = _enabled;
			}
		}
	}
	
	public virtual bool IsGameObjectInArray(GameObject go, GameObject[] array) {
		for (int i = 0; i < array.Length; i++) {
			if (go == array[i]) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Toggles only the Renderer on each effect itself, not on its children, so every entry in
	/// effects is expected to carry one; null turns all effects off.
	/// </summary>
	public virtual void SetEffectsVisibility(GameObject effect) {
		int a = 0;
		for (a = 0; a < effects.Length; a++) {
			if (effect && effect == effects[a]) {
				effects[a].GetComponent<Renderer>().enabled = true;
			}
			else {
				effects[a].GetComponent<Renderer>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// A textData entry becomes visible when its collider is the click of any right answer;
	/// ShowAnswer hides every text first, so only matching texts stay visible.
	/// </summary>
	public virtual void ShowCurrentText() {
		int a = 0;
		int b = 0;
		
		for (a = 0; a < rightClickObjects.Length; a++) {
			for (b = 0; b < textData.Length; b++) {
				if (textData[b].collider == rightClickObjects[a].click) {
					textData[b].text.visible = true;
				}
			}
		}
	}
	
	public virtual void HideTexts() {
		int a = 0;
		for (a = 0; a < texts.Length; a++) {
			texts[a].visible = false;
			texts[a].SetSelectedState(TextSelectedState.None);
		}
	}
	
	public virtual void ShowTexts() {
		int a = 0;
		for (a = 0; a < texts.Length; a++) {
			texts[a].visible = true;
			texts[a].SetSelectedState(TextSelectedState.None);
		}
	}
	
	/// <summary>
	/// The clicked text is found in textData; if its collider is among the right answers' clicks it
	/// counts as right, otherwise wrong. This calls the parameterless base methods directly and
	/// then ShowAnswer, bypassing the overrides below.
	/// </summary>
	public virtual void OnText2DClick(object[] _params) {
		int a = 0;
		int b = 0;
		bool found = false;
		if (isActive) {
			kText2D text = _params[0] as kText2D;
			for (a = 0; a < textData.Length; a++) {
				if (textData[a].text == text) {
					for (b = 0; b < rightClickObjects.Length; b++) {
						if (rightClickObjects[b].click == textData[a].collider) {
							found = true;
							break;
						}
					}
					
					if (found) {
						base.DoRight();
						ShowAnswer();
					}
					else {
						base.DoWrong();
						ShowAnswer();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Under ExecuteInEditMode this also runs in the editor, where textData is filled only while
	/// empty so existing entries are not added twice.
	/// </summary>
	public override void Awake() {
		base.Awake();
		if (Application.isPlaying) {
			CreateReferencesCsoportositas();
		}
		else {
			if (textData.Length == 0) {
				GetTextData();
			}
		}
	}
	
	/// <summary>
	/// Adds at most one entry per click object: the first kText2D found in its hierarchy, the
	/// object itself included. For example, three colliders where the second has no kText2D give
	/// two entries.
	/// </summary>
	public virtual void GetTextData() {
		int a = 0;
		for (a = 0; a < clickObjects.Length; a++) {
			if (clickObjects[a].click) {
				Component[] transforms = clickObjects[a].click.gameObject.GetComponentsInChildren<Transform>();
				foreach (Transform transform in transforms) {
					if (transform.gameObject.GetComponent<kText2D>()) {
						LogicQuizTestekCsoportositasaTextData textD = new LogicQuizTestekCsoportositasaTextData();
						textD.collider = clickObjects[a].click;
						textD.text = transform.gameObject.GetComponent<kText2D>();
						textData = textData.Concat(new LogicQuizTestekCsoportositasaTextData[] { textD }).ToArray();
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Emptying visibleObjects before SetObjectVisibility hides every object at the start.
	/// </summary>
	public override void DoEnterLogic(bool needReset) {
		base.DoEnterLogic(needReset);
		
		visibleObjects = new GameObject[] {};
		
		ShowTexts();
		SetObjectVisibility(visibleObjects);
	}
	
	/// <summary>
	/// Only the list is emptied here; renderers change at the next SetObjectVisibility call, such
	/// as the one at the start of DoShowQuestion.
	/// </summary>
	public virtual void OnEvaluateRestartClicked() {
		visibleObjects = new GameObject[] {};
		
		ShowTexts();
	}
	
	/// <summary>
	/// Leaves the scene fully shown: effects off, all objects on, all texts visible.
	/// </summary>
	public override void DoExitLogic(bool needReset) {
		base.DoExitLogic(needReset);
		
		SetEffectsVisibility(null);
		SetObjectVisibility(objects);
		ShowTexts();
	}
	
	public override void DoContinueLogic() {
		base.DoContinueLogic();
		
		ShowTexts();
		SetObjectVisibility(visibleObjects);
	}
	
	private Texture2D currentImage;
	
	/// <summary>
	/// The first texture with a matching name wins; with no match, currentImage and the window
	/// image stay unchanged.
	/// </summary>
	public virtual void SetCurrentImage(string imageName) {
		int i = 0;
		for (i = 0; i < images.Length; i++) {
			if (images[i].name == imageName) {
				currentImage = images[i];
				if (windowQuiz && windowQuiz.GetComponent<WindowQuizNezetek>()) {
					windowQuiz.GetComponent<WindowQuizNezetek>().SetImage(currentImage);
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Effects and objects take only direct children, but texts take every kText2D anywhere under
	/// textsParent. A list is rebuilt only when its parent is assigned.
	/// </summary>
	public virtual void CreateReferencesCsoportositas() {
		if (effectsParent) {
			effects = new GameObject[] {};
			Component[] transforms = effectsParent.GetComponentsInChildren<Transform>();
			foreach (Transform transform in transforms) {
				if (transform.parent == effectsParent.transform) {
					effects = effects.Concat(new GameObject[] { transform.gameObject }).ToArray();
				}
			}
		}
		
		if (objectsParent) {
			objects = new GameObject[] {};
			Component[] transforms = objectsParent.GetComponentsInChildren<Transform>();
			foreach (Transform transform in transforms) {
				if (transform.parent == objectsParent.transform) {
					objects = objects.Concat(new GameObject[] { transform.gameObject }).ToArray();
				}
			}
		}
		
		if (textsParent) {
			texts = new kText2D[] {};
			Component[] transforms = textsParent.GetComponentsInChildren<Transform>();
			foreach (Transform transform in transforms) {
				if (transform.gameObject.GetComponent<kText2D>()) {
					texts = texts.Concat(new kText2D[] { transform.gameObject.GetComponent<kText2D>() }).ToArray();
				}
			}
		}
	}
	
	public GameObject objectsParent;
	public GameObject effectsParent;
	public GameObject textsParent;
	
	private GameObject currentObject;
	private GameObject currentEffect;
	
	/// <summary>
	/// A name that matches nothing keeps the effect from the previous question.
	/// </summary>
	public virtual void SetEffect(string name) {
		int a = 0;
		for (a = 0; a < effects.Length; a++) {
			if (effects[a].name == name) {
				currentEffect = effects[a];
				break;
			}
		}
	}
	
	/// <summary>
	/// A name that matches nothing keeps the object from the previous question.
	/// </summary>
	public virtual void SetObject(string name) {
		int a = 0;
		for (a = 0; a < objects.Length; a++) {
			if (objects[a].name == name) {
				currentObject = objects[a];
				break;
			}
		}
	}
	
	private string rightClickName;
	
	/// <summary>
	/// HideTexts must run before ShowCurrentText so only the right answers' texts remain.
	/// currentObject is appended on every call, so earlier reveals stay visible; duplicates do no
	/// harm to IsGameObjectInArray.
	/// </summary>
	public virtual void ShowAnswer() {
		HideTexts();
		ShowCurrentText();
		
		SetEffectsVisibility(currentEffect);
		
		visibleObjects = visibleObjects.Concat(new GameObject[] { currentObject }).ToArray();
		SetObjectVisibility(visibleObjects);
	}
	
	/// <summary>
	/// Each answer override shows the answer first, then calls the parameterless base method.
	/// </summary>
	public override void DoRight (LogicQuizClickObjectData[] rightClickObjects)
	{
		ShowAnswer();
		base.DoRight();
	}
	
	public override void DoRight (int clickObjectRight)
	{
		ShowAnswer();
		base.DoRight();
	}
	
	public override void DoWrong(LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
	{
		ShowAnswer();
		base.DoWrong();
	}
	
	public override void DoWrong (int clickObjectRight, int clickObjectWrong)
	{
		ShowAnswer();
		base.DoWrong();
	}
	
	/// <summary>
	/// Shows the accumulated objects with every effect off, then polls every half second until
	/// currentNode is set.
	/// </summary>
	public override IEnumerator DoShowQuestion(int shuffle) {
		int a = 0;
		int b = 0;
		
		SetObjectVisibility(visibleObjects);
		SetEffectsVisibility(null);
		ShowTexts();
		
		while (currentNode == null) {
			yield return new WaitForSeconds(0.5f);
			Debug.Log("!currentNode");
		}
		
		if (windowQuiz && gotNodes && currentNode != null) {
			string textString = "";
			
			// The question is the allNodes attribute followed by the current node's own one.
			if (allNodes.HasAttribute(questionAttributeName)) {
				textString += allNodes.attributes[questionAttributeName];
			}
			
			if (currentNode.HasAttribute(questionAttributeName)) {
				textString += currentNode.attributes[questionAttributeName];
			}
			
			windowQuiz.SetQuestion((useVerticalSpace ? "\n" : "") + textString + (useVerticalSpace ? "\n" : ""));
			
			string textureName = "";
			
			if (currentNode.HasAttribute("nolang_kep")) {
				textureName = currentNode.attributes["nolang_kep"];
			}
			
			string objectName = "";
			
			if (currentNode.HasAttribute("nolang_object")) {
				objectName = currentNode.attributes["nolang_object"];
			}
			
			string effectName = "";
			
			if (currentNode.HasAttribute("nolang_effect")) {
				effectName = currentNode.attributes["nolang_effect"];
			}
			
			SetObject(objectName);
			SetEffect(effectName);
			
			SetCurrentImage(textureName);
			
			// Single attribute form: its value is split on the delimiter's first character, and
			// every click object whose collider name is listed becomes a right answer.
			// rightClickName keeps the last match, so for "A,B" with delimiter "," both A and B
			// are right and rightClickName is B.
			rightClickObjects = new LogicQuizClickObjectData[] {};
			
			if (currentNode.HasAttribute(clickAttributeName)) {
				string[] outputNamesArr = currentNode.attributes[clickAttributeName].Split(clickAttributeNameDelimiter[0]);
				
				for (a = 0; a < clickObjects.Length; a++) {
					if (clickObjects[a] != null && clickObjects[a].click && IsStringInArray(clickObjects[a].click.name, outputNamesArr)) {
						rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { clickObjects[a] }).ToArray();
						rightClickName = clickObjects[a].click.name;
					}
				}
			}
			else {
				// Numbered form: clickAttributeName plus 1, 2 and so on up to 99, stopping at the
				// first missing one; each becomes a queue step listing indexes of matching click
				// objects. For example, "A" and "B,C" with clickObjects A, B, C give steps [0] and
				// [1,2].
				LogicQuizClickObjectData queueClickObject = new LogicQuizClickObjectData();
				queueClickObject.queue = true;
				
				for (a = 1; a < 100; a++) {
					if (!currentNode.HasAttribute(clickAttributeName + a)) {
						break;
					}
					
					string[] outputNamesArr = currentNode.attributes[clickAttributeName + a].Split(clickAttributeNameDelimiter[0]);
					queueClickObject.queueIndexes = queueClickObject.queueIndexes.Concat(new LogicQuizClickObjectQueueIndexData[] { new LogicQuizClickObjectQueueIndexData() }).ToArray();
					
					for (b = 0; b < clickObjects.Length; b++) {
						if (clickObjects[b].click && IsStringInArray(clickObjects[b].click.name, outputNamesArr)) {
							queueClickObject.queueIndexes[queueClickObject.queueIndexes.Length - 1].list = queueClickObject.queueIndexes[queueClickObject.queueIndexes.Length - 1].list.Concat(new int[] { b }).ToArray();
						}
					}
				}
				
				rightClickObjects = rightClickObjects.Concat(new LogicQuizClickObjectData[] { queueClickObject }).ToArray();
			}
			
			DoShowScore();
			
			// Shows the window again if it is disabled or fading out.
			if (!windowQuiz.enabled || windowQuiz.GetFadingState() == GUIFadingState.FadingOut) {
				windowQuiz.Show();
			}
		}
		
		// Runs even when no question was built.
		if (feedback) {
			feedback.PrepareFeedback();
		}
	}
}

/// <summary>
/// Serializable so that the pairs filled in edit mode by GetTextData are saved with the component.
/// </summary>
[Serializable]
public class LogicQuizTestekCsoportositasaTextData {
	public Collider collider;
	public kText2D text;
}
