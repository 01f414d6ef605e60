/// <summary>
/// None is 0, the value of an unset field; two component types follow.
/// </summary>
public enum SoldarelComponentType
{
    None = 0,
    Highvoltage = 1,
    Peripheral = 2,
}
