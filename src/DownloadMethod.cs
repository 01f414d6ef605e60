/// <summary>
/// Three download methods numbered 0 to 2; UnityWWW is the default value.
/// </summary>
public enum DownloadMethod
{
    UnityWWW = 0,
    UnityWebClient = 1,
    WebRequest = 2,
}
