/*
 * Serializable cell edit settings: label setup, sub-row add or removal by index, and a draft.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyTableCellEditStruct
{
	public bool setupLabel;
	public bool addSubRow;
	public bool removeSubRow;
	public int removeSubRowIndex;
	public GUIHierarchyTableElementDraft draft;
}
