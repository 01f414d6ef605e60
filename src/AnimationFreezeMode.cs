/// <summary>
/// Two freeze modes, None as 0 and Hint as 1.
/// </summary>
public enum AnimationFreezeMode
{
    None = 0,
    Hint = 1,
}
