/////////////////////////////////////////////////////////////////////
/// GUIHierarchyWindowDifficulty
/////////////////////////////////////////////////////////////////////

/// Description: Contains GUIHierarchyWindowDifficulty

using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// This difficulty panel has three fixed buttons. A click sends index 0, 1 or 2 to the logic object
/// and then hides the panel.
/// </summary>
[System.Serializable]
public class GUIHierarchyWindowDifficulty : GUIHierarchyWindow {
    /// <summary>
    /// Difficulty Button 1
    /// <para>[GUIHierarchyButton] Difficulty Button Easy</para>
    /// <para>[Text] Easy</para>
    /// </summary>
    public GUIHierarchyButton difficultyButton1;
    /// <summary>
    /// Difficulty Button 2
    /// <para>[GUIHierarchyButton] Difficulty Button Medium</para>
    /// <para>[Text] Medium</para>
    /// </summary>
    public GUIHierarchyButton difficultyButton2;
    /// <summary>
    /// Difficulty Button 3
    /// <para>[GUIHierarchyButton] Difficulty Button Hard</para>
    /// <para>[Text] Hard</para>
    /// </summary>
    public GUIHierarchyButton difficultyButton3;
    /// <summary>
    /// Difficulty End Separator 1
    /// <para>[GUIHierarchyImage] End Separator endSeparator1</para>
    /// </summary>
    public GUIHierarchyImage endSeparator1;
    /// <summary>
    /// Difficulty End Separator 2
    /// <para>[GUIHierarchyImage] End Separator endSeparator2</para>
    /// </summary>
    public GUIHierarchyImage endSeparator2;
    /// <summary>
    /// These hold label text set through AddText before the buttons exist. InitializeHierarchy
    /// applies any that are not empty.
    /// </summary>
    public string difficultyText1 = "";
    public string difficultyText2 = "";
    public string difficultyText3 = "";

    /// <summary>
    /// Class name: WindowDifficulty
    /// 
    /// <para> [GUI] Difficulty panel listener. Requested by WDFCTY logic block by calling FRONTEND's ShowDifficulty </para>
    /// <para> It's instantiated and controlled by GUI_Windows.UI as WindowDifficulty</para>
    /// <para> @const: WDifficulty</para>
    /// </summary>
    protected WindowDifficulty windowDifficulty;

    /// <summary>
    /// Awake this behaviour. Use as constructor
    /// </summary>
    public override void Awake() {
        // Original Awake script event
        base.Awake();
    }

    /// <summary>
    /// Start up the behaviour upon game or scene start
    /// <para>NOTE: Make sure any optional variables are assigned before this method completes</para>
    /// </summary>
    public override void Start() {
        // Original Start script event
        base.Start();
    }

    /// <summary>
    /// Update this behaviour every frame
    /// </summary>
    public override void Update() {
        // Original Update script event
        base.Update();
    }

    /// <summary>
    /// Tell us weter initialization requirements are met, no actions are queued, no action is being performed
    /// <para>Overwritten method</para>
    /// </summary>
    /// <returns>True if requirements are met; otherwise false</returns>
    public override bool InitializationRequirementsMet() {
        // This is the same once-only rule as the text menu: it is ready only while not yet
        // initialized.
        return (!this.initialized);
    }
    /// <summary>
    /// Tell us weter this object is ready to initialize. Overwrite for special conditions, calls our local check on its conditions and possibly: initialization not queued, initialization requirements met, no actions are queued, no action is being performed and script has been left initialized
    /// </summary>
    /// <returns>True if it's ready to initialize; otherwise false</returns>
    public override bool ReadyToInitialize() {
        // Check for false conditions
        if (!this.InitializationAllowed() || !this.InitializationRequirementsMet()) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Initialize this behaviour, only allowed if requirements are met
    /// <para>Overwritten method</para>
    /// <para>Requires: GUIHierarchyManager assigned</para>
    /// </summary>
    public override void Initialize() {
        // Original __Initialize call
        base.Initialize();
    }
    /// <summary>
    /// Initialize this behaviour's custom window
    /// </summary>
    public override void InitializeCustomWindow() {
        // The base call must assign customWindow before this method reads it.
        base.InitializeCustomWindow();
        // Check if the custom window local variable has been assigned correctly
        if (this.customWindow) {
            // This gives the WindowDifficulty component a reference back to this panel. If that
            // component is missing, the next call throws.
            windowDifficulty = this.customWindow.gameObject.GetComponent<WindowDifficulty>();
            windowDifficulty.SetGUIHierarchyWindowDifficulty(this);
        }
    }
    /// <summary>
    /// Initialize this behaviour's hierarchy. This should ideally only be done once just after the custom window was initialized and within an initialization method (to be called by InitializeNow)
    /// <para>Overwritten method</para>
    /// <para>Requires: HierarchyManager and CustomWindow assigned</para>
    /// </summary>
    public override void InitializeHierarchy() {
        // The base call builds contentWrapper, which the layout group and buttons below depend on.
        base.InitializeHierarchy();
        // Configure window layout group
        this.contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Forcing children to expand in width makes the buttons and separators fill the panel, so
        // they are not left at their preferred widths.
        this.contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
        this.contentWrapper.SetVerticalLayoutGroup(this.contentWrapper.layoutGroupSettings);
        // Easy/Fácil
        this.difficultyButton1 = this.manager.CreateGUIHierarchyButton("difficultyButton1", this.contentWrapper.rectTransform, "");
        this.difficultyButton1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // Each button asks for a height of 30 in the vertical layout, so the three buttons are the
        // same height.
        this.difficultyButton1.layoutElementSettings.preferredHeight = 30;
        this.difficultyButton1.SetLayoutElement(this.difficultyButton1.layoutElementSettings);
        this.difficultyButton1.label = this.manager.CreateGUIHierarchyLabel("difficultyLabel1", this.difficultyButton1.transform, "EventGUI Button");
        // Each label gets the shared buttonClick clip. clickAnimation set below enables it on
        // press.
        this.difficultyButton1.label.AddAnimationStateData(this.manager.assetDatabase.animationClips.buttonClick, null);
        this.difficultyButton1.label.fontData.alignment = TextAnchor.MiddleCenter;
        this.difficultyButton1.label.UseCustomFontData();
        this.difficultyButton1.clickAnimation = true;
        // Clicks are sent back to this object, where OnButtonClick compares the button with the
        // three fields.
        this.difficultyButton1.SetClickCallbackObject(this.gameObject);
        // Text stored by an earlier AddText is applied now. An empty string keeps the label's
        // default text.
        if (this.difficultyText1 != "") {
            this.difficultyButton1.label.label.SetNewText(this.difficultyText1);
        }
        // End Separator 1
        this.endSeparator1 = this.manager.CreateGUIHierarchyImage("endSeparator1", this.contentWrapper.rectTransform, "GUI Help Link");
        this.endSeparator1.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        // A minimum height of 1 with the MinSize fit makes a 1-unit divider between buttons. Only
        // two separators exist, so none follows the last button.
        this.endSeparator1.layoutElementSettings.minHeight = 1;
        this.endSeparator1.layoutElementSettings.flexibleWidth = 1f;
        this.endSeparator1.SetLayoutElement(this.endSeparator1.layoutElementSettings);
        this.endSeparator1.contentSizeFitter = this.endSeparator1.gameObject.AddComponent<ContentSizeFitter>();
        this.endSeparator1.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
        this.endSeparator1.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        // Medium
        this.difficultyButton2 = this.manager.CreateGUIHierarchyButton("difficultyButton2", this.contentWrapper.rectTransform, "");
        this.difficultyButton2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        this.difficultyButton2.layoutElementSettings.preferredHeight = 30;
        this.difficultyButton2.SetLayoutElement(this.difficultyButton2.layoutElementSettings);
        this.difficultyButton2.label = this.manager.CreateGUIHierarchyLabel("difficultyLabel2", this.difficultyButton2.transform, "EventGUI Button");
        this.difficultyButton2.label.AddAnimationStateData(this.manager.assetDatabase.animationClips.buttonClick, null);
        this.difficultyButton2.label.fontData.alignment = TextAnchor.MiddleCenter;
        this.difficultyButton2.label.UseCustomFontData();
        this.difficultyButton2.clickAnimation = true;
        this.difficultyButton2.SetClickCallbackObject(this.gameObject);
        if (this.difficultyText2 != "") {
            this.difficultyButton2.label.label.SetNewText(this.difficultyText2);
        }
        // End Separator 2
        this.endSeparator2 = this.manager.CreateGUIHierarchyImage("endSeparator2", this.contentWrapper.rectTransform, "GUI Help Link");
        this.endSeparator2.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        this.endSeparator2.layoutElementSettings.minHeight = 1;
        this.endSeparator2.layoutElementSettings.flexibleWidth = 1f;
        this.endSeparator2.SetLayoutElement(this.endSeparator2.layoutElementSettings);
        this.endSeparator2.contentSizeFitter = this.endSeparator2.gameObject.AddComponent<ContentSizeFitter>();
        this.endSeparator2.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
        this.endSeparator2.contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        // Hard
        this.difficultyButton3 = this.manager.CreateGUIHierarchyButton("difficultyButton3", this.contentWrapper.rectTransform, "");
        this.difficultyButton3.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        this.difficultyButton3.layoutElementSettings.preferredHeight = 30;
        this.difficultyButton3.SetLayoutElement(this.difficultyButton3.layoutElementSettings);
        this.difficultyButton3.label = this.manager.CreateGUIHierarchyLabel("difficultyLabel3", this.difficultyButton3.transform, "EventGUI Button");
        this.difficultyButton3.label.AddAnimationStateData(this.manager.assetDatabase.animationClips.buttonClick, null);
        this.difficultyButton3.label.fontData.alignment = TextAnchor.MiddleCenter;
        this.difficultyButton3.label.UseCustomFontData();
        this.difficultyButton3.clickAnimation = true;
        this.difficultyButton3.SetClickCallbackObject(this.gameObject);
        if (this.difficultyText3 != "") {
            this.difficultyButton3.label.label.SetNewText(this.difficultyText3);
        }
    }
    /// <summary>
    /// Button Click Event
    /// </summary>
    public override void OnButtonClick(object[] _params) {
        // The base click handling runs first. This method only adds the difficulty dispatch on top
        // of it.
        base.OnButtonClick(_params);
        PointerEventData eventData = ((PointerEventData)_params[0]);
        GUIHierarchyButton hierarchyButton = ((GUIHierarchyButton)_params[1]);

        // The index is wrapped in a one-element array because SendMessage passes a single object
        // argument.
        int[] difficultyIndexArray = null;

        if (hierarchyButton == this.difficultyButton1) {
            // The difficulty indices are 0 for easy, 1 for medium and 2 for hard, matching the
            // button order.
            difficultyIndexArray = new int[1] { 0 };
            // DontRequireReceiver means a logic object without SetDifficulty gets no error and the
            // panel still hides. This reads windowDifficulty.logic, so InitializeCustomWindow must
            // have found the component.
            this.windowDifficulty.logic.gameObject.SendMessage("SetDifficulty", difficultyIndexArray, SendMessageOptions.DontRequireReceiver);
            // The panel hides 0.20 seconds after the click, not at once.
            this.StartCoroutine(this.WaitAndHide(0.20f));
        }
        else if (hierarchyButton == this.difficultyButton2) {
            difficultyIndexArray = new int[1] { 1 };
            this.windowDifficulty.logic.gameObject.SendMessage("SetDifficulty", difficultyIndexArray, SendMessageOptions.DontRequireReceiver);
            this.StartCoroutine(this.WaitAndHide(0.20f));
        }
        else if (hierarchyButton == this.difficultyButton3) {
            difficultyIndexArray = new int[1] { 2 };
            this.windowDifficulty.logic.gameObject.SendMessage("SetDifficulty", difficultyIndexArray, SendMessageOptions.DontRequireReceiver);
            this.StartCoroutine(this.WaitAndHide(0.20f));
        }
    }
    /// <summary>
    /// Set the title or the text of a difficulty button.
    /// </summary>
    /// <param name="id">The text ID, It can only take 4 values:
    /// <para>- cim</para>
    /// <para>- szint1</para>
    /// <para>- szint2</para>
    /// <para>- szint3</para></param>
    /// <param name="text">The custom text that will be showed</param>
    public virtual void AddText(string id, string text) {
        // Ids are matched exactly and case-sensitively. An unknown id is ignored.
        if (id == "cim") {
            // For right-to-left languages the text goes into SetTitle's second argument and the
            // first is left empty.
            if (kService.data.IsRightToLeft()) {
                this.SetTitle("", text);
            }
            else {
                this.SetTitle(text);
            }
        } else if (id == "szint1") {
            // The text is always stored. If the button already exists it is also applied at once,
            // so AddText works both before and after InitializeHierarchy.
            this.difficultyText1 = text;
            if (this.difficultyButton1 != null) {
                this.difficultyButton1.label.label.SetNewText(this.difficultyText1);
            }
        } else if (id == "szint2") {
            this.difficultyText2 = text;
            if (this.difficultyButton2 != null) {
                this.difficultyButton2.label.label.SetNewText(this.difficultyText2);
            }
        } else if (id == "szint3") {
            this.difficultyText3 = text;
            if (this.difficultyButton3 != null) {
                this.difficultyButton3.label.label.SetNewText(this.difficultyText3);
            }
        }
    }
    /// <summary>
    /// Update this window's sprite from hierarchy
    /// </summary>
    public override void UpdateSprite() {
        base.UpdateSprite();
    }
    /// <summary>
    /// Tell this hierarchy who its manager is.
    /// </summary>
    /// <param name="_manager">Reference to the GUIHierarchyManager instance that should be manager of this object</param>
    public override void SetManager(GUIHierarchyManager _manager) {
        // The manager is stored before the base SetManager runs, so InitializeHierarchy can create
        // elements through manager.
        this.manager = _manager;
        this.SetManager();
    }
    /// <summary>
    /// Tell this hierarchy who its manager is.
    /// </summary>
    public override void SetManager() {
        base.SetManager();
    }
    /// <summary>
    /// Setup the auto layout settings for this hierarchy
    /// </summary>
    public override void SetupAutoLayout() {
        base.SetupAutoLayout();
    }
    /// <summary>
    /// Update layout and fitters categorized as on update event
    /// </summary>
    public override void UpdateAutoLayout() {
        base.UpdateAutoLayout();
    }
    /// <summary>
    /// Update layout and fitters categorized as on late update event
    /// </summary>
    public override void LateUpdateAutoLayout() {
        base.LateUpdateAutoLayout();
    }
    /// <summary>
    /// Update layout and fitters categorized as on update event
    /// </summary>
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
        base.ForceUpdateAutoLayout(changeType);
    }
    /// <summary>
    /// Update the layout group orientation of this element. Normally used to match the anchored position orientation. Override to adjust specific layout element groups
    /// </summary>
    public override void UpdateLayoutOrientation() {
        base.UpdateLayoutOrientation();
    }
    /// <summary>
    /// Called when a layout change is started
    /// </summary>
    public override void StartContentChange() {
        base.StartContentChange();
    }
    /// <summary>
    /// Update just some UI elements but don't enforce a layout
    /// </summary>
    public override void DoContentChange() {
        base.DoContentChange();
    }
    /// <summary>
    /// Called when a layout change ends
    /// </summary>
    public override void EndContentChange() {
        base.EndContentChange();
    }
}
