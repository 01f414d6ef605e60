/// <summary>
/// Three fading states; None is 0, the default of an unset field.
/// </summary>
public enum FadingState
{
    None = 0,
    FadingIn = 1,
    FadingOut = 2,
}
