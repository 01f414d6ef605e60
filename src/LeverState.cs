/// <summary>
/// Four lever states numbered 0 to 3; the zero default is Off.
/// </summary>
public enum LeverState
{
    Off = 0,
    On = 1,
    Up = 2,
    Down = 3,
}
