/// <summary>
/// Step method for window phases; BothWays is 0 and the default.
/// </summary>
public enum WindowPhasesStepMethod
{
    BothWays,
    ForwardOnly
}
