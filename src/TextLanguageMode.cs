/// <summary>
/// Language slot for text; Primary is 0 and the default.
/// </summary>
public enum TextLanguageMode
{
    Primary,
    Secondary
}
