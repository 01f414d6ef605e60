/*
 * Shows one of several tables in a window. Each table is built from a draft held by the window's
 * WindowTable and placed in its own content wrapper at the same index. Initialization finds the
 * WindowTable, from the custom window or by casting window, then creates a table for every draft
 * slot that has a draft but no table yet. The title follows whichever table tableIndex selects and
 * is checked each frame.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GUIHierarchyWindowTable : GUIHierarchyWindow {
    public GUIHierarchyTable[] tables = new GUIHierarchyTable[0];
    public int tableIndex;
    private int lastTableIndex = -1;
    
    private WindowTable windowTable;
    private GUIHierarchyTableManager guiHierarchyTableManager;

    public override void Awake() {
        base.Awake();
        
        lastTableIndex = tableIndex;
    }
    
    public override void Start() {
        base.Start();
    }
    
    public override void Update() {
        base.Update();
        
        // The index is bounds-checked first, so a negative or out-of-range tableIndex leaves the
        // title alone. SetTitle runs only when the text differs, not every frame.
        if(tableIndex > -1 && tableIndex < tables.Length && tables[tableIndex] != null && title.label.GetText() != tables[tableIndex].GetTitle()) {
            SetTitle(tables[tableIndex].GetTitle());
        }
    }
    
    /// <summary>
    /// The wrapper receives the manager before its layout data is created, and it lays its child
    /// out horizontally.
    /// </summary>
    public virtual GUIHierarchyWindowContent CreateContentWrapper(string name, Transform parent) {
        GUIHierarchyWindowContent _e = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyWindowContent>();
        _e.SetManager(manager);
        _e.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
        _e.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        _e.SetHorizontalLayoutGroup(_e.layoutGroupSettings);
        return _e;
    }
    
    public virtual void InitializeTableManager(GUIHierarchyTableManager guiHierarchyTableManager) {
        int i = 0;
        
        for(i = 0; i < guiHierarchyTableManager.drafts.Length; i++) {
            // Both arrays grow by one empty slot at a time to keep pace with the drafts. For
            // example, with 3 drafts and 1 table, tables grows to length 3 on the passes for i = 1
            // and i = 2. Tables beyond the draft count are kept.
            if(i >= tables.Length) {
                tables = tables.Concat(new GUIHierarchyTable[1]).ToArray();
                windowContents = windowContents.Concat(new GUIHierarchyWindowContent[1]).ToArray();
            }
            
            // Slots that already hold a table are left as they are, and a null draft leaves its
            // slot empty. Each table built here is parented under its own wrapper, so it lives in
            // windowContents[i].
            if(tables[i] == null && guiHierarchyTableManager.drafts[i] != null) {
                windowContents[i] = CreateContentWrapper("tableWrapper_"+i, transform);
                tables[i] = new GameObject("table").AddComponent<GUIHierarchyTable>();
                tables[i].gameObject.AddComponent<RectTransform>();
                tables[i].SetManager(manager);
                tables[i].gameObject.transform.SetParent(windowContents[i].transform);
                tables[i].UseDraft(guiHierarchyTableManager.drafts[i], windowContents[i].rectTransform, i*10);
            }
        }
    }
    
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
        
        if(windowTable == null) {
            // Used only when InitializeCustomWindow has not already set windowTable. The cast
            // requires window to be a WindowTable; any other type throws InvalidCastException.
            windowTable = (WindowTable)window;
        }
        
        InitializeTableManager(windowTable.guiHierarchyTableManager);
    }
    
    public override void InitializeCustomWindow() {
        base.InitializeCustomWindow();
        
        if((bool)customWindow) {
            windowTable = customWindow.gameObject.GetComponent<WindowTable>();
            // Links both sides so the WindowTable can reach this window. Initialize then reuses
            // the component found here instead of casting window.
            windowTable.SetGUIHierarchyWindowTable(this);
        }
    }
    
    public override void InitializeHierarchy() {
        base.InitializeHierarchy();
    }
    
    public override void UpdateSprite() {
        base.UpdateSprite();
    }
    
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
    
    /// <summary>
    /// Every table rebuilds its nodes after a language change; null table slots are skipped.
    /// </summary>
    public override void OnLanguageChanged(object[] _params) {
        int i = 0;
        
        for(i = 0; i < tables.Length; i++) {
            if(tables[i] != null) tables[i].SetNode();
        }
    }
    
    public virtual void SetTableIndex(int index) {
        // windowContentIndex follows tableIndex because table i sits inside content wrapper i.
        tableIndex = index;
        windowContentIndex = index;
    }
}
