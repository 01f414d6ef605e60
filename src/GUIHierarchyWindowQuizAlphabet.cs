/*
 * Builds a quiz window that shows one texture in the buttons area and plays a sound through a
 * WindowQuizBetuKereso component when the footer state button is clicked. InitializeCustomWindow
 * finds that component on the custom window, and InitializeHierarchy creates imageElement and
 * shows texture in it. The SetImage overloads can later put a texture on imageElement or on the
 * footer state button. InitializeFooterHierarchy builds the footer itself, with a stats row,
 * previous and next step buttons, and a score row. Awake turns off the question-list button, every
 * question counts as valid, and setup runs once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyWindowQuizAlphabet : GUIHierarchyWindowQuiz 
{
    /// <summary>
    /// Holds the last texture passed to any SetImage overload, including SetSoundImage;
    /// InitializeHierarchy shows whatever it holds at that time.
    /// </summary>
    public Texture2D texture;

    public GUIHierarchyImage imageElement;

    /// <summary>
    /// Taken from the custom window in InitializeCustomWindow; it stays null when that object has
    /// no such component, which OnButtonClick checks.
    /// </summary>
    public WindowQuizBetuKereso windowQuizAlphabet;

    public override void Awake()
    {
        base.Awake();
        useShowQuestionsButton = false;
    }

    public override void Start()
    {
        base.Start();
    }
    
    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Every question is accepted as valid.
    /// </summary>
    public override bool IsQuestionValid()
    {
        return true;
    }

    public override bool InitializationRequirementsMet()
    {
        return !initialized;
    }
    
    public override bool ReadyToInitialize()
    {
        // No content is required: setup waits only for permission and for not yet being
        // initialized.
        return (InitializationAllowed() && InitializationRequirementsMet());
    }

    public override void Initialize()
    {
        base.Initialize();

        // Registers imageElement with the window hierarchy after the base setup.
        AddHierarchyElement(imageElement);
    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();

        //customWindow
        windowQuizAlphabet = customWindow.gameObject.GetComponent<WindowQuizBetuKereso>();
    }

    //WINDOW
    public override void InitializeHierarchy()
    {
        widthReference = GUIHierarchyWindowSizeReference.Window;

        base.InitializeHierarchy();

        #region BUTTONS

        // buttonsWrapper becomes a centered vertical column with 10 top padding; imageElement is
        // created inside it on each call and then given texture.
        buttonsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        buttonsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 0);
        buttonsWrapper.layoutGroupSettings.paddingMirror = true;
        buttonsWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        buttonsWrapper.layoutGroupSettings.childAlignmentMirror = true;
        buttonsWrapper.SetVerticalLayoutGroup(buttonsWrapper.layoutGroupSettings);

        imageElement = manager.CreateGUIHierarchyImage("imageElement", buttonsWrapper.rectTransform, "EMPTY");

        SetImage(texture);
        
        #endregion
    }

    public void SetImage(Texture2D _texture)
    {
        SetImage(_texture, imageElement);
    }

    public void SetSoundImage(Texture2D _texture)
    {
        // The cast treats footerStateButton as an image element; the texture is also stored in
        // texture.
        SetImage(_texture, (GUIHierarchyImage)footerStateButton);
    }

    public void SetImage(Texture2D _texture, GUIHierarchyImage _imageElement)
    {
        // texture is stored even when nothing can be shown; the rest runs only when both texture
        // and element pass Unity's object test.
        texture = _texture;

        if (texture && _imageElement)
        {
            // imageData is cleared before SetRawImage; then the manager's imageMaterial goes on
            // the raw image and DoUpdateSprite refreshes it.
            _imageElement.imageData = null;
            _imageElement.SetRawImage(texture);
            _imageElement.rawImage.material = manager.imageMaterial;

            _imageElement.DoUpdateSprite();

            float height = texture.height + 0;

            _imageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

            _imageElement.layoutElementSettings.minWidth = texture.width;
            // Scales height by minWidth over width; since minWidth equals the width this gives the
            // texture height, so 200x100 gives 200 * 100 / 200 = 100.
            _imageElement.layoutElementSettings.minHeight = _imageElement.layoutElementSettings.minWidth * height / texture.width;

            _imageElement.SetLayoutElement(_imageElement.layoutElementSettings);
        }
    }

    /// <summary>
    /// Builds the whole footer without calling the base version. Elements guarded by a null test
    /// are reused, and the others are created on each call.
    /// </summary>
    public override void InitializeFooterHierarchy()
    {
        //FOOTER
        if (!footerShowQuestionsContent) {
            footerShowQuestionsContent = manager.CreateGUIHierarchyElement("footerShowQuestionsContent", footer.transform);
        }

        footerShowQuestionsContent.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        footerShowQuestionsContent.layoutElementSettings.flexibleWidth = 1.0f;

        // Panel windows do not stretch this row vertically; other window types do.
        if (windowType != WindowType.Panel) {
            footerShowQuestionsContent.layoutElementSettings.flexibleHeight = 1.0f;
        }

        footerShowQuestionsContent.SetLayoutElement(footerShowQuestionsContent.layoutElementSettings);
        footerShowQuestionsContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        footerShowQuestionsContent.layoutGroupSettings.childForceExpandHeight = true;
        footerShowQuestionsContent.SetHorizontalLayoutGroup(footerShowQuestionsContent.layoutGroupSettings);

        //STATS

        showQuestionsSumWrapper = manager.CreateGUIHierarchyElement("showQuestionsSumWrapper", footerShowQuestionsContent.transform);
        // Stats row: a 26x26 icon in a wrapper with 5 right padding, followed by a score label,
        // stretched across the free width.
        showQuestionsSumWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        showQuestionsSumWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        showQuestionsSumWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 1);
        showQuestionsSumWrapper.layoutGroupSettings.paddingMirror = true;
        showQuestionsSumWrapper.SetHorizontalLayoutGroup(showQuestionsSumWrapper.layoutGroupSettings);

        showQuestionsSumWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        showQuestionsSumWrapper.layoutElementSettings.flexibleWidth = 1.0f;
        showQuestionsSumWrapper.SetLayoutElement(showQuestionsSumWrapper.layoutElementSettings);

        showQuestionsSumIconWrapper = manager.CreateGUIHierarchyElement("showQuestionsSumIconWrapper", showQuestionsSumWrapper.transform);
        showQuestionsSumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        showQuestionsSumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
        showQuestionsSumIconWrapper.layoutGroupSettings.paddingMirror = true;
        showQuestionsSumIconWrapper.SetHorizontalLayoutGroup(showQuestionsSumIconWrapper.layoutGroupSettings);

        showQuestionsSumIcon = manager.CreateGUIHierarchyImage("showQuestionsSumIcon", showQuestionsSumIconWrapper.transform, "GUI Quiz Game Score Icon All");
        showQuestionsSumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        showQuestionsSumIcon.layoutElementSettings.preferredWidth = 26.0f;
        showQuestionsSumIcon.layoutElementSettings.preferredHeight = 26.0f;
        showQuestionsSumIcon.SetLayoutElement(showQuestionsSumIcon.layoutElementSettings);

        showQuestionsSumLabel = manager.CreateGUIHierarchyLabel("showQuestionsSumLabel", showQuestionsSumWrapper.transform, "Quiz Game Score Label");

        #region STEP_BUTTONS

        //NEXT PREVIOUS
        if (!showQuestionsStepButtonWrapper)
        {
            showQuestionsStepButtonWrapper = manager.CreateGUIHierarchyElement("showQuestionsStepButtonWrapper", footerShowQuestionsContent.transform);
        }

        showQuestionsStepButtonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        showQuestionsStepButtonWrapper.layoutGroupSettings.childAlignmentMirror = true;
        showQuestionsStepButtonWrapper.layoutGroupSettings.childForceExpandHeight = false;
        showQuestionsStepButtonWrapper.SetHorizontalLayoutGroup(showQuestionsStepButtonWrapper.layoutGroupSettings);

        // Step row: separator, previous, separator, next. Separators are 1x40 and buttons 26x26,
        // and both buttons report clicks to this window's game object.
        if (!stepButtonSeparator1)
        {
            stepButtonSeparator1 = manager.CreateGUIHierarchyImage("stepButtonSeparator1", showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
        }

        stepButtonSeparator1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        stepButtonSeparator1.layoutElementSettings.preferredWidth = 1.0f;
        stepButtonSeparator1.layoutElementSettings.preferredHeight = 40.0f;
        stepButtonSeparator1.SetLayoutElement(stepButtonSeparator1.layoutElementSettings);
        
        if (!showQuestionsPreviousButton)
        {
            showQuestionsPreviousButton = manager.CreateGUIHierarchyButton("showQuestionsPreviousButton", showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Back", "");
        }

        showQuestionsPreviousButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        showQuestionsPreviousButton.layoutElementSettings.preferredWidth = 26.0f;
        showQuestionsPreviousButton.layoutElementSettings.preferredHeight = 26.0f;
        showQuestionsPreviousButton.SetLayoutElement(showQuestionsPreviousButton.layoutElementSettings);
        showQuestionsPreviousButton.SetClickCallbackObject(this.gameObject);

        if (!stepButtonSeparator2) {
            stepButtonSeparator2 = manager.CreateGUIHierarchyImage("stepButtonSeparator2", showQuestionsStepButtonWrapper.transform, "GUI Quiz Game Button Separator");
        }

        stepButtonSeparator2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        stepButtonSeparator2.layoutElementSettings.preferredWidth = 1.0f;
        stepButtonSeparator2.layoutElementSettings.preferredHeight = 40.0f;
        stepButtonSeparator2.SetLayoutElement(stepButtonSeparator2.layoutElementSettings);

        if (!showQuestionsNextButton) {
            showQuestionsNextButton = manager.CreateGUIHierarchyButton("showQuestionsNextButton", showQuestionsStepButtonWrapper.transform, "GUI Tool Bar Button Forward", "");
        }

        showQuestionsNextButton.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        showQuestionsNextButton.layoutElementSettings.preferredWidth = 26.0f;
        showQuestionsNextButton.layoutElementSettings.preferredHeight = 26.0f;
        showQuestionsNextButton.SetLayoutElement(showQuestionsNextButton.layoutElementSettings);
        showQuestionsNextButton.SetClickCallbackObject(this.gameObject);

        #endregion

        // Registers the order separator, previous, separator, next for the four step elements with
        // AddRectTransformOrder.
        GUIHierarchyElementRectTransformOrder _rectTransformOrder = new GUIHierarchyElementRectTransformOrder();

        _rectTransformOrder.elements = new GUIHierarchyElement[0];
        _rectTransformOrder.elements = ArrayExtensions.Add(_rectTransformOrder.elements, stepButtonSeparator1);
        _rectTransformOrder.elements = ArrayExtensions.Add(_rectTransformOrder.elements, showQuestionsPreviousButton);
        _rectTransformOrder.elements = ArrayExtensions.Add(_rectTransformOrder.elements, stepButtonSeparator2);
        _rectTransformOrder.elements = ArrayExtensions.Add(_rectTransformOrder.elements, showQuestionsNextButton);
        AddRectTransformOrder(_rectTransformOrder);


        // Second score row under footerContent, built like the stats row, with 4 top padding and a
        // centered anchor on iconsWrapper.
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
        sumWrapper.layoutElementSettings.flexibleWidth = 1.0f;
        sumWrapper.SetLayoutElement(sumWrapper.layoutElementSettings);

        sumIconWrapper = manager.CreateGUIHierarchyElement("sumIconWrapper", sumWrapper.transform);
        sumIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        sumIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
        sumIconWrapper.layoutGroupSettings.paddingMirror = true;
        sumIconWrapper.SetHorizontalLayoutGroup(sumIconWrapper.layoutGroupSettings);

        sumIcon = manager.CreateGUIHierarchyImage("sumIcon", sumIconWrapper.transform, "GUI Quiz Game Score Icon All");
        sumIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        sumIcon.layoutElementSettings.preferredWidth = 26.0f;
        sumIcon.layoutElementSettings.preferredHeight = 26.0f;
        sumIcon.SetLayoutElement(sumIcon.layoutElementSettings);
        
        sumLabel = manager.CreateGUIHierarchyLabel("sumLabel", sumWrapper.transform, "Quiz Game Score Label");
    }

    public override void SetButtonState(QuizButtonState _buttonState)
    {
        base.SetButtonState(_buttonState);
    }

    public override void UpdateSprite()
    {   
        base.UpdateSprite();
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // Stores the manager before base.SetManager runs through the parameterless override.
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

    public override void OnButtonClick(object[] _params)
    {
        // Base handling runs first; after it, only clicks on the footer state button play the
        // sound.
        base.OnButtonClick(_params);

        // _params must hold the pointer event at index 0 and the clicked button at index 1; the
        // casts throw on other types.
        PointerEventData _pointerEventData = (PointerEventData)_params[0];
        GUIHierarchyButton _button = (GUIHierarchyButton)_params[1];

        if (windowQuizAlphabet != null)
        {
            if (footerStateButton != null)
            {
                // The clicked button is matched to the footer state button by comparing their
                // rectTransforms.
                if (_button.rectTransform == footerStateButton.rectTransform)
                {
                    windowQuizAlphabet.PlaySound();
                }
            }
        }
    }
}
