/*
 * Shows a fixed end-of-game message for the Soma game with a restart button. Both texts are loaded
 * from the language XML on the first Update and mirrored to a GUIHierarchyWindowEvaluateSoma when
 * one is attached. Restarting hides the window and then calls RestartGame on the linked LogicSoma,
 * so logicSoma must be assigned before the button is used.
 */
using System;
using UnityEngine;

[Serializable]
public class WindowEvaluateSoma : WindowEvaluate
{
	public LogicSoma logicSoma;

	private string restart;

	private string message;

	protected GUIHierarchyWindowEvaluateSoma guiHierarchyWindowEvaluateSoma;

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
			GetWindowTexts();
			textsUpdated = true;
		}
	}

	public override string GetRawEvaluationText(int scorePercent)
	{
		return "";
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		GUILayout.BeginVertical();
		GUILayout.Space(8f);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(message);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(8f);
		GUILayout.Box("", "Evaluate Separator");
		if (GUILayout.Button(restart, "Evaluate Button Restart"))
		{
			DoRestartClick();
		}
		GUILayout.EndVertical();
		if (eventReference.type == EventType.Repaint)
		{
			Rect lastRect = GUILayoutUtility.GetLastRect();
			ResizeToContentSize(Mathf.FloorToInt(lastRect.width), Mathf.FloorToInt(lastRect.height));
		}
	}

	protected override void GetWindowTitle()
	{
		title = "...";
		title = kData.language.dataXML.children[xmlChildIndex].attributes["cim"];
		rawTitle = title;
		if (k.data.IsRightToLeft())
		{
			title = kConverter.TextToRTL(title);
		}
		if (guiHierarchyWindowEvaluateSoma != null)
		{
			guiHierarchyWindowEvaluateSoma.SetTitle(title);
		}
	}

	public override void GetWindowTexts()
	{
		restart = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["restart"];
		message = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["message"];
		// Speech receives the message before the right-to-left conversion, while the texts pushed
		// to the hierarchy window below are the converted ones.
		string message2 = message;
		k.textToSpeech.GetSpeechByType(message2, "WindowEvaluate");
		if (k.data.IsRightToLeft())
		{
			restart = kConverter.TextToRTL(restart);
			message = kConverter.TextToRTL(message);
		}
		// The hierarchy window receives the message under the key "good", and is only updated here
		// if it was attached before the texts loaded.
		if (guiHierarchyWindowEvaluateSoma != null)
		{
			guiHierarchyWindowEvaluateSoma.AddText("good", message);
		}
		if (guiHierarchyWindowEvaluateSoma != null)
		{
			guiHierarchyWindowEvaluateSoma.AddText("restart", restart);
		}
	}

	public override void DoRestartClick()
	{
		base.DoRestartClick();
		Hide();
		// Runs after the base restart handling and Hide, and requires logicSoma to be set.
		logicSoma.RestartGame();
	}

	public override void OnDisable()
	{
		k.textToSpeech.StopAudio("WindowEvaluate");
		base.OnDisable();
	}

	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
	{
		guiHierarchyWindow = _guiHierarchyWindow;
		try
		{
			SetGUIHierarchyWindowEvaluateScale((GUIHierarchyWindowEvaluateSoma)(object)guiHierarchyWindow);
		}
		catch (Exception ex)
		{
			RenderSharp.Debug.LogWarning(ex.ToString());
		}
	}

	public virtual void SetGUIHierarchyWindowEvaluateScale(GUIHierarchyWindowEvaluateSoma _guiHierarchyWindowEvaluate)
	{
		guiHierarchyWindow = _guiHierarchyWindowEvaluate;
		// Only the first attach stores the typed window and sends the message, which is null if
		// the texts have not loaded yet; restart is sent only from GetWindowTexts.
		if (guiHierarchyWindowEvaluateSoma == null)
		{
			guiHierarchyWindowEvaluateSoma = _guiHierarchyWindowEvaluate;
			guiHierarchyWindowEvaluateSoma.AddText("good", message);
		}
	}

	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowEvaluateSoma);
	}
}
