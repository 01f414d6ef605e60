/// <summary>
/// Three separator styles: None at 0, the default, then Space and Line.
/// </summary>
public enum ControlSeparatorStyle
{
    None = 0,
    Space = 1,
    Line = 2,
}
