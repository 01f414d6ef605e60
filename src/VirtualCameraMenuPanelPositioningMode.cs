/// <summary>
/// Menu panel positioning; Orbit is 0 and the default.
/// </summary>
public enum VirtualCameraMenuPanelPositioningMode
{
    Orbit,
    FreeView
}
