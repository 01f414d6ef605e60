/// <summary>
/// Horizontal window alignment; Left is 0 and the default.
/// </summary>
public enum WindowHorizontalAlign
{
    Left,
    Center,
    Right
}
