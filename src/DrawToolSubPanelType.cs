/// <summary>
/// None is 0: kDrawTool.subPanelType is never initialized and is tested against None.
/// </summary>
public enum DrawToolSubPanelType
{
    None = 0,
    Color = 1,
    LineWidth = 2,
}
