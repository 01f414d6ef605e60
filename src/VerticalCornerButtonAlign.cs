/// <summary>
/// Vertical alignment for corner buttons with no None member; Top is 0.
/// </summary>
public enum VerticalCornerButtonAlign
{
    Top,
    Center,
    Bottom
}
