/// <summary>
/// Two game types, Simple at 0 and LightOnly at 1; Simple is the default.
/// </summary>
public enum LogicScaleGameType
{
    Simple = 0,
    LightOnly = 1,
}
