/// <summary>
/// Off is 0: kVR's help and warning states have no initializer, and a warning never shown must count as
/// hidden (Hidden or Off).
/// </summary>
public enum OnScreenHelpFadingState
{
    Off = 0,
    FadingIn = 1,
    Visible = 2,
    FadingOut = 3,
    Hidden = 4,
}
