/// <summary>
/// None at 0, then Game1 to Game5 numbered 1 to 5, matching their names.
/// </summary>
public enum LogicDiceGameType
{
    None = 0,
    Game1 = 1,
    Game2 = 2,
    Game3 = 3,
    Game4 = 4,
    Game5 = 5,
}
