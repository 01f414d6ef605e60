/// <summary>
/// Two-way rotation sense; Clockwise is 0 and so the default.
/// </summary>
public enum RotationDirection
{
    Clockwise,
    AntiClockwise
}
