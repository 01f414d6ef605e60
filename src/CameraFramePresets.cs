public enum CameraFaderRenderMode { Undefined, Passive, Active }

/// <summary>
/// Defines the different application areas of camera flags.
/// </summary>
public enum CameraFlag
{
    /// <summary>
    /// Values are sequential, not powers of two, so they cannot be OR-combined.
    /// </summary>
    Animated = 0,
    ContinuousUpdate = 1,
    SwitchOnly = 2,
    PositionZoomable = 3,
    FieldOfViewZoomable = 4,
    OrthographicZoomable = 5,
    JoystickNavigated = 6,
}
