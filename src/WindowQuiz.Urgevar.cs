/*
 * Quiz window variant that replaces the footer with a centred row showing the counts of correct
 * and wrong answers, each paired with its icon, and that names its own hierarchy window type for
 * the framework to pair with it.
 */
using System;
using UnityEngine;

[Serializable]
public class WindowQuizUrgevar : WindowQuiz
{
	public override void Awake()
	{
		base.Awake();
	}

	protected override void Footer(Rect rect, bool isRTL, Event eventReference)
	{
		GUIStyle scoreLabelStyle = GUI.skin.GetStyle("Quiz Game Score Label");
		GUI.skin.GetStyle("Quiz State Button");
		GUILayout.BeginArea(rect);
		GUILayout.BeginHorizontal();
		// Right-to-left layouts put each number before its icon and pass it through the RTL
		// converter; the null-coalescing turns a null converter result into an empty label.
		if (isRTL)
		{
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(kConverter.TextToRTL(scoreCorrect.ToString("")) ?? "", scoreLabelStyle);
			GUILayout.Box("", "Quiz Game Score Icon Correct");
			GUILayout.FlexibleSpace();
			GUILayout.Label(kConverter.TextToRTL(scoreWrong.ToString("")) ?? "", scoreLabelStyle);
			GUILayout.Box("", "Quiz Game Score Icon Wrong");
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
			// Left-to-right order is icon first, then the plain number.
			GUILayout.Box("", "Quiz Game Score Icon Correct");
			GUILayout.Label("" + scoreCorrect, scoreLabelStyle);
			GUILayout.FlexibleSpace();
			GUILayout.Box("", "Quiz Game Score Icon Wrong");
			GUILayout.Label("" + scoreWrong, scoreLabelStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowQuizUrgevar);
	}
}
