/// <summary>
/// Five fading methods numbered 0 to 4; None is the default value.
/// </summary>
public enum FadingMethod
{
    None = 0,
    CameraView = 1,
    SolidColor = 2,
    Texture = 3,
    Disable = 4,
}
