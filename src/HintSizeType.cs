/// <summary>
/// Four hint sizes numbered 0 to 3; LowerNormal is the zero default.
/// </summary>
public enum HintSizeType
{
    LowerNormal = 0,
    UpperNormal = 1,
    LowerMinimized = 2,
    UpperMinimized = 3,
}
