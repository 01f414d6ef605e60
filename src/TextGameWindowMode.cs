/// <summary>
/// Text game window modes; Compact is 0 and the default, and None is last (2).
/// </summary>
public enum TextGameWindowMode
{
    Compact, 
    Full,
    None
}
