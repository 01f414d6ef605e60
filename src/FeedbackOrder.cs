/// <summary>
/// Three feedback orders: Loop at 0, the default, then PingPong and Random.
/// </summary>
public enum FeedbackOrder
{
    Loop = 0,
    PingPong = 1,
    Random = 2,
}
