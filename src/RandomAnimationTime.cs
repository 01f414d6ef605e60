/// <summary>
/// None is 0; the time is given either normalized or in seconds.
/// </summary>
public enum RandomAnimationTime
{
    None = 0,
    Normalized = 1,
    Seconds = 2,
}
