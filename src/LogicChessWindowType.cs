/// <summary>
/// Four window types numbered 0 to 3; the zero default is Intro.
/// </summary>
public enum LogicChessWindowType
{
    Intro = 0,
    Classic = 1,
    KnightStep = 2,
    ShowQuestions = 3,
}
