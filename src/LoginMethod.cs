/// <summary>
/// Three login methods numbered 0 to 2; the zero default is Normal.
/// </summary>
public enum LoginMethod
{
    Normal = 0,
    SemiSilent = 1,
    Silent = 2,
}
