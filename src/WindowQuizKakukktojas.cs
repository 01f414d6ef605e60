/*
 * Quiz window whose content is a single question label. The title is fetched once and
 * right-to-left conversion runs once. The window height is fixed on first draw from the header,
 * footer, content padding and question height.
 */
using UnityEngine;

[System.Serializable]
public class WindowQuizKakukktojas : WindowQuiz {
	// Use this for initialization
	public override void Awake (){
		base.Awake();
	}
	public override void Reset (){
	}
	public override void Initialize (){
		base.Initialize();
	}
	// Update is called once per frame
	public override void Update (){
		base.Update();
	}
	//--------------------------------------------------
	// Content
	//--------------------------------------------------
	protected override void ContentQuiz (Rect rect, bool isRTL, Event eventReference){
		// Texts update
		if (!textsUpdated) {
			GetWindowTitle();
			textsUpdated = true;
		}
		// GUI
		GUIStyle questionStyle = GUI.skin.GetStyle("Quiz Game Question Label");
		int tempHeight = 0;
		// Right-to-left conversion happens once per question, and UpdateHeight makes the window be
		// measured again for the converted text.
		if (!questionUpdated & isRTL) {
			question = kConverter.TextToRTL(rawQuestion, rect.width, questionStyle);
			UpdateHeight();
			questionUpdated = true;
		}
		tempHeight += questionStyle.margin.top;
		int questionlHeight = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(question), rect.width));
		GUI.Label(new Rect(0, tempHeight, rect.width, questionlHeight), question, questionStyle);
		tempHeight += questionlHeight + questionStyle.margin.bottom;
		// Height
		if (!heightUpdated) {
			// For example, a header of 40, footer of 30, padding of 10 + 10 and tempHeight of 60
			// give 40+30+20+60+4 = 154.
			int height = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + tempHeight + 2 + 2); //(should be border)
			SetSize(width, height);
			heightUpdated = true;
		}
	}
}
