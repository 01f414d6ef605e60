/// <summary>
/// Mouse button numbers as Event.button gives them.
/// </summary>
public enum kMouseButtons
{
    Left = 0,
}
