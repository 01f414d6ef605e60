using System;
using UnityEngine;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System.Linq;
using System.Xml.Serialization;

[ExecuteInEditMode]
[Serializable]
public class GUIHierarchyTableCell : GUIHierarchyTableElement
{
    public string columnId = "";
    public GUIHierarchyTableCellEditStruct edit = new GUIHierarchyTableCellEditStruct();
    public string fontId = "";
    public string constantLabel = "";
    public GUIHierarchyTableRow[] subRows = new GUIHierarchyTableRow[] {};
    public int[] xmlIndexes = new int[] { };
    private string pendingLabelString = "";
    public bool setCellLabel = true;

    public GUIHierarchyImage image;
    public GUIHierarchyLabel label;

    public string debugLabel;

    private Color tmpClr;
    private GUIHierarchyTableElement usedParent;
    private float textMinWidth;
    private float textMinHeight;

    private GUIHierarchyTable table;
    private XMLNode node;

    // Awake is called when the script instance is being loaded
    public override void Awake()
    {
        base.Awake();

        if (Application.isPlaying && label != null && label.label != null)
        {
            if (constantLabel != "") {
                label.label.SetText(constantLabel);
            } else {
                if (debugLabel != "") {
                    label.label.SetText(debugLabel);
                } else {
                    label.label.SetText("");
                }
            }
        }
    }

    public virtual XMLNode GetNodeByIndex(XMLNode node, int[] xmlIndexes)
    {
        int i = 0;

        int[] subIndexes = new int[] {};
        if (xmlIndexes.Length != 0 && xmlIndexes[0] >= 0 && xmlIndexes[0] < node.children.Length) {
            node = node.children[xmlIndexes[0]];
            for (i = 1; i < xmlIndexes.Length;i++) {
                subIndexes = subIndexes.Concat(new int[] { xmlIndexes[i] }).ToArray();
            }

            if (subIndexes.Length != 0) {
                return GetNodeByIndex(node, subIndexes);
            }
            return node;
        }
        return node ;
    }

    public virtual void SetNode(XMLNode _node) {
        int i = 0;

        node = GetNodeByIndex(_node, xmlIndexes);

        if (label != null && label.label != null) {
            label.SetManager(manager);
            table.SetFontData(this);
            if (constantLabel != "") {
                label.label.SetText(constantLabel);
            } else {
                label.label.SetNewText(GetNodeText(node));
            }
        } else {
            RenderSharp.Debug.Log(gameObject.name + " - label = null OR label.label = null");
        }

        for (i = 0; i < subRows.Length; i++) {
            subRows[i].SetNode(node);
        }
    }

    public override void SetSiblingIndexes()
    {
        int i = 0;

        base.SetSiblingIndexes();
        if (label != null) {
            label.SetSiblingIndex(siblingIndexCounter);
            siblingIndexCounter++;
        }
        for (i = 0;i < subRows.Length;i++) {
            subRows[i].SetSiblingIndex(siblingIndexCounter);
            siblingIndexCounter++;
        }
    }

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
    }

    public virtual void UpdateEdit()
    {
        // EDIT
        if (manager != null) {
            if (edit.addSubRow) {
                AddSubRow();
                edit.addSubRow = false;
            }

            if (edit.removeSubRow) {
                RemoveSubRow(edit.removeSubRowIndex);
                edit.removeSubRow = false;
            }
        } else {
            if (!Application.isPlaying) {
                manager = FindObjectOfType<GUIHierarchyManager>();
            }
        }

        // Update Auto Layout if necessary
        if (updateAutoLayout) {
            UpdateAutoLayout();
            updateAutoLayout = false;
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        int i = 0;

        base.Update();
        UpdateEdit();

        if (Application.isPlaying) {
            if (label != null && label.text != null && xmlIndexes.Length == 0 && label.text.text == "") {
                // New label-text-component is being drawn without initialization,
                // so go ahead and set it
                label.label.SetText(constantLabel);
            }
            if (edit.setupLabel) {
                if (label != null && label.label != null) {
                    SetupLabel(label.label.GetText());
                }
                edit.setupLabel = false;
            }
        } else {
            for (i = 0;i < subRows.Length;i++) {
                subRows[i].index = i;
            }

            if (label != null) {
                label.name = "cell_label";
                if (label.text != null) {
                    if (constantLabel != "") {
                        label.text.text = constantLabel;
                    } else {
                        label.text.text = debugLabel;
                    }
                }
            }

            if (verticalLayoutGroup != null) {
                if (subRows.Length == 0) {
                    verticalLayoutGroup.padding = new RectOffset(6, 6, 4, 4);
                } else {
                    verticalLayoutGroup.padding = new RectOffset(0, 0, 0, 0);
                }
            }

            type = GUIHierarchyTableElementType.Cell;
        }

        if (table == null) {
            usedParent = this.parent;
            while (usedParent != null) {
                if (usedParent.type == GUIHierarchyTableElementType.Table) {
                    table = (GUIHierarchyTable)usedParent;
                }
                usedParent = usedParent.parent;
            }
        }
    } // Update

    public virtual float GetMaxSubRowWidth() {
        int i = 0;

        float w = 0;
        for (i = 0;i < subRows.Length; i++) {
            if (table.declareMinimumWidthByTextMinWidth) {
                w = Mathf.Max(w, subRows[i].GetTextMinWidth());
            } else {
                w = Mathf.Max(w, subRows[i].GetPreferredWidth());;
            }
        }
        return w;
    }

    public virtual void SetFontId(string _fontId) {
        int i = 0;

        if (this.fontId == "") {
            this.fontId = _fontId;

            for (i = 0;i < subRows.Length; i++) {
                subRows[i].SetFontId(_fontId);
            }
        }
    }

    public override void UpdateTableLayout()
    {
        int i = 0;

        for (i = 0;i < subRows.Length; i++) {
            if (fontId != "") {
                subRows[i].SetFontId(fontId);
            }
            subRows[i].UpdateTableLayout();
        }

        base.UpdateTableLayout();

        if (label != null) {
            if (label.text != null && label.gameObject.activeSelf) {
                textMinWidth = label.text.preferredWidth;
                textMinHeight = label.text.preferredHeight;

                if (verticalLayoutGroup != null) {
                    textMinWidth += verticalLayoutGroup.padding.left + verticalLayoutGroup.padding.right;
                    textMinHeight += verticalLayoutGroup.padding.top + verticalLayoutGroup.padding.bottom;
                } else {
                    verticalLayoutGroup = this.gameObject.GetComponent<VerticalLayoutGroup>();
                }

                if (GetTextColor() != Color.clear) {
                    label.text.color = GetTextColor();
                }
            } else {
                if (subRows.Length != 0) {
                    textMinWidth = GetMaxSubRowWidth();
                }
            }
        }

        if (Application.isPlaying) {
            if (layoutElementSettings == null) {
                layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            }

            if (table != null && parent != null) {
                layoutElementSettings.minWidth = table.GetColumnWidth(this, parent.GetIndex(this));
            }
            layoutElementSettings.preferredWidth = Mathf.Max(GetPreferredWidth(), textMinWidth);
            layoutElementSettings.preferredHeight = parent.GetPreferredHeight(true);
            layoutElementSettings.minHeight = GetMinimumHeight();

            SetLayoutElement(layoutElementSettings);
        } else {
            if (layoutElement != null) {
                if (table != null && parent != null) {
                    layoutElement.minWidth = table.GetColumnWidth(this, parent.GetIndex(this));
                }
                layoutElement.preferredWidth = Mathf.Max(GetPreferredWidth(), textMinWidth);
                layoutElement.preferredHeight = parent.GetPreferredHeight(true);
                layoutElement.minHeight = GetMinimumHeight();
            }
        }

        if (layoutGroupSettings == null) {
            layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        }

        if (label != null) {
            // Set alignment!
            if (label.fontData != null) {
                layoutGroupSettings.childAlignment = label.fontData.alignment;
                layoutGroupSettings.childAlignmentMirror = true;
            }

            label.visibility = 1;
            label.UpdateVisibility();
        }

        if (subRows.Length != 0) {
            // Has Sub Rows
            layoutGroupSettings.padding = new RectOffset(0, 0, 0, 0);
            layoutGroupSettings.paddingMirror = true;
        } else {
            // No Sub Rows
            layoutGroupSettings.padding = new RectOffset(6, 6, 4, 4);
            layoutGroupSettings.paddingMirror = true;
        }

        SetVerticalLayoutGroup(layoutGroupSettings);
    }

    public virtual void AddSubRow() {
        RectTransform tmpRT = manager.CreateUIElement("row_" + subRows.Length, transform);
        GUIHierarchyTableRow row = tmpRT.gameObject.AddComponent<GUIHierarchyTableRow>();
        if (rectTransform == null) {
            rectTransform = this.gameObject.GetComponent<RectTransform>();
        }

        tmpRT.SetParent(rectTransform);
        row.parent = this;
        row.SetManager(manager);

        row.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        row.SetHorizontalLayoutGroup(row.layoutGroupSettings);

        row.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        row.layoutElementSettings.preferredHeight = this.cellHeight;
        row.SetLayoutElement(row.layoutElementSettings);

        AddHierarchyElement(row);

        if (subRows.Length != 0) {
            row.SetManager(manager);
            if (!Application.isPlaying) {
                row.AddCell(subRows[subRows.Length - 1].cells.Length);
            }
        }

        subRows = subRows.Concat(new GUIHierarchyTableRow[] { row }).ToArray();
    }

    public virtual void RemoveSubRow(int removeSubRowIndex) {
        int i = 0;

        if (removeSubRowIndex >= 0 && removeSubRowIndex < subRows.Length) {
            GUIHierarchyTableRow[] newSubRows = new GUIHierarchyTableRow[] {};
            if (Application.isPlaying) {
                Destroy(this.subRows[removeSubRowIndex].gameObject);
            } else {
                DestroyImmediate(this.subRows[removeSubRowIndex].gameObject);
            }
            for (i = 0; i < subRows.Length; i++) {
                if (i != removeSubRowIndex) {
                    newSubRows = newSubRows.Concat(new GUIHierarchyTableRow[] { subRows[i] }).ToArray();
                }
            }
            subRows = newSubRows;
        }
    }

    public override void UseDraft(GUIHierarchyTableElementDraft draft)
    {
        int i = 0;

        edit.draft = draft;

        base.UseDraft(draft);

        if (draft.fontId != "") {
            fontId = draft.fontId;
        }

        columnId = draft.columnId;
        constantLabel = draft.constantLabel;
        xmlIndexes = draft.xmlIndexes;

        for (i = 0; i < draft.children.Length; i++) {
            AddSubRow();
            subRows[i].SetManager(manager);
            subRows[i].UseDraft(draft.children[i]);
        }
    } // UseDraft

    public virtual void SetCellLabel(int[] indexPath, string labelString) {
        int i = 0;

        if (setCellLabel) {
            int[] subIndexes = new int[] {};
            if (indexPath.Length != 0) {
                for (i = 1; i < indexPath.Length;i++) {
                    subIndexes = subIndexes.Concat(new int[] { indexPath[i] }).ToArray();
                }
                if (indexPath[0] < subRows.Length) {
                    subRows[indexPath[0]].SetCellLabel(subIndexes, labelString);
                    return;
                }
            } else {
                if (xmlIndexes.Length == 0) {
                    xmlIndexes = xmlIndexes.Concat(new int[] { -1 }).ToArray();
                }

                if (label != null && label.label != null) {
                    if (label.label.GetText() != labelString) {
                        SetupLabel(labelString);
                        label.visibility = 0;
                        label.UpdateVisibility();
                    }
                } else {
                    pendingLabelString = labelString;
                }
            }
        }
    }// SetCellLabel

    public virtual void SetupLabel(string labelString) {
        if (label != null) {
            label.label.SetText(labelString, labelString);
        }
    }

    public override void UpdateResources() {
        base.UpdateResources();
        if (manager != null) {
            if (useDraftCounter <= -1) {
                if (backgroundImageElement == null) {
                    backgroundImageElement = manager.CreateGUIHierarchyImage("backgroundImage", this.transform, "GUI Table Background");
                    backgroundImageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
                    backgroundImageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                    backgroundImageElement.layoutElementSettings.ignoreLayout = true;
                    backgroundImageElement.SetLayoutElement(backgroundImageElement.layoutElementSettings);

                    backgroundImageElement.Initialize();
                    backgroundImageElement.visibility = 0;
                    tmpClr = backgroundImageElement.image.color;
                    tmpClr.a = 0;
                    backgroundImageElement.image.color = tmpClr;
                } else {
                    if (subRows.Length != 0 && backgroundImageElement.gameObject.activeSelf) {
                        backgroundImageElement.gameObject.SetActive(false);
                    }
                }

                if (label == null) {
                    label = manager.CreateGUIHierarchyLabel("label", this.transform, "label");
                    label.Initialize();
                    if (pendingLabelString != "") {
                        SetupLabel(pendingLabelString);
                    }
                }

                if (xmlIndexes.Length != 0 || constantLabel != "") {
                    if (!label.gameObject.activeSelf) {
                        label.gameObject.SetActive(true);
                    }
                } else {
                    if (label.gameObject.activeSelf) {
                        label.gameObject.SetActive(false);
                    }
                }

                if (gridImageElement == null) {
                    gridImageElement = manager.CreateGUIHierarchyImage("gridImage", this.transform, "GUI Table Grid");
                    gridImageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
                    gridImageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
                    gridImageElement.layoutElementSettings.ignoreLayout = true;
                    gridImageElement.SetLayoutElement(gridImageElement.layoutElementSettings);

                    gridImageElement.Initialize();
                    gridImageElement.visibility = 0;
                    tmpClr = gridImageElement.image.color;
                    tmpClr.a = 0;
                    gridImageElement.image.color = tmpClr;
                }

                if (backgroundImageElement != null && label != null && gridImageElement != null) {
                    readyForLayoutUpdate = true;
                }
            }
        }
    }

    public virtual float GetTextMinWidth() {
        return textMinWidth;
    }

    public virtual float GetMinimumHeight() {
        int i = 0;
        float h = 0;

        for (i = 0; i < subRows.Length; i++) {
            if (subRows[i].layoutElement != null) {
                h += subRows[i].layoutElement.minHeight;
            }
        }

        return Mathf.Max(h, textMinHeight);
    }

    public virtual int GetXMLIndex()
    {
        int xmlIndex = -1;
        if (xmlIndexes.Length != 0) {
            xmlIndex = xmlIndexes[0];
        }
        return xmlIndex;
    }

    public override int GetIndex(GUIHierarchyTableElement element)
    {
        int i;

        for (i = 0;i < subRows.Length; i ++) {
            if (subRows[i].transform == element.transform) {
                return i;
            }
        }
        
        return -1;
    }

    public override int GetChildrenCount() {
        return subRows.Length;
    }

    public override float GetPreferredWidth() {
        if (cellWidth > 0) {
            return cellWidth;
        }

        usedParent = parent;
        while (usedParent != null) {
            if (usedParent.type == GUIHierarchyTableElementType.Cell) {
                return usedParent.GetLayoutElement().preferredWidth / (parent.GetChildrenCount());
            }

            if (usedParent.parent == null) {
                return usedParent.GetColumnWidth(this, parent.GetIndex(this));
            }

            if (usedParent.cellWidth > 0) {
                return usedParent.cellWidth;
            }

            usedParent = usedParent.parent;
        }

        return -1;
    }

    public override bool InitializationRequirementsMet()
    {
        return !initialized;
    }
    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() &&  InitializationRequirementsMet();
    }
    public override void Initialize()
    {
        int i;

        base.Initialize();
        for (i = 0; i < subRows.Length; i++) {
            AddHierarchyElement(subRows[i]);
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        this.manager = _manager;
        SetManager();
    }

    public override void SetManager()
    {
        int i = 0;

        base.SetManager();
        for (i = 0;i < subRows.Length; i++) {
            subRows[i].SetManager(manager);
        }
    }

    // SetupLayout - Called by this object to handle this object's layout and it's children's layouts (as necessary)
    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    // UpdateAutoLayout - Called by a Parent whenever this object needs updating
    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();
    }

    // LateUpdateAutoLayout - Called by a Parent after it's UpdateAutoLayout()
    public override void LateUpdateAutoLayout()
    {
        base.LateUpdateAutoLayout();
    }

    // ForceUpdateAutoLayout - Prevents this object and it's parent from having to wait to change the layout
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }
}
