/// <summary>
/// Text regions; None is 0, followed by Text, Flag, Hint and Link.
/// </summary>
public enum TextRegion
{
    None, 
    Text, 
    Flag,
    Hint,
    Link
}
