/// <summary>
/// FreeUser is 0, the value of an unset field; Free is 3.
/// </summary>
public enum PanelAccessLevel
{
    FreeUser = 0,
    PremiumUser = 1,
    Authenticating = 2,
    Free = 3,
}
