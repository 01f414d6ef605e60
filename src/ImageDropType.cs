/// <summary>
/// Five drop types numbered 0 to 4; the zero default is Screenshot.
/// </summary>
public enum ImageDropType
{
    Screenshot = 0,
    Text = 1,
    Hint = 2,
    Info = 3,
    Quiz = 4,
}
