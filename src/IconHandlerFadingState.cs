/// <summary>
/// Fading states with None at 0, the value of an unset field.
/// </summary>
public enum IconHandlerFadingState
{
    None = 0,
    FadingIn = 1,
    FadingOut = 2,
}
