/// <summary>
/// None is 0: ImageLoader.loadingStateGlobal is never initialized and must read None before the first
/// load.
/// </summary>
public enum ImageLoadingState
{
    None = 0,
    Started = 1,
    Done = 2,
    Error = 3,
}
