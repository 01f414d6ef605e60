/// <summary>
/// Two size references; an unset field reads as Content, which is 0.
/// </summary>
public enum GUIHierarchyWindowSizeReference
{
    Content = 0,
    Window = 1,
}
