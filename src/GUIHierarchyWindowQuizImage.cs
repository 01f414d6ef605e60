/*
 * Builds a quiz window that stacks an image, a name caption, a thin separator line and an answer
 * caption, centred in quizWrapper, and it hides the show-questions button. InitializeHierarchy
 * reuses any image, wrappers or separator already assigned and creates the missing ones. It then
 * applies the stored texture, name and answer. SetImage, SetLabel and SetAnswer store their value
 * and push it into the element only if that element exists, so they can be called before or after
 * the hierarchy is built. SetQuestion drops any answer list and restarts the content change only
 * for new text, and RandomizeButtons keeps the buttons in their given order.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

//GUIHierarchyWindowQuizImage
//Inherits: GUIHierarchyWindowQuiz

[Serializable]
public class GUIHierarchyWindowQuizImage : GUIHierarchyWindowQuiz
{
	//Variables

	public GUIHierarchyImage imageElement;
	/// <summary>
	/// Kept so that a texture given before the image element exists is applied once
	/// InitializeHierarchy calls SetImage.
	/// </summary>
	public Texture2D imageTexture;

	/// <summary>
	/// An empty string leaves the name label's initial text in place during InitializeHierarchy,
	/// whereas SetLabel writes whatever it is given.
	/// </summary>
	public string nameString;
	public GUIHierarchyElement nameLabelWrapper;
	public GUIHierarchyLabel nameLabel;

	public string answerString;
	public GUIHierarchyElement answerLabelWrapper;
	public GUIHierarchyLabel answerLabel;

	public GUIHierarchyImage nameSeparator;

    //Functions

	protected float imageScale;

    public override void Awake()
    {
        base.Awake();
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


    public override bool InitializationRequirementsMet()
    {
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



		// Registers the image, both wrappers and both labels after the base initialization; the
		// separator is not registered here.
		this.AddHierarchyElement(this.imageElement);
		this.AddHierarchyElement(this.nameLabelWrapper);
		this.AddHierarchyElement(this.nameLabel);
		this.AddHierarchyElement(this.answerLabelWrapper);
		this.AddHierarchyElement(this.answerLabel);

    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
    }

    public override void InitializeHierarchy()
    {
        this.widthReference = GUIHierarchyWindowSizeReference.Window;
        base.InitializeHierarchy();

		// The quiz wrapper stacks its children vertically and centred without stretching them to
		// full width, so the image keeps its computed width.
		this.quizWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.quizWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		this.quizWrapper.layoutGroupSettings.childAlignmentMirror = true;
		this.quizWrapper.layoutGroupSettings.childForceExpandWidth = false;
		this.quizWrapper.SetVerticalLayoutGroup(this.quizWrapper.layoutGroupSettings);



		if (this.imageElement == null)
		{
			this.imageElement = this.manager.CreateGUIHierarchyImage("imageElement", this.quizWrapper.transform, "");
		}
		this.imageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

		this.imageElement.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		this.imageElement.SetVerticalLayoutGroup(this.imageElement.layoutGroupSettings);

		// Applies a texture assigned before this point; with no texture, SetImage only stores
		// null.
		this.SetImage(this.imageTexture);



		if (this.nameLabelWrapper == null)
		{
			this.nameLabelWrapper = this.manager.CreateGUIHierarchyElement("nameLabelWrapper", this.quizWrapper.transform);
		}
		this.nameLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        this.nameLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 10);
        this.nameLabelWrapper.layoutGroupSettings.paddingMirror = true;
        this.nameLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        this.nameLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
        this.nameLabelWrapper.SetHorizontalLayoutGroup(this.nameLabelWrapper.layoutGroupSettings);

		// Unlike the wrapper, the name label is created every time this method runs, not only when
		// missing.
		this.nameLabel = this.manager.CreateGUIHierarchyLabel("nameLabel", this.nameLabelWrapper.transform, "label");

		
		// An empty name keeps the label's initial text.
		if (this.nameString != "")
		{
			this.nameLabel.label.SetNewText(this.nameString);
		}

		if (this.nameSeparator == null)
		{
			this.nameSeparator = this.manager.CreateGUIHierarchyImage("nameSeparator", this.quizWrapper.transform, "GUI Help Link");
		}
		this.nameSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// A 1-unit minimum height with flexible width draws the separator as a thin full-width
		// line.
		this.nameSeparator.layoutElementSettings.minHeight = 1.0f;
		this.nameSeparator.layoutElementSettings.flexibleWidth = 1.0f;
		this.nameSeparator.SetLayoutElement(this.nameSeparator.layoutElementSettings);

		this.nameSeparator.contentSizeFitter = this.nameSeparator.gameObject.AddComponent<ContentSizeFitter>();
		this.nameSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		this.nameSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

		if (this.answerLabelWrapper == null)
		{
			this.answerLabelWrapper = this.manager.CreateGUIHierarchyElement("answerLabelWrapper", this.quizWrapper.transform);
		}

		this.answerLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Padding only on top separates the answer from the line above it.
        this.answerLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 0);
        this.answerLabelWrapper.layoutGroupSettings.paddingMirror = true;
        this.answerLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        this.answerLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
        this.answerLabelWrapper.SetHorizontalLayoutGroup(this.answerLabelWrapper.layoutGroupSettings);

		this.answerLabel = this.manager.CreateGUIHierarchyLabel("answerLabel", this.answerLabelWrapper.transform, "label");

		// An empty answer keeps the label's initial text.
		if (this.answerString != "")
		{
			this.answerLabel.label.SetNewText(this.answerString);
		}

    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

	public virtual void SetAnswer(string _answer)
	{
		this.answerString = _answer;
		// The guard lets SetAnswer run before InitializeHierarchy; the stored answerString is
		// applied there later.
		if (this.answerLabel != null)
		{
			this.answerLabel.label.SetNewText(this.answerString);
		}
	}

	public virtual void SetLabel(string _nameString)
	{
		this.nameString = _nameString;
		// The guard lets SetLabel run before InitializeHierarchy; the stored nameString is applied
		// there later.
		if (this.nameLabel != null)
		{
			this.nameLabel.label.SetNewText(this.nameString);
		}
	}

	public virtual void SetImage(Texture2D _imageTexture)
	{
		this.imageTexture = _imageTexture;

		if (this.imageTexture != null)
		{
			if (this.imageElement != null)
			{
					// The scale fits the texture width to the window width less the content outer
					// width. For example, width 400, outer width 40 and a 720 by 480 texture give
					// a scale of 360/720 = 0.5 and a preferred size of 360 by 240.
					this.imageScale = (float)(this.width-this.GetContentOuterWidth()+0.00f)/(float)this.imageTexture.width;

					this.imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					this.imageElement.layoutElementSettings.preferredHeight = (float)this.imageTexture.height*this.imageScale;
					this.imageElement.layoutElementSettings.preferredWidth = (float)this.imageTexture.width*this.imageScale;
					// Height is capped at 200 with the aspect ratio kept: continuing the example,
					// 240 exceeds 200, so the size becomes 200 high and 720/480*200 = 300 wide.
					if (this.imageElement.layoutElementSettings.preferredHeight > 200)
					{
						this.imageElement.layoutElementSettings.preferredHeight = 200;
						this.imageElement.layoutElementSettings.preferredWidth =(float)this.imageTexture.width/(float)this.imageTexture.height*200;
					}
					this.imageElement.SetLayoutElement(this.imageElement.layoutElementSettings);

					// A RenderTexture is given to SetRawImage, and other textures go through the
					// manager's SetupImage.
					if (this.imageTexture.GetType() != typeof(RenderTexture))
					{
						this.manager.SetupImage(this.imageElement, this.imageTexture);
					}
					else
					{
						this.imageElement.SetRawImage(this.imageTexture);
					}
			}
		}
	}

	public override void SetQuestion(string s)
	{
		// A question set here carries no answers, and -1 marks that no answer is correct.
		this.newAnswers = new string[0];
		this.newCorrectAnswer = -1;

		// Passing the same text again starts no content change, so repeated calls leave the window
		// as it is.
		if (this.newQuestion != s)
		{
			this.newQuestion = s;
			this.StartContentChange();
		}
	}

	public override void RandomizeButtons()
    {
        int i;

        // Produces the identity order from 0 up to buttons.Length minus 1, so 3 buttons give {0,
        // 1, 2} and no buttons give an empty array.
        this.buttonIndexes = new int[0];

        for (i = 0; i < this.buttons.Length; i ++)
        {
            this.buttonIndexes = this.buttonIndexes.Concat(new int[]{i}).ToArray();
        }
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
