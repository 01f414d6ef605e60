/// <summary>
/// Six piece types numbered 0 to 5; the zero default is Pawn.
/// </summary>
public enum LogicChessPieceType
{
    Pawn = 0,
    King = 1,
    Queen = 2,
    Rook = 3,
    Bishop = 4,
    Knight = 5,
}
