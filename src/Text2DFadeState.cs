/// <summary>
/// 2D text fade states; unlike Text3DFadeState, this includes the finished states FadedIn and
/// FadedOut.
/// </summary>
public enum Text2DFadeState
{
    None,
    FadingIn,
    FadingOut, 
    FadedIn,
    FadedOut
}
