/*
 * Builds an evaluation window with a centered text label and a restart button, and passes restart
 * clicks on to a WindowEvaluateSoma component on the custom window's game object.
 * InitializeHierarchy creates both elements under contentWrapper and fills them from
 * goodLabelString and restartButtonText. AddText changes either text by id and keeps the matching
 * string field in step, so it works both before and after the hierarchy exists. SetTexture,
 * SetEvaluationText, SetScorePercent and SetScores are empty virtual hooks, and most other
 * overrides only call the GUIHierarchyWindow base. windowEvaluateSoma is filled in
 * InitializeCustomWindow; while it is null, restart clicks do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyWindowEvaluateSoma : GUIHierarchyWindow
{
  public string                   doneText;
  public string                   allText;
  public string                   wrongText;
  public string                   correctText;
  public string                   evaluationText;
  public string                   restartButtonText;
  /// <summary>
  /// Defaults to empty so the label gets a defined text in InitializeHierarchy even if
  /// AddText("good") never ran.
  /// </summary>
  public string                   goodLabelString = "";
  public GUIHierarchyLabel        goodLabel;
  public GUIHierarchyImage        separator;
  public GUIHierarchyButton       restartButton;
  /// <summary>
  /// Target of restart clicks, looked up in InitializeCustomWindow.
  /// </summary>
  public WindowEvaluateSoma       windowEvaluateSoma;

  public override void Awake()
  {
    base.Awake();
  } // Awake

  public override void Start()
  {
    base.Start();
  } // Start

  public override void Update()
  {
    base.Update();
  } // Update

  public override bool InitializationRequirementsMet()
  {
    // Returns true only while initialized is false.
    return initialized == false;
  } // InitializationRequirementsMet

  public override bool ReadyToInitialize()
  {
    // Both the base permission and the not-yet-initialized check must hold.
    return InitializationAllowed() && InitializationRequirementsMet();
  } // ReadyToInitialize

  public override void Initialize()
  {
    base.Initialize();
  } // Initialize

  public override void InitializeCustomWindow()
  {
    base.InitializeCustomWindow();
    // GetComponent yields null when the custom window has no WindowEvaluateSoma, and OnButtonClick
    // then skips the restart call.
    windowEvaluateSoma = customWindow.gameObject.GetComponent<WindowEvaluateSoma>();
  } // InitializeCustomWindow

  public override void InitializeHierarchy()
  {
    // Alignment and width reference are set before base.InitializeHierarchy runs, so they are in
    // place while the base builds the window.
    horizontalAlign = HorizontalAlign.Center;
    verticalAlign = VerticalAlign.Center;

    widthReference = GUIHierarchyWindowSizeReference.Window;
    base.InitializeHierarchy();

    goodLabel = manager.CreateGUIHierarchyLabel("goodLabel", contentWrapper.transform, "Quiz Game Question Label");
    SetText(goodLabel, goodLabelString);

    // Created with empty strings; its label is built separately below so it can get its own layout
    // settings.
    restartButton = manager.CreateGUIHierarchyButton("restartButton", contentWrapper.transform, "", "");
    restartButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    // RectOffset is left, right, top, bottom: 15 units of top padding separate the button from the
    // label above it.
    restartButton.layoutGroupSettings.padding = new RectOffset(0, 0, 15, 0);
    restartButton.layoutGroupSettings.paddingMirror = true;
    restartButton.layoutGroupSettings.spacing = 5.0f;
    restartButton.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
    restartButton.layoutGroupSettings.childAlignmentMirror = true;
    restartButton.layoutGroupSettings.childForceExpandWidth = true;
    restartButton.SetVerticalLayoutGroup(restartButton.layoutGroupSettings);

    // Parented to the button before the label, so in the button's vertical layout this 1-unit-high
    // image sits above the label text as a thin line.
    separator = manager.CreateGUIHierarchyImage("separator", restartButton.transform, "GUI Help Link");
    separator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    separator.layoutElementSettings.preferredHeight = 1;
    separator.SetLayoutElement(separator.layoutElementSettings);

    restartButton.label = manager.CreateGUIHierarchyLabel("restartButtonLabel", restartButton.transform, "Evaluate Button Restart");
    restartButton.label.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
    restartButton.label.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
    restartButton.label.layoutGroupSettings.childAlignmentMirror = true;
    restartButton.label.layoutGroupSettings.childForceExpandWidth = true;
    restartButton.label.SetHorizontalLayoutGroup(restartButton.label.layoutGroupSettings);
    restartButton.label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
    restartButton.label.layoutElementSettings.preferredHeight = 30;
    restartButton.label.SetLayoutElement(restartButton.label.layoutElementSettings);
    // Clicks are delivered to this window's game object, which is how OnButtonClick below receives
    // them.
    restartButton.SetClickCallbackObject(gameObject);
    restartButton.label.AddAnimationStateData(manager.assetDatabase.animationClips.buttonClick, null);
    restartButton.clickAnimation = true;

    // Applied after the label exists; AddText("restart") before this point only stored the string.
    SetText(restartButton.label, restartButtonText);
  } // InitializeHierarchy

  public override void Hide()
  {
    Debug.Log(gameObject.name + " - Hide");
    base.Hide();
  } // Hide

  public virtual void SetTexture(Texture2D _texture)
  {
  } // SetTexture

  public virtual void SetEvaluationText(string text)
  {
  } // SetEvaluationText

  public virtual void SetText(GUIHierarchyLabel labelElement, string text)
  {
    // Missing element or inner label means the text is silently dropped, which lets AddText run
    // before InitializeHierarchy.
    if (labelElement != null && labelElement.label != null)
    {
      labelElement.label.SetText(text);
    } // if
  } // SetText

  public virtual void SetScorePercent(int _percent)
  {
  } // SetScorePercent

  public virtual void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion)
  {
  } // SetScores

  public virtual void AddText(string id, string text)
  {
    // Ids other than "good" and "restart" are ignored. Example: AddText("restart", "Again") before
    // InitializeHierarchy stores "Again" in restartButtonText, and InitializeHierarchy later shows
    // it on the button.
    switch (id)
    {
      case "good":

        SetText(goodLabel, text);
        // Stored even when goodLabel is not built yet, so a later InitializeHierarchy shows this
        // text.
        goodLabelString = text;
        break;

      case "restart":

        restartButtonText = text;
        if (restartButton != null && restartButton.label != null)
        {
          SetText(restartButton.label, text);
        } // if
        break;
    } // switch
  } // AddText

  public override void OnButtonClick(object[] _params)
  {
    base.OnButtonClick(_params);

    // _params must hold a PointerEventData at index 0 and a GUIHierarchyButton at index 1; other
    // types make these casts throw InvalidCastException.
    var pointerEventData = (PointerEventData) _params[0];
    var buttonObject = (GUIHierarchyButton) _params[1];

    // Reference comparison, so only the button created in InitializeHierarchy triggers the
    // restart.
    if (buttonObject == restartButton && windowEvaluateSoma != null)
    {
      windowEvaluateSoma.DoRestartClick();
    } // if
  } // OnButtonClick

  public override void UpdateSprite()
  {
    base.UpdateSprite();
  } // UpdateSprite

  public override void SetManager(GUIHierarchyManager _manager)
  {
    // Stores the manager first so the parameterless overload and the base see it.
    manager = _manager;
    SetManager();
  } // SetManager

  public override void SetManager()
  {
    base.SetManager();
  } // SetManager

  public override void SetupAutoLayout()
  {
    base.SetupAutoLayout();
  } // SetupAutoLayout

  public override void UpdateAutoLayout()
  {
    base.UpdateAutoLayout();
  } // UpdateAutoLayout

  public override void LateUpdateAutoLayout()
  {
    base.LateUpdateAutoLayout();
  } // LateUpdateAutoLayout

  public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
  {
    base.ForceUpdateAutoLayout(changeType);
  } // ForceUpdateAutoLayout

  public override void UpdateLayoutOrientation()
  {
    base.UpdateLayoutOrientation();
  } // UpdateLayoutOrientation

  public override void StartContentChange()
  {
    base.StartContentChange();
  } // StartContentChange

  public override void DoContentChange()
  {
    base.DoContentChange();
  } // DoContentChange

  public override void EndContentChange()
  {
    base.EndContentChange();
  } // EndContentChange
} // GUIHierarchyWindowEvaluateSoma
