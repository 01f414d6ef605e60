/// <summary>
/// Two values; SeeBothCameras is 0, so unset fields default to it.
/// </summary>
public enum ClipPlaneInterpolation
{
    SeeBothCameras = 0,
    Lerp = 1,
}
