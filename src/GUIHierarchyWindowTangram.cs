/*
 * Builds a quiz window that stacks an image, a name row, a thin separator and an answer row in a
 * centered vertical column, and adds a footer with score counters and previous/next step buttons.
 * Update keeps looking for a WindowTangram component on the custom window until it finds one, then
 * passes this object to it. InitializeHierarchy creates the wrappers that SetLabel and SetAnswer
 * reveal, so it must run before either of them. The name, separator and answer rows start hidden
 * and appear only when text is pushed in. SetImage scales the picture to the usable window width
 * and caps its height at 200 units.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Linq;
using LitJson;

public class GUIHierarchyWindowTangram : GUIHierarchyWindowQuiz
{
	// GUI
	public GUIHierarchyImage imageElement;
	/// <summary>
	/// InitializeHierarchy passes this to SetImage, so a texture assigned before the hierarchy is
	/// built appears as soon as it exists.
	/// </summary>
	public Texture2D imageTexture;

	/// <summary>
	/// If set before InitializeHierarchy, it is applied when nameLabel is created; otherwise
	/// SetLabel supplies it later.
	/// </summary>
	public string nameString;
	public GUIHierarchyElement nameLabelWrapper;
	public GUIHierarchyLabel nameLabel;

	/// <summary>
	/// If set before InitializeHierarchy, it is applied when answerLabel is created; otherwise
	/// SetAnswer supplies it later.
	/// </summary>
	public string answerString;
	public GUIHierarchyElement answerLabelWrapper;
	public GUIHierarchyLabel answerLabel;

	/// <summary>
	/// A one-unit line across the column between the name and answer rows, hidden until SetLabel or
	/// SetAnswer first runs.
	/// </summary>
	public GUIHierarchyImage nameSeparator;

	// Custom Window
	public WindowTangram windowTangram;

	// Progress
	protected float imageScale;
	
	// INITIALIZATION

	public override void Awake()
	{
		base.Awake();
		// Assigned after base.Awake, so this value replaces anything the base sets during its own
		// Awake.
		useShowQuestionsButton = false;
    }

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		base.Update();

		// Runs every frame until a WindowTangram is found. Once windowTangram is set, both the
		// lookup and the back-link call stop, so SetGUIHierarchyWindowTangram runs once for the
		// component found.
		if (customWindow != null && windowTangram == null)
        {
			windowTangram = customWindow.gameObject.GetComponent<WindowTangram>();
			if(windowTangram != null)
            {
				windowTangram.SetGUIHierarchyWindowTangram(this);
            }
        }
	}
	
	public override bool InitializationRequirementsMet()
	{
		// Initialization waits for a custom window to exist and does not run again once
		// initialized is true.
		return (
			!initialized &&
			customWindow != null
		);
	}
	
	public override bool ReadyToInitialize()
	{
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		base.Initialize();

		// Registers the image, both wrappers and both labels with the base class; nameSeparator is
		// not among them.
		AddHierarchyElement(imageElement);
		AddHierarchyElement(nameLabelWrapper);
		AddHierarchyElement(nameLabel); 
		AddHierarchyElement(answerLabelWrapper);
		AddHierarchyElement(answerLabel);
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
	}

	public override void InitializeHierarchy()
	{
		// Assigned before base.InitializeHierarchy, so the value is already in place when the base
		// call runs.
		widthReference = GUIHierarchyWindowSizeReference.Window;
		base.InitializeHierarchy();

		// Stacks the content rows vertically and centers them without forcing them to full width,
		// so the image keeps the size SetImage gives it.
		quizWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		quizWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		quizWrapper.layoutGroupSettings.childAlignmentMirror = true;
		quizWrapper.layoutGroupSettings.childForceExpandWidth = false;
		quizWrapper.SetVerticalLayoutGroup(quizWrapper.layoutGroupSettings);

		// An image assigned beforehand is reused; a new one is created only when none exists.
		if (imageElement == null)
		{
			imageElement = manager.CreateGUIHierarchyImage("imageElement", quizWrapper.transform, string.Empty);
		}
		imageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		imageElement.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		imageElement.SetVerticalLayoutGroup(imageElement.layoutGroupSettings);

		// Called only after imageElement exists, because SetImage does nothing while imageElement
		// is null.
		SetImage(imageTexture);

		if (nameLabelWrapper == null)
        {
			nameLabelWrapper = manager.CreateGUIHierarchyElement("nameLabelWrapper", quizWrapper.transform);
        }
		nameLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		nameLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 10);
		nameLabelWrapper.layoutGroupSettings.paddingMirror = true;
		nameLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		nameLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
		nameLabelWrapper.SetHorizontalLayoutGroup(nameLabelWrapper.layoutGroupSettings);
		// Hidden until SetLabel reveals it.
		nameLabelWrapper.gameObject.SetActive(false);

		// Unlike the wrappers, the label is created on every call. It keeps the text it was
		// created with unless nameString is non-empty.
		nameLabel = manager.CreateGUIHierarchyLabel("nameLabel", nameLabelWrapper.transform, "label");
		if (!string.IsNullOrEmpty(nameString))
		{
			nameLabel.label.SetNewText(nameString);
		}

		if (nameSeparator == null)
		{
			nameSeparator = manager.CreateGUIHierarchyImage("nameSeparator", quizWrapper.transform, "GUI Help Link");
		}
		nameSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// A minimum height of 1 and a flexible width of 1 make a one-unit line stretched across
		// the column; the MinSize vertical fit holds it at that height.
		nameSeparator.layoutElementSettings.minHeight = 1f;
		nameSeparator.layoutElementSettings.flexibleWidth = 1f;
		nameSeparator.SetLayoutElement(nameSeparator.layoutElementSettings);
		nameSeparator.contentSizeFitter = nameSeparator.gameObject.AddComponent<ContentSizeFitter>();
		nameSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
		nameSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		nameSeparator.gameObject.SetActive(false);

		if (answerLabelWrapper == null)
		{
			answerLabelWrapper = manager.CreateGUIHierarchyElement("answerLabelWrapper", quizWrapper.transform);
		}
		answerLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Only top padding here, so the answer sits 10 units below the separator, whereas the name
		// row has padding above and below.
		answerLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 0);
		answerLabelWrapper.layoutGroupSettings.paddingMirror = true;
		answerLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		answerLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
		answerLabelWrapper.SetHorizontalLayoutGroup(answerLabelWrapper.layoutGroupSettings);
		// Hidden until SetAnswer reveals it.
		answerLabelWrapper.gameObject.SetActive(false);

		answerLabel = manager.CreateGUIHierarchyLabel("answerLabel", answerLabelWrapper.transform, "label");
		if (!string.IsNullOrEmpty(answerString))
		{
			answerLabel.label.SetNewText(answerString);
		}
	}

	// Footer Hierarchy
	public override void InitializeFooterHierarchy()
	{
		// Unity's bool conversion treats a missing or destroyed element as false, so a new one is
		// created in either case.
		if (!footerShowQuestionsContent)
		{
			footerShowQuestionsContent = manager.CreateGUIHierarchyElement("footerShowQuestionsContent", footer.transform);
		}
		footerShowQuestionsContent.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		footerShowQuestionsContent.layoutElementSettings.flexibleWidth = 1f;
		// Panel windows keep this content at its natural height; every other window type lets it
		// stretch vertically.
		if (windowType != WindowType.Panel)
		{
			footerShowQuestionsContent.layoutElementSettings.flexibleHeight = 1f;
		}
		footerShowQuestionsContent.SetLayoutElement(footerShowQuestionsContent.layoutElementSettings);
		footerShowQuestionsContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		footerShowQuestionsContent.layoutGroupSettings.childForceExpandHeight = true;
		footerShowQuestionsContent.SetHorizontalLayoutGroup(footerShowQuestionsContent.layoutGroupSettings);

		// This row and its icon and label are created without a null check, so each call to this
		// method adds another set.
		showQuestionsSumWrapper = manager.CreateGUIHierarchyElement("showQuestionsSumWrapper", footerShowQuestionsContent.transform);
		showQuestionsSumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		showQuestionsSumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		showQuestionsSumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
		showQuestionsSumWrapper.layoutGroupSettings.paddingMirror = true;
		showQuestionsSumWrapper.SetHorizontalLayoutGroup(showQuestionsSumWrapper.layoutGroupSettings);
		showQuestionsSumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		showQuestionsSumWrapper.layoutElementSettings.flexibleWidth = 1f;
		showQuestionsSumWrapper.SetLayoutElement(showQuestionsSumWrapper.layoutElementSettings);

		showQuestionsSumIconWrapper = manager.CreateGUIHierarchyElement("showQuestionsSumIconWrapper", showQuestionsSumWrapper.transform);
		showQuestionsSumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		showQuestionsSumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
		showQuestionsSumIconWrapper.layoutGroupSettings.paddingMirror = true;
		showQuestionsSumIconWrapper.SetHorizontalLayoutGroup(showQuestionsSumIconWrapper.layoutGroupSettings);
		showQuestionsSumIcon = manager.CreateGUIHierarchyImage("showQuestionsSumIcon", showQuestionsSumIconWrapper.transform, "GUI Quiz Game Score Icon All");
		showQuestionsSumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		showQuestionsSumIcon.layoutElementSettings.preferredWidth = 26f;
		showQuestionsSumIcon.layoutElementSettings.preferredHeight = 26f;
		showQuestionsSumIcon.SetLayoutElement(showQuestionsSumIcon.layoutElementSettings);

		showQuestionsSumLabel = manager.CreateGUIHierarchyLabel("showQuestionsSumLabel", showQuestionsSumWrapper.transform, "Quiz Game Score Label");

		if (showQuestionsStepButtonWrapper == null)
		{
			showQuestionsStepButtonWrapper = manager.CreateGUIHierarchyElement("showQuestionsStepButtonWrapper", footerShowQuestionsContent.transform);
		}
		showQuestionsStepButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
		showQuestionsStepButtonWrapper.layoutGroupSettings.childForceExpandHeight = false;
		showQuestionsStepButtonWrapper.SetHorizontalLayoutGroup(showQuestionsStepButtonWrapper.layoutGroupSettings);

		if (stepButtonSeparator1 == null)
        {
			stepButtonSeparator1 = manager.CreateGUIHierarchyImage("stepButtonSeparator1", showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
		}
		stepButtonSeparator1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		stepButtonSeparator1.layoutElementSettings.preferredWidth = 1f;
		stepButtonSeparator1.layoutElementSettings.preferredHeight = 40f;
		stepButtonSeparator1.SetLayoutElement(stepButtonSeparator1.layoutElementSettings);

		if (showQuestionsPreviousButton == null)
		{
			showQuestionsPreviousButton = manager.CreateGUIHierarchyButton("showQuestionsPreviousButton", showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Back", string.Empty);
		}
		showQuestionsPreviousButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		showQuestionsPreviousButton.layoutElementSettings.preferredWidth = 26f;
		showQuestionsPreviousButton.layoutElementSettings.preferredHeight = 26f;
		showQuestionsPreviousButton.SetLayoutElement(showQuestionsPreviousButton.layoutElementSettings);
		// Clicks on the step buttons are routed to this window's GameObject.
		showQuestionsPreviousButton.SetClickCallbackObject(this.gameObject);

		if (stepButtonSeparator2 == null)
        {
			stepButtonSeparator2 = manager.CreateGUIHierarchyImage("stepButtonSeparator2", showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
		}
		stepButtonSeparator2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		stepButtonSeparator2.layoutElementSettings.preferredWidth = 1f;
		stepButtonSeparator2.layoutElementSettings.preferredHeight = 40f;
		stepButtonSeparator2.SetLayoutElement(stepButtonSeparator2.layoutElementSettings);

		if (showQuestionsNextButton == null)
		{
			showQuestionsNextButton = manager.CreateGUIHierarchyButton("showQuestionsNextButton", showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Forward", string.Empty);
		}
		showQuestionsNextButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		showQuestionsNextButton.layoutElementSettings.preferredWidth = 26f;
		showQuestionsNextButton.layoutElementSettings.preferredHeight = 26f;
		showQuestionsNextButton.SetLayoutElement(showQuestionsNextButton.layoutElementSettings);
		showQuestionsNextButton.SetClickCallbackObject(this.gameObject);

		// A second score row, placed in footerContent rather than footerShowQuestionsContent,
		// holding the total and correct counters side by side.
		iconsWrapper = manager.CreateGUIHierarchyElement("iconsWrapper", footerContent.transform);
		iconsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		iconsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		iconsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 0);
		iconsWrapper.layoutGroupSettings.childForceExpandHeight = true;
		iconsWrapper.SetHorizontalLayoutGroup(iconsWrapper.layoutGroupSettings);

		sumWrapper = manager.CreateGUIHierarchyElement("sumWrapper", iconsWrapper.transform);
		sumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		sumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		sumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
		sumWrapper.layoutGroupSettings.paddingMirror = true;
		sumWrapper.SetHorizontalLayoutGroup(sumWrapper.layoutGroupSettings);
		sumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// Both counters get a flexible width of 1, so they split the row's spare width equally.
		sumWrapper.layoutElementSettings.flexibleWidth = 1f;
		sumWrapper.SetLayoutElement(sumWrapper.layoutElementSettings);

		sumIconWrapper = manager.CreateGUIHierarchyElement("sumIconWrapper", sumWrapper.transform);
		sumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		sumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
		sumIconWrapper.layoutGroupSettings.paddingMirror = true;
		sumIconWrapper.SetHorizontalLayoutGroup(sumIconWrapper.layoutGroupSettings);
		sumIcon = manager.CreateGUIHierarchyImage("sumIcon", sumIconWrapper.transform, "GUI Quiz Game Score Icon All");
		sumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		sumIcon.layoutElementSettings.preferredWidth = 26f;
		sumIcon.layoutElementSettings.preferredHeight = 26f;
		sumIcon.SetLayoutElement(sumIcon.layoutElementSettings);

		sumLabel = manager.CreateGUIHierarchyLabel("sumLabel", sumWrapper.transform, "Quiz Game Score Label");

		correctWrapper = manager.CreateGUIHierarchyElement("correctWrapper", iconsWrapper.transform);
		correctWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		correctWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		correctWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
		correctWrapper.layoutGroupSettings.paddingMirror = true;
		correctWrapper.SetHorizontalLayoutGroup(correctWrapper.layoutGroupSettings);
		correctWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		correctWrapper.layoutElementSettings.flexibleWidth = 1f;
		correctWrapper.SetLayoutElement(correctWrapper.layoutElementSettings);

		correctIconWrapper = manager.CreateGUIHierarchyElement("correctIconWrapper", correctWrapper.transform);
		correctIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		correctIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
		correctIconWrapper.layoutGroupSettings.paddingMirror = true;
		correctIconWrapper.SetHorizontalLayoutGroup(correctIconWrapper.layoutGroupSettings);
		correctIcon = manager.CreateGUIHierarchyImage("correctIcon", correctIconWrapper.transform, "GUI Quiz Game Score Icon Correct");
		correctIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		correctIcon.layoutElementSettings.preferredWidth = 26f;
		correctIcon.layoutElementSettings.preferredHeight = 26f;
		correctIcon.SetLayoutElement(correctIcon.layoutElementSettings);

		correctLabel = manager.CreateGUIHierarchyLabel("correctLabel", correctWrapper.transform, "Quiz Game Score Label");
	}

	// Assets
	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	/// <summary>
	/// Stores the text even when answerLabel is missing, then shows the separator and the answer
	/// row. nameSeparator and answerLabelWrapper are used without a null check, so
	/// InitializeHierarchy must have run first.
	/// </summary>
	public virtual void SetAnswer(string _answer)
    {
		answerString = _answer;
		if(answerLabel != null)
        {
			answerLabel.label.SetNewText(answerString);
        }

		if(!nameSeparator.gameObject.activeSelf)
        {
			nameSeparator.gameObject.SetActive(true);
		}

		if(!answerLabelWrapper.gameObject.activeSelf)
        {
			answerLabelWrapper.gameObject.SetActive(true);
        }
	}

	/// <summary>
	/// Works the same way as SetAnswer, but for the name row. Either call reveals the shared
	/// separator, so the separator appears as soon as one of the two rows has text.
	/// </summary>
	public virtual void SetLabel(string _nameString)
    {
		nameString = _nameString;
		if(nameLabel != null)
        {
			nameLabel.label.SetNewText(nameString);
		}

		if (!nameSeparator.gameObject.activeSelf)
        {
			nameSeparator.gameObject.SetActive(true);
		}

		if (!nameLabelWrapper.gameObject.activeSelf)
		{
			nameLabelWrapper.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Scales the texture so its width fills the window width minus the content's outer width, then
	/// caps the height at 200 while keeping the aspect ratio. Example: width 600, outer width 40
	/// and a 280x140 texture give a scale of 2 and a size of 560x280; 280 exceeds 200, so the size
	/// becomes 400x200. If the texture is null or imageElement is missing, the texture is still
	/// stored but the layout is left unchanged.
	/// </summary>
	public virtual void SetImage(Texture2D _imageTexture)
    {
		imageTexture = _imageTexture;
		if (imageTexture != null && imageElement != null)
        {
			// The + 0f makes the division floating-point.
			imageScale = (width - GetContentOuterWidth() + 0f) / imageTexture.width;
			imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			imageElement.layoutElementSettings.preferredHeight = imageTexture.height * imageScale;
			imageElement.layoutElementSettings.preferredWidth = imageTexture.width * imageScale;
			if(imageElement.layoutElementSettings.preferredHeight > 200)
            {
				imageElement.layoutElementSettings.preferredHeight = 200;
				// Once capped, the width comes from the aspect ratio alone and no longer depends
				// on imageScale.
				imageElement.layoutElementSettings.preferredWidth = ((float)imageTexture.width / imageTexture.height) * 200;
            }
			imageElement.SetLayoutElement(imageElement.layoutElementSettings);

			// Check If RenderTexture
			if (imageTexture.GetType() != typeof(RenderTexture))
            {
				imageElement.image.sprite = manager.CreateSprite(imageTexture);
			}
			else
            {
				imageElement.SetRawImage(imageTexture);
			}
		}
    }

	public override void SetQuestion(string s)
	{
		base.SetQuestion(s);
	}

	/// <summary>
	/// Fills buttonIndexes with 0 up to buttons.Length - 1 in plain order, for example {0, 1, 2}
	/// for three buttons. With no buttons it stays an empty array.
	/// </summary>
	public override void RandomizeButtons()
	{
		buttonIndexes = new int[] { };
		for (int i = 0; i < buttons.Length; i++)
		{
			buttonIndexes = buttonIndexes.Concat(new int[] { i }).ToArray();
		}
	}

	// COMMUNICATION
	public override void SetManager(GUIHierarchyManager _manager)
	{
		// Stores the manager before the base SetManager runs, because element creation goes
		// through manager.
		manager = _manager;
		SetManager();
	}

	public override void SetManager()
	{
		base.SetManager();
	}

	// AUTO LAYOUT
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

	// CONTENT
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
