/// <summary>
/// Mode exclusions: None (0), GameOnly (1), AllModes (2).
/// </summary>
public enum TextModeExclusion
{
    None,
    GameOnly,
    AllModes
}
