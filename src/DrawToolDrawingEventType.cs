/// <summary>
/// Two drawing event kinds with lower-case names: strokeCreated at 0, allDeleted at 1.
/// </summary>
public enum DrawToolDrawingEventType
{
    strokeCreated = 0,
    allDeleted = 1,
}
