/*
 * Holds a column's id, width and cells. The copy constructor builds a new array that references
 * the same cell objects. UseDraft and GetDraft move only the id and width to and from a draft,
 * leaving the cells untouched.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class GUIHierarchyTableColumnWidthStruct
{
	public string columnId;
	public int width;

	public GUIHierarchyTableCell[] cells = new GUIHierarchyTableCell[]{};

	public GUIHierarchyTableColumnWidthStruct()
	{

	}

	public GUIHierarchyTableColumnWidthStruct(GUIHierarchyTableColumnWidthStruct _struct)
	{
		columnId = _struct.columnId;
		width = _struct.width;

		cells = new GUIHierarchyTableCell[]{};

		for(int i = 0; i < _struct.cells.Length; i++)
		{
			// Cells are appended one at a time, and the cell objects themselves are shared with
			// the source.
			cells = cells.Concat(new GUIHierarchyTableCell[]{_struct.cells[i]}).ToArray();
		}
	}

	public virtual void UseDraft(GUIHierarchyTableColumnWidthDraftStruct draft)
	{
		columnId = draft.columnId;
		width = draft.width;
	}

	public virtual GUIHierarchyTableColumnWidthDraftStruct GetDraft()
	{
		return new GUIHierarchyTableColumnWidthDraftStruct {
			columnId = columnId,
			width = width
		};
	}
}
