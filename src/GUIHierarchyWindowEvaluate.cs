/*
 * Builds and refreshes a quiz results window. It shows a heading, then a row where two copies of
 * one image flank a column of label and score rows for total, correct, wrong and percentage, then
 * a final verdict line coloured by the percentage, then a restart button. InitializeHierarchy
 * creates these elements through the manager, reusing any wrapper or image already assigned. The
 * text and score setters store each value in a field and also write it to the label when that
 * label exists, so values set before the build appear when InitializeHierarchy runs. A click on
 * the restart button is turned into the custom event "OnEvaluateRestartClicked".
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class GUIHierarchyWindowEvaluate : GUIHierarchyWindow
{

	/// <summary>
	/// Caption strings kept so labels can be filled when InitializeHierarchy creates them; AddText
	/// overwrites each one and pushes it to its label if that label already exists.
	/// </summary>
	public string doneText;
	public string allText;
	public string wrongText;
	public string correctText;
	public string evaluationText;
	public string restartButtonText;
	/// <summary>
	/// Labels in this class are created unconditionally on every InitializeHierarchy call,
	/// replacing any assigned reference, while wrappers and the two side images are created only
	/// when null.
	/// </summary>
	public GUIHierarchyLabel doneLabel;
	public GUIHierarchyElement imagesWrapper;
	public GUIHierarchyElement imageLeftWrapper;
	public GUIHierarchyElement centerWrapper;
	public GUIHierarchyElement imageRightWrapper;
	public GUIHierarchyElement allWrapper;
	public GUIHierarchyLabel allLabel;
	public GUIHierarchyLabel allScoreLabel;
	public GUIHierarchyElement wrongWrapper;
	public GUIHierarchyLabel wrongLabel;
	public GUIHierarchyLabel wrongScoreLabel;
	public GUIHierarchyElement correctWrapper;
	public GUIHierarchyLabel correctLabel;
	public GUIHierarchyLabel correctScoreLabel;
	public GUIHierarchyElement evaluationWrapper;
	public GUIHierarchyLabel evaluationLabel;
	public GUIHierarchyLabel evaluationScoreLabel;
	public GUIHierarchyElement evaluationFinalWrapper;
	public GUIHierarchyLabel evaluationFinalLabel;
	/// <summary>
	/// Final verdict text; SetEvaluationText stores it here so a build run later still shows it.
	/// </summary>
	public string evaluationFinalLabelText;
	public GUIHierarchyImage imageLeft;
	public GUIHierarchyImage imageRight;
	public GUIHierarchyImage separator;
	public GUIHierarchyButton restartButton;
	/// <summary>
	/// Last texture passed to SetTexture, null included.
	/// </summary>
	protected Texture2D texture;
	/// <summary>
	/// Drives both the percentage text and the verdict colour; a value above 80 selects green, so
	/// 80 itself is red.
	/// </summary>
	protected int percent;
	/// <summary>
	/// Set only by SetScores; each is 0 until then, so a build run before SetScores shows 0 in
	/// every score column.
	/// </summary>
	protected int scoreCorrect;
	protected int scoreWrong;
	protected int currentQuestion;
	protected int maxQuestion;

	/// <summary>
	/// Scratch copy for editing localScale, which a Vector3 property returns by value.
	/// </summary>
	Vector3 tempVec3;

	/// <summary>
	/// Defers to the base class, as do Start and Update below.
	/// </summary>
	public override void Awake ()
	{
		base.Awake ();
	}

	public override void Start ()
	{
		base.Start ();
	}

	public override void Update ()
	{
		base.Update ();
	}

	/// <summary>
	/// True only until the base marks the window initialized, so the hierarchy is built once.
	/// </summary>
	public override bool InitializationRequirementsMet ()
	{
		return !initialized;
	}

	public override bool ReadyToInitialize ()
	{
		// Both the base permission and this class's one-time check must pass.
		return InitializationAllowed () && InitializationRequirementsMet ();
	}

	public override void Initialize ()
	{
		base.Initialize (  );
	}

	public override void InitializeCustomWindow ()
	{
		base.InitializeCustomWindow (  );
	}

	public override void InitializeHierarchy ()
	{
		// Alignment and width reference are set before the base call so the base build already
		// sees them.
		this.horizontalAlign = HorizontalAlign.Center;
		this.verticalAlign = VerticalAlign.Center;
		this.widthReference = GUIHierarchyWindowSizeReference.Window;
		base.InitializeHierarchy (  );

		// Every caption label gets a minimum width of 150 and every score label 30, so the four
		// rows line up as two columns.
		int columnWidth1 = 150;
		int columnWidth2 = 30;

		// Heading label sits directly in the content wrapper, above the images row.
		this.doneLabel = this.manager.CreateGUIHierarchyLabel ("doneLabel", this.contentWrapper.transform, "label");
		this.doneLabel.fontData.alignment = TextAnchor.MiddleCenter;
		this.SetText (this.doneLabel, this.doneText);
		
		if (this.imagesWrapper == null) {
			this.imagesWrapper = this.manager.CreateGUIHierarchyElement ("imagesWrapper", this.contentWrapper.transform);
		}
		// Fresh settings replace any that a preassigned wrapper carried; RectOffset order is left,
		// right, top, bottom, so this is 10 above and below.
		this.imagesWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		this.imagesWrapper.layoutGroupSettings.padding = new RectOffset (0, 0, 10, 10);
		this.imagesWrapper.layoutGroupSettings.paddingMirror = true;
		this.imagesWrapper.layoutGroupSettings.childForceExpandWidth = true;
		this.imagesWrapper.SetHorizontalLayoutGroup (this.imagesWrapper.layoutGroupSettings);

			if (this.imageLeftWrapper == null) {
				this.imageLeftWrapper = this.manager.CreateGUIHierarchyElement ("imageLeftWrapper", this.imagesWrapper.transform);
			}
			this.imageLeftWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.imageLeftWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
			this.imageLeftWrapper.layoutGroupSettings.childAlignmentMirror = true;
			this.imageLeftWrapper.SetHorizontalLayoutGroup (this.imageLeftWrapper.layoutGroupSettings);

				if (this.imageLeft == null) {
					// The side images stay without a texture until SetTexture supplies one.
					this.imageLeft = this.manager.CreateGUIHierarchyImage ("imageLeft", this.imageLeftWrapper.transform, "???");
				}
				this.imageLeft.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				// Both side images are fixed at 65 by 65 preferred size.
				this.imageLeft.layoutElementSettings.preferredWidth = 65f;
				this.imageLeft.layoutElementSettings.preferredHeight = 65f;
				this.imageLeft.SetLayoutElement (this.imageLeft.layoutElementSettings);

			// Middle column between the two images; its vertical group stacks the score rows in
			// creation order: all, correct, wrong, evaluation.
			if (this.centerWrapper == null) {
				this.centerWrapper = this.manager.CreateGUIHierarchyElement ("centerWrapper", this.imagesWrapper.transform);
			}
			this.centerWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.centerWrapper.SetVerticalLayoutGroup (this.centerWrapper.layoutGroupSettings);

			if (this.imageRightWrapper == null) {
				this.imageRightWrapper = this.manager.CreateGUIHierarchyElement ("imageRightWrapper", this.imagesWrapper.transform);
			}
			this.imageRightWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.imageRightWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
			this.imageRightWrapper.layoutGroupSettings.childAlignmentMirror = true;
			this.imageRightWrapper.SetHorizontalLayoutGroup (this.imageRightWrapper.layoutGroupSettings);

				if (this.imageRight == null) {
					this.imageRight = this.manager.CreateGUIHierarchyImage ("imageRight", this.imageRightWrapper.transform, "???");
				}
				this.imageRight.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.imageRight.layoutElementSettings.preferredWidth = 65f;
				this.imageRight.layoutElementSettings.preferredHeight = 65f;
				this.imageRight.SetLayoutElement (this.imageRight.layoutElementSettings);

				// Mirrors the right image horizontally; x is set to -1 outright rather than
				// negated, so repeated builds keep it mirrored instead of flipping back.
				this.tempVec3 = this.imageRight.rectTransform.localScale;
				this.tempVec3.x = -1f;
				this.imageRight.rectTransform.localScale = this.tempVec3;

			if (this.allWrapper == null) {
				this.allWrapper = this.manager.CreateGUIHierarchyElement ("allWrapper", this.centerWrapper.transform);
			}
			this.allWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.allWrapper.layoutGroupSettings.padding = new RectOffset (10, 10, 5, 0);
			this.allWrapper.layoutGroupSettings.paddingMirror = true;
			this.allWrapper.layoutGroupSettings.childForceExpandWidth = true;
			this.allWrapper.SetHorizontalLayoutGroup (this.allWrapper.layoutGroupSettings);

				this.allLabel = this.manager.CreateGUIHierarchyLabel ("allLabel", this.allWrapper.transform, "label");
				this.allLabel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.allLabel.layoutElementSettings.minWidth = columnWidth1;
				this.allLabel.SetLayoutElement (this.allLabel.layoutElementSettings);
				this.SetText (this.allLabel, this.allText);

				// The font-data name picks the score style: black for total and percentage, green
				// for correct, red for wrong.
				this.allScoreLabel = this.manager.CreateGUIHierarchyLabel ("allScoreLabel", this.allWrapper.transform, "Label Black");
				this.allScoreLabel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.allScoreLabel.layoutElementSettings.minWidth = columnWidth2;
				this.allScoreLabel.SetLayoutElement (this.allScoreLabel.layoutElementSettings);
				// Uses maxQuestion as it is at build time; SetScores rewrites the text afterwards.
				this.SetText (this.allScoreLabel, "" + this.maxQuestion);

			if (this.correctWrapper == null) {
				this.correctWrapper = this.manager.CreateGUIHierarchyElement ("correctWrapper", this.centerWrapper.transform);
			}
			this.correctWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.correctWrapper.layoutGroupSettings.padding = new RectOffset (10, 10, 5, 0);
			this.correctWrapper.layoutGroupSettings.paddingMirror = true;
			this.correctWrapper.layoutGroupSettings.childForceExpandWidth = true;
			this.correctWrapper.SetHorizontalLayoutGroup (this.correctWrapper.layoutGroupSettings);

				this.correctLabel = this.manager.CreateGUIHierarchyLabel ("correctLabel", this.correctWrapper.transform, "label");
				this.correctLabel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.correctLabel.layoutElementSettings.minWidth = columnWidth1;
				this.correctLabel.SetLayoutElement (this.correctLabel.layoutElementSettings);
				this.SetText (this.correctLabel, this.correctText);

				this.correctScoreLabel = this.manager.CreateGUIHierarchyLabel ("correctScoreLabel", this.correctWrapper.transform, "Label Green");
				this.correctScoreLabel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.correctScoreLabel.layoutElementSettings.minWidth = columnWidth2;
				this.correctScoreLabel.SetLayoutElement (this.correctScoreLabel.layoutElementSettings);
				this.SetText (this.correctScoreLabel, "" + this.scoreCorrect);

			if (this.wrongWrapper == null) {
				this.wrongWrapper = this.manager.CreateGUIHierarchyElement ("wrongWrapper", this.centerWrapper.transform);
			}
			this.wrongWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.wrongWrapper.layoutGroupSettings.padding = new RectOffset (10, 10, 5, 0);
			this.wrongWrapper.layoutGroupSettings.paddingMirror = true;
			this.wrongWrapper.layoutGroupSettings.childForceExpandWidth = true;
			this.wrongWrapper.SetHorizontalLayoutGroup (this.wrongWrapper.layoutGroupSettings);

				this.wrongLabel = this.manager.CreateGUIHierarchyLabel ("wrongLabel", this.wrongWrapper.transform, "label");
				this.wrongLabel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.wrongLabel.layoutElementSettings.minWidth = columnWidth1;
				this.wrongLabel.SetLayoutElement (this.wrongLabel.layoutElementSettings);
				this.SetText (this.wrongLabel, this.wrongText);

				this.wrongScoreLabel = this.manager.CreateGUIHierarchyLabel ("wrongScoreLabel", this.wrongWrapper.transform, "Label Red");
				this.wrongScoreLabel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.wrongScoreLabel.layoutElementSettings.minWidth = columnWidth2;
				this.wrongScoreLabel.SetLayoutElement (this.wrongScoreLabel.layoutElementSettings);
				this.SetText (this.wrongScoreLabel, "" + this.scoreWrong);

			if (this.evaluationWrapper == null) {
				this.evaluationWrapper = this.manager.CreateGUIHierarchyElement ("evaluationWrapper", this.centerWrapper.transform);
			}
			this.evaluationWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.evaluationWrapper.layoutGroupSettings.padding = new RectOffset (10, 10, 5, 0);
			this.evaluationWrapper.layoutGroupSettings.paddingMirror = true;
			this.evaluationWrapper.layoutGroupSettings.childForceExpandWidth = true;
			this.evaluationWrapper.SetHorizontalLayoutGroup (this.evaluationWrapper.layoutGroupSettings);

				this.evaluationLabel = this.manager.CreateGUIHierarchyLabel ("evaluationLabel", this.evaluationWrapper.transform, "label");
				this.evaluationLabel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.evaluationLabel.layoutElementSettings.minWidth = columnWidth1;
				this.evaluationLabel.SetLayoutElement (this.evaluationLabel.layoutElementSettings);
				this.SetText (this.evaluationLabel, this.evaluationText);

				this.evaluationScoreLabel = this.manager.CreateGUIHierarchyLabel ("evaluationScoreLabel", this.evaluationWrapper.transform, "Label Black");
				this.evaluationScoreLabel.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
				this.evaluationScoreLabel.layoutElementSettings.minWidth = columnWidth2;
				this.evaluationScoreLabel.SetLayoutElement (this.evaluationScoreLabel.layoutElementSettings);
				// Right-to-left languages put the sign first: a percent of 75 shows "%75" there
				// and "75%" otherwise.
				if (kService.data.IsRightToLeft ()) {
					this.SetText (this.evaluationScoreLabel, "%" + this.percent);
				} else {
					this.SetText (this.evaluationScoreLabel, "" + this.percent + "%");
				}

			// Verdict row hangs off the content wrapper, so it sits below the images row rather
			// than inside the score column.
			if (this.evaluationFinalWrapper == null) {
				this.evaluationFinalWrapper = this.manager.CreateGUIHierarchyElement ("evaluationFinalWrapper", this.contentWrapper.transform);
			}
			this.evaluationFinalWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.evaluationFinalWrapper.layoutGroupSettings.padding = new RectOffset (0, 0, 10, 20);
			this.evaluationFinalWrapper.layoutGroupSettings.paddingMirror = true;
			this.evaluationFinalWrapper.layoutGroupSettings.childForceExpandWidth = true;
			this.evaluationFinalWrapper.layoutGroupSettings.childForceExpandHeight = true;
			this.evaluationFinalWrapper.SetHorizontalLayoutGroup (this.evaluationFinalWrapper.layoutGroupSettings);

				this.evaluationFinalLabel = this.manager.CreateGUIHierarchyLabel ("evaluationFinalLabel", this.evaluationFinalWrapper.transform, "label");
				this.SetText (this.evaluationFinalLabel, this.evaluationFinalLabelText);

				// Same colour rule as SetScorePercent, applied here so a percent set before the
				// build is reflected: 81 gives green, 80 gives red.
				if (this.evaluationFinalLabel != null && this.evaluationFinalLabel.fontData != null) {
					if (this.percent > 80) {
						// The font data is swapped for the database entry first, and the centring
						// is applied to the entry that was just assigned.
						this.evaluationFinalLabel.fontData = this.manager.guiFontDatabase.GetFontData ("Label Green Bold");
					} else {
						this.evaluationFinalLabel.fontData = this.manager.guiFontDatabase.GetFontData ("Label Red Bold");
					}
					this.evaluationFinalLabel.fontData.alignment = TextAnchor.MiddleCenter;
				}

		// Created with empty strings; its visible label is built and assigned separately below.
		this.restartButton = this.manager.CreateGUIHierarchyButton ("restartButton", this.contentWrapper.transform, "", "");
		this.restartButton.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		this.restartButton.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
		this.restartButton.layoutGroupSettings.childAlignmentMirror = true;
		this.restartButton.layoutGroupSettings.childForceExpandWidth = true;
		this.restartButton.SetVerticalLayoutGroup (this.restartButton.layoutGroupSettings);

			// The vertical group places this 1-high separator line above the button label, since
			// it is added first.
			this.separator = this.manager.CreateGUIHierarchyImage ("separator", this.restartButton.transform, "GUI Quiz State Button Separator");
			this.separator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
			this.separator.layoutElementSettings.preferredHeight = 1f;
			this.separator.SetLayoutElement (this.separator.layoutElementSettings);

			this.restartButton.label = this.manager.CreateGUIHierarchyLabel ("restartButtonLabel", this.restartButton.transform, "Evaluate Button Restart");
			this.restartButton.label.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			this.restartButton.label.layoutGroupSettings.childAlignment = TextAnchor.UpperCenter;
			this.restartButton.label.layoutGroupSettings.childAlignmentMirror = true;
			this.restartButton.label.layoutGroupSettings.childForceExpandWidth = true;
			this.restartButton.label.SetHorizontalLayoutGroup (this.restartButton.label.layoutGroupSettings);

			this.restartButton.label.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
			this.restartButton.label.layoutElementSettings.preferredHeight = 30f;
			this.restartButton.label.SetLayoutElement (this.restartButton.label.layoutElementSettings);

			// Routes clicks to this window's game object, so OnButtonClick here receives the
			// button as its second parameter.
			this.restartButton.SetClickCallbackObject (this.gameObject);
			this.restartButton.label.AddAnimationStateData (this.manager.assetDatabase.animationClips.buttonClick, null);
			this.restartButton.clickAnimation = true;
			// Takes restartButtonText as set before the build; AddText updates it afterwards.
			this.SetText (this.restartButton.label, this.restartButtonText);

		// Each order object pairs one caption label with its score label and is registered with
		// the base; the pairs are added in the order all, evaluation, correct, wrong.
		GUIHierarchyElementRectTransformOrder rtData = null;

		rtData = new GUIHierarchyElementRectTransformOrder ();
		// Concat followed by ToArray appends one element, which assumes a new order object starts
		// with a non-null elements array, since Concat throws on a null source.
		rtData.elements = rtData.elements.Concat (new GUIHierarchyElement[] {
			this.allLabel
		}).ToArray ();
		rtData.elements = rtData.elements.Concat (new GUIHierarchyElement[] {
			this.allScoreLabel
		}).ToArray ();
		this.AddRectTransformOrder (rtData);

		rtData = new GUIHierarchyElementRectTransformOrder ();
		rtData.elements = rtData.elements.Concat (new GUIHierarchyElement[] {
			this.evaluationLabel
		}).ToArray ();
		rtData.elements = rtData.elements.Concat (new GUIHierarchyElement[] {
			this.evaluationScoreLabel
		}).ToArray ();
		this.AddRectTransformOrder (rtData);

		rtData = new GUIHierarchyElementRectTransformOrder ();
		rtData.elements = rtData.elements.Concat (new GUIHierarchyElement[] {
			this.correctLabel
		}).ToArray ();
		rtData.elements = rtData.elements.Concat (new GUIHierarchyElement[] {
			this.correctScoreLabel
		}).ToArray ();
		this.AddRectTransformOrder (rtData);

		rtData = new GUIHierarchyElementRectTransformOrder ();
		rtData.elements = rtData.elements.Concat (new GUIHierarchyElement[] {
			this.wrongLabel
		}).ToArray ();
		rtData.elements = rtData.elements.Concat (new GUIHierarchyElement[] {
			this.wrongScoreLabel
		}).ToArray ();
		this.AddRectTransformOrder (rtData);

	}

	/// <summary>
	/// The texture is stored even when null; a null texture leaves both images untouched.
	/// </summary>
	public virtual void SetTexture (Texture2D _texture)
	{
		this.texture = _texture;
		// The same texture goes to both images, and the right one appears mirrored because of its
		// negative x scale.
		if (_texture != null) {
			if (this.imageLeft != null && this.imageLeft.image != null) {
				this.manager.SetupImage (this.imageLeft, _texture);
				this.imageLeft.image.enabled = true;
			}
			if (this.imageRight != null && this.imageRight.image != null) {
				this.manager.SetupImage (this.imageRight, _texture);
				this.imageRight.image.enabled = true;
			}
		}
	}

	/// <summary>
	/// An empty string is ignored and keeps the previous text; any other value, null included, is
	/// stored and written to the verdict label.
	/// </summary>
	public virtual void SetEvaluationText (string text)
	{
		RenderSharp.Debug.Log (this.gameObject.name + " - SetEvaluationText(" + text + ")");
		if (text != "") {
			this.evaluationFinalLabelText = text;
			this.SetText (this.evaluationFinalLabel, text);
		}
	}

	/// <summary>
	/// Null-safe write used by every text update in this class, so calls made before the labels
	/// exist change only the stored fields.
	/// </summary>
	public virtual void SetText (GUIHierarchyLabel labelElement, string text)
	{
		if (labelElement != null && labelElement.label != null) {
			labelElement.label.SetText (text);
		}
	}

	/// <summary>
	/// Refreshes the percentage text with the same right-to-left rule as the build, then recolours
	/// the verdict label.
	/// </summary>
	public virtual void SetScorePercent (int _percent)
	{
		this.percent = _percent;
		if (kService.data.IsRightToLeft ()) {
			this.SetText (this.evaluationScoreLabel, "%" + this.percent);
		} else {
			this.SetText (this.evaluationScoreLabel, "" + this.percent + "%");
		}

		// Skipped when the verdict label or its font data is missing, which is the case before
		// InitializeHierarchy.
		if (this.evaluationFinalLabel != null && this.evaluationFinalLabel.fontData != null) {
			if (this.percent > 80) {
				this.evaluationFinalLabel.fontData = this.manager.guiFontDatabase.GetFontData ("Label Green Bold");
			} else {
				this.evaluationFinalLabel.fontData = this.manager.guiFontDatabase.GetFontData ("Label Red Bold");
			}
			this.evaluationFinalLabel.fontData.alignment = TextAnchor.MiddleCenter;
		}
	}

	/// <summary>
	/// Stores all four counts, but only the total, correct and wrong values are written to labels.
	/// </summary>
	public virtual void SetScores (int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion)
	{
		this.scoreCorrect = _scoreCorrect;
		this.scoreWrong = _scoreWrong;
		this.currentQuestion = _currentQuestion;
		this.maxQuestion = _maxQuestion;

		this.SetText (this.allScoreLabel, "" + this.maxQuestion);
		this.SetText (this.correctScoreLabel, "" + this.scoreCorrect);
		this.SetText (this.wrongScoreLabel, "" + this.scoreWrong);
	}

	/// <summary>
	/// Updates one caption by key; a key outside the six handled cases is ignored without error.
	/// </summary>
	public virtual void AddText (string id, string text)
	{
		switch (id) {
			case "done":
				this.doneText = text;
				this.SetText (this.doneLabel, text);
				break;
			case "all":
				this.allText = text;
				this.SetText (this.allLabel, text);
				break;
			case "wrong":
				this.wrongText = text;
				this.SetText (this.wrongLabel, text);
				break;
			case "correct":
				this.correctText = text;
				this.SetText (this.correctLabel, text);
				break;
			case "evaluation":
				this.evaluationText = text;
				this.SetText (this.evaluationLabel, text);
				break;
			case "restartButton":
				this.restartButtonText = text;
				// The restart label is reached through the button, so both must exist before its
				// text is written.
				if (this.restartButton != null && this.restartButton.label != null) {
					this.SetText (this.restartButton.label, text);
				}
				break;
		}
	}

	/// <summary>
	/// The base handler runs first; after it, the first parameter is cast to PointerEventData and
	/// the second to a button, and either cast throws if the caller passes another type.
	/// </summary>
	public override void OnButtonClick (object[] _params)
	{
		base.OnButtonClick (_params);

		PointerEventData eventData = (PointerEventData)_params [0];
	
		// Only the restart button reacts; the raised event carries a one-element array whose
		// single entry is null.
		if ((GUIHierarchyButton)_params [1] == this.restartButton) {
			kService.events.DoCustomEvent ("OnEvaluateRestartClicked", new object[ 1 ]);	
		}
	}

	/// <summary>
	/// Defers to the base sprite update.
	/// </summary>
	public override void UpdateSprite ()
	{
		base.UpdateSprite ();
	}

	/// <summary>
	/// The manager is assigned before the base setup runs, so the base code sees it in manager.
	/// </summary>
	public override void SetManager (GUIHierarchyManager _manager)
	{
		this.manager = _manager;
		// Continues into the parameterless overload, which runs the base setup.
		this.SetManager ();
	}

	public override void SetManager ()
	{
		base.SetManager ();
	}

	/// <summary>
	/// Auto-layout setup and its update passes below all defer to the base.
	/// </summary>
	public override void SetupAutoLayout ()
	{
		base.SetupAutoLayout ();
	}

	public override void UpdateAutoLayout ()
	{
		base.UpdateAutoLayout ();
	}

	public override void LateUpdateAutoLayout ()
	{
		base.LateUpdateAutoLayout ();
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	/// <summary>
	/// Orientation handling is left entirely to the base.
	/// </summary>
	public override void UpdateLayoutOrientation ()
	{
		base.UpdateLayoutOrientation ();
	}

	/// <summary>
	/// The content-change steps here and below all defer to the base, which sets their order.
	/// </summary>
	public override void StartContentChange ()
	{
		base.StartContentChange ();
	}

	public override void DoContentChange ()
	{
		base.DoContentChange ();
	}

	public override void EndContentChange ()
	{
		base.EndContentChange ();
	}
}
