/// <summary>
/// Two tangram types, Quad at 0 and Double at 1; Quad is the default.
/// </summary>
public enum LogicTangramType
{
    Quad = 0,
    Double = 1,
}
