/// <summary>
/// Visibility setting: None (0), Visible (1) or Hidden (2).
/// </summary>
public enum VisibilitySettings
{
    None,
    Visible,
    Hidden
}
