/// <summary>
/// None is 0, so a window whose content change never started reads as no change.
/// </summary>
public enum GUIHierarchyWindowContentChangeState
{
    None = 0,
    FadingOut = 1,
    FadingIn = 2,
}
