/// <summary>
/// Two values, From and To. A zero-initialized field reads as From.
/// </summary>
public enum GUIHierarchyElementDebugLineType
{
    From = 0,
    To = 1,
}
