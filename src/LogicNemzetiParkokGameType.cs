/// <summary>
/// Two game types, Info at 0 and Game at 1; Info is the zero default.
/// </summary>
public enum LogicNemzetiParkokGameType
{
    Info = 0,
    Game = 1,
}
