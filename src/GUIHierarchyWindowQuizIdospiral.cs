/*
 * Builds a quiz window whose buttons area holds two stacked blocks, each a header button between
 * two thin separators followed by a centred text label, and fills them with an event question and
 * a year question. InitializeHierarchy runs the base setup and then calls AddBlock twice, so block
 * 0 carries the event pair and block 1 the year pair. SetQuestionEvent and SetQuestionYear record
 * their strings in fields and write them into the matching block only when that block already
 * exists. If they are called earlier, they only update the fields. The remaining overrides pass
 * straight through to the base quiz window.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

//GUIHierarchyWindowQuizIdospiral
//Inherits: GUIHierarchyWindowQuiz

[Serializable]
public class GUIHierarchyWindowQuizIdospiral : GUIHierarchyWindowQuiz
{
	//Variables

	public GUIHierarchyWindowQuizIdospiralBlock[] blocks = new GUIHierarchyWindowQuizIdospiralBlock[0];

	/// <summary>
	/// Looked up on the custom window's GameObject in InitializeCustomWindow; GetComponent leaves
	/// it null when that component is not present.
	/// </summary>
	public WindowQuizIdospiral windowQuizIdospiral;

	//Event question 
	public string questionEvent = "";
	/// <summary>
	/// The plain and raw copies receive identical values in SetQuestionEvent; the raw ones are what
	/// get written into block 0's labels.
	/// </summary>
	public string rawQuestionEvent = "";
	public string questionEventHeader = "";
	public string rawQuestionEventHeader = "";

	//Year question 
	public string questionYear = "";
	/// <summary>
	/// Same pairing as the event fields, written by SetQuestionYear and shown in block 1.
	/// </summary>
	public string rawQuestionYear = "";
	public string questionYearHeader = "";
	public string rawQuestionYearHeader = "";

    //Functions

    public override void Awake()
    {
        base.Awake();
        // Set after base.Awake so it overrides whatever value the base class assigns.
        this.useShowQuestionsButton = false;
    }

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
    {
        base.Update();    
    }


	public override bool IsQuestionValid()
	{
		// Every question is accepted as valid, whatever its content.
		return (true);
	}


    public override bool InitializationRequirementsMet()
    {
        // Only the initialized flag is checked, so once it is set this window no longer reports
        // that it is ready to initialize.
        return
        (
            this.initialized == false
        );
    }

    public override bool ReadyToInitialize()
    {
        return
        (
            this.InitializationAllowed()
            &&
            this.InitializationRequirementsMet()
        );
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
        // customWindow is dereferenced without a null check, so the base call must already have
        // set it.
        this.windowQuizIdospiral = this.customWindow.gameObject.GetComponent<WindowQuizIdospiral>();
    }

    public override void InitializeHierarchy()
    {
        // Set before the base call so the base hierarchy setup sizes against the window.
        this.widthReference = GUIHierarchyWindowSizeReference.Window;
        base.InitializeHierarchy();


		// The order matters: the setters address blocks by index, 0 for the event question and 1
		// for the year question.
		this.AddBlock();
		this.AddBlock();
    }

	public void AddBlock()
	{
		// Creates one block under buttonsWrapper in this order: upper separator, header button
		// with a label, lower separator, then a wrapper holding the text label. The parts are
		// stored in a new block that is appended to blocks.
		GUIHierarchyWindowQuizIdospiralBlock block = new GUIHierarchyWindowQuizIdospiralBlock();

		//Separator
		GUIHierarchyImage upperSeparator = this.manager.CreateGUIHierarchyImage("upperSeparator", this.buttonsWrapper.transform, "GUI Help Link");
		upperSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// A 1-unit minimum height with flexible width makes the separator a thin full-width line.
		upperSeparator.layoutElementSettings.minHeight = 1.0f;
		upperSeparator.layoutElementSettings.flexibleWidth = 1.0f;
		upperSeparator.SetLayoutElement(upperSeparator.layoutElementSettings);

		// Vertical fit to preferred size keeps the separator at its layout height, while its width
		// is left to the parent.
		upperSeparator.contentSizeFitter = upperSeparator.gameObject.AddComponent<ContentSizeFitter>();
		upperSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		upperSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		GUIHierarchyButton headerButton = this.manager.CreateGUIHierarchyButton("headerButton", this.buttonsWrapper.transform, "GUI Window Button Highlight", "");
		// Clicks on the header are reported to this window's GameObject.
		headerButton.SetClickCallbackObject(this.gameObject);

		

		headerButton.label = this.manager.CreateGUIHierarchyLabel("textLabel_", headerButton.rectTransform, "label");
		headerButton.label.fontData.alignment = TextAnchor.MiddleCenter;
		
		headerButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // RectOffset takes left, right, top, bottom, so the header text gets 10 units at each side
        // and 5 above and below.
        headerButton.layoutGroupSettings.padding = new RectOffset(10, 10, 5, 5);
        headerButton.layoutGroupSettings.paddingMirror = true;
        headerButton.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        headerButton.layoutGroupSettings.childAlignmentMirror = true;
        headerButton.SetHorizontalLayoutGroup(headerButton.layoutGroupSettings);

		GUIHierarchyImage lowerSeparator = this.manager.CreateGUIHierarchyImage("lowerSeparator", this.buttonsWrapper.transform, "GUI Help Link");
		lowerSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		lowerSeparator.layoutElementSettings.minHeight = 1.0f;
		lowerSeparator.layoutElementSettings.flexibleWidth = 1.0f;
		lowerSeparator.SetLayoutElement(lowerSeparator.layoutElementSettings);

		lowerSeparator.contentSizeFitter = lowerSeparator.gameObject.AddComponent<ContentSizeFitter>();
		lowerSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		lowerSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;


		// Only these three parts and the text label are added as graphics; the text wrapper is
		// not.
		this.AddHierarchyGraphic(upperSeparator);
		this.AddHierarchyGraphic(headerButton);
		this.AddHierarchyGraphic(lowerSeparator);

		GUIHierarchyElement textLabelWrapper = this.manager.CreateGUIHierarchyElement("textLabelWrapper", this.buttonsWrapper.transform);
		textLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        textLabelWrapper.layoutGroupSettings.padding = new RectOffset(4, 4, 5, 5);
        textLabelWrapper.layoutGroupSettings.paddingMirror = true;
        textLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        textLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
        textLabelWrapper.SetHorizontalLayoutGroup(textLabelWrapper.layoutGroupSettings);

		GUIHierarchyLabel textLabel = this.manager.CreateGUIHierarchyLabel("textLabel_", textLabelWrapper.rectTransform, "label");
		this.AddHierarchyGraphic(textLabel);
		textLabel.fontData.alignment = TextAnchor.MiddleCenter;

		block.headerButton = headerButton;
		block.textLabelWrapper = textLabelWrapper;
		block.textLabel = textLabel;
		block.upperSeparator = upperSeparator;
		block.lowerSeparator = lowerSeparator;

		// Concat builds a new array one longer than the old one, so the first call yields length 1
		// and the second length 2.
		this.blocks = this.blocks.Concat(new GUIHierarchyWindowQuizIdospiralBlock[]{block}).ToArray();
	}

	public virtual void SetQuestionEvent(string header, string text)
	{
		// Text "abc" becomes "\nabc\n", which gives an empty line above and below the question in
		// the label.
		this.questionEvent = "\n"+text+"\n"; 
		this.rawQuestionEvent = "\n"+text+"\n"; 

		this.questionEventHeader = header;
		this.rawQuestionEventHeader = header;

		// Guards index 0, so a call made before InitializeHierarchy only stores the strings.
		if (this.blocks.Length != 0)
		{
			// The label data is created on first use so SetNewText has an object to write into.
			if (this.blocks[0].headerButton.label.label == null)
			{
				this.blocks[0].headerButton.label.label = new GUITextData();
			}
			this.blocks[0].headerButton.label.label.SetNewText(this.rawQuestionEventHeader);

			if (this.blocks[0].textLabel.label == null)
			{
				this.blocks[0].textLabel.label = new GUITextData();
			}
			this.blocks[0].textLabel.label.SetNewText(this.rawQuestionEvent);
		}

	}

	public virtual void SetQuestionYear(string header, string text)
	{
		// Logs the call to the Unity console, with a rich-text colour tag around the message.
		Debug.Log("<color=white>"+this.gameObject.name+" SetQuestionYear  "+header+" "+text+" </color>");
		this.questionYear = "\n"+text+"\n"; 
		this.rawQuestionYear = "\n"+text+"\n"; 

		this.questionYearHeader = header;
		this.rawQuestionYearHeader = header;

		// Needs at least two blocks because the year pair lives at index 1.
		if (this.blocks.Length > 1)
		{
			if (this.blocks[1].headerButton.label.label == null)
			{
				this.blocks[1].headerButton.label.label = new GUITextData();
			}
			this.blocks[1].headerButton.label.label.SetNewText(this.rawQuestionYearHeader);

			if (this.blocks[1].textLabel.label == null)
			{
				this.blocks[1].textLabel.label = new GUITextData();
			}
			this.blocks[1].textLabel.label.SetNewText(this.rawQuestionYear);
		}
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}


	public override void SetManager(GUIHierarchyManager _manager)
	{
		// Stores the new manager first, then runs the parameterless version, which defers to the
		// base.
		this.manager = _manager;
		this.SetManager();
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
