/*
 * Quiz window for a scale question that draws only the question text. Its title comes from the
 * language data XML child at xmlChildIndex. Update does the title lookup and any pending
 * ReadContent call outside drawing. The footer shows the current question number beside the state
 * button, mirrored for right-to-left. The Next button raises the OnScaleQuizNextClicked custom
 * event, and the hierarchy link expects a GUIHierarchyWindowQuizScale.
 */
using System;

using UnityEngine;


[Serializable]
public class WindowQuizScale : WindowQuiz
{
	/// <summary>
	/// Index into kData.language.dataXML.children whose cim attribute supplies the title.
	/// </summary>
	public int xmlChildIndex;
	
	protected GUIHierarchyWindowQuizScale guiHierarchyWindowQuizScale;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Update()
	{
		base.Update();
		if (!textsUpdated)
		{
			GetWindowTitle();
			textsUpdated = true;
		}
		// readContent is cleared after one call, so the content is read once for each request.
		if (readContent)
		{
			ReadContent();
			readContent = false;
		}
	}
	
	/// <summary>
	/// Overrides the whole content area rather than ContentQuiz, so only the question label is
	/// drawn.
	/// </summary>
	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		bool isLatin = kService.data.IsLatin();
		
		GUIStyle buttonStyle = GUI.skin.GetStyle("Quiz Game Button");
		GUIStyle letterNormal = GUI.skin.GetStyle("Quiz Game Letter Normal");
		GUIStyle questionStyle = GUI.skin.GetStyle("Quiz Game Question Label");
		GUIStyle answerNormal = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
		GUIStyle separator = GUI.skin.GetStyle("Quiz Game Button Separator");
		
		int offsetY = 0;
		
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
		
		if (!heightUpdated)
		{
			int clientLocationHeight = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + offsetY + 4);
			SetSize(width, clientLocationHeight);
			heightUpdated = true;
		}
	}
	
	protected override void Footer(Rect rect, bool isRTL, Event eventReference)
	{
		GUIStyle scoreStyle = GUI.skin.GetStyle("Quiz Game Score Label");
		GUIStyle buttonStyle = GUI.skin.GetStyle("Quiz State Button");
		
		GUILayout.BeginArea(rect);
		GUILayout.BeginHorizontal();
		
		// Right-to-left puts the state button first, at the left edge; left-to-right draws the
		// score first and the button last.
		if (isRTL)
		{
			if (GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)), "Quiz State Button"))
			{
				// Clicks in any other button state are ignored here.
				if (buttonState == QuizButtonState.Next) DoNextClick();
			}
			GUILayout.Box("", "Quiz State Button Separator");
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			GUILayout.Label("" + currentQuestion, scoreStyle);
			GUILayout.Box("", "Quiz Game Score Icon All");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
		else
		{
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Box("", "Quiz Game Score Icon All");
			GUILayout.Label("" + currentQuestion, scoreStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.Box("", "Quiz State Button Separator");
			if (GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)), "Quiz State Button"))
			{
				if (buttonState == QuizButtonState.Next) DoNextClick();
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	protected override void GetWindowTitle()
	{
		title = "...";

		title = kData.language.dataXML.children[xmlChildIndex].attributes["cim"];
		// rawTitle keeps the text as it was before right-to-left conversion.
		rawTitle = title;
		if (k.data.IsRightToLeft())
		{
			title = kConverter.TextToRTL(title);
		}
		
		if (guiHierarchyWindowQuizScale)
		{
			guiHierarchyWindowQuizScale.SetTitle(title);
		}
	}
	
	public override void DoNextClick()
	{
		k.events.DoCustomEvent("OnScaleQuizNextClicked", new object[] { null });
	}
	
	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
	{
		guiHierarchyWindow = _guiHierarchyWindow;
		
		// A window of another type fails the cast, and a null one fails on gameObject. Either
		// exception is logged as a warning, and guiHierarchyWindow stays stored.
		try
		{
			SetGUIHierarchyWindowQuizScale((GUIHierarchyWindowQuizScale)guiHierarchyWindow);
		}
		catch (Exception e)
		{
			RenderSharp.Debug.LogWarning(e.ToString());
		}
	}
	
	public virtual void SetGUIHierarchyWindowQuizScale(GUIHierarchyWindowQuizScale _guiHierarchyWindowQuizScale)
	{
		// The base quiz hierarchy field is filled from the GUIHierarchyWindowQuiz component on the
		// same GameObject.
		guiHierarchyWindowQuiz = _guiHierarchyWindowQuizScale.gameObject.GetComponent<GUIHierarchyWindowQuiz>();
		guiHierarchyWindowQuizScale = _guiHierarchyWindowQuizScale;
	}
	
	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowQuizScale);
	}
}
