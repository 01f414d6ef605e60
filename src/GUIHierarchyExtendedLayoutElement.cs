/*
 * Sizes a hierarchy window from its measured content and keeps its layout components in step with
 * whether that content scrolls. Start caches the window and its layout pieces, adding
 * ContentSizeFitter components where none exist. Each frame, Update reacts to a change of the
 * scrollable flag by moving the content wrapper between the scroll rect and the body content.
 * LateUpdate then measures the content in skin units and, on a change, rewrites the window's
 * layout element settings. SetManager must be called first, since measuring divides by the
 * manager's skin size and is skipped until a manager is set.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GUIHierarchyExtendedLayoutElementEditorStruct
{
	public bool updateReferenceSettings = false;
}

[System.Serializable]
[ExecuteInEditMode()]
public class GUIHierarchyExtendedLayoutElement : MonoBehaviour
{
	[HideInInspector()]
	public string additionalProperties = "";
	
	public GUIHierarchyExtendedLayoutElementEditorStruct editor = new GUIHierarchyExtendedLayoutElementEditorStruct();
	
	/// <summary>
	/// A value of -1 marks a size not yet known or not set; the "&gt; -1" checks below rely on
	/// this, and MakeEven leaves -1 unchanged.
	/// </summary>
	public float minWidth = -1.0f;
	public float minHeight = -1.0f;
	public float maxWidth = -1.0f;
	public float maxHeight = -1.0f;
	public float maxContentWidth = -1.0f;
	public float maxContentHeight = -1.0f;
	public float preferredWidth = -1.0f;
	public float preferredHeight = -1.0f;
	public float flexibleWidth = -1.0f;
	public float flexibleHeight = -1.0f;
	public float contentWidth = -1.0f;
	public float contentHeight = -1.0f;
	public bool scrollableContent = false;
	
	protected GUIHierarchyWindow guiHierarchyWindow = null;
	
	protected GUIHierarchyElementLayoutGroupSettings windowVerticalLayoutGroupSettings = null;
	protected GUIHierarchyElementLayoutElementSettings windowLayoutElementSettings = null;
	protected ContentSizeFitter windowContentSizeFitter = null;
	protected ContentSizeFitter contentWrapperContentSizeFitter = null;
	protected VerticalLayoutGroup contentWrapperVerticalLayoutGroup = null;
	
	protected GUIHierarchyElementLayoutElementSettings bodyLayoutElementSettings = null;
	
	protected GUIHierarchyElementLayoutGroupSettings bodyContentVerticalLayoutGroupSettings = null;
	protected ContentSizeFitter bodyContentContentSizeFitter = null;
	protected GUIHierarchyElementLayoutElementSettings bodyContentLayoutElementSettings = null;
	
	protected bool doClampContentPosition = true;
	
	/// <summary>
	/// Holds the flag as it was last applied, so Update can detect an inspector or script change to
	/// scrollableContent.
	/// </summary>
	protected bool lastScrollableContent = false;
	
	protected GUIHierarchyExtendedLayoutReferenceSettings lastReferenceWidth;
	protected GUIHierarchyExtendedLayoutReferenceSettings lastReferenceHeight;

	protected bool contentSizeChange = false;
	protected bool doResetContentPosition = false;

	protected float lastWidth = 0;
	protected float lastHeight = 0;
	protected float currentWidth = 0;
	protected float currentHeight = 0;

	protected GUIHierarchyManager manager;

	private Vector2 tmpV2;
	
	//Public
	public virtual void Start()
	{
		// With ExecuteInEditMode this also runs in the editor, so references are built while
		// editing the scene.
		UpdateReferences();
	}
	
	public virtual void Update()
	{
		// Toggling only on change keeps reparenting and component activation out of the per-frame
		// path.
		if(scrollableContent != lastScrollableContent)
		{
			UpdateScrollableContent();
			lastScrollableContent = scrollableContent;
		}
	}

	public virtual void LateUpdate()
	{
		// Measuring runs in LateUpdate, after any Update in this frame has reparented the content
		// for a scrollable change.
		UpdateContentSize();
	}
	
	public virtual void UpdateContentSize()
	{
		// Nothing is measured until a manager is set, because the sizes are divided by its skin
		// size.
		if(guiHierarchyWindow != null && guiHierarchyWindow.bodyContent != null && manager != null)
		{
			contentWidth = 0;
			contentHeight = 0;
			contentSizeChange = false;
			
			if(guiHierarchyWindow != null && guiHierarchyWindow.contentWrapper != null)
			{
				// The content wrapper's VerticalLayoutGroup is looked up once and cached; if there
				// is none, the wrapper's current rect size is used instead of its preferred size.
				if(contentWrapperVerticalLayoutGroup == null)
				{
					contentWrapperVerticalLayoutGroup = guiHierarchyWindow.contentWrapper.GetComponent<VerticalLayoutGroup>();
				}

				if(contentWrapperVerticalLayoutGroup != null)
				{
					contentWidth = contentWrapperVerticalLayoutGroup.preferredWidth / manager.skinSize;
					contentHeight = contentWrapperVerticalLayoutGroup.preferredHeight / manager.skinSize;
				}
				else
				{
					contentWidth = guiHierarchyWindow.contentWrapper.rectTransform.rect.width / manager.skinSize;
					contentHeight = guiHierarchyWindow.contentWrapper.rectTransform.rect.height / manager.skinSize;
				}
			}

			// Height is rounded up to an even whole number before comparing, and the stored
			// maximum is rounded the same way, so an unchanged height never counts as a change.
			contentHeight = MakeEven(contentHeight);

			// A width of 0 is ignored. The window is told of the change only when an earlier width
			// exists, so the first measurement from -1 is stored without a notice; old and new
			// outer widths are never below minWidth.
			if(contentWidth > 0 && maxContentWidth != contentWidth && guiHierarchyWindow.widthReference == GUIHierarchyWindowSizeReference.Content)
			{
				if(maxContentWidth > -1)
				{
					if(guiHierarchyWindow.testMode)
					{
						RenderSharp.Debug.Log("" + gameObject.name +  " - Content Width Change! " + maxContentWidth + " -> " + contentWidth);
					}

					guiHierarchyWindow.UpdateWidthChange(
						Mathf.Max(maxContentWidth + guiHierarchyWindow.GetContentOuterWidth(), minWidth),
						Mathf.Max(contentWidth + guiHierarchyWindow.GetContentOuterWidth(), minWidth)
					);
				}

				maxContentWidth = contentWidth;
				contentSizeChange = true;
			}
			
			if(contentHeight > 0 && maxContentHeight != contentHeight && guiHierarchyWindow.heightReference == GUIHierarchyWindowSizeReference.Content)
			{
				if(maxContentHeight > -1)
				{
					if(guiHierarchyWindow.testMode)
					{
						RenderSharp.Debug.Log("" + gameObject.name +  " - Content Height Change! " + maxContentHeight + " -> " + contentHeight);
					}
					
					guiHierarchyWindow.UpdateHeightChange(
						Mathf.Max(maxContentHeight + guiHierarchyWindow.GetContentOuterHeight(), guiHierarchyWindow.GetMinimumHeight()),
						Mathf.Max(contentHeight + guiHierarchyWindow.GetContentOuterHeight(), minHeight)
					);
				}

				maxContentHeight = contentHeight;
				// Rounding again keeps maxContentHeight even, which matches the already even
				// contentHeight so the next frame's comparison is stable.
				maxContentHeight = MakeEven(maxContentHeight);
				contentSizeChange = true;
			}

			if(contentSizeChange)
			{
				UpdateReferenceSettings();
			}
		}
	}
	
	public virtual void UpdateScrollableContent()
	{
		// The flag is passed to the window first so its core layout group settings match the new
		// mode before the content moves.
		if(guiHierarchyWindow != null && guiHierarchyWindow.bodyContent != null && guiHierarchyWindow.windowScrollRect != null)
		{
			guiHierarchyWindow.SetScrollableContent(scrollableContent);
			guiHierarchyWindow.SetupCoreLayoutGroupSettings();

			if(scrollableContent)
			{
				if(!guiHierarchyWindow.windowScrollRect.gameObject.activeSelf)
				{
					guiHierarchyWindow.windowScrollRect.gameObject.SetActive(true);
					guiHierarchyWindow.windowScrollRect.scrollShadowTop.gameObject.SetActive(true);
					guiHierarchyWindow.windowScrollRect.scrollShadowBottom.gameObject.SetActive(true);
				}
				
				// The content wrapper moves under the scroll rect's own content wrapper when
				// scrolling, and back under the body content otherwise.
				guiHierarchyWindow.contentWrapper.SetParent(guiHierarchyWindow.windowScrollRect.contentWrapper.rectTransform);
			}
			else
			{
				if(guiHierarchyWindow.windowScrollRect.gameObject.activeSelf)
				{
					guiHierarchyWindow.windowScrollRect.gameObject.SetActive(false);
					guiHierarchyWindow.windowScrollRect.scrollShadowTop.gameObject.SetActive(false);
					guiHierarchyWindow.windowScrollRect.scrollShadowBottom.gameObject.SetActive(false);
				}
				
				guiHierarchyWindow.contentWrapper.SetParent(guiHierarchyWindow.bodyContent.rectTransform);
			}

			UpdateReferenceSettings();

			// The scroll position is reset to 1 here only when the scroll rect does not already
			// reset itself on a content change.
			if(guiHierarchyWindow != null && guiHierarchyWindow.windowScrollRect != null && !guiHierarchyWindow.windowScrollRect.autoResetAtContentChange)
			{
				guiHierarchyWindow.windowScrollRect.ResetContentPosition(1);
			}
		}
	}

	public virtual void UpdateReferenceSettings()
	{
		if(guiHierarchyWindow != null && windowLayoutElementSettings != null && windowContentSizeFitter != null && contentWrapperContentSizeFitter != null)
		{
			// The size before this update, taken as the larger of preferred and minimum, is kept
			// so the scroll rect can be told how much the height changed.
			lastWidth = Mathf.Max(windowLayoutElementSettings.preferredWidth, windowLayoutElementSettings.minWidth);
			lastHeight = Mathf.Max(windowLayoutElementSettings.preferredHeight, windowLayoutElementSettings.minHeight);
			
			if(guiHierarchyWindow.widthReference == GUIHierarchyWindowSizeReference.Window)
			{
				windowLayoutElementSettings.preferredWidth = Mathf.Max(guiHierarchyWindow.width, guiHierarchyWindow.GetMinimumContentWidth());
			}
			
			// With content as the width reference, the window width is the measured content width
			// plus the content's outer width, once a content width is known.
			if(guiHierarchyWindow.widthReference == GUIHierarchyWindowSizeReference.Content && maxContentWidth > -1)
			{
				windowLayoutElementSettings.preferredWidth = maxContentWidth + guiHierarchyWindow.GetContentOuterWidth();
			}
			
			if(preferredWidth < 0)
			{
				preferredWidth = windowLayoutElementSettings.preferredWidth;
			}

			
			// The minimum width follows the header's minimum width and overwrites any earlier
			// minWidth.
			minWidth = guiHierarchyWindow.GetMinimumHeaderWidth();

			if(minWidth > -1)
			{
				windowLayoutElementSettings.minWidth = minWidth;
			}

			minHeight = guiHierarchyWindow.GetMinimumHeight();

			if(minHeight > -1)
			{
				windowLayoutElementSettings.minHeight = minHeight;
			}

			maxHeight = guiHierarchyWindow.GetMaximumHeight();
			maxHeight = MakeEven(maxHeight);
			
			// Height is capped by the window's maximum only when scrolling. Example: maxHeight
			// 400, maxContentHeight 600 and outer height 40 give min(400, 640) = 400 when
			// scrollable, and 640 otherwise.
			if(maxHeight > -1 && maxContentHeight > -1 && scrollableContent)
			{
				preferredHeight = Mathf.Min(maxHeight, maxContentHeight + guiHierarchyWindow.GetContentOuterHeight());
			}
			else
			{
				preferredHeight = maxContentHeight + guiHierarchyWindow.GetContentOuterHeight();
			}

			preferredHeight = MakeEven(preferredHeight);
			windowLayoutElementSettings.preferredHeight = preferredHeight;
			
			if(preferredHeight < 0)
			{
				preferredHeight = windowLayoutElementSettings.preferredHeight;
			}
			
			windowLayoutElementSettings.preferredWidth = MakeEven(windowLayoutElementSettings.preferredWidth);
			windowLayoutElementSettings.preferredHeight = MakeEven(windowLayoutElementSettings.preferredHeight);
			
			// The window's anchored position is floored to whole units so it sits on whole pixels;
			// together with the even sizes this keeps edges off half-pixel positions.
			tmpV2 = guiHierarchyWindow.rectTransform.anchoredPosition;
			tmpV2.x = Mathf.Floor(guiHierarchyWindow.rectTransform.anchoredPosition.x);
			tmpV2.y = Mathf.Floor(guiHierarchyWindow.rectTransform.anchoredPosition.y);
			guiHierarchyWindow.rectTransform.anchoredPosition = tmpV2;
			
			guiHierarchyWindow.SetLayoutElement(windowLayoutElementSettings);
			
			// The window's ContentSizeFitter sizes it to the preferred sizes just written into its
			// layout element.
			windowContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			windowContentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

			// When the header needs more width than the content, or the width follows the window,
			// the wrapper is left unconstrained horizontally so it takes the window's width
			// instead of shrinking to its content.
			if(minWidth > maxContentWidth || guiHierarchyWindow.widthReference == GUIHierarchyWindowSizeReference.Window)
			{
				contentWrapperContentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			}
			else
			{
				contentWrapperContentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
			}
			
			SetupWindowLayout(scrollableContent);
			
			if(guiHierarchyWindow.windowScrollRect != null)
			{
				guiHierarchyWindow.windowScrollRect.ClampContentPosition();
			}
			
			currentWidth = Mathf.Max(windowLayoutElementSettings.preferredWidth, windowLayoutElementSettings.minWidth);
			currentHeight = Mathf.Max(windowLayoutElementSettings.preferredHeight, windowLayoutElementSettings.minHeight);

			// The scroll rect gets the before and after heights here only when it does not track
			// height changes itself.
			if(guiHierarchyWindow.windowScrollRect != null && !guiHierarchyWindow.windowScrollRect.autoUpdateHeightChange)
			{
				guiHierarchyWindow.windowScrollRect.UpdateHeightChange(lastHeight, currentHeight);
			}
		}

		// This block runs even when the layout references are missing, so clamping still happens
		// once a scroll rect exists.
		if(guiHierarchyWindow != null && guiHierarchyWindow.windowScrollRect != null)
		{
			if(doResetContentPosition && !guiHierarchyWindow.windowScrollRect.autoResetAtContentChange)
			{
				guiHierarchyWindow.windowScrollRect.ResetContentPosition(1);
			}

			if(doClampContentPosition)
			{
				guiHierarchyWindow.windowScrollRect.ClampContentPosition(1);
			}
		}
	}
	
	public virtual float MakeEven(float number)
	{
		// Rounds up, then adds 1 to odd values: 5.2 becomes 6 and 6.5 becomes 7 and then 8. -1 is
		// left as is, so the unset marker survives.
		number = Mathf.Ceil(number);
		
		if(number != -1 && number % 2 != 0)
		{
			number++;
		}
		
		return number;
	}

	public virtual void SetupWindowLayout(bool scrollableContent)
	{
		// Body content children are always forced to full width; default settings are created when
		// the body content has none.
		bodyContentVerticalLayoutGroupSettings = guiHierarchyWindow.bodyContent.GetBaseVerticalLayoutGroup();
		
		if(bodyContentVerticalLayoutGroupSettings == null)
		{
			bodyContentVerticalLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
		}

		bodyContentVerticalLayoutGroupSettings.childForceExpandWidth = true;
		guiHierarchyWindow.bodyContent.SetVerticalLayoutGroup(bodyContentVerticalLayoutGroupSettings);
		
		// The body content's ContentSizeFitter is fetched or added once and then reused.
		if(bodyContentContentSizeFitter == null)
		{
			bodyContentContentSizeFitter = guiHierarchyWindow.bodyContent.gameObject.GetComponent<ContentSizeFitter>();
			
			if(bodyContentContentSizeFitter == null)
			{
				bodyContentContentSizeFitter = guiHierarchyWindow.bodyContent.gameObject.AddComponent<ContentSizeFitter>();
			}
		}
		
		bodyContentContentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		bodyContentContentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		
		if(scrollableContent)
		{
			// While scrolling, the fitter is off and body and body content ask for a very large
			// preferred height, so the layout hands them all available height instead of sizing
			// them to their content.
			bodyContentContentSizeFitter.enabled = false;
			
			bodyLayoutElementSettings = guiHierarchyWindow.body.GetBaseLayoutElement();
			bodyLayoutElementSettings.preferredHeight = 9999f;
			guiHierarchyWindow.body.SetLayoutElement(bodyLayoutElementSettings);
			
			bodyContentLayoutElementSettings = guiHierarchyWindow.bodyContent.GetBaseLayoutElement();
			bodyContentLayoutElementSettings.preferredHeight = 9999f;
			guiHierarchyWindow.bodyContent.SetLayoutElement(bodyContentLayoutElementSettings);
		}
		else
		{

			// Without scrolling, the fitter sizes the body content to its content, and -1 leaves
			// the preferred height unset on both elements.
			bodyContentContentSizeFitter.enabled = true;
			
			bodyLayoutElementSettings = guiHierarchyWindow.body.GetBaseLayoutElement();
			bodyLayoutElementSettings.preferredHeight = -1f;
			guiHierarchyWindow.body.SetLayoutElement(bodyLayoutElementSettings);
			
			bodyContentLayoutElementSettings = guiHierarchyWindow.bodyContent.GetBaseLayoutElement();
			bodyContentLayoutElementSettings.preferredHeight = -1f;
			guiHierarchyWindow.bodyContent.SetLayoutElement(bodyContentLayoutElementSettings);
		}
	}

	public virtual void UpdateReferences()
	{
		if(guiHierarchyWindow == null)
		{
			// The window is expected on the same GameObject; the element registers itself with it
			// and copies its scrollable flag into both fields so the next Update sees no change.
			guiHierarchyWindow = gameObject.GetComponent<GUIHierarchyWindow>();
			guiHierarchyWindow.SetGUIHierarchyExtendedLayoutElement(this);

			scrollableContent = guiHierarchyWindow.GetScrollableContent();
			lastScrollableContent = scrollableContent;

			guiHierarchyWindow.SetupCoreLayoutGroupSettings();
		}
		
		if(guiHierarchyWindow != null && guiHierarchyWindow.body != null && guiHierarchyWindow.bodyContent != null)
		{
			// Each cached setting or component is fetched only while still null; when the window
			// has none, default settings are created or a new ContentSizeFitter is added.
			if(windowLayoutElementSettings == null)
			{
				windowLayoutElementSettings = guiHierarchyWindow.GetBaseLayoutElement();
				
				if(windowLayoutElementSettings == null)
				{
					windowLayoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
				}
			}
			
			if(windowVerticalLayoutGroupSettings == null)
			{
				windowVerticalLayoutGroupSettings = guiHierarchyWindow.GetBaseVerticalLayoutGroup();
				
				if(windowVerticalLayoutGroupSettings == null)
				{
					windowVerticalLayoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
				}

				windowVerticalLayoutGroupSettings.childForceExpandWidth = true;
				guiHierarchyWindow.SetVerticalLayoutGroup(windowVerticalLayoutGroupSettings);
			}
			
			if(windowContentSizeFitter == null)
			{
				windowContentSizeFitter = guiHierarchyWindow.gameObject.GetComponent<ContentSizeFitter>();
				
				if(windowContentSizeFitter == null)
				{
					windowContentSizeFitter = guiHierarchyWindow.gameObject.AddComponent<ContentSizeFitter>();
				}
			}
			
			if(contentWrapperContentSizeFitter == null)
			{
				contentWrapperContentSizeFitter = guiHierarchyWindow.contentWrapper.gameObject.GetComponent<ContentSizeFitter>();
				
				if(contentWrapperContentSizeFitter == null)
				{
					contentWrapperContentSizeFitter = guiHierarchyWindow.contentWrapper.gameObject.AddComponent<ContentSizeFitter>();
				}
			}
		}
	}

	public virtual void SetManager(GUIHierarchyManager _manager)
	{
		manager = _manager;
	}
}
