/*
 * Builds a quiz window that shows one image with three text labels laid over it, stacked from the
 * top with fixed spacing. SetManager must store the shared manager first, because
 * InitializeHierarchy uses it to create the image, a wrapper under the image and the three labels,
 * or to reuse any that are already assigned. Initialize then registers those elements with the
 * base window. SetImage and SetLabels store their values in fields, so they can run before the
 * elements exist; InitializeHierarchy applies whatever was stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


[System.Serializable]
public class GUIHierarchyWindowQuizIroasztal : GUIHierarchyWindowQuiz {

	/// <summary>
	/// These texts wait here until the label elements exist. InitializeHierarchy applies each one
	/// only when it is not empty.
	/// </summary>
	public string labelElol = ""; //Elöl
	public string labelOldal = ""; //Oldal
	public string labelFelul = ""; //Felül
	public GUIHierarchyImage imageElement;
	public Texture2D imageTexture;
	public GUIHierarchyElement labelWrapper;
	public GUIHierarchyLabel elolLabel;
	public GUIHierarchyLabel oldalLabel;
	public GUIHierarchyLabel felulLabel;
	public VerticalLayoutGroup labelWrapperVerticalLayoutGroup;

	/// <summary>
	/// Ratio of layout size to texture pixels. SetImage sets it to 1 whenever it applies an image.
	/// </summary>
	protected float imageScale;



	public override void Awake () {
		base.Awake();

		// Set after base.Awake, so this value replaces whatever the base Awake left in it.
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
		// Reduces to !initialized, so the only thing this blocks is a second initialization.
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

		// Registration reads the fields, so it depends on InitializeHierarchy having filled them.
		AddHierarchyElement(imageElement);
		AddHierarchyElement(labelWrapper);
		AddHierarchyElement(elolLabel);
		AddHierarchyElement(oldalLabel);
		AddHierarchyElement(felulLabel);
	}


	public override void InitializeCustomWindow() {
		base.InitializeCustomWindow();
	}


	public override void InitializeHierarchy () {
		// Set before the base call so that the base hierarchy setup sizes against the window.
		widthReference = GUIHierarchyWindowSizeReference.Window;

		base.InitializeHierarchy();

		// Replaces the wrapper's layout settings with centred children that are not stretched in
		// width, so the image keeps the preferred width that SetImage gives it.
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
		// Applies a texture stored before the image element existed. With a null texture this only
		// stores null.
		SetImage(imageTexture);



		if(labelWrapper==null) {
			// The wrapper is a child of the image, so the labels are placed inside the image's
			// area.
			labelWrapper = manager.CreateGUIHierarchyElement("labelWrapper", imageElement.transform);
		}
		labelWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, new Vector2(0.0f, 0.0f));
		labelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		labelWrapper.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
		labelWrapper.layoutGroupSettings.childAlignmentMirror = true;
		labelWrapper.layoutGroupSettings.spacing = 92.0f;
		labelWrapper.SetVerticalLayoutGroup(labelWrapper.layoutGroupSettings);
		labelWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		// ignoreLayout takes the wrapper out of the image's vertical layout, so the labels neither
		// resize the image nor get pushed by it.
		labelWrapper.layoutElementSettings.ignoreLayout = true;
		labelWrapper.SetLayoutElement(labelWrapper.layoutElementSettings);
		// The component is cached and its spacing is written straight onto it, after
		// SetVerticalLayoutGroup has applied the settings above.
		labelWrapperVerticalLayoutGroup = labelWrapper.gameObject.GetComponent<VerticalLayoutGroup>();
		labelWrapperVerticalLayoutGroup.spacing = 95.0f;



		if(elolLabel==null) {
			elolLabel = manager.CreateGUIHierarchyLabel("elolLabel", labelWrapper.transform, "label");
		}
		// An empty field leaves the label with whatever text it was created with. The other two
		// labels below follow the same rule.
		if(labelElol!="")
			elolLabel.label.SetNewText(labelElol);

		if(oldalLabel==null) {
			oldalLabel = manager.CreateGUIHierarchyLabel("oldalLabel", labelWrapper.transform, "label");
		}
		if(labelOldal!="")
			oldalLabel.label.SetNewText(labelOldal);
		
		if(felulLabel==null) {
			felulLabel = manager.CreateGUIHierarchyLabel("felulLabel", labelWrapper.transform, "label");
		}
		if(labelFelul!="")
			felulLabel.label.SetNewText(labelFelul);
	}


	public override void UpdateSprite () {
		base.UpdateSprite();
	}



	public virtual void SetAnswer (string _answer) {
	}


	public virtual void SetLabel (string _nameString) {
	}


	/// <summary>
	/// Unlike InitializeHierarchy, this writes every text, empty ones included, to any label that
	/// already exists. Labels not yet created pick up the fields when the hierarchy is built.
	/// </summary>
	public virtual void SetLabels (string _labelElol, string _labelOldal, string _labelFelul) {
		labelElol = _labelElol;
		labelOldal = _labelOldal;
		labelFelul = _labelFelul;
		
		if(elolLabel!=null) {
			elolLabel.label.SetNewText(labelElol);
		}
		if(oldalLabel!=null) {
			oldalLabel.label.SetNewText(labelOldal);
		}
		if(felulLabel!=null) {
			felulLabel.label.SetNewText(labelFelul);
		}
	}


	public virtual void SetImage (Texture2D _imageTexture) {
		imageTexture = _imageTexture;

		if(imageTexture!=null && imageElement!=null) {
			// At scale 1 the preferred size equals the texture's pixel size. For example, a
			// 512x256 texture asks for 512 wide and 256 high.
			imageScale = 1.0f;

			imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			imageElement.layoutElementSettings.preferredHeight = imageTexture.height * imageScale;
			imageElement.layoutElementSettings.preferredWidth = imageTexture.width * imageScale;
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
		// Clears the answers and marks no correct answer with -1. A content change starts only
		// when the text differs, so setting the same question again does nothing more.
		newAnswers = new string [0];
		newCorrectAnswer = -1;

		if(newQuestion!=s) {
			newQuestion = s;
			StartContentChange();
		}
	}


	public override void RandomizeButtons () {
		// Nothing is shuffled: buttonIndexes becomes 0..n-1 in order. Three buttons give {0, 1,
		// 2}, and no buttons give an empty array.
		int ii = 0;

		buttonIndexes = new int[0];

		for(ii=0; ii<buttons.Length; ii++) {
			buttonIndexes = buttonIndexes.Concat(new int[] { ii }).ToArray();
		}
	}


	public override void SetManager (GUIHierarchyManager _manager) {
		manager = _manager;

		// The manager is stored before the base setup runs, since the hierarchy creation code uses
		// manager.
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
