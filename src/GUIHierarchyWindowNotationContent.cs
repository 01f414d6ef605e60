/*
 * Lays out one notation page as a vertical stack, titled from contentData.titleLabel, with one
 * GUIHierarchyWindowNotationContentRow per entry in contentData.rows. Rows are built during
 * InitializeHierarchy, and each is handed this content's window reference so it can read the icon
 * size later. Initialize registers whichever rows the array holds at that moment as hierarchy
 * elements.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowNotationContent : GUIHierarchyWindowContent
{
    public GUIHierarchyWindowNotationContentRow[] rows = new GUIHierarchyWindowNotationContentRow[0];

    public NotationWindowData contentData;

    public GUIHierarchyWindowNotation guiHierarchyWindowNotation;

    public override void Awake()
    {
        base.Awake();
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
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        base.Initialize();

        // Only rows already in the array when this runs are registered as hierarchy elements.
        for (int i = 0; i < rows.Length; i++)
        {
            AddHierarchyElement(rows[i]);
        }
    }

    public override void InitializeHierarchy()
    {
        int i = 0;

        base.InitializeHierarchy();

        // Fresh settings with zero padding on every side, so the rows sit flush against the
        // content's edges.
        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
        layoutGroupSettings.paddingMirror = true;

        SetVerticalLayoutGroup(layoutGroupSettings);

        SetTitleText(contentData.titleLabel);

        //-------------------------------

        for(i=0; i<contentData.rows.Length; i++)
        {
            // Rows are named row_0, row_1 and so on after their index in contentData.rows. They
            // are parented to this content's own rectTransform so that its vertical layout stacks
            // them.
            rows = rows.Concat(new GUIHierarchyWindowNotationContentRow[] { CreateRow("row_" + i, rectTransform, contentData.rows[i]) }).ToArray();
        }
    }

    public virtual GUIHierarchyWindowNotationContentRow CreateRow(string name, Transform parent, NotationWindowDataRow rowData)
    {
        GUIHierarchyWindowNotationContentRow _GUIHierarchyWindowNotationContentRow = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyWindowNotationContentRow>();
        _GUIHierarchyWindowNotationContentRow.SetManager(manager);
        _GUIHierarchyWindowNotationContentRow.rowData = rowData;
        // Passes on the window reference this content received, since the row's UpdateImage reads
        // notationWindow.iconSize through it.
        _GUIHierarchyWindowNotationContentRow.SetGUIHierarchyWindowNotation(guiHierarchyWindowNotation);

        _GUIHierarchyWindowNotationContentRow.Initialize();

        // The row's label and image are read after the row's Initialize has run and are added as
        // graphics of this content.
        AddHierarchyGraphic(_GUIHierarchyWindowNotationContentRow.label);
        AddHierarchyGraphic(_GUIHierarchyWindowNotationContentRow.image);

        return _GUIHierarchyWindowNotationContentRow;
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

    public virtual void SetGUIHierarchyWindowNotation(GUIHierarchyWindowNotation _guiHierarchyWindowNotation)
    {
        guiHierarchyWindowNotation = _guiHierarchyWindowNotation;
    }
}
