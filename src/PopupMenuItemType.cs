/// <summary>
/// Common is 0, the value of an unset field; Slider is 1.
/// </summary>
public enum PopupMenuItemType
{
    Common = 0,
    Slider = 1,
}
