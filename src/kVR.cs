/*
 * Controls entering and leaving VR mode and two panels tied to it: a first-use warning and a help
 * panel. ActivateVRMode hides windows other than players and the current page, goes full screen,
 * locks orientation, and shows the warning or, once accepted, the help. Each panel runs a fade
 * state machine: Show and Hide set FadingIn or FadingOut, and Update steps a tracked alpha by
 * fadeSpeed per second until the canvas group reaches 1 or 0, then settles in Visible or Hidden.
 * When the help has faded out and the warning is hidden or off, OnVRHelpHidden enables anaglyph
 * while still in full screen.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable, AddComponentMenu("Teltatix Assets NG/Camera/VR")]
public class kVR : kAsset
{
	public float fadeSpeed = 1.0f;

	private float vrHelpUptime = 5.0f;

	private GameObject vrUIObject;
	private GameObject vrHelpObject;
	private CanvasGroup vrHelpCanvasGroup;
	private OnScreenHelpFadingState vrHelpFadingState;
	private float vrHelpCurrentAlpha;

	private GameObject vrWarningObject;
	private CanvasGroup vrWarningCanvasGroup;
	private OnScreenHelpFadingState vrWarningFadingState;
	private float vrWarningCurrentAlpha;

	private float vrHelpVisibleCurrentTime;
	private float vrHelpVisibleStartTime;

	private float originalSkinSize;

	private GameObject virtualCameraMenu;

	private void Awake()
	{
		// Keeps the parent of the VirtualCameraMenu object so it can be shown only in VR. Start
		// hides it when kGlobals.vr is false, and OnDestroy turns it back on.
		if(FindObjectOfType<VirtualCameraMenu>() != null)
			virtualCameraMenu = FindObjectOfType<VirtualCameraMenu>().transform.parent.gameObject;
	}

	private void Start()
	{
		if(virtualCameraMenu != null && !kGlobals.vr)
			virtualCameraMenu.SetActive(false);
	}

	public virtual void Update()
	{
		// Panels are created lazily once k.temporary exists. The OnGUI path instantiates one
		// combined prefab and finds both panels by name; otherwise each panel has its own prefab,
		// recreated if it was destroyed.
		if(k.service.UsingOnGUI())
		{
			if (vrUIObject == null && k.temporary != null)
			{
				vrUIObject = (GameObject)Instantiate(Resources.Load("Prefabs/VrHelp/VR_UI", typeof(GameObject)));
				vrUIObject.transform.SetParent (k.temporary.GetObject().transform);

				vrHelpObject = GameObject.Find ("VrHelpUI");
				vrHelpCanvasGroup = vrHelpObject.GetComponent<CanvasGroup>();

				vrWarningObject = GameObject.Find ("VrWarningUI");
				vrWarningCanvasGroup = vrWarningObject.GetComponent<CanvasGroup>();
			}
		}
		else
		{
			
			if (k.temporary != null)
			{
				if (vrHelpObject == null)
				{
					vrHelpObject = (GameObject)Instantiate(Resources.Load(kConstants.VR_UI_HELP_PREFAB, typeof (GameObject)));
					vrHelpObject.transform.SetParent (k.temporary.GetObject().transform);
					vrHelpCanvasGroup = vrHelpObject.GetComponent<CanvasGroup>();
				}

				if (vrWarningObject == null)
				{
					vrWarningObject = (GameObject)Instantiate(Resources.Load(kConstants.VR_UI_WARNING_PREFAB, typeof (GameObject)));
					vrWarningObject.transform.SetParent (k.temporary.GetObject().transform);
					vrWarningCanvasGroup = vrWarningObject.GetComponent<CanvasGroup>();
				}
			}
		}

		if(vrHelpFadingState == OnScreenHelpFadingState.FadingIn)
		{
			// Completion is judged from the canvas group's alpha, which is written from
			// vrHelpCurrentAlpha further down, so the state changes one frame after the clamp hits
			// 1. With fadeSpeed 1 at 60 fps, a fade takes about 60 frames.
			if(vrHelpCanvasGroup.alpha != 1.0f)
				vrHelpCurrentAlpha = Mathf.Clamp01(vrHelpCurrentAlpha + Time.deltaTime * fadeSpeed);
			else
			{
				vrHelpFadingState = OnScreenHelpFadingState.Visible;
				vrHelpVisibleStartTime = 0;
				vrHelpVisibleCurrentTime = 0;
			}
		}
		
		if(vrHelpFadingState == OnScreenHelpFadingState.FadingOut)
		{
			if(vrHelpCanvasGroup.alpha != 0.0f)
				vrHelpCurrentAlpha = Mathf.Clamp01(vrHelpCurrentAlpha - Time.deltaTime * fadeSpeed);
			else
			{
				vrHelpFadingState = OnScreenHelpFadingState.Hidden;

				// When fading is done and vrWarning has been hidden too
				if(vrWarningFadingState == OnScreenHelpFadingState.Hidden || vrWarningFadingState == OnScreenHelpFadingState.Off)
					OnVRHelpHidden();
			}       
		}

		if(vrHelpCanvasGroup != null)
		{
			vrHelpCanvasGroup.alpha = vrHelpCurrentAlpha;

			// The panel takes input and blocks raycasts only while any part of it is visible.
			vrHelpCanvasGroup.interactable = vrHelpCanvasGroup.alpha > 0;
			vrHelpCanvasGroup.blocksRaycasts = vrHelpCanvasGroup.alpha > 0; 
		}

		// ---------------------------------------------------------------

		if(vrWarningFadingState == OnScreenHelpFadingState.FadingIn)
		{
			if(vrWarningCanvasGroup.alpha != 1.0f)
				vrWarningCurrentAlpha = Mathf.Clamp01(vrWarningCurrentAlpha + Time.deltaTime * fadeSpeed);
			else
				vrWarningFadingState = OnScreenHelpFadingState.Visible;
		}
		
		if(vrWarningFadingState == OnScreenHelpFadingState.FadingOut)
		{
			if(vrWarningCanvasGroup.alpha != 0.0f)
				vrWarningCurrentAlpha = Mathf.Clamp01(vrWarningCurrentAlpha - Time.deltaTime * fadeSpeed);
			else
				vrWarningFadingState = OnScreenHelpFadingState.Hidden;
		}
		
		if(vrWarningCanvasGroup != null)
		{
			vrWarningCanvasGroup.alpha = vrWarningCurrentAlpha;

			vrWarningCanvasGroup.interactable = vrWarningCanvasGroup.alpha > 0;
			vrWarningCanvasGroup.blocksRaycasts = vrWarningCanvasGroup.alpha > 0;
		}
	}

	public virtual void ActivateVRMode()
	{
		if(virtualCameraMenu != null)
			virtualCameraMenu.SetActive(true);

		// Hide all visible windows
		kCustomWindow[] windows = k.windowManager.GetActiveWindows();
		for (int i = 0; i < windows.Length; i++) 
		{
			if (windows[i] as kPlayer == null)	// Don't hide player
				windows[i].Hide();
		}

		// Hide page
		if (k.pageManager.GetCurrentPage()) k.pageManager.GetCurrentPage().Hide();

		k.control.SetFullScreen(true);
		k.menuButtonBar.Hide();	// Hide menu bar	
		StartCoroutine(k.screen.LockScreenOrientation());
		k.control.SetRotating(false);

		// The key holds 1 after AcceptWarning and 0 after ShowWarning; an absent key reads as 0,
		// so the first activation shows the warning.
		if(PlayerPrefs.GetInt("VRWarningAccepted") > 0)
			ShowHelp();
		else
			ShowWarning();
	}

	public virtual void DeactivateVRMode()
	{
		if(virtualCameraMenu != null)
			virtualCameraMenu.SetActive(false);

		if(k.cameraManager.GetCurrentCamera() as kCameraFirstPerson != null)
			k.virtualJoystick.AttachToCamera((kCameraFirstPerson)k.cameraManager.GetCurrentCamera());
	
		k.menuButtonBar.Show();
		StartCoroutine(k.screen.UnlockScreenOrientation());
		// Passing false keeps the warning's fade-out from calling ShowHelp, which would set
		// kGlobals.vr back to true.
		HideWarning(false);
		HideHelp();
	}

	public virtual void ShowHelp()
	{
		vrHelpFadingState = OnScreenHelpFadingState.FadingIn;
		kGlobals.vr = true;
	}

	public virtual void HideHelp()
	{
		vrHelpFadingState = OnScreenHelpFadingState.FadingOut;
	}

	public virtual void ShowWarning()
	{
		// Showing the warning clears acceptance, so it appears again on later activations until it
		// is accepted.
		PlayerPrefs.SetInt("VRWarningAccepted", 0);
		vrWarningFadingState = OnScreenHelpFadingState.FadingIn;
	}

	public virtual void HideWarning()
	{
		HideWarning(true);
	}

	public virtual void HideWarning(bool _showHelp)
	{
		vrWarningFadingState = OnScreenHelpFadingState.FadingOut;
		if(_showHelp)
			ShowHelp();
	}

	public virtual void AcceptWarning()
	{
		PlayerPrefs.SetInt("VRWarningAccepted", 1);
		HideWarning();
	}

	public virtual void OnVRHelpHidden()
	{
		// Anaglyph is enabled and a first-person camera's virtual joystick is detached only if
		// full screen is still on when the help finishes hiding.
		if(kGlobals.fullScreen)
		{
			kGlobals.vr = true;
			k.control.SetAnaglyph(true, SenderType.Setting);

			if(k.cameraManager.GetCurrentCamera() as kCameraFirstPerson != null)
				k.virtualJoystick.DetachFromCamera();
		}
	}

	public virtual void OnFullScreen(object[] _params)
	{
		// Leaving full screen (first parameter false) while VR is on turns VR off through
		// k.control.
		if(!(bool)_params[0] && kGlobals.vr)
			k.control.SetVR(false);
	}

	private void OnDestroy()
	{
		if(virtualCameraMenu != null)
			virtualCameraMenu.SetActive(true);
	}
}
