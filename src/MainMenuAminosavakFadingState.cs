/// <summary>
/// Two fading states with FadingIn at 0; unlike IconHandlerFadingState it has no None.
/// </summary>
public enum MainMenuAminosavakFadingState
{
    FadingIn = 0,
    FadingOut = 1,
}
