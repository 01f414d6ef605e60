/// <summary>
/// Three states; None is 0, the value of any unset field.
/// </summary>
public enum ClickHandlerButtonState
{
    None = 0,
    Drag = 1,
    Click = 2,
}
