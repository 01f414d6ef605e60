/// <summary>
/// Where a queued action is: waiting for the ones before it, running (its clip plays), or ended. A
/// zero-initialized field reads as Waiting.
/// </summary>
public enum GUIHierarchyElementActionDataState
{
    Waiting = 0,
    Running = 1,
    Ended = 2,
}
