/// <summary>
/// Animation kinds Float and Fade, with None as value 2.
/// </summary>
public enum AnimType
{
    Float = 0,
    Fade = 1,
    None = 2,
}
