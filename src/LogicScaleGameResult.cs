/// <summary>
/// Five results numbered 0 to 4, with None at 0 as the default.
/// </summary>
public enum LogicScaleGameResult
{
    None = 0,
    Good = 1,
    Wrong = 2,
    Flawless = 3,
    Lucky = 4,
}
