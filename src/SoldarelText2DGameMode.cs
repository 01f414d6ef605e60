/// <summary>
/// None is 0, the value of an unset field; three game modes follow.
/// </summary>
public enum SoldarelText2DGameMode
{
    None = 0,
    Draggable = 1,
    Target = 2,
    HotSpot = 3,
}
