/// <summary>
/// None is 0, so the never-set modifier in kCameraOrbit changes no zoom speed.
/// </summary>
public enum CameraOrbitZoomSpeedModifierType
{
    None = 0,
    ZoomingIn = 1,
    ZoomingOut = 2,
    Both = 3,
}
