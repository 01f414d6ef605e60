/*
 * Click quiz that pairs each clickable object with a 3D text and shows the texts of the clicked
 * objects after an answer. GetTexts builds the pairing from the question nodes once questions are
 * loaded. Entering or continuing hides all texts, and a right or wrong answer hides them and then
 * shows the relevant ones. The texts are taken out of kTextManager's references on ready and are
 * refreshed by this class when the language changes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[System.Serializable]
public class LogicQuizClickFold : LogicQuizClick
{
	public kText3D[] texts = new kText3D[0];
	/// <summary>
	/// Indexed by click-object index, holding a texts index. GetTexts fills it only when empty, so
	/// values set beforehand are kept; unmatched slots stay 0 and point at texts[0].
	/// </summary>
	public int[] clickObjectTextIndexes = new int[0];
	public string textAttributeName = "nolang_textobj";

	public virtual void ShowText(int textIndex) {
		// textIndex is a click-object index and is mapped to a text here.
		texts [clickObjectTextIndexes [textIndex]].SetActive (true);
	}

	public virtual void HideTexts() {
		for (int i = 0; i < texts.Length; i++) {
			texts[i].SetActive (false);
		}
	}

	public virtual void GetTexts()
	{
		int i = 0;
		int n = 0;

		// Built only once, sized to match clickObjects.
		if (clickObjectTextIndexes.Length == 0) {
			clickObjectTextIndexes = new int[clickObjects.Length];
		
			for (i = 0; i < allNodes.children.Length; i++) {
				string nolang_textobj = "";
				string kerdes = "";
				// Null when the node has no click attribute, so no click object name can match it.
				string nolang_click = null;
			
				if (allNodes.children [i].HasAttribute (clickAttributeName)) {
					nolang_click = allNodes.children [i].attributes [clickAttributeName];
				}
				
				if (allNodes.children [i].HasAttribute (textAttributeName)) {
					nolang_textobj = allNodes.children [i].attributes [textAttributeName];
				}

				if (allNodes.children [i].HasAttribute ("kerdes")) {
					kerdes = allNodes.children [i].attributes ["kerdes"];
				}
				// Newlines are removed on both sides so that wrapped 3D text still matches the
				// question.
				kerdes = kerdes.Replace("\n", "");
			
				int temp = -1;

				for (n = 0; n < clickObjects.Length; n++) {
					if (clickObjects [n].click.name == nolang_click) {
						temp = n;
						break;
					}
				}

				int temp2 = -1;
				
				for (n = 0; n < texts.Length; n++) {


					// For each text the name test comes before the content test, and the first
					// text that passes either one wins. E.g. nolang_textobj "Well" matches a text
					// named "WellLabel".
					if (nolang_textobj != "" && texts [n].name.IndexOf (nolang_textobj) > -1) {
						temp2 = n;
						break;
					}

					if (kerdes != "" && texts [n].GetRawText().Replace("\n", "").IndexOf (kerdes) > -1) {
						temp2 = n;
						break;
					}
				}

				// A pair is stored only when both the click object and the text were found.
				if (temp2 > -1 && temp > -1) {
					clickObjectTextIndexes [temp] = temp2;
				}
			}
		}
	}

	public override void DoGetQuestions ()
	{
		// GetTexts needs allNodes, so it runs after the base has loaded the questions.
		base.DoGetQuestions ();

		GetTexts ();
	}

	public override void DoEnterLogic (bool needReset)
	{
		base.DoEnterLogic (needReset);

		HideTexts ();
	}

	public override void DoExitLogic (bool needReset)
	{
		base.DoExitLogic (needReset);
	}

	public override void DoContinueLogic()
	{
		base.DoContinueLogic ();

		HideTexts ();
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
	}

	public virtual void OnReady() {
		kTextManager kTM = FindObjectOfType<kTextManager> ();

		if (kTM) {
			// Removes these texts from the manager's references; OnLanguageChanged then updates
			// them through UpdateText3DTexts.
			kTM.RemoveTextReference (texts);
		}
	}

	public virtual void OnLanguageChanged(object[] _params) {
		UpdateText3DTexts ();
	}

	void UpdateText3DTexts () {
		foreach (kText3D text in texts) {
			if (text.loadFromDataFile) {
				TextData textData = null;

				// Json texts come from dbinit by group, id and index, and XML texts from dataXML
				// by parent and child index. Any other type leaves textData null, and SetText then
				// throws.
				switch (text.dataType) {
				case DataType.Json:
					textData = k.textManager.GetTextData (kData.language.dbinit, text.jsonDataGroupId, text.jsonDataId, text.jsonDataIndex);
					break;
				case DataType.XML:
					textData = k.textManager.GetTextData (kData.language.dataXML, text.xmlParentIndex, text.xmlChildIndex);
					break;
				}

				text.SetText (textData.text);
				text.SetHint (textData.hint);
			}
		}
	}

	public override void Start()
	{
		base.Start ();
	}

	public override void Update ()
	{
		base.Update ();
	}

	public override void ResetLogic()
	{
		base.ResetLogic ();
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

	public override IEnumerator DoShowQuestion(int shuffle)
	{
		int i = 0;

		while (currentNode == null) {
			yield return new WaitForSeconds (0.5f);
			Debug.Log ("!currentNode");
		}

		if (windowQuiz && gotNodes && currentNode != null) {
			windowQuiz.SetQuestion ((verticalSpace ? "\n" : "") + GetQuestion (allNodes, currentNode) + (verticalSpace ? "\n" : ""));
			
			rightClickObjects = new LogicQuizClickObjectData[0];

			// Without this attribute rightClickObjects stays empty; unlike
			// LogicQuizClickFecskefalva there is no numbered queue.
			if (currentNode.HasAttribute(clickAttributeName)) {
				string[] right = currentNode.attributes [clickAttributeName].Split (clickAttributeNameDelimiter [0]);
				
				for (i = 0; i < clickObjects.Length; i++) {
					if (clickObjects [i] != null && clickObjects [i].click && IsStringInArray (clickObjects [i].click.name, right)) {
						rightClickObjects = rightClickObjects.Concat (new LogicQuizClickObjectData[] { clickObjects [i] }).ToArray ();
					}
				}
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

	public override void DoRight (LogicQuizClickObjectData[] rightClickObjects)
	{
		base.DoRight ();
		
		FlashRight (rightClickObjects);

		HideTexts ();
		// Only the first right object's text is shown.
		ShowText (GetClickObjectIndexByCollider (rightClickObjects [0].click));
	}
	
	public override void DoWrong (LogicQuizClickObjectData[] rightClickObjects, LogicQuizClickObjectData wrongClickObject)
	{
		base.DoWrong ();
		
		FlashRight (rightClickObjects);
		
		if (wrongClickObject.click) {
			FlashObject (wrongClickObject, wrongColor, GetClickObjectIndexByCollider (wrongClickObject.click));
		}

		HideTexts ();
		ShowText (GetClickObjectIndexByCollider (rightClickObjects [0].click));
		// The wrong object's text is shown next to the right one so the two can be compared.
		ShowText (GetClickObjectIndexByCollider (wrongClickObject.click));
	}
	
	public override void DoRight (int clickObjectRight)
	{
		base.DoRight ();
		
		FlashObject (clickObjects [clickObjectRight], rightColor, clickObjectRight);

		HideTexts ();
		ShowText (clickObjectRight);
	}

	public override void DoWrong (int clickObjectRight, int clickObjectWrong)
	{
		base.DoWrong ();
		
		FlashObject (clickObjects [clickObjectRight], rightColor, clickObjectRight);
		FlashObject (clickObjects [clickObjectWrong], wrongColor, clickObjectWrong);

		HideTexts ();
		ShowText (clickObjectRight);
		ShowText (clickObjectWrong);
	}
}
