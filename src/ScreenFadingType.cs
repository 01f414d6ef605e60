/// <summary>
/// Direction of a screen fade, with None (0) for neither direction.
/// </summary>
public enum ScreenFadingType
{
    None,
    FadeIn,
    FadeOut
}
