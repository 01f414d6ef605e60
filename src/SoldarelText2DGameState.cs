/// <summary>
/// None is 0, the value of an unset field; five game states follow.
/// </summary>
public enum SoldarelText2DGameState
{
    None = 0,
    Text = 1,
    UnsetHotSpot = 2,
    PairedHotSpot = 3,
    CorrectHotSpot = 4,
    WrongHotSpot = 5,
}
