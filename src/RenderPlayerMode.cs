/// <summary>
/// Build targets of the render player, each pairing a product name with a platform; Unset is 0 and
/// the default.
/// </summary>
public enum RenderPlayerMode
{
    Unset,
    TelriLia_Android,
    TelriLia_Ios,
    TelriLia_Windows,
    GalvoDex_Android,
    GalvoDex_Android_Chinese,
    GalvoDex_Ios,
    GalvoDex_Windows,
    GalvoDex_Mac,
    GalvoDex_Linux,
    Development_Android,
    Development_Ios,
    Development_Windows,
    Development_Mac
}
