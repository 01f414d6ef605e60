/// <summary>
/// Same members and values as VertAlign; Top is the 0 default.
/// </summary>
public enum VerticalAlign
{
    Top,
    Center,
    Bottom,
    None
}
