/// <summary>
/// Ways a screen fade is carried out; Animated is the 0 default.
/// </summary>
public enum ScreenFadingMethod
{
    Animated,
    Scriptable,
    CameraView
}
