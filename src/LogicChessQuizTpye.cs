/// <summary>
/// Five quiz kinds numbered 0 to 4, with None at 0 as the default.
/// </summary>
public enum LogicChessQuizTpye
{
    None = 0,
    Steps = 1,
    KnightToOppositeCorner = 2,
    KnightWalk = 3,
    KnightToNextCorner = 4,
}
