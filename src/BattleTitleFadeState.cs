/// <summary>
/// Fade states for a battle title, with None as the default.
/// </summary>
public enum BattleTitleFadeState { None, FadingIn, FadingOut }
