/// <summary>
/// Which title parts to show; TitleOnly is 0 and the default.
/// </summary>
public enum TitleShowElements
{
    TitleOnly,
    ButtonOnly,
    TitleAndButton
}
