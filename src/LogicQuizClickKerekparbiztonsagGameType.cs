/// <summary>
/// Two game types; ClickQuiz at 0 is the zero default, Info is 1.
/// </summary>
public enum LogicQuizClickKerekparbiztonsagGameType
{
    ClickQuiz = 0,
    Info = 1,
}
