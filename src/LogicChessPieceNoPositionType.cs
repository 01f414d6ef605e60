/// <summary>
/// Two no-position kinds, Base at 0 and KnockOut at 1; Base is the default.
/// </summary>
public enum LogicChessPieceNoPositionType
{
    Base = 0,
    KnockOut = 1,
}
