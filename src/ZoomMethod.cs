/// <summary>
/// Zoom methods; Position is 0 and the default.
/// </summary>
public enum ZoomMethod
{
    Position,
    FieldOfView,
    Orthographic
}
