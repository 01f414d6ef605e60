/*
 * Bundles four edit flags with one table element draft.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIHierarchyTableEditStruct
{
	public bool setNode;

	public bool addRow;
	public GUIHierarchyTableElementDraft draft;

	public bool createDraft;

	public bool useDraft;
}
