/// <summary>
/// Two game types, FreePlay at 0 and Quiz at 1; FreePlay is the default.
/// </summary>
public enum LogicChessGameType
{
    FreePlay = 0,
    Quiz = 1,
}
