/*
 * Inspector requests that GUIHierarchyTableRow.UpdateEdit consumes, plus the row's source draft.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GUIHierarchyTableRowEditStruct
{
	public bool addCell;
	public bool removeCell;
	public int removeCellIndex;
	public GUIHierarchyTableElementDraft draft;
}
