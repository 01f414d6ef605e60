/// <summary>
/// Two values numbered from 0, so unset fields hold ZoomingIn.
/// </summary>
public enum CameraViewChangeTargetActivationType
{
    ZoomingIn = 0,
    ZoomingOut = 1,
}
