/// <summary>
/// Four text data states numbered 0 to 3; an unset field reads as None.
/// </summary>
public enum GUITextDataState
{
    None = 0,
    Updated = 1,
    RTLProcessing = 2,
    RTLDone = 3,
}
