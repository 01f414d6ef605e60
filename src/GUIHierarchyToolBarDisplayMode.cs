/// <summary>
/// Two toolbar display modes; an unset field reads as Narrow, which is 0.
/// </summary>
public enum GUIHierarchyToolBarDisplayMode
{
    Narrow = 0,
    Wide = 1,
}
