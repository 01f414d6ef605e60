/// <summary>
/// One value only: Touch, which is 0 and so the default.
/// </summary>
public enum ClickedButton
{
    Touch = 0,
}
