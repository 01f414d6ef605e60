using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// Makes an exercise from the current view for the application that embeds the player: the user
/// picks an exercise type (Choice, Place, YesNo, Complete, Pair, Quiz), a view (control button)
/// that has what the type needs, and generates it. The view is then captured in exercise style by
/// the screenshot tool and sent with the exercise type and its data. The window itself is drawn by
/// GUIHierarchyWindowExerciseExport.
/// </summary>
[Serializable]
[AddComponentMenu("Teltatix Assets NG/GUI/Windows/ExerciseExport")]
public class WindowExerciseExport : kWindow {

	public WindowExerciseExportItem[] exerciseExportItems = new WindowExerciseExportItem[0];

	public string targetTool = "";

	protected GUIHierarchyWindowExerciseExport guiHierarchyWindowExerciseExport;
	protected ExerciseExportType selectedType = ExerciseExportType.None;
	protected ControlButtonStruct selectedControlButton;
	protected bool ready = false;
	protected bool hintLocked = false;

	public override void Update() {
		base.Update();

		if (exerciseExportItems.Length == 0 && kData.service != null) {
			LoadItems();
		}
	}

	/// <summary>
	/// One item for each exercise type listed under windows/exerciseExportItems in the service
	/// data (with its order and visibility), sorted by order; labels from the language data.
	/// </summary>
	public virtual void LoadItems() {
		string[] ids = new string[] { kConstants.EE_ID_CHOICE, kConstants.EE_ID_PLACE, kConstants.EE_ID_YESNO, kConstants.EE_ID_COMPLETE, kConstants.EE_ID_PAIR, kConstants.EE_ID_RELATED, kConstants.EE_ID_QUIZ };
		List<WindowExerciseExportItem> items = new List<WindowExerciseExportItem>();

		if (kJson.JsonContainsKey(kData.service, "windows/exerciseExportItems")) {
			JsonData itemsData = kData.service["windows"]["exerciseExportItems"];
			foreach (string id in ids) {
				if (kJson.JsonContainsKey(itemsData, id)) {
					WindowExerciseExportItem item = new WindowExerciseExportItem();
					item.JsonToObject(id, itemsData[id]);
					if (item.type != ExerciseExportType.None) {
						items.Add(item);
					}
				}
			}
		}

		exerciseExportItems = items.OrderBy(item => item.order).ToArray();
		UpdateTexts();
		CheckButtonAvailabilityByExerciseType();
	}

	public virtual void UpdateTexts() {
		foreach (WindowExerciseExportItem item in exerciseExportItems) {
			if (kData.language.service != null && kJson.JsonContainsKey(kData.language.service, "windows/exerciseExportItems/" + item.id)) {
				item.rawText = kJson.JsonToString(kData.language.service["windows"]["exerciseExportItems"][item.id]);
				item.text = k.data.IsRightToLeft() ? kConverter.TextToRTL(item.rawText) : item.rawText;
				item.label.SetText(item.text, item.rawText);
			}
		}
	}

	public virtual void SetGUIHierarchyWindowExerciseExport(GUIHierarchyWindowExerciseExport _guiHierarchyWindowExerciseExport) {
		guiHierarchyWindowExerciseExport = _guiHierarchyWindowExerciseExport;
	}

	public override Type GetGUIHierarchyWindowType() {
		return typeof(GUIHierarchyWindowExerciseExport);
	}

	#region Availability

	static bool IsSelectableButton(ControlButtonStruct button) {
		return button != null && button.visible && button.type != ControlButtonType.Separator;
	}

	/// <summary>
	/// The views that show labels: every selectable control button, when the scene has labels.
	/// </summary>
	public virtual ControlButtonStruct[] GetControlButtonsWithTexts() {
		if (k.textManager.text2Ds.Length == 0 && k.textManager.text3Ds.Length == 0) {
			return new ControlButtonStruct[0];
		}
		return kControlButtons.buttons.Where(IsSelectableButton).ToArray();
	}

	/// <summary>
	/// The views that show hinted labels: every selectable control button, when a label has a hint.
	/// </summary>
	public virtual ControlButtonStruct[] GetControlButtonsWithHints() {
		if (!k.textManager.text2Ds.Any(t => t != null && t.HasHint())) {
			return new ControlButtonStruct[0];
		}
		return kControlButtons.buttons.Where(IsSelectableButton).ToArray();
	}

	/// <summary>
	/// The views that have an info page.
	/// </summary>
	public virtual ControlButtonStruct[] GetControlButtonsWithInfos() {
		return kControlButtons.buttons.Where(button => IsSelectableButton(button) && !string.IsNullOrEmpty(button.infoId)).ToArray();
	}

	public virtual bool HasDefaultQuiz() {
		return k.control.GetWindowQuiz().Any(windowQuiz => windowQuiz != null);
	}

	/// <summary>
	/// An exercise type can be picked (state) only when the scene has what it is made of: labels
	/// for Choice, Place and Pair, hints for YesNo, infos for Complete and Related, a quiz for Quiz.
	/// </summary>
	public virtual void CheckButtonAvailabilityByExerciseType() {
		foreach (WindowExerciseExportItem item in exerciseExportItems) {
			switch (item.type) {
				case ExerciseExportType.Choice:
				case ExerciseExportType.Place:
				case ExerciseExportType.Pair:
					item.state = GetControlButtonsWithTexts().Length > 0;
					break;
				case ExerciseExportType.YesNo:
					item.state = GetControlButtonsWithHints().Length > 0;
					break;
				case ExerciseExportType.Complete:
				case ExerciseExportType.Related:
					item.state = GetControlButtonsWithInfos().Length > 0;
					break;
				case ExerciseExportType.Quiz:
					item.state = HasDefaultQuiz();
					break;
				default:
					item.state = false;
					break;
			}
		}
	}

	#endregion

	#region Selection

	public virtual ExerciseExportType GetSelectedType() {
		return selectedType;
	}

	public virtual void ProcessItemButtonPress(ExerciseExportType type) {
		selectedType = type;
		selectedControlButton = null;
		UpdateReady();
	}

	/// <summary>
	/// Picks the view of the exercise: switches to the control button's view.
	/// </summary>
	public virtual void ProcessPanelItemPress(ExerciseExportType type, ControlButtonStruct controlButton) {
		selectedType = type;
		selectedControlButton = controlButton;
		int index = Array.IndexOf(kControlButtons.buttons, controlButton);
		if (index > -1) {
			k.controlButtons.ClickControlButton(index);
		}
		UpdateReady();
	}

	/// <summary>
	/// Labels must be shown for Choice, Place and Pair, a bold part must be selected on the info
	/// page for Complete (kInfoPage reports it through SetReady).
	/// </summary>
	public virtual void UpdateReady() {
		switch (selectedType) {
			case ExerciseExportType.Choice:
			case ExerciseExportType.Place:
			case ExerciseExportType.Pair:
				ready = kGlobals.texts;
				break;
			case ExerciseExportType.Complete:
				ready = false;
				break;
			case ExerciseExportType.None:
				ready = false;
				break;
			default:
				ready = true;
				break;
		}
	}

	public virtual void SetReady(bool _ready) {
		ready = _ready;
	}

	public virtual bool IsExportReady() {
		return ready && selectedType != ExerciseExportType.None;
	}

	/// <summary>
	/// In a Choice exercise the selected label is the right answer.
	/// </summary>
	public virtual kAsset GetSelectedTextRight() {
		if (k.textManager.GetSelectedText2D() != null) {
			return k.textManager.GetSelectedText2D();
		}
		return k.textManager.GetSelectedText3D();
	}

	/// <summary>
	/// In a Choice exercise the other labels of the view are the wrong answers.
	/// </summary>
	public virtual kAsset[] GetSelectedTextWrong() {
		kAsset right = GetSelectedTextRight();
		return GetTextsByCurrentCamera().Where(text => text != right).ToArray();
	}

	public virtual bool IsTextSelected(kAsset text) {
		return selectedType == ExerciseExportType.Choice && text != null && text == GetSelectedTextRight();
	}

	/// <summary>
	/// The labels shown in the current view: the visible 2D labels and the 3D labels visible for
	/// the current camera.
	/// </summary>
	public virtual kAsset[] GetTextsByCurrentCamera() {
		List<kAsset> texts = new List<kAsset>();
		foreach (kText2D text2D in k.textManager.text2Ds) {
			if (text2D != null && text2D.visible) {
				texts.Add(text2D);
			}
		}
		foreach (kText3D text3D in k.textManager.text3Ds) {
			if (text3D != null && text3D.visible && text3D.IsVisibleForCamera()) {
				texts.Add(text3D);
			}
		}
		return texts.ToArray();
	}

	/// <summary>
	/// Hints stay on screen while an exercise is captured, although the capture resizes the view.
	/// </summary>
	public virtual bool IsHintLocked() {
		return hintLocked;
	}

	#endregion

	#region Generate

	/// <summary>
	/// Captures the view in the style of the selected exercise; the image arrives in
	/// OnScreenshotCreated.
	/// </summary>
	public virtual void ProcessGenerateButtonPress() {
		if (IsExportReady()) {
			hintLocked = true;
			k.screenshotTool.GetScreenshot(gameObject, selectedType);
		}
	}

	/// <summary>
	/// Sends the captured image (Base64 PNG in _params[0]) with the exercise type and its data (JSON,
	/// Base64 encoded like the other texts of the messages, since the message does not escape it).
	/// </summary>
	public virtual void OnScreenshotCreated(object[] _params) {
		hintLocked = false;
		string imageData = Convert.ToString(_params[0]);

		JsonData state = new JsonData();
		state["type"] = selectedType.ToString();
		state["controlButton"] = selectedControlButton != null ? selectedControlButton.id : "";
		if (selectedType == ExerciseExportType.Choice) {
			state["right"] = GetTextLabel(GetSelectedTextRight());
			JsonData wrong = new JsonData();
			wrong.SetJsonType(JsonType.Array);
			foreach (kAsset text in GetSelectedTextWrong()) {
				wrong.Add(GetTextLabel(text));
			}
			state["wrong"] = wrong;
		}

		k.telriLiaJsonInspector.AddExerciseDropFunction(imageData, selectedType.ToString(), kConverter.EncodeBase64(state.ToJson()), targetTool);
		k.service.SendMsgToTelriLia();
	}

	static string GetTextLabel(kAsset text) {
		if (text is kText2D) {
			return (text as kText2D).GetRawText();
		}
		if (text is kText3D) {
			return (text as kText3D).GetRawText();
		}
		return "";
	}

	#endregion

	public override void OnLanguageChanged(object[] _params) {
		base.OnLanguageChanged(_params);
		UpdateTexts();
	}
}
