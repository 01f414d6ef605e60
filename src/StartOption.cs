/// <summary>
/// What to start with: None (0), StartLogicByIndex (1) or StartGameQueue (2).
/// </summary>
public enum StartOption
{
    None,
    StartLogicByIndex, 
    StartGameQueue
}
