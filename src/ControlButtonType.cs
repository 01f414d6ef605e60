/// <summary>
/// Six control button kinds numbered 0 to 5; the default value is None.
/// </summary>
public enum ControlButtonType
{
    None = 0,
    Button = 1,
    ButtonFixed = 2,
    ButtonStretched = 3,
    Separator = 4,
    Image = 5,
}
