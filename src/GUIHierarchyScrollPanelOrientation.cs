/// <summary>
/// Two scroll orientations; an unset field reads as Vertical, which is 0.
/// </summary>
public enum GUIHierarchyScrollPanelOrientation
{
    Vertical = 0,
    Horizontal = 1,
}
