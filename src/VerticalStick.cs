/// <summary>
/// Vertical stick side; None is 0, then Top (1) and Bottom (2).
/// </summary>
public enum VerticalStick
{
    None,
    Top,
    Bottom
}
