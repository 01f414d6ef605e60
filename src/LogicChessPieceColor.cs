/// <summary>
/// Two piece colours; White at 0 is the zero default, Black is 1.
/// </summary>
public enum LogicChessPieceColor
{
    White = 0,
    Black = 1,
}
