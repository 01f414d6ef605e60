using System;
using UnityEngine;

/// <summary>
/// Video player window.
/// </summary>

[Serializable]
public class VideoPlayerWindow : kWindow
{
	public GameObject videoGameObject; // Video content gameobject (link)
	[HideInInspector]
	public float videoAspectRatio; // Video aspect ratio
	[HideInInspector]
	public float screenRectAspectRatio; // Screen rect aspect ratio

	public int xmlChildIndex = 0; // Index for data XML parent
	public int contentIndex = 0; // Index for content

	int lastXmlChildIndex; // Last index for data XML parent
	int lastContentIndex; // Last index for content

	VideoPlayerBar videoPlayerBar; // Video player bar (link)

	float timeParameter = -1.0f; // Time parameter for lerping
	bool showPlayerBar = true; // Show player bar
	Texture videoTexture; // Video texture

	GUIStyle videoStyle = new GUIStyle(); // Video style

	// Temporary values
	float tempWidth;
	float tempHeight;
	int newWindowContentWidth;
	int newWindowContentHeight;
	int newMaximizedWindowContentWidth;
	int newMaximizedWindowContentHeight;
	bool switchToFullScreen = false;
	float currentSkinSize;
	Rect lastRect = new Rect();
	float elapsedTimeBetweenClicks;
	float lastClickTime;
	float currentClickTime;

	/// <summary>
	/// Gets the content rect.
	/// </summary>
	/// <returns>The content rect.</returns>
	public virtual Rect GetContentRect()
	{
		return contentRect;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		if (videoPlayerBar) { videoPlayerBar.OnVideoPlayerWindowDisable(); }
	}

	public override void Awake()
	{
		kService.events.AddToReceivers(gameObject, MessageSendingMethod.Send, false);
	}

	public virtual void Start()
	{
		videoTexture = videoGameObject.GetComponent<Renderer>().material.mainTexture;
		videoAspectRatio = (videoTexture.width * 1.0f) / (videoTexture.height * 1.0f);

		videoPlayerBar = GetComponent<VideoPlayerBar>();
		videoPlayerBar.enabled = false;
		currentSkinSize = kGlobals.skinSize;
	}

	public override void OnGUI()
	{
		base.OnGUI();

		// Calculate values for temporary windows and full screen windows
		tempWidth = kScreen.rect.width * (1f / 2f);
		// The normal window is half the screen wide, and its height follows the video's aspect.
		// For example, 1920 wide with 16:9 gives 960x540.
		tempHeight = tempWidth / videoAspectRatio;

		newWindowContentWidth = Mathf.RoundToInt(tempWidth);
		newWindowContentHeight = Mathf.RoundToInt(tempHeight);

		// Setting the correct up values
		if (currentSkinSize != kGlobals.skinSize)
		{
			// A skin size change drops full screen and starts the shrink animation from the start,
			// because the padding-based target sizes change with the skin.
			if (switchToFullScreen) { switchToFullScreen = false; timeParameter = 0; }
			currentSkinSize = kGlobals.skinSize;
		}
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		// Detects if xmlChild or contentIndex has changed during the runtime
		if (lastXmlChildIndex != xmlChildIndex || lastContentIndex != contentIndex) { ContentIndexChanged(); }

		// Calculate values for full-screen window
		newMaximizedWindowContentWidth = Mathf.FloorToInt(kScreen.rect.width - contentStyle.padding.left - contentStyle.padding.right);
		// The full-screen target fills the screen minus the header and the content padding.
		newMaximizedWindowContentHeight = Mathf.FloorToInt((kScreen.rect.height - headerRect.height - contentStyle.padding.top - contentStyle.padding.bottom));

		CalculateVideoStyle(rect);

		// Check if window is in the process of switching
		SpectateEventForFullScreenSwitch(rect);

		if (!switchToFullScreen) { FullScreenOff(); }
		else { FullScreenOn(); }
		// Draws a GUI for video window
		DrawVideoWindowGUI(rect, isRTL, eventReference);
	}

	public virtual void CalculateVideoStyle(Rect rect)
	{
		Rect controlRect = windowRect;
		controlRect.height -= rect.height;
		// Uses the aspect of the screen minus the window chrome, so the video is fitted
		// height-bound or width-bound against the space it can really fill.
		screenRectAspectRatio = (kScreen.rect.width * 1.0f) / ((kScreen.rect.height - controlRect.height) * 1.0f);

		videoStyle.normal.background = videoTexture as Texture2D;
		if (screenRectAspectRatio > videoAspectRatio)
		{
			videoStyle.fixedWidth = rect.height * videoAspectRatio;
			videoStyle.fixedHeight = rect.height;
		}
		else
		{
			videoStyle.fixedWidth = rect.width;
			videoStyle.fixedHeight = rect.width / videoAspectRatio;
		}
	}

	public virtual void SpectateEventForFullScreenSwitch(Rect rect)
	{
		if (Event.current.type == EventType.MouseDown && Event.current.button == 0)
		{
			// Clicks are ignored during a resize. timeParameter is -1 before any switch and above
			// 1 once the animation has finished.
			if (timeParameter == -1 || timeParameter > 1)
			{
				SetUpFullScreenSwitcher(rect);
			}
		}
	}

	public virtual void SetUpFullScreenSwitcher(Rect rect)
	{
		// Checking for double click
		if (lastClickTime != 0) { currentClickTime = Time.realtimeSinceStartup; elapsedTimeBetweenClicks = currentClickTime - lastClickTime; }
		lastClickTime = Time.realtimeSinceStartup;

		// A double click is two clicks less than 0.2 s apart, with the second inside the video
		// rect, and it toggles full screen.
		if (elapsedTimeBetweenClicks != 0 && elapsedTimeBetweenClicks < 0.2f && rect.Contains(Event.current.mousePosition))
		{
			switchToFullScreen = !switchToFullScreen;
			timeParameter = 0;
		}
	}

	public virtual void FullScreenOff()
	{
		// Executed when window changes its size to that appropriate for zoom = 1
		if (timeParameter < 1 && timeParameter != -1)
		{
			// Both animations last about 1/0.9 ≈ 1.1 s, because timeParameter goes from 0 to 1 at
			// 0.9 per second.
			timeParameter += Time.deltaTime * 0.9f;
			ResizeToContentSize(Mathf.FloorToInt(Mathf.Lerp(newMaximizedWindowContentWidth, newWindowContentWidth, timeParameter)), Mathf.FloorToInt(Mathf.Lerp(newMaximizedWindowContentHeight, newWindowContentHeight, timeParameter)));
		}
		else
		{
			ResizeToContentSize(newWindowContentWidth, newWindowContentHeight);
		}
	}

	public virtual void FullScreenOn()
	{
		// Executed when window changes its size to that appropriate for zoom = 0
		if (timeParameter < 1)
		{
			timeParameter += Time.deltaTime * 0.9f;
			// The window is moved while either coordinate differs from the screen corner, so it
			// ends at the top-left corner.
			if (windowRect.y != kScreen.rect.top || windowRect.x != kScreen.rect.left)
			{
				windowRect.y = Mathf.Lerp(windowRect.y, kScreen.rect.top, timeParameter);
				windowRect.x = Mathf.Lerp(windowRect.x, kScreen.rect.left, timeParameter);
			}
			ResizeToContentSize(Mathf.FloorToInt(Mathf.Lerp(newWindowContentWidth, newMaximizedWindowContentWidth, timeParameter)), Mathf.FloorToInt(Mathf.Lerp(newWindowContentHeight, newMaximizedWindowContentHeight, timeParameter)));
		}
		else
		{
			ResizeToContentSize(newMaximizedWindowContentWidth, newMaximizedWindowContentHeight);
		}
	}

	public virtual void DrawVideoWindowGUI(Rect rect, bool isRTL, Event eventReference)
	{
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box("", videoStyle, new GUILayoutOption[] { });
		// The rect is only valid after layout, so it is taken on Repaint and reused for the bar on
		// other event passes.
		if (Event.current.type == EventType.Repaint) { lastRect = GUILayoutUtility.GetLastRect(); }
		if (showPlayerBar)
		{
			videoPlayerBar.Content(lastRect, isRTL, eventReference, windowRect, headerRect);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
	}

	public override void Update()
	{
		base.Update();

		// The bar is hidden during a resize animation so it does not lag behind a changing rect.
		if (timeParameter > 1 || timeParameter == -1) { showPlayerBar = true; }
		else { showPlayerBar = false; }
	}

	void GetWindowTitle()
	{
		title = "...";
		XMLNode data = null;

		// Looks up the parent node's title first, then lets the child node's title replace it if
		// one exists. A failed lookup keeps the title from the earlier step or the "..."
		// placeholder.
		try
		{
			data = GetNode(false);
			title = data.attributes["cim"] ?? "";
			if (k.data.IsRightToLeft()) { title = kConverter.TextToRTL(title); }
		}
		catch (Exception) { }

		try
		{
			data = GetNode(true);
			title = data.attributes["cim"] ?? "";
			if (k.data.IsRightToLeft()) { title = kConverter.TextToRTL(title); }
		}
		catch (Exception) { }
	}

	/// <summary>
	/// Gets the XML node.
	/// </summary>
	/// <returns>The XML node.</returns>
	/// <param name="includeChildren">if set to <c>true</c> include children.</param>
	XMLNode GetNode(bool includeChildren)
	{
		int i = 0;
		XMLNode data = kData.language.dataXML.children[xmlChildIndex];

		if (includeChildren)
		{
			if (data != null && data.children.Length != 0)
			{
				// When contentIndex is within range the loop runs only once. Otherwise the parent
				// node is returned.
				for (i = 0; i < data.children.Length; i++)
				{
					if (data.children.Length > contentIndex)
					{
						data = data.children[contentIndex];
						break;
					}
				}
			}
		}

		return data;
	}

	public virtual void ContentIndexChanged()
	{
		lastXmlChildIndex = xmlChildIndex;
		lastContentIndex = contentIndex;

		GetWindowTitle();
	}

	public override void OnLanguageChanged(object[] _params)
	{
		if (initialized) { GetWindowTitle(); }
	}
}
