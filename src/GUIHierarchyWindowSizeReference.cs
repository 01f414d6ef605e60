public enum GUIHierarchyWindowSizeReference
{
    Window = 0,
    Content = 1,
}
