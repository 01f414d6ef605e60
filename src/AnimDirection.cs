/// <summary>
/// Four directions plus None, numbered 0 to 4 with None last.
/// </summary>
public enum AnimDirection
{
    Left = 0,
    Right = 1,
    Up = 2,
    Down = 3,
    None = 4,
}
