/*
 * Base component shared by table parts in a GUI hierarchy, where the type field tells a table, row
 * or cell apart. Each Update first refreshes resources, then runs two frame countdowns: one calls
 * UpdateTableLayout once readyForLayoutUpdate is set, the other applies a stored draft. Text,
 * background and grid colors use Color.clear as "unset" and fall back along the parent chain.
 * Layout queries return neutral defaults (-1, 0 or cellWidth) that subclasses such as the cell
 * override.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[Serializable]
public class GUIHierarchyTableElement : GUIHierarchyElement
{
    /// <summary>
    /// Drives the generated object name; the cell also walks its parents looking for the Table
    /// type.
    /// </summary>
    public GUIHierarchyTableElementType type;
    public int index;
    public Sprite backgroundSprite;
    public Sprite gridSprite;
    /// <summary>
    /// Color.clear means "not set here", so the Get...Color methods ask the parent instead.
    /// </summary>
    public Color backgroundColor = Color.clear;
    public Color gridColor = Color.clear;
    public Color textColor = Color.clear;

    public GUIHierarchyImage backgroundImageElement;
    public GUIHierarchyImage gridImageElement;

    /// <summary>
    /// Returned by the default GetColumnWidth; the cell uses a positive value as its fixed
    /// preferred width.
    /// </summary>
    public float cellWidth;
    public float cellHeight;

    /// <summary>
    /// Null at the root; links the chain used for color fallback and width lookup.
    /// </summary>
    public GUIHierarchyTableElement parent;

    /// <summary>
    /// -1 means idle; a value n makes UpdateTableLayout run on the (n+1)th Update after readiness,
    /// e.g. 2 counts 2→1→0, runs at 0, then rests at -1.
    /// </summary>
    protected int updateTableLayoutCounter = -1;
    protected int siblingIndexCounter;
    /// <summary>
    /// Same countdown scheme as the layout counter, but it does not wait for readyForLayoutUpdate;
    /// the cell only builds its resources while this is at or below -1.
    /// </summary>
    protected int useDraftCounter = -1;
    protected GUIHierarchyTableElementDraft useDraftItem;
    protected RectTransform parentRectTransform;
    /// <summary>
    /// Set by subclasses once their child images and label exist; until then layout countdowns
    /// pause.
    /// </summary>
    protected bool readyForLayoutUpdate;

    // Awake is called when the script instance is being loaded
    public override void Awake()
    {
        // Base Awake runs only in play mode, while sibling ordering also happens in the editor.
        if (Application.isPlaying) {
            base.Awake();
        }
        SetSiblingIndexes();
    }

    public virtual void SetSiblingIndexes()
    {
        // Background gets sibling 0 and grid 1, so both sit behind later children; subclasses
        // continue from siblingIndexCounter.
        siblingIndexCounter = 0;
        if (backgroundImageElement != null) {
            backgroundImageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
            backgroundImageElement.SetSiblingIndex(siblingIndexCounter);
            siblingIndexCounter++;
        }
        if (gridImageElement != null) {
            gridImageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
            gridImageElement.SetSiblingIndex(siblingIndexCounter);
            siblingIndexCounter++;
        }
    }

    // Start is called before the first frame update
    public override void Start()
    {
        if (Application.isPlaying) {
            base.Start();
        }
    }

    public virtual bool IsReadyForLayoutUpdate() {
        return readyForLayoutUpdate;
    }

    // Update is called once per frame
    public override void Update()
    {
        if (Application.isPlaying) {
            base.Update();
        } else {
            // In edit mode the name is rebuilt every frame, so renames by hand do not persist.
            UpdateName();
        }

        if (layoutElement == null) {
            layoutElement = this.gameObject.GetComponent<UnityEngine.UI.LayoutElement>();
        }

        // Resources come before the counters so readiness can be set in the same frame the layout
        // countdown checks it.
        UpdateResources();

        if (readyForLayoutUpdate && updateTableLayoutCounter > -1) {
            if (updateTableLayoutCounter == 0) {
                UpdateTableLayout();
            }
            updateTableLayoutCounter -= 1;
        }

        // A pending draft is applied when the counter hits 0, then it drops to -1 and stops.
        if (useDraftCounter > -1) {
            if (useDraftCounter == 0) {
                UseDraft(useDraftItem);
            }
            useDraftCounter -= 1;
        }
    }

    public virtual void UpdateName()
    {
        // Lowercased enum name plus indexes: a cell at index 3 whose parent has index 2 becomes
        // "cell_2_3", a row at 1 becomes "row_1"; a parentless cell stays "cell".
        this.gameObject.name = type.ToString().ToLower();
        if (type == GUIHierarchyTableElementType.Cell) {
            if (parent != null) {
                this.gameObject.name += "_" + parent.index + "_" + index;
            }
        } else {
            if (type == GUIHierarchyTableElementType.Row) {
                this.gameObject.name += "_" + index;
            } else {
                this.gameObject.name += "_" + index;
            }
        }
    }

    /// <summary>
    /// Schedules rather than runs; Update performs the layout after the delay.
    /// </summary>
    public virtual void UpdateTableLayout(int delay)
    {
        updateTableLayoutCounter = delay;
    }

    public virtual void UpdateTableLayout()
    {
        // The color's alpha doubles as visibility, so an unset (clear) color deactivates the
        // image.
        if (gridImageElement != null && gridImageElement.image != null) {
            gridImageElement.image.color = GetGridColor();
            gridImageElement.visibility = GetGridColor().a;
            gridImageElement.gameObject.SetActive(gridImageElement.visibility > 0);
        }

        if (backgroundImageElement != null && backgroundImageElement.image != null) {
            backgroundImageElement.image.color = GetBackgroundColor();
            backgroundImageElement.visibility = GetBackgroundColor().a;
            backgroundImageElement.gameObject.SetActive(backgroundImageElement.visibility > 0);
        }
    }

    /// <summary>
    /// Stores the draft for Update; a delay of 0 applies it on the next Update.
    /// </summary>
    public virtual void UseDraft(GUIHierarchyTableElementDraft draft, int delay)
    {
        useDraftItem = draft;
        useDraftCounter = delay;
    }
    public virtual void UseDraft(GUIHierarchyTableElementDraft draft, RectTransform _parentRectTransform, int delay)
    {
        useDraftItem = draft;
        useDraftCounter = delay;
        parentRectTransform = _parentRectTransform;
    }
    /// <summary>
    /// A value at or below zero applies the stored draft immediately.
    /// </summary>
    public virtual void SetUseDraftCounter(int _useDraftCounter)
    {
        useDraftCounter = _useDraftCounter;
        if (useDraftCounter <= 0) {
            UseDraft(useDraftItem);
        }
    }
    public virtual void SetParentRectTransform(RectTransform _parentRectTransform)
    {
        parentRectTransform = _parentRectTransform;
    }

    public virtual void UseDraft(GUIHierarchyTableElementDraft draft, RectTransform _parentRectTransform)
    {
        parentRectTransform = _parentRectTransform;
        UseDraft(draft);
    }
    /// <summary>
    /// Copies only the shared fields; the cell override calls this first and then reads its own
    /// draft fields.
    /// </summary>
    public virtual void UseDraft(GUIHierarchyTableElementDraft draft)
    {
        type = draft.type;
        index = draft.index;
        backgroundSprite = draft.backgroundSprite;
        gridSprite = draft.gridSprite;
        backgroundColor = draft.backgroundColor;
        gridColor = draft.gridColor;
        textColor = draft.textColor;
        cellWidth = draft.cellWidth;
        cellHeight = draft.cellHeight;

        UpdateName();
    }

    public virtual void UpdateResources() {
    }

    /// <summary>
    /// E.g. cell and row clear, table red gives red; if all are clear the result is clear, which
    /// the cell treats as "leave the text color alone".
    /// </summary>
    public virtual Color GetTextColor() {
        if (textColor != Color.clear) {
            return textColor;
        }
        if (parent != null) {
            return parent.GetTextColor();
        }
        return Color.clear;
    }

    /// <summary>
    /// Returns the value of the first attribute whose name does not contain "nolang_", e.g. names
    /// ["nolang_id", "title"] give the title value; "" if none qualify.
    /// </summary>
    public virtual string GetNodeText(XMLNode _node) {
        int i = 0;

        for (i = 0; i < _node.attributeNames.Length; i++) {
            if (_node.attributeNames[i].IndexOf("nolang_") < 0) {
                return _node.attributes[_node.attributeNames[i]];
            }
        }
        return "";
    }

    public virtual Color GetBackgroundColor() {
        if (backgroundColor != Color.clear) {
            return backgroundColor;
        }
        if (parent != null) {
            return parent.GetBackgroundColor();
        }
        return Color.clear;
    }

    public virtual Color GetGridColor() {
        if (gridColor != Color.clear) {
            return gridColor;
        }
        if (parent != null) {
            return parent.GetGridColor();
        }
        return Color.clear;
    }

    public override LayoutElement GetLayoutElement() {
        return layoutElement;
    }

    /// <summary>
    /// Defaults: 0 children, -1 for unknown sizes and for elements not found; the cell overrides
    /// child count, width and index lookup.
    /// </summary>
    public virtual int GetChildrenCount() {
        return 0;
    }

    public virtual float GetPreferredWidth()
    {
        return -1;
    }

    public virtual float GetPreferredHeight(bool maximize)
    {
        return -1;
    }

    public virtual float GetPreferredHeight()
    {
        return -1;
    }

    /// <summary>
    /// Both overloads ignore their arguments and return this element's cellWidth; the cell calls
    /// this on the root of its parent chain.
    /// </summary>
    public virtual float GetColumnWidth(GUIHierarchyTableCell cell, int columnIdex) {
        return cellWidth;
    }

    public virtual float GetColumnWidth(int columnIdex) {
        return cellWidth;
    }

    public virtual int GetIndex(GUIHierarchyTableElement element)
    {
        return -1;
    }

    /// <summary>
    /// The only requirement is not being initialized yet.
    /// </summary>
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
        base.Initialize();
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();
    }

    /// <summary>
    /// Routes through the parameterless SetManager so overrides can pass the manager on to child
    /// rows.
    /// </summary>
    public override void SetManager(GUIHierarchyManager _manager)
    {
        this.manager = _manager;
        SetManager();
    }

    public override void SetManager()
    {
        base.SetManager();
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
