/*
 * Builds a dialog window that holds a message label, a horizontal separator and a row of up to
 * three buttons with vertical separators between them. InitializeHierarchy creates whichever of
 * these pieces are missing and sets their layout groups, sizes and fitters. Initialize then
 * registers the pieces, wires the buttons to this window and applies the text. UpdateText shows or
 * hides each piece depending on whether its string is empty. A click on one of the three buttons
 * starts WaitAndHide and reports that button's name, together with the linked kWindowDialog, to
 * k.windowDialogManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowDialog : GUIHierarchyWindow
{
    //elements
    public GUIHierarchyElement horizontalSeparatorWrapper;
    //image
    public GUIHierarchyImage horizontalSeparator;
    /// <summary>
    /// Starts empty so that Length checks and Concat work before any separator exists.
    /// AddVerticalSeparator appends to it, and UpdateText toggles only the first two entries.
    /// </summary>
    public GUIHierarchyImage[] verticalSeparators = new GUIHierarchyImage[0];

    //element
    public GUIHierarchyElement dialogLabelWrapper;
    //label
    public GUIHierarchyLabel dialogLabel;
    /// <summary>
    /// An empty string hides the label and the horizontal separator. The three button strings below
    /// work the same way for their buttons.
    /// </summary>
    public string dialogString = "";

    //element
    public GUIHierarchyElement buttonWrapper;
    //buttons
    public GUIHierarchyButton yesButton;
    public GUIHierarchyButton noButton;
    public GUIHierarchyButton cancelButton;

    public string yesString = "";
    public string noString = "";
    public string cancelString = "";

    /// <summary>
    /// Taken from the custom window in InitializeCustomWindow and passed to the dialog manager on
    /// every button press.
    /// </summary>
    public kWindowDialog windowDialog;

    /// <summary>
    /// Looked up lazily in Show and cached after that.
    /// </summary>
    private GUIHierarchyLayoutDefault layoutDefault;


    public override void Awake()
    {
        base.Awake();
        // Turning scrolling off after the base Awake sends InitializeHierarchy into the branch
        // that gives bodyContent its own vertical layout and size fitter.
        scrollableContent = false;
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
        return !initialized;
    }

    public override bool ReadyToInitialize()
    {
        // True only while initialization is allowed and initialized is still false.
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    /// <summary>
    /// SetupButton dereferences each button and its label, and UpdateText reaches the wrappers, so
    /// the pieces InitializeHierarchy creates must exist before this runs.
    /// </summary>
    public override void Initialize()
    {
        int i = 0;


        base.Initialize();

        AddHierarchyElement(dialogLabelWrapper);
        AddHierarchyElement(dialogLabel);
        AddHierarchyElement(buttonWrapper);

        AddHierarchyElement(yesButton);
        AddHierarchyElement(noButton);
        AddHierarchyElement(cancelButton);

        AddHierarchyElement(horizontalSeparator);
        AddHierarchyElement(horizontalSeparatorWrapper);

        for (i = 0; i < verticalSeparators.Length; i++)
        {
            AddHierarchyElement(verticalSeparators[i]);
        }

        SetupButton(yesButton);
        SetupButton(noButton);
        SetupButton(cancelButton);

        // Applies the stored strings, so any piece whose string is empty is hidden right away.
        UpdateText();
    }



    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
        if (customWindow != null)
        {
            // This is a direct cast, so a custom window of any other type throws here.
            windowDialog = (kWindowDialog)customWindow;
        
            if (windowDialog != null)
            {
                windowDialog.SetGUIHierarchyWindowDialog(this);
            }
        }
    }

    /// <summary>
    /// Reuses an existing wrapper and image but always rebuilds their settings. The wrapper's
    /// fitter sizes it to its preferred height, so 5 units of padding above, the 1-unit line and 5
    /// below make the row 11 units tall.
    /// </summary>
    public virtual void CreateHorizontalSeparator()
    {

        if (horizontalSeparatorWrapper == null)
        {
            horizontalSeparatorWrapper = manager.CreateGUIHierarchyElement("horizontalSeparatorWrapper", contentWrapper.rectTransform);
        }
        horizontalSeparatorWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        horizontalSeparatorWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
        horizontalSeparatorWrapper.layoutGroupSettings.paddingMirror = true;
        horizontalSeparatorWrapper.layoutGroupSettings.childForceExpandWidth = true;
        horizontalSeparatorWrapper.layoutGroupSettings.childForceExpandHeight = true;
        horizontalSeparatorWrapper.SetHorizontalLayoutGroup(horizontalSeparatorWrapper.layoutGroupSettings);

        // The window's contentSizeFitter field is reassigned here and in later setup steps, so it
        // ends up referring to the fitter added most recently.
        contentSizeFitter = horizontalSeparatorWrapper.gameObject.AddComponent<ContentSizeFitter>();
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

        if (horizontalSeparator == null)
        {
            horizontalSeparator = manager.CreateGUIHierarchyImage("horizontalSeparator", horizontalSeparatorWrapper.transform, "GUI Help Link");
        }
        horizontalSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        horizontalSeparator.layoutElementSettings.preferredHeight = 1;
        horizontalSeparator.SetLayoutElement(horizontalSeparator.layoutElementSettings);
    }

    /// <summary>
    /// Each call creates a new 1-unit-wide image in the button row and appends it to
    /// verticalSeparators by building a new array. The MinSize horizontal fit keeps its width at
    /// that minimum, and the image is returned so the caller can place it in the order.
    /// </summary>
    public virtual GUIHierarchyImage AddVerticalSeparator()
    {

        GUIHierarchyImage vs = manager.CreateGUIHierarchyImage("verticalSeparator", buttonWrapper.transform, "GUI Help Link");
        vs.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        vs.layoutElementSettings.minWidth = 1;
        vs.SetLayoutElement(vs.layoutElementSettings);
        vs.contentSizeFitter = vs.gameObject.AddComponent<ContentSizeFitter>();
        vs.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
        vs.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
        verticalSeparators = verticalSeparators.Concat(new GUIHierarchyImage[] { vs }).ToArray();
        return vs;

    }

    /// <summary>
    /// Gives a separator wrapper 5 units of padding above and below, plus a fitter that sizes its
    /// width to the preferred width of its children.
    /// </summary>
    public virtual void SetupVeticalSeparatorWrapper(GUIHierarchyElement verticalSeparatorWrapper)
    {
        verticalSeparatorWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        verticalSeparatorWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 5);
        verticalSeparatorWrapper.layoutGroupSettings.paddingMirror = true;
        verticalSeparatorWrapper.layoutGroupSettings.childForceExpandWidth = true;
        verticalSeparatorWrapper.layoutGroupSettings.childForceExpandHeight = true;
        verticalSeparatorWrapper.SetHorizontalLayoutGroup(verticalSeparatorWrapper.layoutGroupSettings);

        contentSizeFitter = verticalSeparatorWrapper.gameObject.AddComponent<ContentSizeFitter>();
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
    }

    /// <summary>
    /// Fixes a separator's preferred width at 1 unit.
    /// </summary>
    public virtual void SetupVeticalSeparator(GUIHierarchyImage verticalSeparator)
    {
        verticalSeparator.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        verticalSeparator.layoutElementSettings.preferredWidth = 1;
        verticalSeparator.SetLayoutElement(verticalSeparator.layoutElementSettings);
    }


    public override kWindow GetWindowSource()
    {
        // Looks up the kWindowDialog on this same GameObject; GetComponent yields null when there
        // is none.
        return gameObject.GetComponent<kWindowDialog>();
    }

    public override void InitializeHierarchy()
    {

        // Set before base.InitializeHierarchy so that the base setup runs with the Header type.
        windowType = WindowType.Header;

        base.InitializeHierarchy();
        // Stacks label, separator and buttons vertically with 10 units above and 4 below, and
        // stretches each child to full width.
        contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 10, 4);
        contentWrapper.layoutGroupSettings.paddingMirror = true;
        contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
        contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);

        if (!scrollableContent)
        {
            bodyContent.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            bodyContent.layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
            bodyContent.layoutGroupSettings.paddingMirror = true;
            bodyContent.layoutGroupSettings.childForceExpandWidth = true;
            bodyContent.layoutGroupSettings.childForceExpandHeight = true;
            bodyContent.SetVerticalLayoutGroup(bodyContent.layoutGroupSettings);

            // Sizes bodyContent to its preferred height so that the non-scrolling window follows
            // its content.
            bodyContent.contentSizeFitter = bodyContent.gameObject.AddComponent<ContentSizeFitter>();
            bodyContent.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            bodyContent.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        }


        // Each piece is created only when missing, but its layout settings are rebuilt on every
        // call.
        if (dialogLabelWrapper == null)
        {
            dialogLabelWrapper = manager.CreateGUIHierarchyElement("dialogLabelWrapper", contentWrapper.rectTransform);
        }
        dialogLabelWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Puts 5 units above and 15 below the centred message. flexibleWidth 1 lets the wrapper
        // take the spare width of the content column.
        dialogLabelWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 5, 15);
        dialogLabelWrapper.layoutGroupSettings.paddingMirror = true;
        dialogLabelWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        dialogLabelWrapper.layoutGroupSettings.childAlignmentMirror = true;
        dialogLabelWrapper.SetHorizontalLayoutGroup(dialogLabelWrapper.layoutGroupSettings);
        dialogLabelWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        dialogLabelWrapper.layoutElementSettings.flexibleWidth = 1;
        dialogLabelWrapper.SetLayoutElement(dialogLabelWrapper.layoutElementSettings);

        contentSizeFitter = dialogLabelWrapper.gameObject.AddComponent<ContentSizeFitter>();
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

        if (dialogLabel == null)
        {
            dialogLabel = manager.CreateGUIHierarchyLabel("dialogLabel", dialogLabelWrapper.transform, "Window Dialog Label");
            dialogLabel.label.SetText("[dialog msg]");
            // The placeholder text and the 400-unit maximum width apply only to a label created
            // here.
            dialogLabel.SetMaxWidth(400);
        }

        CreateHorizontalSeparator();


        if (buttonWrapper == null)
        {
            buttonWrapper = manager.CreateGUIHierarchyElement("buttonWrapper", contentWrapper.rectTransform);
        }
        // The button row centres its children, stretches them to the row height and prefers a
        // height of 35 units.
        buttonWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        buttonWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        buttonWrapper.layoutGroupSettings.childAlignmentMirror = true;
        buttonWrapper.layoutGroupSettings.childForceExpandHeight = true;
        buttonWrapper.SetHorizontalLayoutGroup(buttonWrapper.layoutGroupSettings);
        buttonWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        buttonWrapper.layoutElementSettings.preferredHeight = 35;
        buttonWrapper.SetLayoutElement(buttonWrapper.layoutElementSettings);



        // With all three buttons created here, elements ends as yes, separator, no, separator,
        // cancel. A button that was assigned beforehand is left out of the list, but its separator
        // is still added.
        GUIHierarchyElementRectTransformOrder rto = new GUIHierarchyElementRectTransformOrder();
        rto.elements = new GUIHierarchyElement[0];

        if (yesButton == null)
        {
            yesButton = manager.CreateGUIHierarchyButton("yesButton", buttonWrapper.transform);
            yesButton.label = manager.CreateGUIHierarchyLabel("yeslabel", yesButton.transform, "Window Dialog Button");
            yesButton.label.label.SetText("[YES]");
            yesButton.label.AddAnimationStateData(manager.assetDatabase.animationClips.buttonClick);
            rto.elements = rto.elements.Concat(new GUIHierarchyElement[] { yesButton }).ToArray();
        }

        // AddVerticalSeparator runs on every call of this method, so each call adds two entries to
        // verticalSeparators.
        rto.elements = rto.elements.Concat(new GUIHierarchyElement[] { AddVerticalSeparator() }).ToArray();

        if (noButton == null)
        {
            noButton = manager.CreateGUIHierarchyButton("noButton", buttonWrapper.transform);
            noButton.label = manager.CreateGUIHierarchyLabel("nolabel", noButton.transform, "Window Dialog Button");
            noButton.label.label.SetText("[NO]");
            noButton.label.AddAnimationStateData(manager.assetDatabase.animationClips.buttonClick);
            rto.elements = rto.elements.Concat(new GUIHierarchyElement[] { noButton }).ToArray();
        }

        rto.elements = rto.elements.Concat(new GUIHierarchyElement[] { AddVerticalSeparator() }).ToArray();

        if (cancelButton == null)
        {
            cancelButton = manager.CreateGUIHierarchyButton("cancelButton", buttonWrapper.transform);
            cancelButton.label = manager.CreateGUIHierarchyLabel("cancellabel", cancelButton.transform, "Window Dialog Button");
            cancelButton.label.label.SetText("[Cancel]");
            cancelButton.label.AddAnimationStateData(manager.assetDatabase.animationClips.buttonClick);

            rto.elements = rto.elements.Concat(new GUIHierarchyElement[] { cancelButton }).ToArray();
        }


        AddRectTransformOrder(rto);
    }

    public override void Show()
    {
        base.Show();
        // FindObjectOfType searches the whole scene, so the result is cached and the search
        // repeats only while nothing has been found.
        if (layoutDefault == null)
        {
            layoutDefault = GameObject.FindObjectOfType<GUIHierarchyLayoutDefault>();
        }
        if (layoutDefault != null)
        {
            layoutDefault.OnWindowDialogShow();
        }
    }

    /// <summary>
    /// Every dialog button gets a centred horizontal layout and flexibleWidth 1, so the visible
    /// buttons divide the spare row width equally; with two showing, each gets half of it. Clicks
    /// are routed to this GameObject, and label text updates call back into this window.
    /// </summary>
    public virtual void SetupButton(GUIHierarchyButton button)
    {
        // The group is set once with default settings and then again with centred alignment; the
        // second settings are the ones left in layoutGroupSettings.
        button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        button.SetHorizontalLayoutGroup(button.layoutGroupSettings);

        button.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        button.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        button.layoutGroupSettings.childAlignmentMirror = true;
        button.SetHorizontalLayoutGroup(button.layoutGroupSettings);

        button.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        button.layoutElementSettings.flexibleWidth = 1;
        button.SetLayoutElement(button.layoutElementSettings);

        button.SetClickCallbackObject(gameObject);
        button.label.SetTextUpdateCallbackElement(this);

        button.SetEmptyImage(true);

        button.clickAnimation = true;
    }


    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }


    public override void SetManager(GUIHierarchyManager _manager)
    {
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


    /// <summary>
    /// Stores all five strings and refreshes the display; an empty string hides the matching piece.
    /// </summary>
    public virtual void UpdateText(string titleMsg, string dialog, string yes, string no, string cancel)
    {
        titleString = titleMsg;
        dialogString = dialog;
        yesString = yes;
        noString = no;
        cancelString = cancel;

        UpdateText();

    }

    /// <summary>
    /// When dialogLabel exists, its wrapper and the horizontal separator wrapper must exist too,
    /// because they are toggled without a null check.
    /// </summary>
    public virtual void UpdateText()
    {
        if (title != null)
        {
            title.label.SetNewText(titleString);
        }
        if (dialogLabel != null)
        {
            //wrapper
            if (dialogString != "")
            {
                // The separator line appears only with a message, so a dialog that has only
                // buttons has no line above its row.
                dialogLabelWrapper.gameObject.SetActive(true);
                horizontalSeparatorWrapper.gameObject.SetActive(true);
                dialogLabel.label.SetNewText(dialogString);
            }
            else
            {
                dialogLabelWrapper.gameObject.SetActive(false);
                horizontalSeparatorWrapper.gameObject.SetActive(false);
            }
        }
        if (yesButton != null)
        {
            if (yesString != "")
            {
                yesButton.gameObject.SetActive(true);
                yesButton.label.label.SetNewText(yesString);
            }
            else
            {
                yesButton.gameObject.SetActive(false);
            }
        }
        if (noButton != null)
        {
            if (noString != "")
            {
                noButton.gameObject.SetActive(true);
                noButton.label.label.SetNewText(noString);
            }
            else
            {
                noButton.gameObject.SetActive(false);
            }
        }
        if (cancelButton != null)
        {
            if (cancelString != "")
            {
                cancelButton.gameObject.SetActive(true);
                cancelButton.label.label.SetNewText(cancelString);
            }
            else
            {
                cancelButton.gameObject.SetActive(false);
            }
        }

        // In the order InitializeHierarchy builds, the first separator follows yes and the second
        // follows no. Example: yes "OK", no empty, cancel "Cancel" shows only the first separator,
        // giving OK | Cancel; a yes string alone hides both. With fewer than two separators, they
        // are left untouched.
        if (verticalSeparators.Length >= 2)
        {
            if (verticalSeparators[0] != null)
            {
                if ((yesString != "" && noString != "") || (yesString != "" && cancelString != ""))
                {
                    verticalSeparators[0].gameObject.SetActive(true);
                }
                else
                {
                    verticalSeparators[0].gameObject.SetActive(false);
                }
            }
            if (verticalSeparators[1] != null)
            {
                if (noString != "" && cancelString != "")
                {
                    verticalSeparators[1].gameObject.SetActive(true);
                }
                else
                {
                    verticalSeparators[1].gameObject.SetActive(false);
                }
            }
        }
    }

    public override void OnButtonClick(object[] _params)
    {
        base.OnButtonClick(_params);
        // The click callback passes the pointer event first and the clicked button second; any
        // other layout makes these casts throw.
        PointerEventData ped = (PointerEventData)_params[0];
        GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

        // Each of the three buttons starts WaitAndHide(0.2f) and then, in the same call, reports
        // its name string with windowDialog to the dialog manager. A click on any other button
        // gets only the base handling.
        if (button == yesButton)
        {
            RenderSharp.Debug.Log("yesButton");
            StartCoroutine(WaitAndHide(0.2f));
            k.windowDialogManager.ProcessButtonPress(windowDialog,"yesButton");
        }
        else if (button == noButton)
        {
            RenderSharp.Debug.Log("noButton");
            StartCoroutine(WaitAndHide(0.2f));
            k.windowDialogManager.ProcessButtonPress(windowDialog, "noButton");
        }
        else if (button == cancelButton)
        {
            RenderSharp.Debug.Log("cancelButton");
            StartCoroutine(WaitAndHide(0.2f));
            k.windowDialogManager.ProcessButtonPress(windowDialog, "cancelButton");
        }

    }





}
