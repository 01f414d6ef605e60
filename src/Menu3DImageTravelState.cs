/// <summary>
/// Four travel states with None at 0, then Staying, Incoming and Leaving.
/// </summary>
public enum Menu3DImageTravelState
{
    None = 0,
    Staying = 1,
    Incoming = 2,
    Leaving = 3,
}
