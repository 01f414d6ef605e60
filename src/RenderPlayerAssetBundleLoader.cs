/*
 * Coroutine loader that fetches the bundle described by an AssetBundleContainer, optionally after
 * a ".txt" version file, then instantiates its GameObject and writes timings and flags back into
 * the container. LoadRenderPlayerBundle is the entry point. It either instantiates a bundle
 * already held, does an uncached Load, or does a versioned LoadFromCacheOrDownload. On success it
 * records the bundle in the offline set. Every request is stored with container.SetDownload before
 * the wait and end helpers read it back with GetDownload, so the steps must run in the order set,
 * wait, end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RenderPlayerAssetBundleLoader : MonoBehaviour {

	[HideInInspector]
	public string additionalProperties;


	/// <summary>
	/// Registers this component on a shared static, so the last one to wake becomes the loader in
	/// use.
	/// </summary>
	public virtual void Awake(){
		RenderPlayer.assetBundleLoader = this;
	}

	public virtual IEnumerator Load(AssetBundleContainer container)
	{
		// No version or CRC is passed, so this request downloads without the versioned cache path.
		container.SetDownload(RenderPlayer.downloadManager.CreateDownload(container.bundleUrl+container.urlPostFix));
		yield return StartCoroutine(DoYieldTimeCounted(container));
		yield return StartCoroutine(EndLoading(container));
	}


	public virtual IEnumerator LoadBundleVersion(AssetBundleContainer container)
	{
		// Version file URL puts ".txt" before the postfix. For example, "a/b" with postfix "?s=1"
		// becomes "a/b.txt?s=1".
		container.SetDownload(RenderPlayer.downloadManager.CreateDownload(container.bundleUrl+".txt"+container.urlPostFix));
		yield return StartCoroutine(DoVersionTxtYieldTimeCounted(container));
		// foundVersionTxT is set only when parsing returns data. On a download error the error id
		// is reported and bundleInfo keeps its previous value.
		if(string.IsNullOrEmpty(container.GetDownload().error))
		{
			container.bundleInfo = RenderPlayerBundleVersionData.ParseRenderPlayerBundleVersionData(container.GetDownload().text);
			if(container.bundleInfo != null)
				container.foundVersionTxT = true;
		}else{
			RenderPlayer.renderPlayer.SetBundleLoadFailedErrorIdFromWWWError(container.GetDownload().error);
		}
	}

	public virtual IEnumerator LoadFromCacheOrDownload(AssetBundleContainer container)
	{

		// Skips the version file when bundleInfo is already set, as in offline mode, where it is
		// copied from the stored record.
		if(container.bundleInfo == null)
			yield return StartCoroutine(LoadBundleVersion(container));
		if(container.bundleInfo != null)
		{
			RenderPlayerOfflineBundleStruct offlineBundleStruct = RenderPlayer.offlineBundleManager.GetOfflineBundleStruct(container.bundleId);
			// Downloads when no offline record exists, or when the record has version info that
			// IsBadBundleVersion accepts. Otherwise nothing loads and the container flags stay as
			// they were.
			if(offlineBundleStruct == null || (offlineBundleStruct != null && offlineBundleStruct.bundleInfo != null && !RenderPlayerBundleVersionData.IsBadBundleVersion(offlineBundleStruct.bundleInfo, container.bundleInfo)))
			{
				// Version and CRC from the version file let the download manager use its versioned
				// cache.
				container.SetDownload(RenderPlayer.downloadManager.CreateDownload(container.bundleUrl+container.urlPostFix, container.bundleInfo.version, container.bundleInfo.crc));
				yield return StartCoroutine(DoYieldTimeCounted(container));
				yield return StartCoroutine(EndLoading(container));
			}
		}
	}

	public virtual IEnumerator LoadRenderPlayerBundle(AssetBundleContainer container)
	{
		RenderPlayerOfflineBundleStruct offlineBundleStruct = null;
		float startTime = Time.realtimeSinceStartup;
		bool onlyCreate = false;

		RenderPlayer.renderPlayer.SetupAssetBundleContainer(container);

		// Needs loadFailed already false with a bundle held, which depends on the state
		// SetupAssetBundleContainer leaves behind.
		if(container.createInstance && !container.loadFailed && container.assetBundle != null)
		{
			// Only instantiation runs on this path. onlyCreate then skips the offline-set update,
			// the timing and the log below.
			yield return StartCoroutine(CreateInstance(container));
			onlyCreate = true;
		}else if(container.ignoreCaching){
			yield return StartCoroutine(Load(container));
		}else if(RenderPlayer.renderPlayer.GetOfflineModeOn()){
			// In offline mode with no stored record, nothing is loaded and loadFailed keeps its
			// current value.
			offlineBundleStruct = RenderPlayer.offlineBundleManager.GetOfflineBundleStruct(container.bundleId);
			if(offlineBundleStruct != null){
				container.bundleInfo = offlineBundleStruct.bundleInfo;
				yield return StartCoroutine(LoadFromCacheOrDownload(container));
			}
		}else {
			yield return StartCoroutine(LoadFromCacheOrDownload(container));
		}

		if(!onlyCreate)
		{
			// Records the bundle for offline use only after a successful load with a version file
			// fetched on this run, and only when cached loading is not ignored and offline mode is
			// off.
			if(!container.loadFailed &&  container.bundleInfo != null && container.foundVersionTxT && !container.cacheLoadFailed && !RenderPlayer.renderPlayer.GetIgnoreCachedBundleLoading() && !RenderPlayer.renderPlayer.GetOfflineModeOn()){
				RenderPlayer.offlineBundleManager.AddToOfflineSet(RenderPlayer.renderPlayer.GetCurrent3DMainCategory(), RenderPlayer.renderPlayer.GetCurrent3DSubCategory(), container.bundleId, container.bundleInfo, container.type == AssetBundleType.ProjectBundleMain);
			}
			
			container.fullLoadingTime = Time.realtimeSinceStartup - startTime;

			// isDone is set on every path except the instance-only one.
			container.isDone = true;
			RenderPlayer.renderPlayer.WriteLog(ResultLog(container));
		}
	}

	public virtual string ResultLog(AssetBundleContainer container)
	{
		// Times are rounded to two decimals. For example, 1.23456 becomes Round(123.456) = 123,
		// then 1.23.
		return("BundleLoadResult:"+container.bundleUrl+container.urlPostFix+"\nLoadFailed: "+container.loadFailed.ToString()+"  CacheLoadFailed: "+container.cacheLoadFailed.ToString()+"  FoundVersionTxT: "+container.foundVersionTxT.ToString()+"  BundleVersion: "+(container.bundleInfo != null ? container.bundleInfo.version.ToString() : "Unavailable")+"  BundleCRC: "+(container.bundleInfo != null ? container.bundleInfo.crc.ToString() : "Unavailable")+"\nVersionloadingTime: "+Mathf.Round(container.versionloadingTime*100)/100+"  LoadingTime: "+Mathf.Round(container.loadingTime*100)/100+"  InstantiateTime: "+Mathf.Round(container.instantiateTime*100)/100+"  FullLoadingTime: "+Mathf.Round(container.fullLoadingTime*100)/100);
	}

	public virtual IEnumerator CreateInstance(AssetBundleContainer container, string customAssetName)
	{
		// Needs loadFailed to be false, which is why EndLoading clears it before calling here.
		if(container.assetBundle && container.createInstance && !container.loadFailed)
		{
			// The asset name defaults to bundleId when no custom name is given.
			AssetBundleRequest request = container.assetBundle.LoadAssetAsync(string.IsNullOrEmpty(customAssetName) ? container.bundleId : customAssetName, typeof(GameObject));
			
			if(container.type == AssetBundleType.ProjectBundleMain)
				RenderPlayer.loadingProgress.Start3DInitialisingPhase(request);
			
			yield return request;
			try{
				// An exception from Instantiate marks the container failed and reports
				// "errorUnknown".
				container.bundleInstance = Instantiate(request.asset) as GameObject;
			}catch(Exception e){
				container.loadFailed = true;
				RenderPlayer.renderPlayer.SetBundleLoadFailedErrorId(e.ToString(), "errorUnknown");
			}
			// Unload(false) drops the bundle's data but keeps objects already loaded from it,
			// including the new instance.
			if(container.unloadAfterInstantiate)
				container.assetBundle.Unload(false);
		}
	}
	
	public virtual IEnumerator CreateInstance(AssetBundleContainer container)
	{
		yield return StartCoroutine(CreateInstance(container, null));
	}

	private IEnumerator EndLoading(AssetBundleContainer container){
		if(string.IsNullOrEmpty(container.GetDownload().error))
		{
			float startTime = Time.realtimeSinceStartup;
			container.assetBundle = container.GetDownload().assetBundle;
			
			// Cleared before CreateInstance, which refuses to run while it is true. If
			// createInstance is false, it stays false.
			container.loadFailed = false;
			
			yield return StartCoroutine(CreateInstance(container));
			
			container.instantiateTime = Time.realtimeSinceStartup - startTime;
			
			// A failed instantiation removes the bundle from the offline set so it is not reused.
			if(container.loadFailed)
				RenderPlayer.offlineBundleManager.RemoveFromOfflineSet(container.bundleId, false);
					
		}else{
			RenderPlayer.renderPlayer.SetBundleLoadFailedErrorIdFromWWWError(container.GetDownload().error);
		}
	}
	
	private IEnumerator DoYieldTimeCounted(AssetBundleContainer container)
	{
		float startTime = Time.realtimeSinceStartup;
		// Only the main bundle drives the loading-progress display.
		if(container.type == AssetBundleType.ProjectBundleMain)
			RenderPlayer.loadingProgress.StartBundleLoadingPhase(container.GetDownload());
		yield return StartCoroutine(container.GetDownload().WaitForDownload());
		container.loadingTime = Time.realtimeSinceStartup - startTime;
	}
	private IEnumerator DoVersionTxtYieldTimeCounted(AssetBundleContainer container)
	{
		float startTime = Time.realtimeSinceStartup;
		yield return StartCoroutine(container.GetDownload().WaitForDownload());
		container.versionloadingTime = Time.realtimeSinceStartup - startTime;
	}

}
