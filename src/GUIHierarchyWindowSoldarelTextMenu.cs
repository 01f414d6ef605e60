/////////////////////////////////////////////////////////////////////
/// GUIHierarchyWindowSoldarelTextMenu
/////////////////////////////////////////////////////////////////////

/// Description: Contains GUIHierarchyWindowSoldarelTextMenu

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class GUIHierarchyWindowSoldarelTextMenu : GUIHierarchyWindow {
    /// <summary>
    /// An array containing the buttons of the text menu
    /// </summary>
    public GUIHierarchyButton[] textButtons = new GUIHierarchyButton[0];
    /// <summary>
    /// An array containing the separators between buttons
    /// </summary> 
    public GUIHierarchyImage[] separators = new GUIHierarchyImage[0];

    /// <summary>
    /// These colours are compared by exact equality in UpdateButtons to choose bold text, so
    /// changing one changes only the tint, as long as each value stays distinct from the others.
    /// </summary>
    private Color colorRedest = new Color(0.1f, 0.1f, 0.1f, 1.00f);
    private Color colorRed = new Color(0.76f, 0.26f, 0.26f, 1.00f);
    private Color colorGreen = new Color(0.26f, 0.76f, 0.26f, 1.00f);
    private Color colorGray = new Color(0.50f, 0.50f, 0.50f, 1.00f);
    private Color colorNormal = new Color(0.16f, 0.2352f, 0.31f, 1.00f);
    /// <summary>
    /// The SoldarelText2D associated to this window
    /// </summary>
    public SoldarelText2D associatedSoldarelText2D;
    /// <summary>
    /// Class name: WindowSoldarelTextMenu
    /// 
    /// <para> A script to simulate a dropdown menu/simple text menu with some special features </para>
    /// <para> This menu is used to connect a Left element to a Right element in the mini game Left/Right </para>
    /// <para> @const WMNU </para>
    /// </summary>
    private WindowSoldarelTextMenu windowSoldarelTextMenu;

    /// <summary>
    /// Make sure this GUIHierarchyWindowSoldarelTextMenu is correctly configured before Start
    /// </summary>
    public override void Awake() {
        // Original Awake script event
        base.Awake();
        // Overwrite horizontalAlign
        this.horizontalAlign = HorizontalAlign.None;
        // Overwrite verticalAlign
        this.verticalAlign = VerticalAlign.None;
    }

    /// <summary>
    /// Start up the behaviour upon game or scene start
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
        // Update the buttons mechanic
        this.UpdateButtons();
        // Update the hidden/ shown separators
        this.UpdateSeparators();
    }

    /// <summary>
    /// Update the buttons visibility and color according to a conditional behevior
    /// <para>- A paired but unchecked text will become gray</para>
    /// <para>- A pair checked text will become red, it will also be pairable to other non checked text</para>
    /// <para>- A correct text pair checked will become green and its button will be hidden</para>
    /// <para>- Some buttons become bold depending on their color and the associated text pair</para>
    /// </summary>
    public void UpdateButtons() {

        // UpdateButtons runs every frame from Update. It recomputes colour, visibility and font
        // style from the pairing state alone and keeps nothing between frames.
        int i = 0;

        // The loop stops at the shorter of the two arrays, so a button with no matching text, or a
        // text with no button, is skipped rather than read past its end. InitializeHierarchy
        // normally makes both arrays the same length.
        for (i = 0; i < this.textButtons.Length && i < this.windowSoldarelTextMenu.texts.Length; i++) {
            // A text counts as paired when some other text's pairedText points at it. All three
            // checks below read the pointing text's flags, not the flags of the text shown on this
            // button.
            if (this.IsPaired(this.windowSoldarelTextMenu.texts[i])) {
                if (this.IsChecked(this.windowSoldarelTextMenu.texts[i])) {
                    // A correct, checked pair is already solved, so its button is hidden and can
                    // no longer be chosen.
                    if (this.IsCorrect(this.windowSoldarelTextMenu.texts[i])) {
                        // SetActive is only called when the state actually changes, which avoids
                        // touching the GameObject every frame.
                        if (textButtons[i].gameObject.activeSelf) {
                            textButtons[i].gameObject.SetActive(false);
                        }
                        textButtons[i].label.text.color = this.colorGreen;
                    }
                    else {
                        // A checked but wrong pair stays visible in red, so the player can choose
                        // it again for another text.
                        textButtons[i].label.text.color = this.colorRed;
                        if (!textButtons[i].gameObject.activeSelf) {
                            textButtons[i].gameObject.SetActive(true);
                        }
                    }
                }
                else {
                    // Paired but not yet checked shows as gray and stays selectable.
                    textButtons[i].label.text.color = this.colorGray;
                    if (!textButtons[i].gameObject.activeSelf) {
                        textButtons[i].gameObject.SetActive(true);
                    }
                }
            }
            else {
                // An unpaired text keeps the normal colour and is always shown.
                textButtons[i].label.text.color = this.colorNormal;
                if (!textButtons[i].gameObject.activeSelf) {
                    textButtons[i].gameObject.SetActive(true);
                }
            }

            // The colour comparisons here depend on the colour assigned just above in this same
            // iteration. They must stay after the colour step, or they would read the previous
            // frame's colour. This branch bolds a green entry whose text is the one this menu was
            // opened for.
            if (this.associatedSoldarelText2D == this.windowSoldarelTextMenu.texts[i] && textButtons[i].label.text.color == this.colorGreen) {
                textButtons[i].label.text.fontStyle = FontStyle.Bold;
            }
            else if (!this.windowSoldarelTextMenu.texts[i].pairCorrect && this.associatedSoldarelText2D.pairedText == this.windowSoldarelTextMenu.texts[i] && textButtons[i].label.text.color == this.colorRed) {
                textButtons[i].label.text.fontStyle = FontStyle.Bold;
            }
            else {
                // Every other entry is reset to normal, so the bold style never lingers after the
                // state changes.
                textButtons[i].label.text.fontStyle = FontStyle.Normal;
            }
        }
    }
    /// <summary>
    /// Tell us wether this SoldarelText2D has been  checked or not
    /// </summary>
    /// <param name="_soldarelText2D"></param>
    /// <returns>true if this SoldarelText2D is checked</returns>
    public bool IsChecked(SoldarelText2D _soldarelText2D) {
        // The loop returns on the first pointing text whose pairChecked is set. If several texts
        // point at the same target, any checked one is enough. With an empty texts array the
        // result is false.
        int i = 0;

        for (i = 0; i < this.windowSoldarelTextMenu.texts.Length; i++) {
            if (_soldarelText2D == this.windowSoldarelTextMenu.texts[i].pairedText) {
                if (this.windowSoldarelTextMenu.texts[i].pairChecked == true) {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Tell us wether this SoldarelText2D has been evaluated as correct
    /// </summary>
    /// <param name="_soldarelText2D"></param>
    /// <returns>true if this SoldarelText2D is the correct answer</returns>
    public bool IsCorrect(SoldarelText2D _soldarelText2D) {
        // The lookup works like IsChecked but reads pairCorrect from the pointing text. It is true
        // if any text that points at this one is marked correct.
        int i = 0;

        for (i = 0; i < this.windowSoldarelTextMenu.texts.Length; i++) {
            if (_soldarelText2D == this.windowSoldarelTextMenu.texts[i].pairedText) {
                if (this.windowSoldarelTextMenu.texts[i].pairCorrect == true) {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Tell us weter this SoldarelText2D has been paired up or not
    /// </summary>
    /// <param name="_soldarelText2D"></param>
    /// <returns></returns>
    public bool IsPaired(SoldarelText2D _soldarelText2D) {
        // The match is by reference only. A null argument matches every text whose pairedText is
        // null.
        int i = 0;

        for (i = 0; i < this.windowSoldarelTextMenu.texts.Length; i++) {
            if (_soldarelText2D == this.windowSoldarelTextMenu.texts[i].pairedText) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Update all separators from this window hiding the last separator
    /// <para> In other words, this ensures every separator is visible except the last one </para>
    /// </summary>
    public virtual void UpdateSeparators() {
        // The walk runs from the last button to the first, so the first separator met with
        // canBeShown set is the bottom one. That separator is hidden and every separator above it
        // is shown. For example, with 3 buttons separators[2] is hidden and separators[1] and
        // separators[0] are shown.
        int i = 0;
        bool foundLastShowingSeparator = false;
        bool canBeShown = true;

        // separators is indexed with the button index, so it must be at least as long as
        // textButtons. InitializeHierarchy allocates both with the same length.
        for (i = this.textButtons.Length - 1; i >= 0; i--) {

            canBeShown = textButtons[i].gameObject.activeSelf;
            if (canBeShown) {
                // canBeShown follows the state UpdateButtons gave each button, so hidden buttons stay hidden.
                // This runs after UpdateButtons in the same frame.
                if (!textButtons[i].gameObject.activeSelf) {
                    textButtons[i].gameObject.SetActive(true);
                }
            }
            else {
                if (textButtons[i].gameObject.activeSelf) {
                    textButtons[i].gameObject.SetActive(false);
                }
            }

            // A missing separator is only logged. It does not stop the scan, and it does not count
            // as the hidden last one.
            if (separators[i] != null) {
                if (foundLastShowingSeparator) {
                    separators[i].gameObject.SetActive(true);
                }
                else {
                    separators[i].gameObject.SetActive(false);
                    if (canBeShown) {
                        foundLastShowingSeparator = true;
                    }
                }
            }
            else {
                Debug.Log("menuItems[i].endSeparator == null");
            }
        }
    }
    /// <summary>
    /// Animate a Show On Hide Off action for a SoldarelText2D
    /// </summary>
    /// <param name="soldarelText2D">The SoldarelText2D to be used as reference</param>
    public virtual void Show(SoldarelText2D soldarelText2D) {
        // The target text is stored before any action is queued. The per-frame colouring and
        // OnButtonClick both read it.
        this.associatedSoldarelText2D = soldarelText2D;
        // If it's concealed...
        if (this.IsConcealed()) {
            // ...then un hide this window without any animation.
            this.RevealHierarchy();
        }
        // Check if this window is shown to animate its Show On Hide Off action
        if (this.IsWindowShown()) {
            // If the window is already open for another text, a close is queued first. The
            // reposition and open below then play after it in order.
            this.CreateHideAction(
                this.animationClipClose,
                this.transitionDuration
            );
        }
        // If the passed gui was specified...
        if (soldarelText2D && soldarelText2D.GetGUIHierarchyText2D()) {
            // ...then generate an anchor rect.
            Rect anchorRect = this.GetWorldRect(soldarelText2D.GetGUIHierarchyText2D());
            // The anchor is only updated when a text with a GUI element is given. Otherwise the
            // window reopens at its previous anchor.
            this.SetAnchorRect(anchorRect);
        }
        // Position is taken from the anchor rect because Awake clears both alignments. Any other
        // alignment would override this placement.
        this.CreateSetPositionByAnchorAction();
        this.CreateShowAction(
            this.animationClipOpen,
            this.transitionDuration
        );
    }
    /// <summary>
    /// Tell us weter initialization requirements are met, no actions are queued, no action is being performed
    /// <para>Overwritten method</para>
    /// </summary>
    /// <returns>True if requirements are met; otherwise false</returns>
    public override bool InitializationRequirementsMet() {
        // This allows initialization only while not yet initialized, so the hierarchy is built at
        // most once.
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
        // Set window type
        this.windowType = WindowType.Panel;
        // Original __Initialize call
        base.Initialize();
    }
    /// <summary>
    /// Initialize this behaviour's custom window
    /// </summary>
    public override void InitializeCustomWindow() {
        // The base call must run first so that customWindow is set before it is read.
        base.InitializeCustomWindow();
        // Check if the custom window local variable has been assigned correctly
        if (this.customWindow != null) {
            // If the custom window lacks a WindowSoldarelTextMenu component, this stays null and
            // InitializeHierarchy builds no buttons.
            windowSoldarelTextMenu = this.customWindow.gameObject.GetComponent<WindowSoldarelTextMenu>();
        }
    }
    /// <summary>
    /// Initialize this behaviour's hierarchy. This should ideally only be done once just after the custom window was initialized and within an initialization method (to be called by InitializeNow)
    /// <para>Overwritten method</para>
    /// <para>Requires: HierarchyManager and CustomWindow assigned</para>
    /// </summary>
    public override void InitializeHierarchy() {
        base.InitializeHierarchy();
        // Check if the custom window local variable has been assigned correctly
        if (this.windowSoldarelTextMenu != null) {
            // Initialize necessary hierarchy elements
            int i = 0;

            // Buttons and separators are rebuilt with one entry per text. Index i in both arrays
            // always refers to texts[i], which UpdateButtons and OnButtonClick rely on.
            this.textButtons = new GUIHierarchyButton[this.windowSoldarelTextMenu.texts.Length];
            this.separators = new GUIHierarchyImage[this.windowSoldarelTextMenu.texts.Length];

            for (i = 0; i < this.windowSoldarelTextMenu.texts.Length; i++) {
                // The GameObject name is built from the text's name, so texts with the same name
                // produce buttons with the same name.
                textButtons[i] = this.manager.CreateGUIHierarchyButton("labelButton_" + this.windowSoldarelTextMenu.texts[i].name, contentWrapper.transform, "", "");
                // Clicks are sent back to this object, where OnButtonClick maps the button to its
                // text by index.
                textButtons[i].SetClickCallbackObject(this.gameObject);

                // Label
                textButtons[i].label = this.manager.CreateGUIHierarchyLabel("label_" + this.windowSoldarelTextMenu.texts[i].name, textButtons[i].rectTransform, "EventGUI Button");
                textButtons[i].label.label = this.windowSoldarelTextMenu.texts[i].label;
                textButtons[i].label.fontData.alignment = TextAnchor.MiddleCenter;
                textButtons[i].label.UseCustomFontData();

                // Element Layout
                textButtons[i].layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                textButtons[i].layoutElementSettings.flexibleWidth = 1f;
                textButtons[i].layoutElementSettings.flexibleHeight = 1f;
                textButtons[i].SetLayoutElement(textButtons[i].layoutElementSettings);

                // Layout Group
                textButtons[i].layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
                // RectOffset takes left, right, top, bottom, so this gives 5 units of horizontal
                // padding and 10 units of vertical padding.
                textButtons[i].layoutGroupSettings.padding = new RectOffset(5, 5, 10, 10);
                textButtons[i].layoutGroupSettings.paddingMirror = true;
                textButtons[i].layoutGroupSettings.childForceExpandWidth = true;
                textButtons[i].layoutGroupSettings.childForceExpandHeight = true;
                textButtons[i].SetHorizontalLayoutGroup(textButtons[i].layoutGroupSettings);

                // End Separator
                separators[i] = this.manager.CreateGUIHierarchyImage("endSeparator", contentWrapper.transform, "GUI Help Link");
                separators[i].layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                // A minimum height of 1 together with the MinSize vertical fit below makes each
                // separator a 1-unit line that stretches to the full width.
                separators[i].layoutElementSettings.minHeight = 1;
                separators[i].layoutElementSettings.flexibleWidth = 1f;
                separators[i].SetLayoutElement(separators[i].layoutElementSettings);
                separators[i].contentSizeFitter = separators[i].gameObject.AddComponent<ContentSizeFitter>();
                separators[i].contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize;
                separators[i].contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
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
        // The manager is stored before the base SetManager runs, so the base code and the later
        // Create calls through manager can use it.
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
    /// <summary>
    /// Button Click Event
    /// </summary>
    public virtual void OnButtonClick(object[] _params) {
        // _params is expected to hold the pointer event at index 0 and the clicked button at index
        // 1. A different layout throws on the cast.
        PointerEventData eventData = ((PointerEventData)_params[0]);
        GUIHierarchyButton hierarchyButton = ((GUIHierarchyButton)_params[1]);
        int indexButton = 0;
        int t = 0;

        for (indexButton = 0; indexButton < this.textButtons.Length; indexButton++) {
            // Only the button that was clicked matches. Its index is also the index of the chosen
            // text.
            if (hierarchyButton == this.textButtons[indexButton]) {
                for (t = 0; t < this.windowSoldarelTextMenu.texts.Length; t++) {
                    // Any existing link to the chosen text is cleared first, so at most one text
                    // points at it after the new pairing.
                    if (this.windowSoldarelTextMenu.texts[t].pairedText == this.windowSoldarelTextMenu.texts[indexButton]) {
                        this.windowSoldarelTextMenu.texts[t].pairedText = null;
                    }
                }

                // The text this menu was opened for now points at the chosen one, and the menu
                // closes. This assumes Show has already set associatedSoldarelText2D.
                this.associatedSoldarelText2D.pairedText = this.windowSoldarelTextMenu.texts[indexButton];
                this.CreateHideAction(
                    this.animationClipClose,
                    this.transitionDuration
                );
            }
        }
    }

    /// <summary>
    /// Clicked anywhere event
    /// </summary>
    public virtual void OnClickedAnywhere(object[] _params) {
        // Hide if the mouse and touch are free and this window is shown
        if (k.input.IsMouseFree() && k.input.IsTouchFree() && this.IsWindowShown()) {
            // The menu closes only when both mouse and touch are free and the window is open. A
            // click still being handled elsewhere does not close it.
            this.CreateHideAction(
                this.animationClipClose,
                this.transitionDuration
            );
            // This only logs the hide request to the console.
            Debug.Log("<color=white>" + this.gameObject.name + " CreateHideAction(this.animationClipClose, this.transitionDuration);  </color>");
        }
    }
}
