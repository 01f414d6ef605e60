/*
 * One cached offline bundle, identified by main category, sub category and bundle ID. mainBundle
 * marks the entries the offline menu lists.
 */
using System;

[Serializable]
public class RenderPlayerOfflineBundleStruct
{
    public string bundleID;
    public string mainCategory;
    public string subCategory;
    public RenderPlayerBundleVersionData bundleInfo;
    public bool mainBundle;

    public RenderPlayerOfflineBundleStruct()
    {

    }

    public RenderPlayerOfflineBundleStruct(string mainCategory, string subCategory, string bundleID, RenderPlayerBundleVersionData bundleInfo, bool mainBundle)
    {
        this.mainCategory = mainCategory;
        this.subCategory = subCategory;
        this.bundleID = bundleID;
        this.bundleInfo = bundleInfo;
        this.mainBundle = mainBundle;
    }

	public static bool IsParseable(string json)
	{
        // Substring checks only: braces, every field name, and the version data's own check must
        // all appear. A null json throws.
        return json.Contains("{") && json.Contains("}") && json.Contains("mainCategory") && json.Contains("subCategory") && json.Contains("bundleID") && json.Contains("bundleInfo") && json.Contains("mainBundle") && RenderPlayerBundleVersionData.IsParseable(json);
	}
}
