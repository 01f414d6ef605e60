/// <summary>
/// None is 3, as in VerticalAlign, so a zero-initialized field reads as Left.
/// </summary>
public enum HorizontalAlign
{
    Left = 0,
    Center = 1,
    Right = 2,
    None = 3,
}
