/// <summary>
/// Vertical alignment with None last (3); Top is 0 and the default.
/// </summary>
public enum VertAlign
{
    Top,
    Center,
    Bottom,
    None
}
