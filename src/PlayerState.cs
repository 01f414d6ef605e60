/// <summary>
/// Downloading is 0, the value of an unset field, before Paused and Playing.
/// </summary>
public enum PlayerState
{
    Downloading = 0,
    Paused = 1,
    Playing = 2,
}
