/// <summary>
/// Model button kinds: GoBack (0), Continue (1), Completed (2).
/// </summary>
public enum WindowSoldarelModelButtonStructDataType
{
    GoBack,
    Continue,
    Completed
}
