/*
 * Serializable column settings for generic window items. ColumnsSettings holds alignment, an
 * optional custom text color and a width cap of 250, and ColumnSettings holds the same without the
 * cap. ItemStruct bundles two such columns, the first right-aligned and the second left-aligned by
 * default, plus one full-width column.
 */
using UnityEngine;

//like - column from ItemSetWindow
//but for the generic windows items

[System.Serializable]
public class ColumnsSettings
{
	public bool customTextColor;
    public WindowHorizontalAlign align;
    public Color textColor = Color.black;
	public int maxWidth = 250;

    public ColumnsSettings(WindowHorizontalAlign _align)
    {
        align = _align;
    }
    public ColumnsSettings()
    {
        align = WindowHorizontalAlign.Left;
    }
}

[System.Serializable]
public class ColumnSettings
{
    public bool customTextColor;
    public WindowHorizontalAlign align;
    public Color textColor = Color.black;
}

[System.Serializable]
public class ItemStruct {
	public ColumnsSettings column1 = new ColumnsSettings(WindowHorizontalAlign.Right);
	public ColumnsSettings column2 = new ColumnsSettings();
	public ColumnSettings fullWidthColumn = new ColumnSettings ();
}
