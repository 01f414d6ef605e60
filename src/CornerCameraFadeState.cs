/// <summary>
/// Three corner camera fade states; zero, the default of an unset field, is None.
/// </summary>
public enum CornerCameraFadeState
{
    None = 0,
    FadingIn = 1,
    FadingOut = 2,
}
