/// <summary>
/// 3D text fade states: None (0), FadingIn and FadingOut, with no finished states.
/// </summary>
public enum Text3DFadeState
{
    None,
    FadingIn,
    FadingOut
}
