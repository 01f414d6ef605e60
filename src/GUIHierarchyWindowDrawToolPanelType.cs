/// <summary>
/// Two draw-tool panel kinds; an unset field reads as Color, which is 0.
/// </summary>
public enum GUIHierarchyWindowDrawToolPanelType
{
    Color = 0,
    Line = 1,
}
