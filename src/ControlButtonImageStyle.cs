/// <summary>
/// Three image styles of a control button; zero, the default, is None.
/// </summary>
public enum ControlButtonImageStyle
{
    None = 0,
    Normal = 1,
    Separated = 2,
}
