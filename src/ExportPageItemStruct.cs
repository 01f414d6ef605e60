/*
 * Serializable record of one export page item: its screen rect, click and selection flags, texts,
 * mouse positions and item type.
 */
using UnityEngine;

[System.Serializable]
public class ExportPageItemStruct
{
    public Rect rect;
    public bool clicked;
    public bool selected;
    public string text;
    public string rawText;
    public string translationId;
    public Vector2 mouseDownPosition;
    public Vector2 mouseUpPosition;
    public ExportPageItemType type = ExportPageItemType.None;
}
