/// <summary>
/// Menu panel button layout; Layout3D is 0 and the default.
/// </summary>
public enum VirtualCameraMenuPanelButtonLayoutMode
{
    Layout3D,
    Layout2D
}
