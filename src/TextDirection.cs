/// <summary>
/// Text direction; LeftToRight is 0 and the default.
/// </summary>
public enum TextDirection
{
    LeftToRight,
    RightToLeft
}
