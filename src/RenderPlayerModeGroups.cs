/// <summary>
/// Groups of player modes by platform, product or development; Unset is the default 0.
/// </summary>
public enum RenderPlayerModeGroups
{
    Unset,

    All,

    Android,
    Ios,
    Windows,
    Linux,
    Mac,

    Development,

    TelriLia,
    GalvoDex
}
