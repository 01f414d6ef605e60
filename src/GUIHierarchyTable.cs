/*
 * Builds a UI table of rows and cells from a draft, binds it to nodes in the language XML and
 * sizes its columns from what the cells measure. Update polls the one-shot requests in `edit` and
 * runs two countdowns: UseDraft arms setNodeCounter so SetNode runs a few Update calls later, and
 * SetNode arms updateAutoLayoutCounter so auto layout follows. Widths are kept two ways:
 * positional arrays indexed by cell position, and id-keyed structs whose cell lists are gathered
 * by walking rows, cells and sub-rows. GetDraft walks the same hierarchy recursively to copy it
 * into draft objects that UseDraft can rebuild from.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

[System.Serializable][ExecuteInEditMode]
public class GUIHierarchyTable : GUIHierarchyTableElement {
	/// <summary>
	/// Request flags, each cleared by UpdateEdit before it acts, so one request gives one action.
	/// </summary>
	public GUIHierarchyTableEditStruct edit = new GUIHierarchyTableEditStruct();
	/// <summary>
	/// Recomputed from cell content by UpdateTableLayout; GetColumnWidth returns the larger of this
	/// and columnWidth at the same index.
	/// </summary>
	public int[] columnWidthMinimum = new int[0];
	public int[] columnWidth = new int[0];

	/// <summary>
	/// Parallel to columnWidthById by index: GetColumnWidth and SetNode read entry i of both arrays
	/// together.
	/// </summary>
	public GUIHierarchyTableColumnWidthStruct[] columnWidthMinimumById = new GUIHierarchyTableColumnWidthStruct[0];
	public GUIHierarchyTableColumnWidthStruct[] columnWidthById = new GUIHierarchyTableColumnWidthStruct[0];

	public GUIHierarchyTableFontDataStruct[] fontData = new GUIHierarchyTableFontDataStruct[0];

	public GUIHierarchyTableRow[] rows = new GUIHierarchyTableRow[0];

	/// <summary>
	/// Child-index path from the language XML root to the table's node, resolved by GetNodeByIndex;
	/// titleXMLIndexes does the same for the title node.
	/// </summary>
	public int[] xmlIndexes = new int[0];
	public int[] titleXMLIndexes = new int[0];

	private string title;
	private XMLNode titleNode;
	private XMLNode node;

	/// <summary>
	/// In play mode a single refresh request; in edit mode labels are refreshed on every Update
	/// regardless.
	/// </summary>
	public bool updateCellLabels;

	/// <summary>
	/// Split on newlines; line N becomes the debug label of any leaf cell whose XML index is N.
	/// </summary>
	[TextArea(5,10)]
	public string xmlDebugString;

	/// <summary>
	/// Chooses the measure for column minimums: the cell's text minimum width when true, the layout
	/// element's preferred width when false.
	/// </summary>
	public bool declareMinimumWidthByTextMinWidth = true;

	/// <summary>
	/// Set when UpdateResources creates the layout group or grid image, so one table layout pass
	/// follows; then cleared.
	/// </summary>
	private bool resourcesCreated;

	/// <summary>
	/// Snapshots taken by SetMinimumWidths and compared by CheckMinimumWidths to detect that a
	/// layout pass changed a minimum.
	/// </summary>
	private int[] lastColumnWidthMinimum = new int[0];
	private GUIHierarchyTableColumnWidthStruct[] lastColumnWidthMinimumById = new GUIHierarchyTableColumnWidthStruct[0];

	/// <summary>
	/// Countdowns in Update calls: -1 means idle, the action fires when the count reaches 0.
	/// </summary>
	private int setNodeCounter = -1;
	private int updateAutoLayoutCounter = -1;

	/// <summary>
	/// Emptying the id-keyed minimums in play mode makes UpdateTableLayout rebuild them, with fresh
	/// cell lists, through InitializeColumnWidthStructs whenever columnWidthById is not empty.
	/// </summary>
	public override void Awake () {
		base.Awake();
		if(Application.isPlaying) {
			columnWidthMinimumById = new GUIHierarchyTableColumnWidthStruct[0];
		}
	}

	public virtual string GetTitle()
	{
		return title;
	}

	/// <summary>
	/// Descends one child level per index, recursing with the rest of the path. Example: [2,0]
	/// gives node.children[2].children[0]. An empty path returns the node itself, and an
	/// out-of-range index stops the walk and returns the node reached so far.
	/// </summary>
	public virtual XMLNode GetNodeByIndex(XMLNode node, int[] xmlIndexes) {
		int i = 0;
		int[] remainingXMLIndexes = new int[0];
		if(xmlIndexes.Length>0) {
			if(xmlIndexes[0]<node.children.Length)
			{
				node = node.children[xmlIndexes[0]];
				i = 1;
				for(; i<xmlIndexes.Length; i++)
				{
					remainingXMLIndexes = remainingXMLIndexes.Concat(new int[]{xmlIndexes[i]}).ToArray();
				}
				if(remainingXMLIndexes.Length>0) {
					return GetNodeByIndex(node, remainingXMLIndexes);
				} else {
					return node;
				}
			}
			else
			{
				return node;
			}
		}
		return node;
	}

	/// <summary>
	/// Both paths are resolved from the same language XML root, and the title text is read after
	/// the rows are bound.
	/// </summary>
	public virtual void SetNode() {
		SetNode(GetNodeByIndex(kData.language.dataXML, xmlIndexes));

		titleNode = GetNodeByIndex(kData.language.dataXML, titleXMLIndexes);
		title = GetNodeText(titleNode);
		// Auto layout waits a few Update calls so the rows' new content exists before it is
		// measured.
		updateAutoLayoutCounter = 2;
	}

	/// <summary>
	/// Configured widths are copied into the minimum entries and a layout pass runs before the rows
	/// get the new node, so that pass measures the cells' previous content. The id-keyed copy reads
	/// columnWidthById[i], so that array must be at least as long as columnWidthMinimumById.
	/// </summary>
	public virtual void SetNode(XMLNode _node) {
		int i = 0;
		for(i=0; i<columnWidthMinimumById.Length; i++) {
			columnWidthMinimumById[i].width = columnWidthById[i].width;
		}

		for(i=0; i<columnWidthMinimum.Length; i++) {
			columnWidthMinimum[i] = columnWidth[i];
		}
		UpdateTableLayout();

		node = _node;
		for(i=0; i<rows.Length; i++) {
			rows[i].SetNode(_node);
		}
	}

	/// <summary>
	/// Rows take consecutive sibling indexes, continuing the counter that base.SetSiblingIndexes
	/// leaves.
	/// </summary>
	public override void SetSiblingIndexes() {
		int i = 0;
		base.SetSiblingIndexes();
		for(i=0; i<rows.Length; i++) {
			rows[i].SetSiblingIndex(siblingIndexCounter);
			siblingIndexCounter++;
		}
	}

	public override void Start() {
		base.Start();
	}

	/// <summary>
	/// Without a manager no request is handled this frame; one is looked up with a warning instead.
	/// The inherited updateAutoLayout flag is handled either way.
	/// </summary>
	public virtual void UpdateEdit() {
		if(manager!=null)
		{
			if(edit.setNode)
			{
				edit.setNode = false;
				SetNode();
			}

			if(edit.addRow)
			{
				edit.addRow = false;
				AddRow();
			}

			if(edit.createDraft)
			{
				edit.createDraft = false;

				// A draft is only created when none is stored, so an existing draft is kept.
				if(edit.draft==null) {
					CreateDraft();
				}
			}

			if(edit.useDraft)
			{
				edit.useDraft = false;

				if(edit.draft!=null) {
					UseDraft(edit.draft);
				}
			}
		}
		else
		{
			manager = FindObjectOfType<GUIHierarchyManager>();
			RenderSharp.Debug.LogWarning(" /!\\ "+gameObject.name+" - manager = FindObjectOfType(GUIHierarchyManager);");
		}

		if(updateAutoLayout) {
			UpdateAutoLayout();
			updateAutoLayout = false;
		}
	}

	/// <summary>
	/// The draft is only applied to a table with no rows; in every case SetNode is scheduled and
	/// layout updates are enabled.
	/// </summary>
	public override void UseDraft(GUIHierarchyTableElementDraft draft) {
		int i = 0;
		if(rows.Length == 0) {
			base.UseDraft(draft);

			// After reparenting, the local transform is reset so the table sits at its parent's
			// origin, unrotated and unscaled.
			if(parentRectTransform != null) {
				SetParent(parentRectTransform);
				transform.localPosition = Vector3.zero;
				transform.localEulerAngles = Vector3.zero;
				transform.localScale = Vector3.one;
			}

			columnWidth = draft.columnWidth;

			GUIHierarchyTableFontDataStruct fontDataStructTemp = null;
			// Font data and id-keyed widths are appended to what the table already holds, not
			// replacing it.
			for(i=0; i<draft.fontData.Length; i++) {
				fontDataStructTemp = new GUIHierarchyTableFontDataStruct();
				fontDataStructTemp.UseDraft(draft.fontData[i]);

				fontData = fontData.Concat(new GUIHierarchyTableFontDataStruct[]{fontDataStructTemp}).ToArray();
			}

			GUIHierarchyTableColumnWidthStruct columnWithStructTemp = null;
			for(i=0; i<draft.columnWidthById.Length; i++) {
				columnWithStructTemp = new GUIHierarchyTableColumnWidthStruct();
				columnWithStructTemp.UseDraft(draft.columnWidthById[i]);

				columnWidthById = columnWidthById.Concat(new GUIHierarchyTableColumnWidthStruct[]{columnWithStructTemp}).ToArray();
			}

			xmlIndexes = draft.xmlIndexes;
			titleXMLIndexes = draft.titleXMLIndexes;

			// rows starts empty here, so after AddRow the new row is rows[i] and matches draft
			// child i.
			for(i=0; i<draft.children.Length; i++) {
				AddRow();
				rows[i].SetManager(manager);
				rows[i].UseDraft(draft.children[i]);
			}
		}
		// With 2, Update counts 2, 1, then calls SetNode on the third Update call.
		setNodeCounter = 2;
		readyForLayoutUpdate = true;
	}

	public virtual void CreateDraft() {
		edit.draft = GetDraft(this, null);
	}

	/// <summary>
	/// Creates one new GameObject per element, copies the shared visual fields, then adds
	/// type-specific data and recurses: a table into its rows, a row into its cells, a cell into
	/// its sub-rows. Each draft is parented under its parent draft, or for the root under this
	/// table's parent.
	/// </summary>
	public virtual GUIHierarchyTableElementDraft GetDraft(GUIHierarchyTableElement guiHierarchyTableElement, GUIHierarchyTableElementDraft draftParent) {
		int i = 0;
		GUIHierarchyTableElementDraft draftOfGUIHierarchyTableElement = new GameObject("draft_").AddComponent<GUIHierarchyTableElementDraft>();
		GUIHierarchyTable table = null;
		GUIHierarchyTableRow row = null;
		GUIHierarchyTableCell cell = null;

		draftOfGUIHierarchyTableElement.type = guiHierarchyTableElement.type;

		draftOfGUIHierarchyTableElement.index = guiHierarchyTableElement.index;

		draftOfGUIHierarchyTableElement.backgroundSprite = guiHierarchyTableElement.backgroundSprite;
		draftOfGUIHierarchyTableElement.gridSprite = guiHierarchyTableElement.gridSprite;

		draftOfGUIHierarchyTableElement.backgroundColor = guiHierarchyTableElement.backgroundColor;
		draftOfGUIHierarchyTableElement.gridColor = guiHierarchyTableElement.gridColor;

		draftOfGUIHierarchyTableElement.textColor = guiHierarchyTableElement.textColor;

		draftOfGUIHierarchyTableElement.cellWidth = guiHierarchyTableElement.cellWidth;
		draftOfGUIHierarchyTableElement.cellHeight = guiHierarchyTableElement.cellHeight;

		draftOfGUIHierarchyTableElement.parent = draftParent;
		if(draftOfGUIHierarchyTableElement.parent!=null) {
			draftOfGUIHierarchyTableElement.transform.SetParent(draftOfGUIHierarchyTableElement.parent.transform);
		} else {
			draftOfGUIHierarchyTableElement.transform.SetParent(transform.parent);
		}

		draftOfGUIHierarchyTableElement.transform.localPosition = Vector2.zero;
		draftOfGUIHierarchyTableElement.transform.localEulerAngles = Vector2.zero;
		draftOfGUIHierarchyTableElement.transform.localScale = Vector2.one;

		switch(guiHierarchyTableElement.type)
		{
			case GUIHierarchyTableElementType.Table:

				table = guiHierarchyTableElement as GUIHierarchyTable;

				if(table!=null) {
					// Array fields are assigned, not copied, so the draft and the table refer to
					// the same arrays.
					draftOfGUIHierarchyTableElement.columnWidth = table.columnWidth;
					draftOfGUIHierarchyTableElement.xmlIndexes = table.xmlIndexes;
					draftOfGUIHierarchyTableElement.titleXMLIndexes = table.titleXMLIndexes;

					for(i=0; i<fontData.Length; i++) {
						draftOfGUIHierarchyTableElement.fontData = draftOfGUIHierarchyTableElement.fontData.Concat(new GUIHierarchyTableFontDataDraftStruct[]{fontData[i].GetDraft()}).ToArray();
					}

					for(i=0; i<columnWidthById.Length; i++) {
						draftOfGUIHierarchyTableElement.columnWidthById = draftOfGUIHierarchyTableElement.columnWidthById.Concat(new GUIHierarchyTableColumnWidthDraftStruct[]{columnWidthById[i].GetDraft()}).ToArray();
					}
				}
				for(i=0; i<table.rows.Length; i++) {
					draftOfGUIHierarchyTableElement.children = draftOfGUIHierarchyTableElement.children.Concat(new GUIHierarchyTableElementDraft[]{GetDraft(table.rows[i], draftOfGUIHierarchyTableElement)}).ToArray();
				}

				break;

			case GUIHierarchyTableElementType.Row:

				row = guiHierarchyTableElement as GUIHierarchyTableRow;

				for(i=0; i<row.cells.Length; i++) {
					draftOfGUIHierarchyTableElement.children = draftOfGUIHierarchyTableElement.children.Concat(new GUIHierarchyTableElementDraft[]{GetDraft(row.cells[i], draftOfGUIHierarchyTableElement)}).ToArray();
				}

				break;

			case GUIHierarchyTableElementType.Cell:

				cell = guiHierarchyTableElement as GUIHierarchyTableCell;

				if(cell!=null)
				{
					draftOfGUIHierarchyTableElement.fontId = cell.fontId;

					draftOfGUIHierarchyTableElement.columnId = cell.columnId;
					draftOfGUIHierarchyTableElement.xmlIndexes = cell.xmlIndexes;
					draftOfGUIHierarchyTableElement.constantLabel = cell.constantLabel;
				}

				for(i=0; i<cell.subRows.Length; i++) {
					draftOfGUIHierarchyTableElement.children = draftOfGUIHierarchyTableElement.children.Concat(new GUIHierarchyTableElementDraft[]{GetDraft(cell.subRows[i], draftOfGUIHierarchyTableElement)}).ToArray();
				}

				break;
		}

		return draftOfGUIHierarchyTableElement;
	}

	/// <summary>
	/// The label keeps its current font unless the id resolves to a database item that has a font.
	/// </summary>
	public virtual void SetFontData(GUIHierarchyTableCell cell) {
		GUIFontDatabaseItem guiFontDatabaseItem = GetGUIFontDatabaseItem(cell.fontId);

		if(guiFontDatabaseItem!=null) if(guiFontDatabaseItem.font!=null) {
			cell.label.fontData = guiFontDatabaseItem;
		}
	}

	/// <summary>
	/// Returns the item for the first fontData entry with a matching id, or null when none matches;
	/// the manager is looked up if missing.
	/// </summary>
	public virtual GUIFontDatabaseItem GetGUIFontDatabaseItem(string fontId) {
		int i = 0;
		for(i=0; i<fontData.Length; i++) {
			if(fontData[i].id == fontId) {
				if(manager == null) {
					manager = FindObjectOfType<GUIHierarchyManager>();
				}
				return fontData[i].GetGUIFontDatabaseItem(manager);
			}
		}
		return null;
	}

	/// <summary>
	/// The first index selects the row and the rest of the path is handed to it. Example: [1,3]
	/// calls rows[1].SetCellLabel([3], label). An empty path or out-of-range row index does
	/// nothing.
	/// </summary>
	public virtual void SetCellLabel(int[] indexPath, string labelString) {
		int i = 0;
		int[] remainingIndexPath = new int[0];
		if(indexPath.Length>0) {
			i = 1;
			for(; i<indexPath.Length; i++)
			{
				remainingIndexPath = remainingIndexPath.Concat(new int[]{indexPath[i]}).ToArray();
			}
			if(indexPath[0]<rows.Length)
			{
				rows[indexPath[0]].SetCellLabel(remainingIndexPath, labelString);
			}
		}
	}

	public override void Update() {
		int i = 0;
		base.Update();

		UpdateEdit();

		if(Application.isPlaying) {
			if(updateCellLabels) {
				UpdateCellLabels();
				updateCellLabels = false;
			}
		} else {
			// In edit mode row indexes are renumbered every frame, so they follow the order of the
			// rows array.
			UpdateCellLabels();
			for(i=0; i<rows.Length; i++) {
				rows[i].index = i;
			}
			type = GUIHierarchyTableElementType.Table;
		}

		if(setNodeCounter>-1) {
			if(setNodeCounter==0) {
				SetNode();
			}
			setNodeCounter--;
		}

		if(updateAutoLayoutCounter>-1) {
			if(updateAutoLayoutCounter==0) {
				UpdateAutoLayout();
			}
			updateAutoLayoutCounter--;
		}
	}

	/// <summary>
	/// Rows are laid out first so cells have sizes to measure. Each column minimum is the largest
	/// measure over its cells, rounded up, made even and raised to at least the configured width.
	/// Example: measures 37.2 and 40.6 give 41, then 42; with a configured width of 30 the minimum
	/// is 42. A changed minimum triggers a second row layout pass.
	/// </summary>
	public override void UpdateTableLayout() {
		int i = 0;
		int j = 0;
		bool minimumsChanged = false;
		float minimumSize = 0;

		// Resetting and then resizing leaves every positional minimum at 0, so a column with no
		// measurable cell stays 0 and GetColumnWidth falls back to its configured width.
		columnWidthMinimum = new int[0];

		for(i=0; i<rows.Length; i++) {
			rows[i].UpdateTableLayout();
		}

		SetManager(manager);

		base.UpdateTableLayout();

		if(columnWidthMinimum.Length != columnWidth.Length) {
			columnWidthMinimum = new int[columnWidth.Length];
		}

		if(columnWidthMinimumById.Length != columnWidthById.Length) {
			InitializeColumnWidthStructs();
		}

		minimumsChanged = false;
		for(i=0; i<columnWidthMinimum.Length; i++) {
			minimumSize = 0;

			for(j=0; j<rows.Length; j++) {
				// Position i in each row counts only when the row has that many cells and the cell
				// has a layout element; sub-row cells are covered by the id-keyed pass below.
				if(i<rows[j].cells.Length) if(rows[j].cells[i]!=null) if(rows[j].cells[i].layoutElement!=null) {
					if(declareMinimumWidthByTextMinWidth) {
						if(minimumSize < rows[j].cells[i].GetTextMinWidth()) {
							minimumSize = Mathf.Ceil(rows[j].cells[i].GetTextMinWidth());
						}
					} else {
						if(minimumSize < rows[j].cells[i].layoutElement.preferredWidth) {
							minimumSize = Mathf.Ceil(rows[j].cells[i].layoutElement.preferredWidth);
						}
					}
				}
			}

			if(columnWidthMinimum[i] != minimumSize) {
				// After Ceil the value is whole, so this rounds odd widths up to the next even
				// number.
				if(minimumSize%2 != 0) {
					minimumSize++;
				}
				columnWidthMinimum[i] = (int)Mathf.Max(columnWidth[i], (float)minimumSize);
				minimumsChanged = true;
			}
		}

		// Same rule as above, applied to the cells listed in each id-keyed minimum struct,
		// whatever their depth.
		for(i=0; i<columnWidthMinimumById.Length; i++) {
			minimumSize = 0;

			for(j=0; j<columnWidthMinimumById[i].cells.Length; j++) {
				if(columnWidthMinimumById[i].cells[j]!=null) if(columnWidthMinimumById[i].cells[j].layoutElement!=null) {
					if(declareMinimumWidthByTextMinWidth) {
						if(minimumSize < columnWidthMinimumById[i].cells[j].GetTextMinWidth()) {
							minimumSize = Mathf.Ceil(columnWidthMinimumById[i].cells[j].GetTextMinWidth());
						}
					} else {
						if(minimumSize < columnWidthMinimumById[i].cells[j].layoutElement.preferredWidth) {
							minimumSize = Mathf.Ceil(columnWidthMinimumById[i].cells[j].layoutElement.preferredWidth);
						}
					}
				}
			}

			if(columnWidthMinimumById[i].width != minimumSize) {
				if(minimumSize%2 != 0) {
					minimumSize++;
				}
				columnWidthMinimumById[i].width = (int)Mathf.Max(columnWidthById[i].width, (float)minimumSize);

				minimumsChanged = true;
			}
		}

		if(minimumsChanged) {
			for(i=0; i<rows.Length; i++) {
				rows[i].UpdateTableLayout();
			}
		}
	}

	/// <summary>
	/// Cell lists are filled on columnWidthById first, then each minimum struct is built from its
	/// entry at the same index.
	/// </summary>
	public virtual void InitializeColumnWidthStructs() {
		int i = 0;

		FillColumnWidthStructs();

		columnWidthMinimumById = new GUIHierarchyTableColumnWidthStruct[columnWidthById.Length];
		for(i=0; i<columnWidthById.Length; i++) {
			columnWidthMinimumById[i] = new GUIHierarchyTableColumnWidthStruct(columnWidthById[i]);
		}
	}

	public virtual void FillColumnWidthStructs() {
		int i = 0;

		for(i=0; i<rows.Length; i++) {
			FillColumnWidthStructs(rows[i]);
		}
	}

	public virtual void FillColumnWidthStructs(GUIHierarchyTableRow row) {
		int i = 0;
		for(i=0; i<row.cells.Length; i++) {
			FillColumnWidthStructs(row.cells[i]);
		}
	}

	/// <summary>
	/// Cells with an empty columnId are not added to any column, but their sub-rows are still
	/// searched.
	/// </summary>
	public virtual void FillColumnWidthStructs(GUIHierarchyTableCell cell) {
		int i = 0;
		if(cell.columnId != "") {
			AddCellToColumn(cell);
		}
		for(i=0; i<cell.subRows.Length; i++) {
			FillColumnWidthStructs(cell.subRows[i]);
		}
	}

	/// <summary>
	/// The cell joins the first column with a matching id; a cell whose id matches none is dropped.
	/// Each call appends again, so a repeated fill lists a cell twice, which leaves the maximum
	/// unchanged.
	/// </summary>
	public virtual void AddCellToColumn(GUIHierarchyTableCell cell) {
		int i = 0;
		for(i=0; i<columnWidthById.Length; i++) {
			if(columnWidthById[i].columnId == cell.columnId) {
				columnWidthById[i].cells = columnWidthById[i].cells.Concat(new GUIHierarchyTableCell[]{cell}).ToArray();
				return;
			}
		}
	}

	public override void UpdateResources() {
		base.UpdateResources();

		if(manager!=null) {
			// Resources are only created once the manager exists and the inherited draft countdown
			// is idle.
			if(useDraftCounter<=-1) {
				if(layoutGroupSettings==null) {
					layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
					layoutGroupSettings.padding = new RectOffset(1, 1, 1, 1);
					layoutGroupSettings.paddingMirror = true;
					SetVerticalLayoutGroup(layoutGroupSettings);
					resourcesCreated = true;
				}

				if(gridImageElement==null) {
					gridImageElement = manager.CreateGUIHierarchyImage("gridImage", transform, "GUI Table Strong Grid");
					gridImageElement.CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
					gridImageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
					gridImageElement.layoutElementSettings.ignoreLayout = true;
					gridImageElement.SetLayoutElement(gridImageElement.layoutElementSettings);
					resourcesCreated = true;
				}

				if(gridImageElement!=null) {
					readyForLayoutUpdate = true;
				}
			}
		}

		if(resourcesCreated) {
			UpdateTableLayout();
			resourcesCreated = false;
		}
	}

	/// <summary>
	/// The row is named after its future index, since it is appended at the end of rows.
	/// </summary>
	public virtual void AddRow() {
		RectTransform rowRectTransformObject = manager.CreateUIElement("row_"+rows.Length, transform);
		GUIHierarchyTableRow rowGUIHierarchyTableElementObject = rowRectTransformObject.gameObject.AddComponent<GUIHierarchyTableRow>();

		if(rectTransform == null) {
			rectTransform = gameObject.GetComponent<RectTransform>();
		}

		rowRectTransformObject.SetParent(rectTransform);

		rowGUIHierarchyTableElementObject.parent = this;
		rowGUIHierarchyTableElementObject.SetManager(manager);
		rowGUIHierarchyTableElementObject.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		rowGUIHierarchyTableElementObject.SetHorizontalLayoutGroup(rowGUIHierarchyTableElementObject.layoutGroupSettings);

		rowGUIHierarchyTableElementObject.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();

		rowGUIHierarchyTableElementObject.layoutElementSettings.preferredHeight = cellHeight;
		rowGUIHierarchyTableElementObject.SetLayoutElement(rowGUIHierarchyTableElementObject.layoutElementSettings);

		AddHierarchyElement(rowGUIHierarchyTableElementObject);

		if(rows.Length > 0) {
			rowGUIHierarchyTableElementObject.SetManager(manager);
			// In edit mode a new row gets as many cells as the current last row; the first row
			// starts with none.
			if(!Application.isPlaying) {
				rowGUIHierarchyTableElementObject.AddCell(rows[rows.Length-1].cells.Length);
			}
		}

		rows = rows.Concat(new GUIHierarchyTableRow[]{rowGUIHierarchyTableElementObject}).ToArray();
	}

	public virtual void UpdateCellLabels() {
		UpdateCellLabels(rows);
	}

	/// <summary>
	/// Cells with sub-rows recurse into them; only leaf cells get a debug label.
	/// </summary>
	public virtual void UpdateCellLabels(GUIHierarchyTableCell[] _cells) {
		int i = 0;
		for(i=0; i<_cells.Length; i++) {
			if(_cells[i].subRows.Length>0) {
				UpdateCellLabels(_cells[i].subRows);
			} else {
				_cells[i].debugLabel = GetDebugLabel(_cells[i].GetXMLIndex());
			}
		}
	}

	/// <summary>
	/// Example: with "a\nb", index 1 gives "b", while index 2 or -1 gives an empty string.
	/// </summary>
	public virtual string GetDebugLabel(int rowIndex) {
		string[] lines = xmlDebugString.Split('\n');
		if(rowIndex>=0 && rowIndex<lines.Length) {
			return lines[rowIndex];
		} else {
			return "";
		}
	}

	public virtual void UpdateCellLabels(GUIHierarchyTableRow[] _rows) {
		int i = 0;
		for(i=0; i<_rows.Length; i++) {
			UpdateCellLabels(_rows[i].cells);
		}
	}

	public override int GetChildrenCount() {
		return rows.Length;
	}

	/// <summary>
	/// A cell whose columnId matches an id-keyed entry gets the larger of that entry's minimum and
	/// configured width at the same index; any other cell falls back to its position.
	/// </summary>
	public override float GetColumnWidth(GUIHierarchyTableCell cell, int columnIdex) {
		int i = 0;
		if(cell.columnId != "") {
			for(i=0; i<columnWidthMinimumById.Length; i++) {
				if(cell.columnId==columnWidthMinimumById[i].columnId) {
					return Mathf.Max(columnWidthMinimumById[i].width, columnWidthById[i].width);
				}
			}
		}
		return GetColumnWidth(columnIdex);
	}

	/// <summary>
	/// Example: columnWidth [80] and minimum [96] give 96 for index 0; index 1, or any index
	/// missing from either array, gives cellWidth.
	/// </summary>
	public override float GetColumnWidth(int columnIdex) {
		if(columnIdex>=0) {
			if(columnIdex<columnWidth.Length) {
				if(columnIdex<columnWidthMinimum.Length) {
					return Mathf.Max(columnWidth[columnIdex], columnWidthMinimum[columnIdex]);
				}
			}
		}
		return cellWidth;
	}

	/// <summary>
	/// Returns true only while the table is not yet initialized.
	/// </summary>
	public override bool InitializationRequirementsMet() {
		if(!initialized) {
			return true;
		}
		return false;
	}

	public override bool ReadyToInitialize() {
		if(InitializationAllowed()) {
			if(InitializationRequirementsMet()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rows that already exist are registered as hierarchy elements after base initialization.
	/// </summary>
	public override void Initialize() {
		int i = 0;
		base.Initialize();

		for(i=0; i<rows.Length; i++) {
			AddHierarchyElement(rows[i]);
		}
	}

	public override void InitializeHierarchy() {
		base.InitializeHierarchy();
	}

	/// <summary>
	/// The manager is stored first so the parameterless overload can pass it on to every row.
	/// </summary>
	public override void SetManager(GUIHierarchyManager _manager) {
		manager = _manager;
		SetManager();
	}

	public override void SetManager() {
		int i = 0;
		base.SetManager();

		for(i=0; i<rows.Length; i++) {
			rows[i].SetManager(manager);
		}
	}

	public override void SetupAutoLayout() {
		base.SetupAutoLayout();
	}

	/// <summary>
	/// Minimums are snapshotted, recomputed and compared; CheckMinimumWidths calls back into this
	/// method when any differ, so passes repeat until one leaves all minimums unchanged.
	/// </summary>
	public override void UpdateAutoLayout() {
		base.UpdateAutoLayout();

		SetMinimumWidths();
		UpdateTableLayout();
		CheckMinimumWidths();
	}

	public virtual void SetMinimumWidths() {
		int i = 0;
		// A reference copy suffices because UpdateTableLayout replaces columnWidthMinimum with a
		// new array, leaving this one untouched.
		lastColumnWidthMinimum = columnWidthMinimum;
		// The id-keyed entries are copied one by one because UpdateTableLayout writes their widths
		// in place.
		lastColumnWidthMinimumById = new GUIHierarchyTableColumnWidthStruct[columnWidthMinimumById.Length];
		for(i=0; i<columnWidthMinimumById.Length; i++) {
			lastColumnWidthMinimumById[i] = new GUIHierarchyTableColumnWidthStruct(columnWidthMinimumById[i]);
		}
	}

	public virtual void CheckMinimumWidths() {
		int i = 0;
		bool widthsChanged = false;

		if(!widthsChanged) {

			for(i=0; i<columnWidthMinimum.Length; i++) {
				// A minimums array longer than its snapshot also counts as a change.
				if(i>=lastColumnWidthMinimum.Length || lastColumnWidthMinimum[i] != columnWidthMinimum[i]) {
					widthsChanged = true;
					break;
				}
			}
		}

		if(!widthsChanged) {

			for(i=0; i<columnWidthMinimumById.Length; i++) {
				if(i>=lastColumnWidthMinimumById.Length || lastColumnWidthMinimumById[i].width != columnWidthMinimumById[i].width) {
					widthsChanged = true;
					break;
				}
			}
		}

		if(widthsChanged) {
			UpdateAutoLayout();
		}
	}

	public override void LateUpdateAutoLayout() {
		base.LateUpdateAutoLayout();
	}

	public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType) {
		base.ForceUpdateAutoLayout(changeType);
	}

	public override void UpdateLayoutOrientation() {
		base.UpdateLayoutOrientation();
	}

}
