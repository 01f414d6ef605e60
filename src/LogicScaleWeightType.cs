/// <summary>
/// Three weight types numbered 0 to 2; Normal at 0 is the zero default.
/// </summary>
public enum LogicScaleWeightType
{
    Normal = 0,
    Light = 1,
    Heavy = 2,
}
