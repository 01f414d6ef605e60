/*
 * Drives the loading bar shown while a player bundle downloads and its assets are then loaded.
 * CreateLoader builds the loader object and supplies the progress data and camera.
 * StartBundleLoadingPhase and then Start3DInitialisingPhase hand over the download and the asset
 * request, and Update maps their progress onto two consecutive ranges of the bar, easing the
 * visible fill toward it each frame. FinishServiceDelayedCurrentProgress waits briefly for the bar
 * to fill, then reports the measured times to RenderPlayer and ends its service initialisation
 * delay. FailedToLoadCleanup stops the bar and keeps or removes the loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class RenderPlayerLoadingProgress : MonoBehaviour {
  [Space(10)]
  public static string START_LOADING = "Start player bundle loading";
  public static string START_INITIALISING = "Start initialising the loaded project";

  [HideInInspector]
  public string additionalProperties;

	[Space(10)]
	[Tooltip("Grafikai bundle load és abból a resource load idejének megoszlása.")]
	[Range(0,1)]
	public float progressPortionRenderPlayer = 0.5f;
	[Range(0,1)]
	public float progressPortionMin = 0.5f;
	[Range(0,1)]
	public float progressPortionMax = 0.9f;
	[Tooltip("Ha currentGoalState gyorsan kész lesz,\negy max várakozási időt ad meg a maradég betöltésére.")]
	public float maxWaitTimeProgressFinishSeconds = 2.0f;
	
	/// <summary>
	/// Starts true, so Update does nothing until StartBundleLoadingPhase.
	/// </summary>
	private bool ended = true;
	
	private GameObject loaderObject;
	private kCameraControl loaderCamera;
	private RenderPlayerLoadingProgressData loadingProgressData;
	
	public bool showProgress = false;

	//---------------------------------------------------------------
	// State for BundleLoadingPhase
	//---------------------------------------------------------------
	private DownloadStruct mainBundleWWW = null;
	
	//---------------------------------------------------------------
	// State for InitialisingPhase
	//---------------------------------------------------------------
	private AssetBundleRequest mainBundleRequest = null;
	private bool showCurrentProgress = false;
	private float currentWaitTimeProgressFinish = 0.0f;
	
	//---------------------------------------------------------------
	// working
	//---------------------------------------------------------------
	private float currentProgressPercentage = 1;
	
	private float startTime = 0;
	private float wwwLoadTime = 0;
	private float bundleLoadTime = 0;
	
	/// <summary>
	/// UTC clock stamps, each written only while it is still empty.
	/// </summary>
	private string wwwStartTime = "";
	private string bundleStartTime = "";
	private string loadEndTime = "";

	//---------------------------------------------------------------
	// Properties
	//---------------------------------------------------------------
	[Space(10)]
	public ProgressStateTool progressState  = new ProgressStateTool();
	public float currentState = 0.0f;
	public string currentStateMessage = "Loading";
	

	//---------------------------------------------------------------
	// Messages
	//---------------------------------------------------------------
	public RenderPlayerLoadingProgress() {
    currentWaitTimeProgressFinish = maxWaitTimeProgressFinishSeconds;
	}

	public virtual void Awake () {
		// Registers this instance in a static field on RenderPlayer.
		RenderPlayer.loadingProgress = this;
	}

	public virtual void Update () {
		if (!ended) {
			// Stops once the bar has moved but its progress data is gone, for example after the
			// loader object was destroyed.
			if (currentState > 0 && loadingProgressData == null) {
				currentState = 0;
				ended = true;
				return;
			}
			
			// During the download, its progress 0..1 maps to 0.01..progressPortionRenderPlayer;
			// with the default portion of 0.5, halfway gives 0.255.
			if (mainBundleWWW != null) {
				if (kUtils.StringEmpty(wwwStartTime)) {
					wwwStartTime = DateTime.UtcNow.ToString("HH:mm:ss.fff");
				}
				// Kezelt mérték a startállapotig:
				currentProgressPercentage = Mathf.Lerp(0.01f, progressPortionRenderPlayer, mainBundleWWW.progress);
				// While the download is incomplete, the boundary between the two phases grows by
				// (max - min) / 60 per second of game time, clamped to [min, max]. With the
				// defaults it moves from 0.5 to 0.9 in about 60 seconds, so a slow download claims
				// more of the bar.
				if (mainBundleWWW.progress >= 1) {
					wwwLoadTime = (Time.realtimeSinceStartup - startTime);
					mainBundleWWW = null;
				}
				else {
					// várakozási idő alatt 60 képkocka jut a layack nélküli legjobb állapotig, azaz progressMax-hez
					progressPortionRenderPlayer = Mathf.Clamp(progressPortionRenderPlayer + Time.deltaTime * (
								(progressPortionMax - progressPortionMin) / 60.0f), progressPortionMin, progressPortionMax);
				}
			}
			else if (mainBundleRequest != null) {
				if (kUtils.StringEmpty(bundleStartTime)) {
					bundleStartTime = DateTime.UtcNow.ToString("HH:mm:ss.fff");
				}
				// Kezelt mérték a startállapotig:
				currentProgressPercentage = Mathf.Lerp(progressPortionRenderPlayer, 1f, mainBundleRequest.progress);
				if (mainBundleRequest.progress >= 1) {
					// Time spent on the asset request alone, measured from the same start as the
					// download.
					bundleLoadTime = (Time.realtimeSinceStartup - startTime - wwwLoadTime);
					mainBundleRequest = null;
				}
			}
			// Closes 10% of the remaining gap per frame, so the speed depends on frame rate; from
			// 0 toward 1 the values are 0.1, 0.19, 0.271.
			currentState = Mathf.Lerp(currentState, currentProgressPercentage, 0.1f);
			
			loadingProgressData.progressBarImage.fillAmount = currentState;
			
			// The easing never reaches its target exactly, so values above 0.9999 snap to 1, which
			// also ends the wait in FinishServiceDelayedCurrentProgress.
			if (currentState > 0.9999f) {
				if (kUtils.StringEmpty(loadEndTime)) {
					loadEndTime = DateTime.UtcNow.ToString("HH:mm:ss.fff");
				}
				currentState = 1.0f;
			}
		}
	}

	//---------------------------------------------------------------
	// API
	//---------------------------------------------------------------
	public virtual void StartBundleLoadingPhase(DownloadStruct mainBundleWWW) {
		ended = false;
		
		this.mainBundleWWW = mainBundleWWW;
		progressPortionRenderPlayer = progressPortionMin;
		// Opens a first sub-state sized to the download share, which Start3DInitialisingPhase ends
		// before opening the remaining share. The bar itself is driven by the download and request
		// progress in Update, not by progressState.
		progressState.Reset();
		progressState.StartSubState(progressPortionRenderPlayer);
		currentStateMessage = START_LOADING;
		
		startTime = Time.realtimeSinceStartup;
		wwwLoadTime = 0;
		bundleLoadTime = 0;
		
		currentState = 0;
		if (loadingProgressData) {
			loadingProgressData.progressBarImage.fillAmount = 0;
		}
		// Copied here so FinishServiceDelayedCurrentProgress only waits when showProgress was set
		// at load start; EndLoadingPhase clears it.
		showCurrentProgress = showProgress;
	}
	
	public virtual void Start3DInitialisingPhase(AssetBundleRequest mainBundleRequest) {
		this.mainBundleRequest = mainBundleRequest;
		progressState.EndSubState();
		progressState.StartSubState(1.0f - progressPortionRenderPlayer);
		currentStateMessage = START_INITIALISING;
	}
	
	public virtual void EndLoadingPhase() {
		showCurrentProgress = false;
		ended = true;
	}
	
	public virtual IEnumerator FinishServiceDelayedCurrentProgress () {
    currentWaitTimeProgressFinish = Time.realtimeSinceStartup;
		// Polls every 0.1 seconds and stops as soon as waiting is off, the bar is full, or
		// maxWaitTimeProgressFinishSeconds of real time have passed since entry.
		while (showCurrentProgress && currentState < 1.0f && Time.realtimeSinceStartup - currentWaitTimeProgressFinish < maxWaitTimeProgressFinishSeconds) { // max 2 seconds
			yield return new WaitForSeconds(0.1f);
		}
		RenderPlayer.renderPlayer.SetWwwLoadTime(wwwLoadTime);
		RenderPlayer.renderPlayer.SetBundleLoadTime(bundleLoadTime);
		RenderPlayer.renderPlayer.EndServiceInitDelay();
		ended = true;
	}

	public virtual void FailedToLoadCleanup(string bundleID, bool keepLoader) {
		EndLoadingPhase();
		if (keepLoader) {
			// Keeping the loader reparents it under the render player object; otherwise it is
			// destroyed at once.
			loaderObject.transform.parent = RenderPlayer.renderPlayer.transform;
		}
		else {
			DestroyImmediate(loaderObject);
		}
		RenderPlayer.offlineBundleManager.RemoveFromOfflineSet(bundleID, true);
	}
	
	
	public virtual LoaderObjectManager GetLoaderObjectManager () {
		// Reuses any manager already in the scene; otherwise creates one, placed under
		// RENDERPLAYER_MANAGER when that object exists.
		LoaderObjectManager res = FindObjectOfType<LoaderObjectManager>();
		if (!res) {
			GameObject g = new GameObject("loaderObjectManager");
			GameObject RENDERPLAYER_MANAGER = GameObject.Find("RENDERPLAYER_MANAGER");
			if (RENDERPLAYER_MANAGER) {
				g.transform.parent = RENDERPLAYER_MANAGER.transform;
			}
			if (g) {
				res = g.GetComponent<LoaderObjectManager>();
				if (!res) {
					res = g.AddComponent<LoaderObjectManager>();
				}
			}
		}
		return res;
	}

	public virtual void CreateLoader(string skin, string mainCategory, string subCategory, string projectId) {
		CreateLoader(skin, mainCategory, subCategory, projectId, true);
	}

	public virtual void CreateLoader(string skin, string mainCategory, string subCategory, string projectId, bool useLogo) {
		LoaderObjectManager manager = GetLoaderObjectManager();
		if (manager) {
			manager.SetType(skin);
			manager.Create(mainCategory, subCategory, projectId, useLogo);

			// Update and the accessors below use these cached references, so CreateLoader has to
			// run before a loading phase starts.
			loaderObject = manager.loaderGameObject;
			loadingProgressData = loaderObject.GetComponent<RenderPlayerLoadingProgressData>();
			loaderCamera = manager.GetLoaderCamera();
		}
		loadingProgressData.SetupLogo(mainCategory, subCategory, projectId);
		loaderCamera.SetEnabled(true);
	}
	
	public virtual kCameraControl GetLoaderCamera () {
		return loaderCamera;
	}

	public virtual GameObject GetLoaderObject () {
		return loaderObject;
	}

	public virtual void OnReady() {
	}
}
