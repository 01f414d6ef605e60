/// <summary>
/// Window icon kinds; None is 0, and ChemGame is 6.
/// </summary>
public enum WindowIconType
{
    None, 
    Custom,
    Quiz,
    OtherGame,
    TextGame,
    Eye,
    ChemGame
}
