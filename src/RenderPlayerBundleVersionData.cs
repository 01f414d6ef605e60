/*
 * Holds the version record of a render player bundle: version number, CRC, timestamp, and the
 * asset and Unity editor versions it was made with. Records are written as JSON through LitJson
 * and read back from either that JSON or a plain two-line text of version and CRC.
 * IsBadBundleVersion compares a cached and a loaded record and logs when they disagree.
 */
using System;
using LitJson;
using UnityEngine;
using Debug = RenderSharp.Debug;

[System.Serializable]
public class RenderPlayerBundleVersionData
{
    public int version;
    public uint crc;
    public DateTime timeStamp;
    public string mainAssetVersion = "Not available";
    public string unityEditorVersion = "Not available";
    /// <summary>
    /// Set only when the record was read from JSON; records parsed from plain text leave it false.
    /// </summary>
    private bool isJson;
    public RenderPlayerBundleVersionData()
    {

    }
    public RenderPlayerBundleVersionData(int version, uint crc)
    {
        Init(version, crc, DateTime.MinValue);
    }
    public RenderPlayerBundleVersionData(int version, uint crc, DateTime timeStamp)
    {
        Init(version, crc, timeStamp);
    }
    void Init(int version, uint crc, DateTime timeStamp)
    {
        this.version = version;
        this.crc = crc;
        this.timeStamp = timeStamp;
        // DateTime.MinValue means no timestamp, and then both version strings stay Not available;
        // otherwise they record the running asset version and Unity version.
        if (timeStamp != DateTime.MinValue)
        {
            this.mainAssetVersion = kService.ASSETS_VERSION;
            this.unityEditorVersion = Application.unityVersion;
        }

    }

    public static bool IsParseable(string json)
    {
        // Only a substring test for the braces and every field name. Text that passes but is not
        // valid JSON makes ToObject throw, which the caller catches.
        return json.Contains("{") && json.Contains("}") &&
               json.Contains("version") && json.Contains("crc") && json.Contains("timeStamp") && json.Contains("mainAssetVersion") && json.Contains("unityEditorVersion");
    }

    public virtual string ToJson()
    {
        return JsonMapper.ToJson(this);
    }

    public static RenderPlayerBundleVersionData ParseRenderPlayerBundleVersionData(string bundleVersionText)
    {

        try
        {
            if (IsParseable(bundleVersionText))
            {
                RenderPlayerBundleVersionData bundleVersion = JsonMapper.ToObject<RenderPlayerBundleVersionData>(bundleVersionText);
                bundleVersion.isJson = true;
                return bundleVersion;
            }
            else
            {
                // In the plain form the first line is the version and the second the CRC, so
                // 12\r\n3456 gives version 12, CRC 3456 and no timestamp. Too few lines or
                // non-numeric text throw and end in the catch.
                string[] versionDataArray = bundleVersionText.Replace("\r", "").Split("\n"[0]);
                int version = int.Parse(versionDataArray[0]);
                uint crc = uint.Parse(versionDataArray[1]);
                return new RenderPlayerBundleVersionData(version, crc);
            }
        }
        catch (Exception)
        {

        }
        return null;
    }

    public static bool IsBadBundleVersion(RenderPlayerBundleVersionData cached, RenderPlayerBundleVersionData loaded)
    {

        // Logs when the loaded record is JSON and has a later timestamp than the cached one, yet
        // its version is not higher, for example when both are at version 5. The method returns
        // false in every case, so the condition only decides whether the mismatch is logged.
        if (cached != null && loaded != null &&
            (cached.version >= loaded.version &&
            loaded.IsJson() &&
            cached.timeStamp < loaded.timeStamp)
        )
        {
            Debug.Log("FIGYELEM!: Rossz bundle verzió fájl valami el lett kavarva a verziókkal!\n" +
            "Cached:" + cached.ToJson() + "\n" +
            "Loaded:" + loaded.ToJson());
        }

        return false;
    }

    public virtual bool IsJson()
    {
        return this.isJson;
    }
};
