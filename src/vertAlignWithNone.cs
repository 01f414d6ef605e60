/// <summary>
/// Unlike VertAlign, None comes first here (0), so Top is 1.
/// </summary>
public enum vertAlign
{
    None,
    Top,
    Center,
    Bottom
}
