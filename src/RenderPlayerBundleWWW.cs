/*
 * Standalone bundle loader that keeps its state in its own fields instead of a container. GetWWW
 * attaches a new instance to the RenderPlayer object, or to a new GameObject, and stores the
 * converted URL. LoadRenderPlayerBundle then picks an uncached load, an offline load with a stored
 * version, or a load driven by the version file. It instantiates the GameObject named bundleID and
 * records the bundle in the offline set on success. The session postfix is appended to each URL
 * when the request is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[System.Serializable]
public class RenderPlayerBundleWWW : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;

    public string bundleID;
	public bool mainBundle;
	public string bundleUrl;
    /// <summary>
    /// Starts true and is cleared only when Instantiate succeeds in EndLoading, so it stays true
    /// whenever createInstance is false.
    /// </summary>
    public bool loadFailed = true;
	public bool cacheLoadFailed;
	public bool foundVersionTxT;
	public AssetBundle assetBundle;
	public WWW www;
	public GameObject bundleInstance;
	public RenderPlayerBundleVersionData bundleInfo;
	
	private DownloadStruct download;
	
	[Space(10)]
	public float versionloadingTime;
	public float loadingTime;
	public float instantiateTime;
	public float fullLoadingTime;

	public static RenderPlayerBundleWWW GetWWW(string bundleID, string bundleUrl)
	{
		// Each call adds another component, to the RenderPlayer object if one exists.
		RenderPlayer renderPlayer = FindObjectOfType<RenderPlayer>();
		GameObject go = null;
		if(renderPlayer != null)
			go = renderPlayer.gameObject;
		else
			go = new GameObject("_renderPlayerObj");
		
		return go.AddComponent<RenderPlayerBundleWWW>().Init(bundleID, kConverter.SpecialCharactersToASCII(bundleUrl));
	}

	public virtual RenderPlayerBundleWWW Init(string bundleID, string bundleUrl){
		this.bundleID = bundleID;
		this.bundleUrl = bundleUrl;
		return this;
	}
	
	public virtual DownloadStruct GetDownload(){
		return (download);
	}
	
	public virtual void SetDownload(DownloadStruct _download){
		download = _download;
	}
		
	public virtual IEnumerator Load(bool createInstance)
	{
		// No version or CRC, so this request does not go through the versioned cache path.
		download = RenderPlayer.downloadManager.CreateDownload(bundleUrl+RenderPlayer.renderPlayer.GetUrlSessionPostFix());
		yield return StartCoroutine(DoYieldTimeCounted(download));
		yield return StartCoroutine(EndLoading(download, createInstance));												
	}

	
	public virtual IEnumerator LoadBundleVersion()
	{
		// Version file URL is bundleUrl with ".txt" before the session postfix.
		download = RenderPlayer.downloadManager.CreateDownload(bundleUrl+".txt"+RenderPlayer.renderPlayer.GetUrlSessionPostFix());
		yield return StartCoroutine(DoVersionTxtYieldTimeCounted(download));			
		if(string.IsNullOrEmpty(download.error))
		{
            bundleInfo = RenderPlayerBundleVersionData.ParseRenderPlayerBundleVersionData(download.text);
			if(bundleInfo != null)
				foundVersionTxT = true;
		}else{
			RenderPlayer.renderPlayer.SetBundleLoadFailedErrorIdFromWWWError(download.error);
		}		
	}


	/// <summary>
	/// Overload with explicit version and CRC, used in offline mode so the version file is not
	/// fetched.
	/// </summary>
	public virtual IEnumerator LoadFromCacheOrDownload(int bundleVersion, uint bundleCRC, bool createInstance)
	{	

		download = RenderPlayer.downloadManager.CreateDownload(bundleUrl+RenderPlayer.renderPlayer.GetUrlSessionPostFix(), bundleVersion, bundleCRC);
		yield return StartCoroutine(DoYieldTimeCounted(download));
		yield return StartCoroutine(EndLoading(download, createInstance));	
		
	}
	
	public virtual IEnumerator LoadFromCacheOrDownload(bool createInstance)
	{
		yield return StartCoroutine(LoadBundleVersion());
		// Without a version file, cacheLoadFailed is set and an uncached Load runs instead. That
		// flag keeps the bundle out of the offline set.
		if(foundVersionTxT)
		{
			RenderPlayerOfflineBundleStruct offlineBundleStruct = RenderPlayer.offlineBundleManager.GetOfflineBundleStruct(bundleID);
			// Downloads unless an offline record exists whose version info is missing or rejected
			// by IsBadBundleVersion.
			if(offlineBundleStruct == null || (offlineBundleStruct != null && offlineBundleStruct.bundleInfo != null && !RenderPlayerBundleVersionData.IsBadBundleVersion(offlineBundleStruct.bundleInfo, bundleInfo)))
			{
				download = RenderPlayer.downloadManager.CreateDownload(bundleUrl+RenderPlayer.renderPlayer.GetUrlSessionPostFix(), bundleInfo.version, bundleInfo.crc);
				yield return StartCoroutine(DoYieldTimeCounted(download));
				yield return StartCoroutine(EndLoading(download, createInstance));	
			}
		}else{
			cacheLoadFailed = true;
			yield return StartCoroutine(Load(createInstance));	
		}
	}
	
	public virtual IEnumerator LoadRenderPlayerBundle(bool mainBundle)
	{	
		RenderPlayerOfflineBundleStruct offlineBundleStruct = null;
		float startTime = Time.realtimeSinceStartup;
		this.mainBundle = mainBundle;
		// Ignoring cached loading forces an uncached load.
		if(RenderPlayer.renderPlayer.GetIgnoreCachedBundleLoading()){
			yield return StartCoroutine(Load(true));
		}else if(RenderPlayer.renderPlayer.GetOfflineModeOn()){
			offlineBundleStruct = RenderPlayer.offlineBundleManager.GetOfflineBundleStruct(bundleID);
			if(offlineBundleStruct != null){
				// Uses the stored version and CRC without setting the bundleInfo field.
				yield return StartCoroutine(LoadFromCacheOrDownload(offlineBundleStruct.bundleInfo.version, offlineBundleStruct.bundleInfo.crc, true));
			}
		}else {
			yield return StartCoroutine(LoadFromCacheOrDownload(true));		
		}
		
		// Same rule as the container loader: only a successful versioned, non-offline load is
		// recorded.
		if(!loadFailed &&  bundleInfo != null && foundVersionTxT && !cacheLoadFailed && !RenderPlayer.renderPlayer.GetIgnoreCachedBundleLoading() && !RenderPlayer.renderPlayer.GetOfflineModeOn())
		{
			RenderPlayer.offlineBundleManager.AddToOfflineSet(RenderPlayer.renderPlayer.GetCurrent3DMainCategory(), RenderPlayer.renderPlayer.GetCurrent3DSubCategory(), bundleID, bundleInfo, mainBundle);
		}
				
		// Registers itself with RenderPlayer whatever the load outcome.
		if(RenderPlayer.renderPlayer)
			RenderPlayer.renderPlayer.AddBundleWWW(this);
		
		// Covers the whole load, including version fetch and instantiation.
		fullLoadingTime = Time.realtimeSinceStartup - startTime;

	}

	public virtual string ResultLog()
	{
		return("BundleLoadResult:"+bundleUrl+RenderPlayer.renderPlayer.GetUrlSessionPostFix()+"\nLoadFailed: "+loadFailed.ToString()+"  CacheLoadFailed: "+cacheLoadFailed.ToString()+"  FoundVersionTxT: "+foundVersionTxT.ToString()+"  BundleVersion: "+(bundleInfo != null ? bundleInfo.version.ToString() : "Unavailable")+"  BundleCRC: "+(bundleInfo != null ? bundleInfo.crc.ToString() : "Unavailable")+"\nVersionloadingTime: "+Mathf.Round(versionloadingTime*100)/100+"  LoadingTime: "+Mathf.Round(loadingTime*100)/100+"  InstantiateTime: "+Mathf.Round(instantiateTime*100)/100+"  FullLoadingTime: "+Mathf.Round(fullLoadingTime*100)/100);
	}

	private IEnumerator EndLoading(DownloadStruct download, bool createInstance)
	{
		if(download != null && string.IsNullOrEmpty(download.error))
		{
			float startTime = Time.realtimeSinceStartup;
			assetBundle = download.assetBundle;
			if(createInstance)
			{
				AssetBundleRequest request = null;
				if(assetBundle != null)
				{
					// Exceptions from LoadAssetAsync are swallowed and request stays null. The
					// later request.asset then throws inside the second try and is reported as
					// "errorUnknown".
					try{
						request = assetBundle.LoadAssetAsync(bundleID, typeof(GameObject));
					}catch(Exception){

					}
					if(mainBundle && RenderPlayer.loadingProgress)
						RenderPlayer.loadingProgress.Start3DInitialisingPhase(request);
					if(assetBundle != null)
						yield return request;
					try{
						bundleInstance = Instantiate(request.asset) as GameObject;
						loadFailed = false;
					}catch(Exception e){
						RenderPlayer.renderPlayer.SetBundleLoadFailedErrorId(e.ToString(), "errorUnknown");
					}
				}
				instantiateTime = Time.realtimeSinceStartup - startTime;
				
				// Failure removes the bundle from the offline set.
				if(loadFailed)
					RenderPlayer.offlineBundleManager.RemoveFromOfflineSet(bundleID, false);
			}
		}else{
			RenderPlayer.renderPlayer.SetBundleLoadFailedErrorIdFromWWWError(download.error);
		}
	}
	
	private IEnumerator DoYieldTimeCounted(DownloadStruct download)
	{
		float startTime = Time.realtimeSinceStartup;
		// Progress is driven only for the main bundle and only when a progress object exists.
		if(mainBundle && RenderPlayer.loadingProgress)
			RenderPlayer.loadingProgress.StartBundleLoadingPhase(download);
		yield return StartCoroutine(download.WaitForDownload());
		loadingTime = Time.realtimeSinceStartup - startTime;
	}
	
	private IEnumerator DoVersionTxtYieldTimeCounted(DownloadStruct download)
	{
		float startTime = Time.realtimeSinceStartup;
		yield return StartCoroutine(download.WaitForDownload());
		// Times only the version-file download, kept apart from loadingTime.
		versionloadingTime = Time.realtimeSinceStartup - startTime;
	}
}
