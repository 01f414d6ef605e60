/*
 * Builds a quiz window that shows one image scaled to the window's content width and capped in
 * height. Beneath it sit a name label, a separator line and an answer label, and all three start
 * hidden. InitializeCustomWindow finds a WindowQuizNezetek component on the custom window and
 * passes this window to it. SetLabel and SetAnswer fill in their texts and reveal the matching
 * wrapper together with the separator, so those parts appear only once they have content. SetImage
 * stores its texture, so InitializeHierarchy can apply one that was set before the image element
 * existed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


[System.Serializable]
public class GUIHierarchyWindowQuizNezetek : GUIHierarchyWindowQuiz {

	public GUIHierarchyImage imageElement;
	public Texture2D imageTexture;
	public string nameString;
	public GUIHierarchyElement nameLabelWrapper;
	public GUIHierarchyLabel nameLabel;
	public string answerString;
	public GUIHierarchyElement answerLabelWrapper;
	public GUIHierarchyLabel answerLabel;
	public GUIHierarchyImage nameSeparator;
	public WindowQuizNezetek windowQuizNezetek;

	/// <summary>
	/// Ratio of the content width to the texture width, computed in SetImage before the height cap
	/// is applied.
	/// </summary>
	protected float imageScale;


	public override void Awake () {
		base.Awake();

		useShowQuestionsButton = false;
	}


	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}


	public override bool InitializationRequirementsMet () {
		bool value =
			!initialized
			&&
			true;
		return value;
	}


	public override bool ReadyToInitialize () {
		bool value =
			InitializationAllowed()
			&&
			InitializationRequirementsMet();
		return value;
	}


	public override void Initialize () {
		base.Initialize();

		// Registers the elements that InitializeHierarchy created or reused.
		AddHierarchyElement(imageElement);
		AddHierarchyElement(nameLabelWrapper);
		AddHierarchyElement(nameLabel);
		AddHierarchyElement(answerLabelWrapper);
		AddHierarchyElement(answerLabel);

	}


	public override void InitializeCustomWindow() {
		base.InitializeCustomWindow();

		if(customWindow!=null) {
			// Passes this window to the component, which makes the link two-way. If the custom
			// window or the component is missing, the field keeps its previous value.
			windowQuizNezetek = customWindow.gameObject.GetComponent<WindowQuizNezetek>();
			if(windowQuizNezetek!=null) {
				windowQuizNezetek.SetGUIHierarchyWindowQuizNezetek(this);
			}
		}
	}


	public override void InitializeHierarchy () {
		widthReference = GUIHierarchyWindowSizeReference.Window;

		base.InitializeHierarchy();

		// Replaces the wrapper's layout settings with centred children that are not stretched in
		// width, so the image keeps the width that SetImage computes.
		quizWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		quizWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		quizWrapper.layoutGroupSettings.childAlignmentMirror = true;
		quizWrapper.layoutGroupSettings.childForceExpandWidth = false;
		quizWrapper.SetVerticalLayoutGroup(quizWrapper.layoutGroupSettings);



		if(imageElement==null) {
			imageElement = manager.CreateGUIHierarchyImage("imageElement", quizWrapper.transform, "");
		}
		imageElement.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0.0f, 0.0f));
		imageElement.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		imageElement.SetVerticalLayoutGroup(imageElement.layoutGroupSettings);
		// Applies a texture stored earlier. Because SetImage reads width, the result depends on
		// the window width at this point.
		SetImage(imageTexture);



		if(nameLabelWrapper==null) {
			nameLabelWrapper = manager.CreateGUIHierarchyElement("nameLabelWrapper", quizWrapper.transform);
		}
		nameLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		nameLabelWrapper.layoutGroupSettings.padding = new RectOffset(0,0,10,10);
		nameLabelWrapper.layoutGroupSettings.paddingMirror = true;
		nameLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		nameLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
		nameLabelWrapper.SetHorizontalLayoutGroup(nameLabelWrapper.layoutGroupSettings);
		// Stays hidden until SetLabel supplies a name. The separator and the answer wrapper below
		// start hidden in the same way.
		nameLabelWrapper.gameObject.SetActive(false);


		nameLabel = manager.CreateGUIHierarchyLabel("nameLabel", nameLabelWrapper.transform, "label");
		// A non-empty stored name is applied to the label here, but its wrapper still stays hidden
		// until SetLabel runs.
		if(nameString!="")
			nameLabel.label.SetNewText(nameString);



		if(nameSeparator==null) {
			nameSeparator = manager.CreateGUIHierarchyImage("nameSeparator", quizWrapper.transform, "GUI Help Link");
		}
		nameSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		nameSeparator.layoutElementSettings.minHeight = 1.0f;
		nameSeparator.layoutElementSettings.flexibleWidth = 1.0f;
		nameSeparator.SetLayoutElement(nameSeparator.layoutElementSettings);
		// The separator is 1 unit high and spreads across the width. The ContentSizeFitter sizes
		// the height to its preferred size and leaves the width to the layout.
		nameSeparator.contentSizeFitter = nameSeparator.gameObject.AddComponent<ContentSizeFitter>();
		nameSeparator.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		nameSeparator.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		nameSeparator.gameObject.SetActive(false);


		if(answerLabelWrapper==null) {
			answerLabelWrapper = manager.CreateGUIHierarchyElement("answerLabelWrapper", quizWrapper.transform);
		}
		answerLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		// Only the top is padded, by 10 units, whereas the name wrapper has 10 above and 10 below.
		answerLabelWrapper.layoutGroupSettings.padding = new RectOffset(0,0,10,0);
		answerLabelWrapper.layoutGroupSettings.paddingMirror = true;
		answerLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		answerLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
		answerLabelWrapper.SetHorizontalLayoutGroup(answerLabelWrapper.layoutGroupSettings);
		answerLabelWrapper.gameObject.SetActive(false);

		answerLabel = manager.CreateGUIHierarchyLabel("answerLabel", answerLabelWrapper.transform, "label");
		if(answerString!="")
			answerLabel.label.SetNewText(answerString);

	}


	public override void UpdateSprite () {
		base.UpdateSprite();
	}



	public virtual void SetAnswer (string _answer) {
		// nameSeparator and answerLabelWrapper are used without null checks, so this needs
		// InitializeHierarchy to have run. Showing an answer also shows the separator, even if no
		// name was set.
		answerString = _answer;

		if(answerLabel!=null) {
			answerLabel.label.SetNewText(answerString);
		}
		if(nameSeparator.gameObject.activeSelf==false) {
			nameSeparator.gameObject.SetActive(true);
		}
		if(answerLabelWrapper.gameObject.activeSelf==false) {
			answerLabelWrapper.gameObject.SetActive(true);
		}
	}


	public virtual void SetLabel (string _nameString) {
		// Like SetAnswer, this needs the hierarchy built first, since nameSeparator and
		// nameLabelWrapper are used without null checks. It also reveals the shared separator.
		nameString = _nameString;
		
		if(nameLabel!=null) {
			nameLabel.label.SetNewText(nameString);
		}
		if(nameSeparator.gameObject.activeSelf==false) {
			nameSeparator.gameObject.SetActive(true);
		}
		if(nameLabelWrapper.gameObject.activeSelf==false) {
			nameLabelWrapper.gameObject.SetActive(true);
		}
	}


	public virtual void SetImage (Texture2D _imageTexture) {
		imageTexture = _imageTexture;

		if(imageTexture!=null && imageElement!=null) {
			// The scale fits the texture to the content width. For example, width 400 with an
			// outer width of 40 and a 720x480 texture gives 360/720 = 0.5, so the preferred size
			// is 360x240.
			imageScale = (float) (width - GetContentOuterWidth() + 0.0f) / (float) imageTexture.width;

			imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			imageElement.layoutElementSettings.preferredHeight = imageTexture.height * imageScale;
			imageElement.layoutElementSettings.preferredWidth = imageTexture.width * imageScale;

			// Heights over 200 are capped at 200, and the width is then recomputed from the
			// texture's aspect ratio. In the example, 240 becomes 200 and the width becomes
			// 720/480*200 = 300.
			if(imageElement.layoutElementSettings.preferredHeight>200.0f) {
				imageElement.layoutElementSettings.preferredHeight = 200.0f;
				imageElement.layoutElementSettings.preferredWidth = ((float) imageTexture.width + 0.0f)  / (float) imageTexture.height * 200.0f;
			}

			imageElement.SetLayoutElement(imageElement.layoutElementSettings);

			// Any texture whose runtime type is not exactly RenderTexture goes through the
			// manager's image setup. The other branch assigns the texture as a raw image.
			if(imageTexture.GetType()!=typeof(RenderTexture)) {
				manager.SetupImage(imageElement, imageTexture);
			}
			else {
				imageElement.SetRawImage(imageTexture);
			}
		}
	}


	public override void SetQuestion (string s) {
		// Clears the answers and sets the correct answer to -1. A content change starts only when
		// the text differs from the pending question.
		newAnswers = new string [0];
		newCorrectAnswer = -1;

		if(newQuestion!=s) {
			newQuestion = s;
			StartContentChange();
		}
	}


	public override void RandomizeButtons () {
		// Nothing is shuffled: buttonIndexes becomes 0..n-1 in order. For example, three buttons
		// give {0, 1, 2}.
		int ii = 0;

		buttonIndexes = new int[0];

		for(ii=0; ii<buttons.Length; ii++) {
			buttonIndexes = buttonIndexes.Concat(new int[] { ii }).ToArray();
		}
	}


	public override void SetManager (GUIHierarchyManager _manager) {
		// The manager is stored before the parameterless setup runs, so the base setup and later
		// hierarchy creation can use it.
		manager = _manager;

		SetManager();
	}


	public override void SetManager () {
		base.SetManager();
	}


	public override void SetupAutoLayout () {
		base.SetupAutoLayout();
	}


	public override void UpdateAutoLayout () {
		base.UpdateAutoLayout();
	}


	public override void LateUpdateAutoLayout () {
		base.LateUpdateAutoLayout();
	}


	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType) {
		base.ForceUpdateAutoLayout(changeType);
	}


	public override void UpdateLayoutOrientation () {
		base.UpdateLayoutOrientation();
	}


	public override void StartContentChange () {
		base.StartContentChange();
	}


	public override void DoContentChange () {
		base.DoContentChange();
	}


	public override void EndContentChange () {
		base.EndContentChange();
	}
}
