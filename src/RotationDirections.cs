/// <summary>
/// Mirrors RotationDirection member for member, so an int cast maps each to its namesake.
/// </summary>
public enum RotationDirections
{
    Clockwise,
    AntiClockwise
}
