/// <summary>
/// Six download content kinds numbered 0 to 5; Text is the default value.
/// </summary>
public enum DownloadType
{
    Text = 0,
    Image = 1,
    Movie = 2,
    Audio = 3,
    Raw = 4,
    Bundle = 5,
}
