/// <summary>
/// Five states numbered 0 to 4; Zero is the default value.
/// </summary>
public enum CarState
{
    Zero = 0,
    Ready = 1,
    Go = 2,
    Down = 3,
    Up = 4,
}
