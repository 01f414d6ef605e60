/// <summary>
/// Two game types numbered 0 and 1; an unset field reads Info, not Game.
/// </summary>
public enum LogicQuizClickTortTopoCsatakGameType
{
    Info = 0,
    Game = 1,
}
