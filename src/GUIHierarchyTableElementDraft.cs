/*
 * Serializable template for one table element: it holds the element's type, index, colours,
 * sprites, sizes, column widths, font data and nested child templates. In edit mode, Update
 * renames the GameObject every frame from the type and index. Awake and Start do nothing in either
 * mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[Serializable]
public class GUIHierarchyTableElementDraft : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	
	public GUIHierarchyTableElementType type;
	public int index;
	public Color backgroundColor = Color.clear;
	public Color gridColor = Color.clear;
	public Color textColor = Color.clear;

	public Sprite backgroundSprite;
	public Sprite gridSprite;

	/// <summary>
	/// Nested templates. GUIHierarchyTableRow.UseDraft creates one cell per entry, in array order.
	/// </summary>
	public GUIHierarchyTableElementDraft[] children = new GUIHierarchyTableElementDraft[0];

	public float cellWidth;
	public float cellHeight;

	public int[] columnWidth = new int[0];
	public GUIHierarchyTableColumnWidthDraftStruct[] columnWidthById = new GUIHierarchyTableColumnWidthDraftStruct[0];
	public GUIHierarchyTableFontDataDraftStruct[] fontData = new GUIHierarchyTableFontDataDraftStruct[0];

	public int[] titleXMLIndexes = new int[0];

	public string columnId;

	public string fontId = "";
	public int[] xmlIndexes = new int[0];
	
	public string constantLabel;

	/// <summary>
	/// Update reads parent.index for Cell drafts in edit mode, so a Cell draft needs a parent
	/// assigned.
	/// </summary>
	public GUIHierarchyTableElementDraft parent;

	public virtual void Awake ()
	{
		if (Application.isPlaying) {
		} else {
		}
	}



	// Use this for initialization
	public virtual void Start ()
	{
		if (Application.isPlaying) {
		} else {
		}

	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		if (Application.isPlaying) {
		} else {

			// For example, a Cell with index 2 under a parent with index 1 becomes draft_cell_1_2,
			// and a Row with index 3 becomes draft_row_3.
			this.name = "draft_" + type.ToString ().ToLower ();

			if (type == GUIHierarchyTableElementType.Cell) {
				this.name += "_" + parent.index + "_" + index;
			} else if (type == GUIHierarchyTableElementType.Row) {
				this.name += "_" + index;
			} else {
				this.name += "_" + index;
			}

		}
	}
}
