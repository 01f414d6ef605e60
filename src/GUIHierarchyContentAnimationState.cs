/// <summary>
/// Four animation states, the fade-in pair then the fade-out pair; FadingIn is 0, the default.
/// </summary>
public enum GUIHierarchyContentAnimationState
{
    FadingIn = 0,
    FadedIn = 1,
    FadingOut = 2,
    FadedOut = 3,
}
