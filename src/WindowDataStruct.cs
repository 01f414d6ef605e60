/*
 * One row of a generic window list, with two text cells, their raw forms, RTL flags and optional
 * colors. A row counts as one column when only data1 has text, as two columns whenever data2 has
 * text, and as holding data when either cell does.
 */
using UnityEngine;

//like - item from ItemSetWindow
//but for the generic windows items

[System.Serializable]
public class WindowDataStruct
{
    public string data1 = "";
    public string data2 = "";
    public string rawData1 = "";
    public string rawData2 = "";
    public bool rtl1 = true;
    public bool rtl2 = true;
    public Color color1;
    public Color color2;
    public bool hasCustomColor1; //column setting
    public bool hasCustomColor2;

    public virtual bool OneColumn()
    {
        return !kUtils.StringEmpty(data1) && kUtils.StringEmpty(data2);
    }

    public virtual bool TwoColumns()
    {
        return !kUtils.StringEmpty(data2);
    }

    public virtual bool HasData()
    {
        return !kUtils.StringEmpty(data1) || !kUtils.StringEmpty(data2);
    }
}
