/// <summary>
/// Active is 0, so an unset field reads as the active state.
/// </summary>
public enum SoldarelHotSpotManagerState
{
    Active = 0,
    Inactive = 1,
}
