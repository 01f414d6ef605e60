/// <summary>
/// Downloading is 0, so an unset field reads as still downloading.
/// </summary>
public enum RenderPlayerMenuProjectDataImageState
{
    Downloading = 0,
    Done = 1,
    Error = 2,
}
