/// <summary>
/// Material modes None, Anaglyph and two split layouts, numbered 0 to 3.
/// </summary>
public enum AnaglyphMaterialMode
{
    None = 0,
    Anaglyph = 1,
    SplitMobileVR = 2,
    Split3DTV = 3,
}
