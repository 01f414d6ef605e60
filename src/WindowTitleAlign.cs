/// <summary>
/// Window title alignment; Side is 0 and the default.
/// </summary>
public enum WindowTitleAlign
{
    Side,
    Center
}
