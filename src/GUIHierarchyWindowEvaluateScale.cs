/*
 * Builds the result screen of a scale game. It is a stack of text labels (a restart note, two
 * measures, and one label per outcome) followed by a restart button with a separator line. Label
 * texts are kept in string fields, so AddText can record text at any time and InitializeHierarchy
 * applies the stored strings when it creates the labels. SetResult hides every outcome and measure
 * label, then shows only the one matching the result. A restart click is forwarded to the
 * WindowEvaluateScale component found on the custom window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyWindowEvaluateScale : GUIHierarchyWindow
{
    /// <summary>
    /// Last result passed to SetResult; InitializeHierarchy reapplies it once the labels exist.
    /// </summary>
    public LogicScaleGameResult result;

    public string doneText;
    public string allText;
    public string wrongText;
    public string correctText;

    public string evaluationText;
    public string restartButtonText;

	/// <summary>
	/// Stored texts for the labels below. AddText updates them and InitializeHierarchy reads them.
	/// </summary>
	public string restartLabelString = "";
	public string measure1LabelString = "";
	public string measure2LabelString = "";
	public string flawlessLabelString = "";
	public string goodLabelString = "";
	public string wrongLabelString = "";
	public string luckyLabelString = "";

    public GUIHierarchyLabel restartLabel;
    public GUIHierarchyLabel measure1Label;
    public GUIHierarchyLabel measure2Label;
    public GUIHierarchyLabel flawlessLabel;
    public GUIHierarchyLabel goodLabel; 
    public GUIHierarchyLabel wrongLabel;
    public GUIHierarchyLabel luckyLabel;

    public GUIHierarchyImage separator;

    public GUIHierarchyButton restartButton;

    public WindowEvaluateScale windowEvaluateScale;

	public override void Awake()
	{
		base.Awake();
    }

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();
	}

	public override bool InitializationRequirementsMet()
	{
		return (!initialized);
	}

	public override bool ReadyToInitialize()
	{
		return (InitializationAllowed() && InitializationRequirementsMet());
	}

	public override void Initialize()
	{
		base.Initialize();
    }

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();

		// The component may be missing, which is why OnButtonClick checks for null before using
		// it.
		windowEvaluateScale = customWindow.gameObject.GetComponent<WindowEvaluateScale>();
	}

	///////////////////////////////////////////
	/// Hierarchy
	///////////////////////////////////////////

	public override void InitializeHierarchy()
	{
		// Alignment and width reference are set before base.InitializeHierarchy so the base layout
		// uses them.
		horizontalAlign = HorizontalAlign.Center;
		verticalAlign = VerticalAlign.Center;
        widthReference = GUIHierarchyWindowSizeReference.Window;

        base.InitializeHierarchy();
   
        // Labels are added to contentWrapper in display order, and each gets its stored string
        // right away.
        restartLabel = manager.CreateGUIHierarchyLabel("restartLabel",contentWrapper.transform,"Quiz Game Question Label");
        SetText(restartLabel,restartLabelString);

        measure1Label = manager.CreateGUIHierarchyLabel("measure1Label",contentWrapper.transform,"Quiz Game Question Label");
        SetText(measure1Label,measure1LabelString);
    
        measure2Label = manager.CreateGUIHierarchyLabel("measure2Label",contentWrapper.transform,"Quiz Game Question Label");
        SetText(measure2Label,measure2LabelString);
    
        flawlessLabel = manager.CreateGUIHierarchyLabel("flawlessLabel",contentWrapper.transform,"Quiz Game Question Label");
        SetText(flawlessLabel,flawlessLabelString);
    
        goodLabel = manager.CreateGUIHierarchyLabel("goodLabel",contentWrapper.transform,"Quiz Game Question Label");
        SetText(goodLabel,goodLabelString);
    
        wrongLabel = manager.CreateGUIHierarchyLabel("wrongLabel",contentWrapper.transform,"Quiz Game Question Label");
        SetText(wrongLabel,wrongLabelString);
    
        luckyLabel = manager.CreateGUIHierarchyLabel("luckyLabel",contentWrapper.transform,"Quiz Game Question Label");
        SetText(luckyLabel,luckyLabelString);
   
        // Runs after all labels exist so the visibility for the current result is applied.
        // measure1 and measure2 end up hidden here, while restartLabel stays visible.
        SetResult(result);

        // The button is a vertical column: 15 top padding, then a 1-unit separator line, spacing
        // 5, then the 30-unit-tall label, all stretched to full width.
        restartButton = manager.CreateGUIHierarchyButton("restartButton",contentWrapper.transform,"","");
        restartButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		restartButton.layoutGroupSettings.padding = new RectOffset(0,0,15,0);
        restartButton.layoutGroupSettings.paddingMirror = true;
        restartButton.layoutGroupSettings.spacing = 5;
        restartButton.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
        restartButton.layoutGroupSettings.childAlignmentMirror = true;
        restartButton.layoutGroupSettings.childForceExpandWidth = true;
        restartButton.SetVerticalLayoutGroup(restartButton.layoutGroupSettings);

        separator = manager.CreateGUIHierarchyImage("separator",restartButton.transform,"GUI Help Link");
        separator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        separator.layoutElementSettings.preferredHeight = 1;
        separator.SetLayoutElement(separator.layoutElementSettings);

        restartButton.label = manager.CreateGUIHierarchyLabel("restartButtonLabel",restartButton.transform,"Evaluate Button Restart");
        restartButton.label.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        restartButton.label.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
        restartButton.label.layoutGroupSettings.childAlignmentMirror = true;
        restartButton.label.layoutGroupSettings.childForceExpandWidth = true;
        restartButton.label.SetHorizontalLayoutGroup(restartButton.label.layoutGroupSettings);
        restartButton.label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        restartButton.label.layoutElementSettings.preferredHeight = 30;
        restartButton.label.SetLayoutElement(restartButton.label.layoutElementSettings);

        // Clicks go to this GameObject's OnButtonClick, and the label plays the button-click
        // animation clip.
        restartButton.SetClickCallbackObject(gameObject);
        restartButton.label.AddAnimationStateData(manager.assetDatabase.animationClips.buttonClick,null);
        restartButton.clickAnimation = true;

        // The button label is fed by restartButtonText, not restartLabelString; AddText's
        // "restart" id sets this one.
        SetText(restartButton.label,restartButtonText);
    }

    public override void Hide()
    {				
        Debug.Log(gameObject.name + " - Hide");

        base.Hide();
    }

    public virtual void SetTexture(Texture2D _texture)
    {
    }

    public virtual void SetEvaluationText(string text)
    {
    }

    /// <summary>
    /// Does nothing when the element or its text component is missing, so AddText can be called
    /// before the hierarchy is built. The stored string is applied later.
    /// </summary>
    public virtual void SetText(GUIHierarchyLabel labelElement, string text)
    {
        if(labelElement != null && labelElement.label != null)
        {
            labelElement.label.SetText(text);
        }
    }

    public virtual void SetResult(LogicScaleGameResult _result)
    {
        // Every outcome label and both measure labels are hidden first, then at most one is shown.
        // Example: Wrong leaves only wrongLabel visible, and a result matching none of the four
        // branches leaves all of them hidden.
        result      = _result;

        if(measure1Label != null)
        {
            measure1Label.gameObject.SetActive(false);
        }

        if(measure2Label != null)
        {
            measure2Label.gameObject.SetActive(false);
        }

        if(flawlessLabel != null)
        {
            flawlessLabel.gameObject.SetActive(false);
        }

        if(goodLabel != null)
        {
            goodLabel.gameObject.SetActive(false);
        }

        if(wrongLabel != null)
        {
            wrongLabel.gameObject.SetActive(false);
        }
        
        if(luckyLabel != null)
        {
            luckyLabel.gameObject.SetActive(false);
        }

        if(result == LogicScaleGameResult.Good) 
        {
            if(goodLabel != null)
            {
                goodLabel.gameObject.SetActive(true);
            }
        }
        else if(result == LogicScaleGameResult.Wrong)
        {
            if(wrongLabel != null)
            {
                wrongLabel.gameObject.SetActive(true);
            }
        }
        else if(result == LogicScaleGameResult.Flawless)
        {
            if(flawlessLabel != null)
            {
                flawlessLabel.gameObject.SetActive(true);
            }
        }
        else if(result == LogicScaleGameResult.Lucky)
        {
            if(luckyLabel != null)
            {
                luckyLabel.gameObject.SetActive(true);
            }
        }
    }

    public virtual void SetScorePercent(int _percent)
    {
    }

    public virtual void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion)
    {
    }

    public virtual void AddText(string id, string text)
    {
        // Unknown ids are ignored. Each case sets the live label, if it exists, and the stored
        // string, so text that arrives before InitializeHierarchy is not lost.
        switch(id)
        {
            case "measure1":
                SetText(measure1Label,text);
                measure1LabelString = text;
                break;

            case "measure2":
                SetText(measure2Label,text);
                measure2LabelString = text;
                break;

            case "flawless":
                SetText(flawlessLabel,text);
                flawlessLabelString = text;
                break;

            case "good":
                SetText(goodLabel,text);
                goodLabelString = text;
                break;

            case "wrong":
                SetText(wrongLabel,text);
                wrongLabelString = text;
                break;

            case "lucky":
                SetText(luckyLabel,text);
                luckyLabelString = text;
                break;

            case "restart":
                // The text is stored even when there is no button yet, so InitializeHierarchy can
                // still use it.
                restartButtonText = text;
                
                if(restartButton != null && restartButton.label != null)
                {
                    SetText(restartButton.label,text);
                }
                
                break;
        }
    }

    public override void OnButtonClick(object[] _params)
	{
		base.OnButtonClick(_params);

		// _params holds the pointer event at index 0 and the clicked button at index 1.
		PointerEventData eventData = (PointerEventData)_params[0]; 
        GUIHierarchyButton button       = (GUIHierarchyButton)_params[1];

		if(button == restartButton)
		{
            // Without a WindowEvaluateScale on the custom window, the click is ignored.
            if(windowEvaluateScale != null)
            {
                windowEvaluateScale.DoRestartClick();
            }
		}
    }

    public override void UpdateSprite()
	{
		base.UpdateSprite();
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // manager is assigned before the parameterless SetManager so that the base setup and later
        // Create calls can use it.
        manager = _manager;
        SetManager();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public override void SetupAutoLayout()
	{
		base.SetupAutoLayout();
	}
 
    public override void UpdateAutoLayout() 
    {
		base.UpdateAutoLayout();
    }

	public override void LateUpdateAutoLayout() 
	{      
		base.LateUpdateAutoLayout();
    }

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
	{
      	base.ForceUpdateAutoLayout(changeType);
	}

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

	public override void StartContentChange()
	{
   		base.StartContentChange();
    }

    public override void DoContentChange()
    {
   		base.DoContentChange();
    }

    public override void EndContentChange()
    {
   		base.EndContentChange();
    }
}
