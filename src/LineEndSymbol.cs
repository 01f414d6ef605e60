/// <summary>
/// Five line end symbols numbered 0 to 4, with None at 0 as the zero default.
/// </summary>
public enum LineEndSymbol
{
    None = 0,
    Cone = 1,
    Disc = 2,
    Sphere = 3,
    Ring = 4,
}
