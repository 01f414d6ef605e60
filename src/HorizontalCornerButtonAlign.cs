/// <summary>
/// Three alignments numbered 0 to 2 with no None; a zero-initialized field reads Left.
/// </summary>
public enum HorizontalCornerButtonAlign
{
    Left = 0,
    Center = 1,
    Right = 2,
}
