/// <summary>
/// Explicit values fix each camera change method at zero through three.
/// </summary>
public enum CameraChangeMethod
{
    Switch = 0x0,
    Match = 0x1,
    Other = 0x2,
    Fade = 0x3,
}
