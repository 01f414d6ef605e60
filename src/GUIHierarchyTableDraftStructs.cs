/*
 * Serializable draft data: font settings under an id, size 14 and white by default, and an integer
 * width per column id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyTableFontDataDraftStruct {
    public string id;
    public FontStyle fontStyle;
    public TextAnchor alignment;
    public int fontSize = 14;
    public Color color = Color.white;
}

[System.Serializable]
public class GUIHierarchyTableColumnWidthDraftStruct {
    public string columnId;
    public int width;
}
