/// <summary>
/// None at 0, so an unset field reads None; Left is 1, Right 2.
/// </summary>
public enum HorizontalStick
{
    None = 0,
    Left = 1,
    Right = 2,
}
