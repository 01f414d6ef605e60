/// <summary>
/// InitializeImmediately is an alias of Start (both 0), so Wait is 1.
/// </summary>
public enum ServiceStartAction
{
    Start,
    InitializeImmediately = Start,
    Wait
}
