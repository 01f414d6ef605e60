/*
 * Serializable record of one core entry's id, URL, country code, download URL, English name and
 * experimental flag, built blank, from explicit values or as a copy of another entry.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CoreData
{
    public string id;
    public string url;
    public string countryCode = "";
    public string downloadURL = "";
    public string name_en = "";
    public bool experimental = false;

    /// <summary>
    /// Sets every field to an empty string or false, so id and url are never left null.
    /// </summary>
    public CoreData()
    {
        id = "";
        url = "";
        countryCode = "";
        downloadURL = "";
        name_en = "";
        experimental = false;
    }

    public CoreData(string id, string url, string countryCode, string downloadURL, string name_en, bool experimental)
    {
        this.id = id;
        this.url = url;
        this.countryCode = countryCode;
        this.downloadURL = downloadURL;
        this.name_en = name_en;
        this.experimental = experimental;
    }

    /// <summary>
    /// Copies each field one by one, and a null argument throws NullReferenceException on the first
    /// read.
    /// </summary>
    public CoreData(CoreData data)
    {
        this.id = data.id;
        this.url = data.url;
        this.countryCode = data.countryCode;
        this.downloadURL = data.downloadURL;
        this.name_en = data.name_en;
        this.experimental = data.experimental;
    }
}
