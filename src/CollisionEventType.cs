/// <summary>
/// Enter is the 0 default; Both is 2, not Enter | Exit.
/// </summary>
public enum CollisionEventType
{
    Enter = 0,
    Exit = 1,
    Both = 2,
}
