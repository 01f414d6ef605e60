/// <summary>
/// 
/// </summary>
[System.Serializable]
public class EditorProxySettingsStruct {

    /// <summary>
    /// Serializable text fields, each starting as an empty string rather than null.
    /// </summary>
    public string server = "";
    public string username = "";
    public string password = "";

    /// <summary>
    /// 
    /// </summary>
    public EditorProxySettingsStruct() {
    }
}
