/// <summary>
/// Three lowercase image kinds numbered 0 to 2; the zero default is icon.
/// </summary>
public enum ImageType
{
    icon = 0,
    small = 1,
    full = 2,
}
