/// <summary>
/// Vertical rotation direction; None is 0, the value when nothing is assigned.
/// </summary>
public enum RotationDirectionVertical
{
    None,
    Up,
    Down
}
