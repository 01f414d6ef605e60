/// <summary>
/// Three difficulty levels, numbered zero to two in declaration order.
/// </summary>
public enum BlueprintDifficulty
{
    Konnyu,
    Kozepes,
    Nehez
}

public enum BlueprintGameType
{
    None,
    Game
}
