/// <summary>
/// Image loading progress: None (0), then Started, Done, Error, and AllDone (4).
/// </summary>
public enum WindowImageLoadingState
{
    None,
    Started, 
    Done,
    Error,
    AllDone
}
