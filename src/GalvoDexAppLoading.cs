/*
 * Drives a full-screen loading panel that fades in when loading starts and out when it ends, and
 * that shows a spinner, an error panel or an offline main page depending on how long the load has
 * run. In auto mode, Update compares app.manager.IsLoading() with the local loading flag each
 * frame and calls LoadingPanelIn or LoadingPanelOut when they differ. The loading and animating
 * flags gate every fade. A fade requested while another is running is stored in requiredState and
 * replayed once TransitionFinishedCallback clears animating. ResetLoading restarts the timer, and
 * Update compares that timer with circleTime, netCheckingTime and loadingTimeTreshold.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

[System.Serializable]
public partial class GalvoDexAppLoading : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public bool autoMode;

	/// <summary>
	/// Seconds of loading after which the error panel appears if the internet is online but fewer
	/// than half a page of tiles have loaded; ResetLoading restores it from the modifier and
	/// OnRestartLoading moves it past the current timer.
	/// </summary>
	public float loadingTimeTreshold = 180.0f;
	public float loadingTimeTresholdModifier = 180.0f;

	/// <summary>
	/// Seconds of loading after which a missing internet connection shows the error panel, or opens
	/// the offline main page when offline downloads exist and offline mode is enabled.
	/// </summary>
	public float netCheckingTime = 10.0f;
	public float netCheckingTimeModifier = 10.0f;

	/// <summary>
	/// Grace period in seconds before the spinner appears, so shorter loads never show it.
	/// </summary>
	public float circleTime = 0.2f;

	public GameObject loadingPanel;
	public GameObject loadingCircle;
	public GameObject loadingError;

	private UnityEngine.UI.Image background;
	/// <summary>
	/// Desired background state; SetBackground only records it, and the alpha and raycast blocking
	/// are applied by Update in auto mode or at once by SetBackgroundImmediate.
	/// </summary>
	private bool backgroundActive = true;

	private CanvasGroup backgroundCanvasGroup;

	private float timer;

	/// <summary>
	/// Stays true until the first fade-out, so the grace-period branch in Update does not touch the
	/// spinner or error panel during the very first load.
	/// </summary>
	private bool firstLoad = true;

	private GalvoDexAppAnimation appAnimation;

	private Color tempColor;

	/// <summary>
	/// Fade request that arrived while a fade was running; Update replays it once loading and
	/// animating are both false.
	/// </summary>
	private LoadingScreenState requiredState = LoadingScreenState.None;
	private bool loading;
	private bool animating;
	/// <summary>
	/// Set by SetBackgroundImmediate so the next ResetLoading keeps the background just applied
	/// instead of switching it back on.
	/// </summary>
	private bool forceBackgroundOnNextReset;
	/// <summary>
	/// While set, SetBackground(false) and SetBackgroundImmediate(false) are ignored; Update clears
	/// it as soon as the manager reports no loading.
	/// </summary>
	private bool forceBackground;

	[Space(10)]
	private bool offlineModeInitialized;

	private bool loadTimeReduced;

	public virtual void ForceBackgrounUntilAllLoadingFinished()
	{
		forceBackground = true;
	}

	public virtual void SetBackground(bool b)
	{
		// Turning the background on always passes; turning it off is skipped while forceBackground
		// is set.
		if(b || (!b && !forceBackground))
		{
			// The cached components are fetched again if they were destroyed or never cached.
			if(!background || !backgroundCanvasGroup)
			{
				background = loadingPanel.GetComponent<UnityEngine.UI.Image>();
				backgroundCanvasGroup = loadingPanel.GetComponent<CanvasGroup>();
			}
			backgroundActive = b;
			return;
		}
	}

	public virtual System.Collections.IEnumerator SetBackgroundImmediate(bool b)
	{
		if(!background || !backgroundCanvasGroup)
		{
			background = loadingPanel.GetComponent<UnityEngine.UI.Image>();
			backgroundCanvasGroup = loadingPanel.GetComponent<CanvasGroup>();
		}
		if(b || (!b && !forceBackground))
		{
			backgroundActive = b;
			tempColor = background.color;
			if(backgroundActive)
			{
				tempColor.a = 1.0f;
				backgroundCanvasGroup.blocksRaycasts = true;
			}
			else
			{
				tempColor.a = 0.0f;
				backgroundCanvasGroup.blocksRaycasts = false;
			}
			background.color = tempColor;
			// Makes the next ResetLoading skip its SetBackground(true), so a fade-in right after
			// this call keeps the background chosen here.
			forceBackgroundOnNextReset = true;
		}
		// Waits one frame before the calling coroutine continues.
		yield return null;
	}

	public virtual bool GetBackground()
	{
		return backgroundActive;
	}

	public virtual void Awake()
	{
		background = loadingPanel.GetComponent<UnityEngine.UI.Image>();
		backgroundCanvasGroup = loadingPanel.GetComponent<CanvasGroup>();
		// Creates a separate animator object under the canvas found by name; that canvas must
		// already exist when Awake runs, because its transform is read directly.
		GameObject animationObject = new GameObject("LOADING_ANIM");
		animationObject.transform.SetParent(GameObject.Find("galvoDexFreeViewCanvas").transform, false);
		appAnimation = animationObject.AddComponent<GalvoDexAppAnimation>();
		// A panel that starts out visible is made fully opaque and begins a loading cycle with a
		// soft reset, so it is not faded from zero.
		if(loadingPanel.activeInHierarchy)
		{
			loadingPanel.GetComponent<CanvasGroup>().alpha = 1;
			ResetLoading(true);
		}
	}

	public virtual void Update()
	{
		if(autoMode)
		{
			if(app.manager.IsLoading() && !loading)
			{
				LoadingPanelIn();
			}
			else if(!app.manager.IsLoading() && loading)
			{
				LoadingPanelOut();
			}
			// Applies the background state recorded by SetBackground on every frame.
			tempColor = background.color;
			if(backgroundActive)
			{
				tempColor.a = 1.0f;
				backgroundCanvasGroup.blocksRaycasts = true;
			}
			else
			{
				tempColor.a = 0.0f;
				backgroundCanvasGroup.blocksRaycasts = false;
			}
			background.color = tempColor;
			// If the panel was deactivated while still marked as loading, the flag is cleared so a
			// later load can fade it in again.
			if((!app.manager.IsLoading()) && (loading) && !loadingPanel.activeInHierarchy)
			{
				loading = false;
			}
		}
		if(loading)
		{
			timer += Time.deltaTime;
			// Within the grace period the spinner and error panel are hidden, except on the first
			// load, where ResetLoading has already hidden them.
			if(timer < circleTime)
			{
				if(!firstLoad)
				{
					loadingCircle.SetActive(false);
					loadingError.SetActive(false);
				}
			}
			else if((timer > netCheckingTime) && !app.server.internet.online && app.offline.GetHasOfflineDownloads() && !offlineModeInitialized && app.offline.offlineModeEnabled)
			{
				// Offline fallback: past netCheckingTime, with no internet, offline downloads
				// present and offline mode enabled, the offline main page is loaded once.
				Debug.Log("Offline mód aktiválva");
				offlineModeInitialized = true;
				app.offline.LoadOfflineMainPage();
			}
			else if(!offlineModeInitialized)
			{
				// With no internet past netCheckingTime and no offline fallback, the error panel
				// replaces the spinner.
				if((timer > netCheckingTime) && !app.server.internet.online)
				{
					loadingCircle.SetActive(false);
					loadingError.SetActive(true);
				}
				else if((timer > loadingTimeTreshold) && app.server.internet.online && app.manager.imageLoadedCount < app.manager.numberOfTilesPerPage/2)
				{
					// Online but too slow: past loadingTimeTreshold with fewer than half the
					// page's tiles loaded shows the error over an opaque background. For example,
					// 20 tiles per page gives 20/2 = 10, so 9 loaded images trigger it; with 7
					// tiles, integer division gives 3.
					loadingCircle.SetActive(false);
					tempColor = background.color;
					tempColor.a = 1.0f;
					background.color = tempColor;
					loadingError.SetActive(true);
				}
				else if(timer > circleTime)
				{
					loadingCircle.SetActive(true);
					loadingError.SetActive(false);
				}
			}
		}
		// A queued fade request is replayed only when neither a load nor a fade is in progress,
		// and is then cleared.
		if(!loading && !animating && requiredState != LoadingScreenState.None)
		{
			if(requiredState == LoadingScreenState.In)
			{
				LoadingPanelIn();
			}
			else
			{
				LoadingPanelOut();
			}
			requiredState = LoadingScreenState.None;
		}
		if(forceBackground && (!app.manager.IsLoading()))
		{
			forceBackground = false;
		}
	}

	/// <summary>
	/// Starts a new loading cycle: the timer and both thresholds are restored from their modifiers,
	/// the spinner and error panel are hidden and the panel is activated. A hard reset also sets
	/// the panel alpha to zero, so the next fade starts from transparent.
	/// </summary>
	public virtual void ResetLoading(bool softReset)
	{
		if(!softReset)
		{
			loadingPanel.GetComponent<CanvasGroup>().alpha = 0;
		}
		timer = 0.0f;
		loadingTimeTreshold = loadingTimeTresholdModifier;
		netCheckingTime = netCheckingTimeModifier;
		if(!forceBackgroundOnNextReset)
		{
			SetBackground(true);
			loadingPanel.GetComponent<CanvasGroup>().blocksRaycasts = true;
		}
		else
		{
			forceBackgroundOnNextReset = false;
		}
		loadingCircle.SetActive(false);
		loadingError.SetActive(false);
		loading = true;
		animating = false;
		loadingPanel.SetActive(true);
	}

	private void LoadingPanelIn()
	{
		LoadingPanelIn(0.1f);
	}

	private void LoadingPanelIn(float time)
	{
		// A fade starts only from the idle state. A request made during another fade is queued,
		// and a request made while already loading and idle is dropped.
		if(!loading && !animating)
		{
			// The hard reset sets alpha to 0, so Fade animates from 0 to 1.
			ResetLoading(false);
			animating = true;
			loading = true;
			appAnimation.Fade(loadingPanel,time,1.0f);
		}
		else if(animating)
		{
			requiredState = LoadingScreenState.In;
		}
	}

	private void LoadingPanelOut()
	{
		LoadingPanelOut(0.1f);
	}

	private void LoadingPanelOut(float time)
	{
		// The panel stays up while the manager is still loading or while either update dialog is
		// open.
		if(!app.manager.IsLoading() && 
		   !app.server.commonUpdateDialog.activeSelf && 
		   !app.server.criticalUpdateDialog.activeSelf)
		{
			if(loading && !animating)
			{
				animating = true;
				loading = false;
				// After the first completed load, the grace period hides the spinner and error
				// panel at the start of each cycle.
				firstLoad = false;
				appAnimation.Fade(loadingPanel,time,0.0f);
			}
			else if(animating)
			{
				requiredState = LoadingScreenState.Out;
			}
		}
		else if(!app.server.commonUpdateDialog.activeSelf && 
		        !app.server.criticalUpdateDialog.activeSelf)
		{
			// Logged only when loading is still in progress and no update dialog is open.
			RenderSharp.Debug.Log("Még töltünk");
		}
	}

	/// <summary>
	/// Retries the load: both thresholds move ahead of the current timer, the spinner is shown over
	/// an opaque background and the manager is asked to restart. For example, at timer 185 with a
	/// modifier of 180, the load threshold becomes 365.
	/// </summary>
	public virtual void OnRestartLoading()
	{
		// These are offset from the current timer value, since Update compares them to the timer,
		// which counts up from zero since the last reset.
		netCheckingTime = timer + netCheckingTimeModifier;
		loadingTimeTreshold = timer + loadingTimeTresholdModifier;
		loadingCircle.SetActive(true);
		tempColor = background.color;
		tempColor.a = 1.0f;
		background.color = tempColor;
		loadingError.SetActive(false);
		app.manager.RestartLoading();
	}

	public virtual void TransitionFinishedCallback(GameObject go)
	{
		// Only the loading panel's own fade ends the animating state; callbacks for other objects
		// are ignored.
		if(go == loadingPanel.gameObject)
		{
			animating = false;
		}
	}

	/// <summary>
	/// Switches the more button between its normal and spinner look; exceptions from the child
	/// lookups are logged instead of propagated.
	/// </summary>
	public virtual void LoadMore(bool isLoading)
	{
		if(app.controller.moreButton)
		{
			try
			{
				m3DStatic.FindObject(app.controller.moreButton,"More").GetComponent<Button>().interactable = !isLoading;

				m3DStatic.FindObject(app.controller.moreButton,"load_more_big").SetActive(!isLoading);
				m3DStatic.FindObject(app.controller.moreButton,"LoadingCircle").SetActive(isLoading);
			}
			catch (System.Exception e)
			{
				RenderSharp.Debug.LogError (e);
			}
		}
	}

	/// <summary>
	/// Lets a coroutine wait, polling every 0.1 seconds, until the current fade finishes; it
	/// returns at once when no fade is running.
	/// </summary>
	public virtual System.Collections.IEnumerator WaitForLoadingPanel()
	{
		while(animating)
		{
			yield return new WaitForSeconds(0.1f);
		}
	}
}
