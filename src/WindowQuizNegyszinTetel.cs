/*
 * Draws a colour-picking quiz window with a grid of icon buttons, the question text and, while a
 * LogicNegyszinTetel game is running, a button that reveals the solution. Clicking an icon stores
 * its index in brushIndex, outlines that icon with the brush texture and copies the index to
 * logic.colorId. The solution button starts logic.ShowSolution as a coroutine on this window. The
 * title and solution label are converted to right-to-left when the language needs it and passed on
 * to the GUIHierarchyWindowQuizNegyszinTetel counterpart if one is linked.
 */
using UnityEngine;
using System;


[System.Serializable]
public class WindowQuizNegyszinTetel : WindowQuiz
{
	public Texture2D brush;
	public int brushIndex;
	public Texture2D[] icons = new Texture2D[0];
	public LogicNegyszinTetel logic;
	
	private string solutionLabel;
	private GUIHierarchyWindowQuizNegyszinTetel guiHierarchyWindowQuizNegyszinTetel;
	
	public virtual void SetGUIHierarchyWindowQuizNegyszinTetel(GUIHierarchyWindowQuizNegyszinTetel _guiHierarchyWindowQuizNegyszinTetel)
	{
		guiHierarchyWindowQuizNegyszinTetel = _guiHierarchyWindowQuizNegyszinTetel;
	}
	
	public override void SetQuestion(string s)
	{
		// An empty string leaves the current question in place instead of clearing it.
		if (s != "") base.SetQuestion(s);
	}
	
	public virtual void SetSolutionLabel(string _solutionLabel)
	{
		solutionLabel = _solutionLabel;
		// Only the stored copy used for immediate-mode drawing is converted; the hierarchy
		// counterpart receives the unconverted _solutionLabel.
		if (kService.data.IsRightToLeft()) solutionLabel = kConverter.TextToRTL(solutionLabel);
		
		if (guiHierarchyWindowQuizNegyszinTetel)
		{
			guiHierarchyWindowQuizNegyszinTetel.SetSolutionLabel(_solutionLabel);
		}
	}
	
	public void SetTitle(string _title)
	{
		title = _title;
		if (kService.data.IsRightToLeft()) title = kConverter.TextToRTL(title);
		
		if (guiHierarchyWindowQuizNegyszinTetel)
		{
			guiHierarchyWindowQuizNegyszinTetel.SetTitle(_title);
		}
	}
	
	// Ezekben a quizekben nem kell frissíteni a fejlécet mert a fejléc üres
	protected override void GetWindowTitle()
	{
		
	}
	
	protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
	{
		if (!textsUpdated)
		{
			GetWindowTitle();
			textsUpdated = true;
		}
		
		bool isLatin = kService.data.IsLatin();
		
		GUIStyle buttonStyle = GUI.skin.GetStyle("Quiz Game Button");
		GUIStyle letterNormal = GUI.skin.GetStyle("Quiz Game Letter Normal");
		GUIStyle questionStyle = GUI.skin.GetStyle("Quiz Game Question Label");
		GUIStyle answerNormal = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
		GUIStyle separator = GUI.skin.GetStyle("Quiz Game Button Separator");
		
		int offsetX = 0;
		int offsetY = 0;
		int i = 0;
		
		// icons must hold at least one texture, because icons[0] sets the spacing. With 8 icons, a
		// 500 px rect, 100 px icons and skinSize 1, there are 4 icons per row and a gap of (500 -
		// 400) / 5 = 20 px at each edge and between icons.
		int iconsPerRow = Mathf.FloorToInt(icons.Length * 0.5F);
		float iconOffset = (rect.width - iconsPerRow * icons[0].width * kGlobals.skinSize) / (iconsPerRow + 1);
		
		offsetX = Mathf.FloorToInt(iconOffset);
		offsetY += Mathf.FloorToInt(iconOffset);
		
		for (i = 0; i < icons.Length; i++)
		{
			Rect r = new Rect(offsetX, offsetY, icons[i].width * kGlobals.skinSize, icons[i].height * kGlobals.skinSize);
			// The invisible button is drawn before the icon so the texture appears on top while
			// the button still takes the click.
			if (GUI.Button(r, ""))
			{
				brushIndex = i;
				if (logic)
				{
					ClickButton(i);
				}
			}
			GUI.DrawTexture(r, icons[i]);
			if (brushIndex == i)
			{
				// Centres the brush over the selected icon: a 100 px icon and an 80 px brush give
				// a 10 px inset on each side, scaled by skinSize.
				float brushOffset = (icons[i].width - brush.width) * 0.5F;
				GUI.DrawTexture(new Rect(offsetX + brushOffset * kGlobals.skinSize, offsetY + brushOffset * kGlobals.skinSize, brush.width * kGlobals.skinSize, brush.height * kGlobals.skinSize), brush);
			}
			offsetX += Mathf.FloorToInt(icons[i].width * kGlobals.skinSize + iconOffset);
			// The row wraps only here, once, after index iconsPerRow - 1, so every later icon goes
			// on the second row.
			if (i == iconsPerRow - 1)
			{
				offsetX = Mathf.FloorToInt(iconOffset);
				offsetY += Mathf.FloorToInt(icons[i].height * kGlobals.skinSize + iconOffset);
			}
		}
		offsetY += Mathf.FloorToInt(iconOffset * 2);
		
		if (!questionUpdated && isRTL)
		{
			question = kConverter.TextToRTL(rawQuestion, rect.width, questionStyle);
			UpdateHeight();
			questionUpdated = true;
		}
		
		offsetY += questionStyle.margin.top;
		int height = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(question), rect.width));
		GUI.Label(new Rect(0, offsetY, rect.width, height), question, questionStyle);
		offsetY += height + questionStyle.margin.bottom;
		
		// Ha játszunk és szerepel, hogy a solution létezik
		if (logic && logic.playing && logic.IsActive())
		{
			GUI.Box(new Rect(0, offsetY, rect.width, separator.fixedHeight), "", separator);
			offsetY += Mathf.FloorToInt(separator.fixedHeight + separator.margin.top + separator.margin.bottom);
			
			GUIStyle buttonRestartStyle = GUI.skin.GetStyle("Evaluate Button Restart");
			int buttonRestartHeight = Mathf.FloorToInt(buttonRestartStyle.CalcHeight(new GUIContent(solutionLabel), rect.width));
			if (GUI.Button(new Rect(0, offsetY, rect.width, buttonRestartHeight), solutionLabel, buttonRestartStyle))
			{
				ShowSolution();
			}
			offsetY += buttonRestartHeight;
		}
		
		if (!heightUpdated)
		{
			// Runs only while heightUpdated is false, adding header, footer, content padding and a
			// 4 px allowance to the height laid out in this pass.
			int clientLocationHeight = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + offsetY + 4);
			SetSize(width, clientLocationHeight);
			heightUpdated = true;
		}
	}
	
	public virtual void ResetColor()
	{
		// Only the highlight and the hierarchy selection go back to the first icon; logic.colorId
		// keeps its last value.
		brushIndex = 0;
		if (guiHierarchyWindowQuizNegyszinTetel != null)
		{
			guiHierarchyWindowQuizNegyszinTetel.SelectColor(0);
		}
	}
	
	public virtual void ClickButton(int index)
	{
		if (logic)
		{
			logic.colorId = index;
		}
	}
	
	public virtual void ShowSolution()
	{
		if (logic)
		{
			// The coroutine runs on this window's MonoBehaviour, so it stops if this object is
			// disabled or destroyed.
			StartCoroutine(logic.ShowSolution());
		}
	}
	
	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowQuizNegyszinTetel);
	}
}
