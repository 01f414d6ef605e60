/*
 * A table row that owns an ordered array of cells. It creates cells through the manager and passes
 * node, font, label, manager and layout calls on to each one. It derives the row's widths and
 * heights from those cells. In edit mode, Update handles the add and remove requests from the edit
 * struct, renumbers the cells and forces the type to Row. UseDraft builds one cell per draft
 * child.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[Serializable]
public class GUIHierarchyTableRow : GUIHierarchyTableElement
{
	/// <summary>
	/// Cursor for GetPreferredHeight's walk up the parent chain. It only has meaning during that
	/// call.
	/// </summary>
	private GUIHierarchyTableElement usedParent;

	public GUIHierarchyTableRowEditStruct edit = new GUIHierarchyTableRowEditStruct ();
	public GUIHierarchyTableCell[] cells = new GUIHierarchyTableCell[0];

	public float rowPreferredWidth;
	public float rowTextMinWidth;

	public override void Awake ()
	{
		base.Awake ();
		if (Application.isPlaying) {
		} else {
		}

		
	}

	public virtual void SetNode (XMLNode _node)
	{
		for (int i = 0; i < cells.Length; i++) {
			cells [i].SetNode (_node);
		}
	}


	/// <summary>
	/// Base indexes are assigned first. The cells then continue from siblingIndexCounter, so they
	/// follow the earlier siblings in array order.
	/// </summary>
	public override void SetSiblingIndexes ()
	{
		base.SetSiblingIndexes ();

		for (int i = 0; i < cells.Length; i++) {
			cells [i].SetSiblingIndex (siblingIndexCounter);
			siblingIndexCounter++;
		}
	}

	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
		if (Application.isPlaying) {
		} else {
		}
		
	}

	/// <summary>
	/// Runs every frame from Update. Each flag is a one-shot request that is cleared after it is
	/// handled. With no manager, edit mode only looks one up, so pending requests wait for a later
	/// frame.
	/// </summary>
	public virtual void UpdateEdit ()
	{
		if (manager != null) {
			if (edit.addCell) {
				cells = cells.Concat (new GUIHierarchyTableCell[]{ CreateCell () }).ToArray ();
				edit.addCell = false;
			}

			if (edit.removeCell) {
				RemoveCell (edit.removeCellIndex);
				edit.removeCell = false;
			}
		} else {
			if (Application.isPlaying == false) {
				manager = GameObject.FindObjectOfType<GUIHierarchyManager> ();
			}
		}

		if (updateAutoLayout) {
			UpdateAutoLayout ();
			updateAutoLayout = false;
		}
	}

	/// <summary>
	/// The first path entry picks the cell, and the rest of the path goes to that cell. For
	/// example, {2,0} calls cells[2] with {0}. An empty path, or a first index past the end, does
	/// nothing.
	/// </summary>
	public virtual void SetCellLabel (int[] indexPath, string labelString)
	{
		int[] newPath = new int[0];
		if (indexPath.Length > 0) {
			for (int i = 1; i < indexPath.Length; i++) {
				newPath = newPath.Concat (new int[]{ indexPath [i] }).ToArray ();
			}

			if (indexPath [0] < cells.Length) {
				cells [indexPath [0]].SetCellLabel (newPath, labelString);
			}
		}
	}

	public virtual void AddCell (int count)
	{
		for (int i = 0; i < count; i++) {
			cells = cells.Concat (new GUIHierarchyTableCell[]{ CreateCell () }).ToArray ();
		}
	}

	/// <summary>
	/// Indexes out of range are ignored. Play mode uses the deferred Destroy; edit mode must use
	/// DestroyImmediate. The remaining cells keep their order, and Update renumbers them
	/// afterwards.
	/// </summary>
	public virtual void RemoveCell (int removeCellIndex)
	{
		if (removeCellIndex >= 0 && removeCellIndex < cells.Length) {
			GUIHierarchyTableCell[] newCells = new GUIHierarchyTableCell[0];
			if (Application.isPlaying) {
				GameObject.Destroy (cells [removeCellIndex].gameObject);
			} else {
				GameObject.DestroyImmediate (cells [removeCellIndex].gameObject);
			}

			for (int i = 0; i < cells.Length; i++) {
				if (i != removeCellIndex) {
					newCells = newCells.Concat (new GUIHierarchyTableCell[]{ cells [i] }).ToArray ();
				}
			}

			cells = newCells;

		}
	}

	/// <summary>
	/// Returns null when no manager is set. The name uses the current count, so a cell appended
	/// next is named after its future index.
	/// </summary>
	public virtual GUIHierarchyTableCell CreateCell ()
	{
		GUIHierarchyTableCell returnValue = null;
		if (manager) {
			RectTransform cell_elem = manager.CreateUIElement ("cell_" + cells.Length, this.transform);
			GUIHierarchyTableCell thisCell = cell_elem.gameObject.AddComponent<GUIHierarchyTableCell> ();

			if (rectTransform == null) {
				rectTransform = this.gameObject.GetComponent<RectTransform> ();
			}
			// The row's RectTransform is fetched lazily if it is not cached yet.
			cell_elem.SetParent (rectTransform);

			thisCell.parent = this;
			thisCell.SetManager (manager);

			thisCell.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
			// Padding of 6 on the left and right and 4 on the top and bottom.
			thisCell.layoutGroupSettings.padding = new RectOffset (6, 6, 4, 4);
			thisCell.layoutGroupSettings.paddingMirror = true;
			thisCell.SetVerticalLayoutGroup (thisCell.layoutGroupSettings);

			thisCell.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
			thisCell.SetLayoutElement (thisCell.layoutElementSettings);

			AddHierarchyElement (thisCell);

			returnValue = thisCell;

		}
						
		return returnValue;
	}

	public override void Update ()
	{
		base.Update ();
		UpdateEdit ();

		if (Application.isPlaying) {

		} else {
			// Keeps each cell's index equal to its array position after removals.
			for (int i = 0; i < cells.Length; i++) {
				cells [i].index = i;
			}

			type = GUIHierarchyTableElementType.Row;
		}
	}

	/// <summary>
	/// Cells are updated first, so the row's height computation reads their refreshed layout
	/// elements.
	/// </summary>
	public override void UpdateTableLayout ()
	{

		for (int i = 0; i < cells.Length; i++) {
			cells [i].UpdateTableLayout ();
		}

		base.UpdateTableLayout ();

		if (layoutElement != null) {
			layoutElement.minHeight = -1;
			layoutElement.preferredHeight = GetPreferredHeight ();
			// The minimum height comes from the tallest cell, through GetMinimumHeight.
			layoutElement.minHeight = GetMinimumHeight ();
		}

	}

	public virtual void SetFontId (string _fontId)
	{
		for (int i = 0; i < cells.Length; i++) {
			cells [i].SetFontId (_fontId);
		}
	}



	/// <summary>
	/// Cells are appended and configured by position i, so this expects cells to start empty. If
	/// the row already had cells, the warning below reports the count mismatch.
	/// </summary>
	public override void UseDraft (GUIHierarchyTableElementDraft draft)
	{
		edit.draft = draft;
        
		base.UseDraft (draft);

		for (int i = 0; i < draft.children.Length; i++) {
			cells = cells.Concat (new GUIHierarchyTableCell[]{ CreateCell () }).ToArray ();
			cells [i].SetManager (manager);
			cells [i].UseDraft (draft.children [i]);
		}

		if (cells.Length != draft.children.Length) {
			BralaVel.Debug.LogWarning (this.gameObject.name + " - cells.Length (" + cells.Length + ") != draft.children.Length (" + draft.children.Length + ")");    
		}
	}

	/// <summary>
	/// The background image is created only once, and only when a sprite is set. Otherwise the row
	/// is marked ready for a layout update.
	/// </summary>
	public override void UpdateResources ()
	{
		base.UpdateResources ();
		if (backgroundSprite != null && backgroundImageElement == null) {
			backgroundImageElement = manager.CreateGUIHierarchyImage ("backgroundImage", this.transform, "???");

			backgroundImageElement.CreateRectTransformData (TextAnchor.MiddleCenter, Vector2.zero);

			backgroundImageElement.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
			// Keeps the background out of the row's layout group, so it takes no slot.
			backgroundImageElement.layoutElementSettings.ignoreLayout = true;
			backgroundImageElement.SetLayoutElement (backgroundImageElement.layoutElementSettings);

			backgroundImageElement.Initialize ();

			backgroundImageElement.image.sprite = backgroundSprite;

		} else {
			readyForLayoutUpdate = true;
		}
	}

	/// <summary>
	/// Gives the largest cell minHeight, or -1 if no cell has a layout element. An odd whole value
	/// is bumped by one, so cells of 20 and 33 give 34. A result of -1 stays -1, because -1 % 2 is
	/// negative.
	/// </summary>
	public virtual float GetMinimumHeight ()
	{
		float returnValue = -1;
		for (int i = 0; i < cells.Length; i++) {
			if (cells [i].layoutElement != null) {
				returnValue = Mathf.Max (returnValue, cells [i].layoutElement.minHeight);    
			}
		}

		if (returnValue % 2 > 0) {
			returnValue += 1;
		}

		return returnValue;
	}

	public override int GetChildrenCount ()
	{
		return cells.Length;
	}

	public override int GetIndex (GUIHierarchyTableElement element)
	{
		for (int i = 0; i < cells.Length; i++) {
			if (cells [i].transform == element.transform) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Sums, over the cells, the larger of each layout minWidth and text minimum width. The result
	/// is cached in rowTextMinWidth. Every cell needs a layout element.
	/// </summary>
	public virtual float GetTextMinWidth ()
	{
		rowTextMinWidth = 0;
		for (int i = 0; i < cells.Length; i++) {
			rowTextMinWidth += Mathf.Max (cells [i].layoutElement.minWidth, cells [i].GetTextMinWidth ());
		}
		return rowTextMinWidth;
	}

	/// <summary>
	/// Same summing pattern as GetTextMinWidth, using each cell's minWidth and preferredWidth. The
	/// result is cached in rowPreferredWidth.
	/// </summary>
	public override float GetPreferredWidth ()
	{
		rowPreferredWidth = 0;
		for (int i = 0; i < cells.Length; i++) {
			rowPreferredWidth += Mathf.Max (cells [i].layoutElement.minWidth, cells [i].layoutElement.preferredWidth);
		}
		return rowPreferredWidth;
	}

	public override float GetPreferredHeight (bool maximize)
	{
		float returnValue = -1;

		// With maximize, the result never falls below the current layout minHeight.
		if (maximize && layoutElement != null) {
			returnValue = Mathf.Max (GetPreferredHeight (), layoutElement.minHeight);
		} else {
			returnValue = GetPreferredHeight ();
		}

		return returnValue;
	}

	/// <summary>
	/// The row's own cellHeight wins. Otherwise it walks up the ancestors. The first Row ancestor
	/// gives its preferred height divided by the direct parent's child count. A non-row ancestor
	/// with a cellHeight gives that value. With neither, the result is -1. For example, 99 / 3 =
	/// 33, which is bumped to 34.
	/// </summary>
	public override float GetPreferredHeight ()
	{
		float returnValue = -1;
		if (cellHeight > 0f) {
			returnValue = cellHeight;
		} else {
			usedParent = parent;
			while (usedParent != null) {
				if (usedParent.type == GUIHierarchyTableElementType.Row) {
					returnValue = usedParent.GetLayoutElement ().preferredHeight / parent.GetChildrenCount ();
					break; 
                
				} else {
					if (usedParent.cellHeight > 0f) {
						returnValue = usedParent.cellHeight;
						break;    
					} else {
						usedParent = usedParent.parent;
					}
				}
			}
		
		}
        
		if (returnValue % 2f > 0) {
			returnValue += 1;
		}
		return returnValue;
	}

	public override bool InitializationRequirementsMet ()
	{
		// The only requirement is that the row is not initialized yet.
		return initialized == false;
	}

	public override bool ReadyToInitialize ()
	{
		return InitializationAllowed () && InitializationRequirementsMet ();
	}

	public override void Initialize ()
	{
		base.Initialize ();

		// After base initialization, the existing cells are registered as hierarchy children.
		for (int i = 0; i < cells.Length; i++) {
			AddHierarchyElement (cells [i]);
		}
	}

	public override void InitializeHierarchy ()
	{
		base.InitializeHierarchy ();
	}

	public override void SetManager (GUIHierarchyManager _manager)
	{
		manager = _manager;
		SetManager ();
	}

	/// <summary>
	/// Cascades the row's manager to every cell.
	/// </summary>
	public override void SetManager ()
	{
		base.SetManager ();
		for (int i = 0; i < cells.Length; i++) {
			cells [i].SetManager (manager);
		}
	}

	/// <summary>
	/// These layout overrides pass straight through to the base.
	/// </summary>
	public override void SetupAutoLayout ()
	{
		base.SetupAutoLayout ();
	}


	public override void UpdateAutoLayout ()
	{
		base.UpdateAutoLayout ();
	}

	public override void LateUpdateAutoLayout ()
	{
		base.LateUpdateAutoLayout ();
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	public override void UpdateLayoutOrientation ()
	{
		base.UpdateLayoutOrientation ();
	}

}
