/*
 * Maps each bundle type to a subdirectory and a file postfix through a static lookup table. It
 * also holds the per-bundle state that RenderPlayerAssetBundleLoader fills in as it downloads and
 * instantiates a bundle. That state covers flags, the held AssetBundle and instance, version info,
 * the current download and timings.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AssetBundleTypeSubNames {

	/// <summary>
	/// Lookup table read by GetSubDir and GetFilePostFix. Each type appears once here, so each
	/// lookup finds at most one entry.
	/// </summary>
	static AssetBundleTypeSubNames[] matchList = new AssetBundleTypeSubNames[]{
		new AssetBundleTypeSubNames(AssetBundleType.None,					"Unset",			"Unset" ),
		new AssetBundleTypeSubNames(AssetBundleType.ProjectBundleMain,		"/MainBundle",		""),
		new AssetBundleTypeSubNames(AssetBundleType.ProjectBundleText,		"/LanguageText",	"_LangText" ),
		new AssetBundleTypeSubNames(AssetBundleType.ProjectBundleNarr,		"/LanguageNarrs",	"_LangNarr_" ),
		new AssetBundleTypeSubNames(AssetBundleType.ProjectAsset,			"/ProjectAssets",	"_ProjectAsset" ),
	};

	public AssetBundleType type;
	public string subDirectory = "Unset";
	public string filePostFix = "Unset";

	/// <summary>
	/// Private, so outside code gets subdirectory and postfix values only through the static
	/// lookups, not by building entries.
	/// </summary>
	AssetBundleTypeSubNames(AssetBundleType type, string subDirectory, string filePostFix){
		this.type 			= type;
		this.subDirectory 	= subDirectory;
		this.filePostFix 	= filePostFix;
	}

	/// <summary>
	/// Scans the whole table and keeps the last match. For example, ProjectBundleText gives
	/// "/LanguageText", and a type missing from the table gives "".
	/// </summary>
	public static string GetSubDir(AssetBundleType type)
	{
		int i = 0;
		string result = "";
		for(i=0;i<matchList.Length;i++)
			if(matchList[i].type == type)
				result = matchList[i].subDirectory;
		return result;
	}

	/// <summary>
	/// Same scan as GetSubDir. ProjectBundleMain maps to "", which is also what a type missing from
	/// the table returns, so a caller cannot tell the two apart by the result.
	/// </summary>
	public static string GetFilePostFix(AssetBundleType type)
	{
		int i = 0;
		string result = "";
		for(i=0;i<matchList.Length;i++)
			if(matchList[i].type == type)
				result = matchList[i].filePostFix;
		return result;
	}



}

[System.Serializable]
public class AssetBundleContainer {
	public string 					      bundleId;
	
	[Space(10)]
	public string 						id;

	public AssetBundleType 				type;

	public bool 						ignoreCaching;

	public bool 						createInstance = true;

	public bool 						unloadAfterInstantiate;

	/// <summary>
	/// Starts true and is cleared only by the loader's EndLoading once a download finishes without
	/// error. A failed instantiation sets it back to true.
	/// </summary>
	public bool 						loadFailed = true;
	
	public bool 						keepContainer;

	[Space(10)]
	public string 						bundleUrl;
	public string 						urlPostFix;
	
	[Space(10)]
	public bool 						setupDone;
	public bool 						cacheLoadFailed;
	public bool 						foundVersionTxT;
	public WWW 							www;
	public AssetBundle 					assetBundle;
	public GameObject 					bundleInstance;
	public RenderPlayerBundleVersionData bundleInfo;

	public bool 						isDone;

	/// <summary>
	/// Set and read only through the virtual GetDownload and SetDownload. The loader replaces it on
	/// each new request, so it always holds the most recent download.
	/// </summary>
	private DownloadStruct 				download;

	[Space(10)]
	public float 						versionloadingTime;
	public float 						loadingTime;
	public float 						instantiateTime;
	public float 						fullLoadingTime;


	/// <summary>
	/// Sets bundleId, bundleUrl and keepContainer. The other constructor sets none of these.
	/// </summary>
	public AssetBundleContainer(string bundleId, AssetBundleType type, bool ignoreCaching, bool createInstance, bool unloadAfterInstantiate, string bundleUrl, bool keepContainer){
		this.bundleId 				= bundleId;
		this.type 					= type;
		this.ignoreCaching 			= ignoreCaching;
		this.createInstance 		= createInstance;
		this.unloadAfterInstantiate = unloadAfterInstantiate;
		this.keepContainer 			= keepContainer;
		this.bundleUrl 				= bundleUrl;
	}

	/// <summary>
	/// Sets only id, not bundleId, and leaves bundleUrl null and keepContainer false.
	/// </summary>
	public AssetBundleContainer(string id, AssetBundleType type, bool ignoreCaching, bool createInstance, bool unloadAfterInstantiate){
		this.id 					= id;
		this.type 					= type;
		this.ignoreCaching 			= ignoreCaching;
		this.createInstance 		= createInstance;
		this.unloadAfterInstantiate = unloadAfterInstantiate;
	}

	public virtual DownloadStruct GetDownload(){
		return (download);
	}
	
	public virtual void SetDownload(DownloadStruct _download){
		download = _download;
	}

}
