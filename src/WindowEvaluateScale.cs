/*
 * Shows the result screen of the scale game: one localized line chosen by the
 * LogicScaleGameResult, a separator and a restart button. It also hands the same texts to a
 * GUIHierarchyWindowEvaluateScale when one is attached. Texts are read from the language XML on
 * the first Update while textsUpdated is false, so Content draws null labels until then. SetResult
 * and the attach methods can run before or after that load, and each side pushes what it has to
 * the hierarchy window, so that window may receive null texts first and real ones later.
 */
using System;
using UnityEngine;

[Serializable]
public class WindowEvaluateScale : WindowEvaluate
{
	/// <summary>
	/// Chooses which of the four result texts Content draws and GetWindowTexts sends to speech; a
	/// value outside those four draws no label and speaks an empty string.
	/// </summary>
	public LogicScaleGameResult result;

	private string restart;

	private string measure1;

	private string measure2;

	private string flawless;

	private string wrong;

	private string good;

	private string lucky;

	protected GUIHierarchyWindowEvaluateScale guiHierarchyWindowEvaluateScale;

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

	/// <summary>
	/// Stores the result and forwards it to the hierarchy window if one is attached; it does not
	/// reselect or re-speak the text, so speech reflects the result held when GetWindowTexts ran.
	/// </summary>
	public virtual void SetResult(LogicScaleGameResult _result)
	{
		result = _result;
		if (guiHierarchyWindowEvaluateScale != null)
		{
			guiHierarchyWindowEvaluateScale.SetResult(_result);
		}
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		GUILayout.BeginVertical();
		GUILayout.Space(8f);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (result == LogicScaleGameResult.Good)
		{
			GUILayout.Label(good);
		}
		else if (result == LogicScaleGameResult.Wrong)
		{
			GUILayout.Label(wrong);
		}
		else if (result == LogicScaleGameResult.Flawless)
		{
			GUILayout.Label(flawless);
		}
		else if (result == LogicScaleGameResult.Lucky)
		{
			GUILayout.Label(lucky);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(8f);
		GUILayout.Box("", "Evaluate Separator");
		if (GUILayout.Button(restart, "Evaluate Button Restart"))
		{
			DoRestartClick();
		}
		GUILayout.EndVertical();
		// The layout is only final on Repaint; GetLastRect then returns the rect of the vertical
		// group just closed, and the window is resized to its floored width and height.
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
		// rawTitle keeps the unconverted title, since the RTL conversion below rewrites the displayed
		// one.
		rawTitle = title;
		if (kService.data.IsRightToLeft())
		{
			title = kConverter.TextToRTL(title);
		}
		if (guiHierarchyWindowEvaluateScale != null)
		{
			guiHierarchyWindowEvaluateScale.SetTitle(title);
		}
	}

	public override void GetWindowTexts()
	{
		restart = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["restart"];
		measure1 = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["measure1"];
		measure2 = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["measure2"];
		flawless = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["flawless"];
		wrong = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["wrong"];
		good = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["good"];
		lucky = kData.language.dataXML.children[xmlChildIndex].children[0].attributes["lucky"];
		// The hierarchy window gets the texts before the right-to-left conversion below, so it
		// receives the unconverted strings while the fields drawn by Content are converted.
		if (guiHierarchyWindowEvaluateScale != null)
		{
			guiHierarchyWindowEvaluateScale.AddText("restart", restart);
			guiHierarchyWindowEvaluateScale.AddText("measure1", measure1);
			guiHierarchyWindowEvaluateScale.AddText("measure2", measure2);
			guiHierarchyWindowEvaluateScale.AddText("flawless", flawless);
			guiHierarchyWindowEvaluateScale.AddText("wrong", wrong);
			guiHierarchyWindowEvaluateScale.AddText("good", good);
			guiHierarchyWindowEvaluateScale.AddText("lucky", lucky);
		}
		string text = "";
		if (result == LogicScaleGameResult.Good)
		{
			text = good;
		}
		else if (result == LogicScaleGameResult.Wrong)
		{
			text = wrong;
		}
		else if (result == LogicScaleGameResult.Flawless)
		{
			text = flawless;
		}
		else if (result == LogicScaleGameResult.Lucky)
		{
			text = lucky;
		}
		// Speech is requested with the unconverted text under the WindowEvaluate type, the same
		// key that OnDisable stops.
		k.textToSpeech.GetSpeechByType(text, "WindowEvaluate");
		if (k.data.IsRightToLeft())
		{
			restart = kConverter.TextToRTL(restart);
			measure1 = kConverter.TextToRTL(measure1);
			measure2 = kConverter.TextToRTL(measure2);
			flawless = kConverter.TextToRTL(flawless);
			wrong = kConverter.TextToRTL(wrong);
			good = kConverter.TextToRTL(good);
			lucky = kConverter.TextToRTL(lucky);
		}
	}

	public override void DoRestartClick()
	{
		base.DoRestartClick();
		Hide();
	}

	public override void OnDisable()
	{
		k.textToSpeech.StopAudio("WindowEvaluate");
		base.OnDisable();
	}

	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
	{
		guiHierarchyWindow = _guiHierarchyWindow;
		// The cast through object throws InvalidCastException if the window is not the scale type;
		// the exception is logged as a warning, and guiHierarchyWindow still keeps the passed
		// window.
		try
		{
			SetGUIHierarchyWindowEvaluateScale((GUIHierarchyWindowEvaluateScale)(object)guiHierarchyWindow);
		}
		catch (Exception ex)
		{
			RenderSharp.Debug.LogWarning(ex.ToString());
		}
	}

	public virtual void SetGUIHierarchyWindowEvaluateScale(GUIHierarchyWindowEvaluateScale _guiHierarchyWindowEvaluate)
	{
		guiHierarchyWindow = _guiHierarchyWindowEvaluate;
		// Only the first attached window becomes the typed field and receives the texts; later
		// calls change guiHierarchyWindow alone.
		if (guiHierarchyWindowEvaluateScale == null)
		{
			guiHierarchyWindowEvaluateScale = _guiHierarchyWindowEvaluate;
			// At this point the texts may still be null if GetWindowTexts has not run yet.
			guiHierarchyWindowEvaluateScale.AddText("restart", restart);
			guiHierarchyWindowEvaluateScale.AddText("measure1", measure1);
			guiHierarchyWindowEvaluateScale.AddText("measure2", measure2);
			guiHierarchyWindowEvaluateScale.AddText("flawless", flawless);
			guiHierarchyWindowEvaluateScale.AddText("wrong", wrong);
			guiHierarchyWindowEvaluateScale.AddText("good", good);
			guiHierarchyWindowEvaluateScale.AddText("lucky", lucky);
		}
	}

	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowEvaluateScale);
	}
}
