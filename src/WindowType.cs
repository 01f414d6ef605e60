/// <summary>
/// Window kinds; Header is 0 and the default, and Panel is 3.
/// </summary>
public enum WindowType
{
    Header,
    HeaderAndFooter,
    Quiz,
    Panel
}
