/*
 * Builds the score footer of a quiz window and adjusts the base quiz behaviour. The show-questions
 * button is turned off in Awake, and the window width follows the window itself. The footer
 * separator and state button are hidden once the base hierarchy exists. The footer holds two equal
 * halves side by side: one with the correct icon and label, one with the wrong icon and label.
 * Setting a question drops any stored answers, and button order stays in plain index order.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUIHierarchyWindowQuizUrgevar : GUIHierarchyWindowQuiz {
    public override void Awake() {
        base.Awake();
        // Assigned after base.Awake, so this value wins over whatever the base Awake set.
        useShowQuestionsButton = false;
    }
    
    public override void Start() {
        base.Start();
    }
    
    public override void Update() {
        base.Update();
    }
    
    /// <summary>
    /// Only a window that is not yet initialized qualifies, so a second initialization pass is
    /// refused. ReadyToInitialize also requires InitializationAllowed.
    /// </summary>
    public override bool InitializationRequirementsMet() {
        bool _b = true;
        
        if(initialized) _b = false;
        
        return _b;
    }
    
    public override bool ReadyToInitialize() {
        return (InitializationAllowed() && InitializationRequirementsMet()) ? true : false;
    }
    
    public override void Initialize() {
        base.Initialize();
    }
    
    public override void InitializeCustomWindow() {
        base.InitializeCustomWindow();
    }
    
    public override void InitializeHierarchy() {
        // Set before the base build runs, so that build already sees the window as its width
        // reference.
        widthReference = GUIHierarchyWindowSizeReference.Window;
        
        base.InitializeHierarchy();
        
        // The footer elements exist only after the base build, so they are hidden after it. The
        // null checks cover a base build that did not create them.
        if(footerSeparator != null) {
            footerSeparator.SetActive(false);
        }
        
        if(footerStateButton != null) {
            footerStateButton.SetActive(false);
        }
    }
    
    public override void InitializeFooterHierarchy() {
        // This row spans the footer content. The RectOffset gives 4 units of top padding only, and
        // the children are stretched to the full row height.
        iconsWrapper = manager.CreateGUIHierarchyElement("iconsWrapper", footerContent.transform);
        iconsWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        iconsWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        iconsWrapper.layoutGroupSettings.padding = new RectOffset(0, 0, 4, 0);
        iconsWrapper.layoutGroupSettings.childForceExpandHeight = true;
        iconsWrapper.SetHorizontalLayoutGroup(iconsWrapper.layoutGroupSettings);
        
        // Both halves get flexibleWidth 1, so the row splits leftover width between them equally;
        // for example, 300 spare units give 150 to each.
        correctWrapper = manager.CreateGUIHierarchyElement("correctWrapper", iconsWrapper.transform);
        correctWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        correctWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        correctWrapper.SetHorizontalLayoutGroup(correctWrapper.layoutGroupSettings);
        correctWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        correctWrapper.layoutElementSettings.flexibleWidth = 1;
        correctWrapper.SetLayoutElement(correctWrapper.layoutElementSettings);
        
        correctIconWrapper = manager.CreateGUIHierarchyElement("correctIconWrapper", correctWrapper.transform);
        correctIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // A right padding of 5 keeps the icon apart from the label that follows it in the same
        // half.
        correctIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
        correctIconWrapper.layoutGroupSettings.paddingMirror = true;
        correctIconWrapper.SetHorizontalLayoutGroup(correctIconWrapper.layoutGroupSettings);
        
        // A preferred size of 26 by 26 fixes the icon's footprint inside its wrapper.
        correctIcon = manager.CreateGUIHierarchyImage("correctIcon", correctIconWrapper.transform, "GUI Quiz Game Score Icon Correct");
        correctIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        correctIcon.layoutElementSettings.preferredWidth = 26;
        correctIcon.layoutElementSettings.preferredHeight = 26;
        correctIcon.SetLayoutElement(correctIcon.layoutElementSettings);
        
        // The label sits after the icon wrapper in the same centered half, and its text is not set
        // here.
        correctLabel = manager.CreateGUIHierarchyLabel("correctLabel", correctWrapper.transform, "Quiz Game Score Label");
        
        // Built exactly like the correct half, so the two halves keep the same shape and share the
        // width evenly.
        wrongWrapper = manager.CreateGUIHierarchyElement("wrongWrapper", iconsWrapper.transform);
        wrongWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        wrongWrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        wrongWrapper.SetHorizontalLayoutGroup(wrongWrapper.layoutGroupSettings);
        wrongWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        wrongWrapper.layoutElementSettings.flexibleWidth = 1;
        wrongWrapper.SetLayoutElement(wrongWrapper.layoutElementSettings);
        
        wrongIconWrapper = manager.CreateGUIHierarchyElement("wrongIconWrapper", wrongWrapper.transform);
        wrongIconWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        wrongIconWrapper.layoutGroupSettings.padding = new RectOffset(0, 5, 0, 0);
        wrongIconWrapper.layoutGroupSettings.paddingMirror = true;
        wrongIconWrapper.SetHorizontalLayoutGroup(wrongIconWrapper.layoutGroupSettings);
        
        wrongIcon = manager.CreateGUIHierarchyImage("wrongIcon", wrongIconWrapper.transform, "GUI Quiz Game Score Icon Wrong");
        wrongIcon.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        wrongIcon.layoutElementSettings.preferredWidth = 26;
        wrongIcon.layoutElementSettings.preferredHeight = 26;
        wrongIcon.SetLayoutElement(wrongIcon.layoutElementSettings);
        
        wrongLabel = manager.CreateGUIHierarchyLabel("wrongLabel", wrongWrapper.transform, "Quiz Game Score Label");
    }
    
    public override void UpdateSprite() {
        base.UpdateSprite();
    }
    
    public override void SetQuestion(string s) {
        // Answers and the correct index are reset on every call, even when the question text is
        // unchanged. -1 lies outside every valid answer index.
        newAnswers = new string[0];
        newCorrectAnswer = -1;
        
        // A content change starts only for new text, so repeating the same question does not
        // restart the change sequence.
        if(newQuestion != s) {
            newQuestion = s;
            StartContentChange();
        }
    }
    
    /// <summary>
    /// The array is rebuilt from empty on each call, one index per button, and the order is left
    /// unshuffled. For 3 buttons the result is {0, 1, 2}, and for no buttons it is an empty array.
    /// </summary>
    public override void RandomizeButtons() {
        int i = 0;
        
        buttonIndexes = new int[0];
        
        for(i = 0; i < buttons.Length; i++) {
            buttonIndexes = buttonIndexes.Concat(new int[]{i}).ToArray();
        }
    }
    
    /// <summary>
    /// The manager has to be stored before the parameterless overload runs, because that overload
    /// works on manager.
    /// </summary>
    public override void SetManager(GUIHierarchyManager _manager) {
        manager = _manager;
        SetManager();
    }
    
    public override void SetManager() {
        base.SetManager();
    }
    
    public override void SetupAutoLayout(){
        base.SetupAutoLayout();
    }
    
    public override void UpdateAutoLayout(){
        base.UpdateAutoLayout();
    }
    
    public override void LateUpdateAutoLayout(){
        base.LateUpdateAutoLayout();
    }
    
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType){
        base.ForceUpdateAutoLayout(changeType);
    }
    
    public override void UpdateLayoutOrientation(){
        base.UpdateLayoutOrientation();
    }
    
    public override void StartContentChange(){
        base.StartContentChange();
    }
    
    public override void DoContentChange(){
        base.DoContentChange();
    }
    
    public override void EndContentChange(){
        base.EndContentChange();
    }
}
