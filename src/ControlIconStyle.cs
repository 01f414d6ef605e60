/// <summary>
/// Thirteen icon styles numbered 0 to 12; GiveTask follows Custom at 12.
/// </summary>
public enum ControlIconStyle
{
    None = 0,
    Image = 1,
    Info = 2,
    Map = 3,
    Table = 4,
    Layer = 5,
    Cut = 6,
    DataFilter = 7,
    Search = 8,
    AddTask = 9,
    VR = 10,
    Custom = 11,
    GiveTask = 12,
}
