/// <summary>
/// Light is 0, so an unset field reads as the light style.
/// </summary>
public enum PageStyle
{
    Light = 0,
    Dark = 1,
}
