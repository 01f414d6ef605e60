/// <summary>
/// Loading screen states with None at 0, the value of an unset field.
/// </summary>
public enum LoadingScreenState
{
    None = 0,
    In = 1,
    Out = 2,
}
