/// <summary>
/// Two game types, Menu at 0 and Sheets at 1; Menu is the zero default.
/// </summary>
public enum LogicKifestoGameType
{
    Menu = 0,
    Sheets = 1,
}
