/*
 * Builds a quiz window whose body is a single clickable button (buttonElement) that can show a
 * texture at the texture's own aspect ratio, plus a custom footer with score icons and
 * previous/next step buttons. InitializeHierarchy creates the elements. Initialize registers
 * buttonElement after the base has run, so it relies on the button already being set.
 * InitializeCustomWindow caches the WindowQuizBetuKereso component. OnButtonClick then uses that
 * cached component to call PlaySound when either the footer state button or buttonElement is
 * clicked; before that lookup, clicks only reach the base handler.
 */
using System;
using System.Linq;
using UnityEngine;

using UnityEngine.EventSystems;

using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyWindowQuizBetuKereso : GUIHierarchyWindowQuiz
{

	public Texture2D texture;
	public GUIHierarchyImage imageElement;
	public GUIHierarchyButton buttonElement;

	public WindowQuizBetuKereso windowQuizBetuKereso;

	public override void Awake()
	{
		base.Awake();
		// Cleared after base.Awake so this window's value is the one that stands, whatever the
		// base assigned.
		useShowQuestionsButton = false;
	}

	public override void Start()
	{
		base.Start();
	}

	public override bool IsQuestionValid()
	{
		// Accepts every question unconditionally, logging the game object's name in white rich
		// text each time it is asked.
		Debug.Log("<color=white>" + gameObject.name + " IsQuestionValid  TRUE </color>");
		return true;
	}

	public override void Update()
	{
		base.Update();
	}

	public override bool InitializationRequirementsMet()
	{
		// Counts as met only while initialized is false, so once the window is initialized
		// ReadyToInitialize also turns false.
		return !initialized;
	}

	public override bool ReadyToInitialize()
	{
		// Both the base's permission check and the not-yet-initialized requirement must hold.
		return InitializationAllowed() && InitializationRequirementsMet();
	}

	public override void Initialize()
	{
		base.Initialize();
		// Runs after base.Initialize; buttonElement comes from InitializeHierarchy, so it must
		// already be set when this registers it.
		AddHierarchyElement(buttonElement);
	}

	public override void InitializeCustomWindow()
	{
		base.InitializeCustomWindow();
		// If the custom window has no WindowQuizBetuKereso, GetComponent yields null and
		// OnButtonClick skips both PlaySound calls.
		windowQuizBetuKereso = customWindow.gameObject.GetComponent<WindowQuizBetuKereso>();
	}

	public override void InitializeHierarchy()
	{
		// Set before calling the base so the width reference is already in place while the base
		// builds the hierarchy.
		widthReference = GUIHierarchyWindowSizeReference.Window;
		base.InitializeHierarchy();

		// Replaces any layout group settings on buttonsWrapper with a vertical group that has 10
		// px top padding and centred children.
		buttonsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		buttonsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 0);
		buttonsWrapper.layoutGroupSettings.paddingMirror = true;
		buttonsWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
		buttonsWrapper.layoutGroupSettings.childAlignmentMirror = true;
		buttonsWrapper.SetVerticalLayoutGroup(buttonsWrapper.layoutGroupSettings);

		// There is no null check here, unlike the footer step buttons. Each InitializeHierarchy
		// call asks the manager for a new button and reassigns buttonElement.
		buttonElement = manager.CreateGUIHierarchyButton("imageElement", buttonsWrapper.rectTransform, "");
		// Makes this game object the click target, which is how clicks on the button reach
		// OnButtonClick below.
		buttonElement.SetClickCallbackObject(gameObject);
	}

	public void SetImage(Texture2D _texture)
	{
		// buttonElement is passed where a GUIHierarchyImage is expected, so the button itself
		// displays the texture.
		SetImage(_texture, buttonElement);
	}

	public void SetImage(Texture2D _texture, GUIHierarchyImage _imageElement)
	{
		// The field is stored even when the texture or element is null, so it always holds the
		// last texture passed in.
		texture = _texture;

		// Unity's object truth test is false for null or destroyed objects; in that case nothing
		// on the element changes.
		if(texture && _imageElement)
		{
			// Clears imageData, shows the texture as a raw image with the manager's imageMaterial,
			// then refreshes the sprite.
			_imageElement.imageData = null;
			_imageElement.SetRawImage(texture);
			_imageElement.rawImage.material = manager.imageMaterial;
			_imageElement.DoUpdateSprite();

			_imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			// Minimum width is the texture's pixel width and minimum height keeps its aspect
			// ratio. For example, a 200x100 texture gives minWidth 200 and minHeight 200*100/200 =
			// 100.
			_imageElement.layoutElementSettings.minWidth = texture.width;
			_imageElement.layoutElementSettings.minHeight = _imageElement.layoutElementSettings.minWidth * texture.height / texture.width;
			_imageElement.SetLayoutElement(_imageElement.layoutElementSettings);
		}
	}

	public override void InitializeFooterHierarchy()
	{
		// The footer content element is reused if it already exists, but its layout settings are
		// rebuilt on every call.
		if(!footerShowQuestionsContent)
		{
			footerShowQuestionsContent = manager.CreateGUIHierarchyElement("footerShowQuestionsContent", footer.transform);
		}
		footerShowQuestionsContent.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
		footerShowQuestionsContent.layoutElementSettings.flexibleWidth = 1;
		// Panel windows get no flexible height; all other window types let the footer content grow
		// vertically.
		if(windowType != WindowType.Panel)
		{
			footerShowQuestionsContent.layoutElementSettings.flexibleHeight = 1;
		}
		footerShowQuestionsContent.SetLayoutElement(footerShowQuestionsContent.layoutElementSettings);
		footerShowQuestionsContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		footerShowQuestionsContent.layoutGroupSettings.childForceExpandHeight = true;
		footerShowQuestionsContent.SetHorizontalLayoutGroup(footerShowQuestionsContent.layoutGroupSettings);
		{
			// The score wrapper, its icon and its label are created without null checks, unlike
			// the step-button pieces further down, which are reused when already set.
			showQuestionsSumWrapper = manager.CreateGUIHierarchyElement("showQuestionsSumWrapper", footerShowQuestionsContent.transform);
			showQuestionsSumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			showQuestionsSumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
			// Horizontal group with centred children and 1 px bottom padding. flexibleWidth 1 lets
			// it take the width left over beside the step buttons.
			showQuestionsSumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
			showQuestionsSumWrapper.layoutGroupSettings.paddingMirror = true;
			showQuestionsSumWrapper.SetHorizontalLayoutGroup(showQuestionsSumWrapper.layoutGroupSettings);

			showQuestionsSumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			showQuestionsSumWrapper.layoutElementSettings.flexibleWidth = 1;
			showQuestionsSumWrapper.SetLayoutElement(showQuestionsSumWrapper.layoutElementSettings);
			{
				showQuestionsSumIconWrapper = manager.CreateGUIHierarchyElement("showQuestionsSumIconWrapper", showQuestionsSumWrapper.transform);
				showQuestionsSumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				// The 5 px right padding spaces the 26x26 icon away from the score label.
				showQuestionsSumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
				showQuestionsSumIconWrapper.layoutGroupSettings.paddingMirror = true;
				showQuestionsSumIconWrapper.SetHorizontalLayoutGroup(showQuestionsSumIconWrapper.layoutGroupSettings);
				{
					showQuestionsSumIcon = manager.CreateGUIHierarchyImage("showQuestionsSumIcon", showQuestionsSumIconWrapper.transform, "GUI Quiz Game Score Icon All");
					showQuestionsSumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					showQuestionsSumIcon.layoutElementSettings.preferredWidth = 26;
					showQuestionsSumIcon.layoutElementSettings.preferredHeight = 26;
					showQuestionsSumIcon.SetLayoutElement(showQuestionsSumIcon.layoutElementSettings);
				}

				showQuestionsSumLabel = manager.CreateGUIHierarchyLabel("showQuestionsSumLabel", showQuestionsSumWrapper.transform, "Quiz Game Score Label");
			}

			// Each step-button piece is created only when missing, then gets fresh layout settings
			// on every call.
			if(showQuestionsStepButtonWrapper == null)
			{
				showQuestionsStepButtonWrapper = manager.CreateGUIHierarchyElement("showQuestionsStepButtonWrapper", footerShowQuestionsContent.transform);
			}
			showQuestionsStepButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
			showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
			// With force-expand off, the 26 px buttons keep their own height instead of stretching
			// to the 40 px separators.
			showQuestionsStepButtonWrapper.layoutGroupSettings.childForceExpandHeight = false;
			showQuestionsStepButtonWrapper.SetHorizontalLayoutGroup(showQuestionsStepButtonWrapper.layoutGroupSettings);
			{
				if(stepButtonSeparator1 == null)
				{
					stepButtonSeparator1 = manager.CreateGUIHierarchyImage("stepButtonSeparator1", showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
				}
				stepButtonSeparator1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				// Separators are 1 px wide and 40 px tall.
				stepButtonSeparator1.layoutElementSettings.preferredWidth = 1;
				stepButtonSeparator1.layoutElementSettings.preferredHeight = 40;
				stepButtonSeparator1.SetLayoutElement(stepButtonSeparator1.layoutElementSettings);

				if(showQuestionsPreviousButton == null)
				{
					showQuestionsPreviousButton = manager.CreateGUIHierarchyButton("showQuestionsPreviousButton", showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Back");
				}
				showQuestionsPreviousButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				showQuestionsPreviousButton.layoutElementSettings.preferredWidth = 26;
				showQuestionsPreviousButton.layoutElementSettings.preferredHeight = 26;
				showQuestionsPreviousButton.SetLayoutElement(showQuestionsPreviousButton.layoutElementSettings);
				// Previous and next clicks come to this object, but OnButtonClick here has no
				// branch for them; they are handled only by base.OnButtonClick.
				showQuestionsPreviousButton.SetClickCallbackObject(gameObject);

				if(stepButtonSeparator2 == null)
				{
					stepButtonSeparator2 = manager.CreateGUIHierarchyImage("stepButtonSeparator2", showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
				}
				stepButtonSeparator2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				stepButtonSeparator2.layoutElementSettings.preferredWidth = 1;
				stepButtonSeparator2.layoutElementSettings.preferredHeight = 40;
				stepButtonSeparator2.SetLayoutElement(stepButtonSeparator2.layoutElementSettings);

				if(showQuestionsNextButton == null)
				{
					showQuestionsNextButton = manager.CreateGUIHierarchyButton("showQuestionsNextButton", showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Forward");
				}
				showQuestionsNextButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				showQuestionsNextButton.layoutElementSettings.preferredWidth = 26;
				showQuestionsNextButton.layoutElementSettings.preferredHeight = 26;
				showQuestionsNextButton.SetLayoutElement(showQuestionsNextButton.layoutElementSettings);
				showQuestionsNextButton.SetClickCallbackObject(gameObject);

				// Builds the four-element array separator1, previous, separator2, next in that
				// order and hands it to AddRectTransformOrder; the array order is the order it
				// receives.
				GUIHierarchyElementRectTransformOrder rectTransformOrder = new GUIHierarchyElementRectTransformOrder();

				rectTransformOrder.elements = new GUIHierarchyElement[] {};
				rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {stepButtonSeparator1}).ToArray();
				rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {showQuestionsPreviousButton}).ToArray();
				rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {stepButtonSeparator2}).ToArray();
				rectTransformOrder.elements = rectTransformOrder.elements.Concat(new GUIHierarchyElement[] {showQuestionsNextButton}).ToArray();

				AddRectTransformOrder(rectTransformOrder);
			}
		}

		// A second score row under footerContent rather than footer. It is anchored middle-centre
		// with a zero vector, has 4 px top padding, and forces children to full height.
		iconsWrapper = manager.CreateGUIHierarchyElement("iconsWrapper", footerContent.transform);
		iconsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
		iconsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		iconsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 0);
		iconsWrapper.layoutGroupSettings.childForceExpandHeight = true;
		iconsWrapper.SetHorizontalLayoutGroup(iconsWrapper.layoutGroupSettings);
		{
			// Same wrapper, icon and label structure and styles as showQuestionsSumWrapper,
			// created without null checks.
			sumWrapper = manager.CreateGUIHierarchyElement("sumWrapper", iconsWrapper.transform);
			sumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
			sumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
			sumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
			sumWrapper.layoutGroupSettings.paddingMirror = true;
			sumWrapper.SetHorizontalLayoutGroup(sumWrapper.layoutGroupSettings);

			sumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
			sumWrapper.layoutElementSettings.flexibleWidth = 1;
			sumWrapper.SetLayoutElement(sumWrapper.layoutElementSettings);
			{
				sumIconWrapper = manager.CreateGUIHierarchyElement("sumIconWrapper", sumWrapper.transform);
				sumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				sumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
				sumIconWrapper.layoutGroupSettings.paddingMirror = true;
				sumIconWrapper.SetHorizontalLayoutGroup(sumIconWrapper.layoutGroupSettings);
				{
					sumIcon = manager.CreateGUIHierarchyImage("sumIcon", sumIconWrapper.transform, "GUI Quiz Game Score Icon All");
					sumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					sumIcon.layoutElementSettings.preferredWidth = 26;
					sumIcon.layoutElementSettings.preferredHeight = 26;
					sumIcon.SetLayoutElement(sumIcon.layoutElementSettings);
				}

				sumLabel = manager.CreateGUIHierarchyLabel("sumLabel", sumWrapper.transform, "Quiz Game Score Label");
			}
		}
	}

	public override void UpdateSprite()
	{
		base.UpdateSprite();
	}

	public override void SetManager(GUIHierarchyManager _manager)
	{
		// The manager is stored before the parameterless overload runs, so the base sees the new
		// manager.
		manager = _manager;
		SetManager();
	}

	public override void SetManager()
	{
		base.SetManager();
	}

	#region Auto Layout Group Handling

	/// <summary>
	/// These overrides only call the base implementation, so behaviour is that of
	/// GUIHierarchyWindowQuiz.
	/// </summary>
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

	#endregion

	/// <summary>
	/// Content-change steps are forwarded unchanged to the base.
	/// </summary>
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

	public override void OnButtonClick(object[] _params)
	{
		// The base handler runs first for every click, including clicks that this method ignores.
		base.OnButtonClick(_params);

		// Expects the pointer event at index 0 and the clicked button at index 1. Direct casts
		// throw if the types differ, and fewer than two entries throws an index error.
		PointerEventData eventData = (PointerEventData)_params[0];
		GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

		if(windowQuizBetuKereso != null)
		{
			// Buttons are identified by comparing rect transforms; a click on either the footer
			// state button or buttonElement plays the same sound.
			if(footerStateButton != null && button.rectTransform == footerStateButton.rectTransform)
			{
				windowQuizBetuKereso.PlaySound();
			}
			if(buttonElement != null && button.rectTransform == buttonElement.rectTransform)
			{
				windowQuizBetuKereso.PlaySound();
			}
		}
	}
}
