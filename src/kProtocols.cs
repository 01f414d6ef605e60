/// <summary>
/// Url prefixes that stand for the player's own folders: appdatapath:// for Application.dataPath,
/// streamingassets:// for Application.streamingAssetsPath.
/// </summary>
public static class kProtocols
{
    public const string PROTOCOL_APPDATAPATH = "appdatapath://";
    public const string PROTOCOL_STREAMINGASSETSPATH = "streamingassets://";
}
