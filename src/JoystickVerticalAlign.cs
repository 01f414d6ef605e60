/// <summary>
/// Three vertical alignments numbered 0 to 2; the zero default is Top.
/// </summary>
public enum JoystickVerticalAlign
{
    Top = 0,
    Center = 1,
    Bottom = 2,
}
