/// <summary>
/// None is 0, the value of an unset field; three behaviours follow.
/// </summary>
public enum PanelBehaviourType
{
    None = 0,
    Free = 1,
    Exclusive = 2,
    Priority = 3,
}
