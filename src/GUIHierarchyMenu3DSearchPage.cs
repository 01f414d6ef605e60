/*
 * A search page that copies the input field's text into a RenderPlayerMenuSearch keyword each
 * frame and shows the results as related-project buttons in a scroll panel. A keyword change hides
 * the current buttons at once and starts a short frame countdown, after which the first
 * creationIndexCount results are built. When the list fits its view or is scrolled to the low end
 * of the bar, the next batch is appended, at most once per expandDelay seconds. Hidden buttons go
 * into an inactive pool and are reactivated by id instead of being recreated. A click on a button
 * starts the scene of the search result at the button's index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System;
using UnityEngine.Events;

[System.Serializable]
public class GUIHierarchyMenu3DSearchPage : GUIHierarchyPage, IDragHandler
{
	/// <summary>
	/// One-shot flags: Update runs the matching method once and clears the flag.
	/// </summary>
	public bool updateTexts = false;
	public bool createContent = false;

	public GUIHierarchyElement inputFieldWrapper;
	public GUIHierarchyInputField inputField;

	public GUIHierarchyElement projectsWrapper;

	public Menu3DSearchPage menu3DSearchPage;

	/// <summary>
	/// Set to queue one project; Update creates it on the next frame and clears the field.
	/// </summary>
	public RenderPlayerMenuProjectData addRenderPlayerMenuProjectData = null;

	public int lastSearchResultsLength = 0;
	public RenderPlayerMenuSearch renderPlayerMenuSearch = null;

	/// <summary>
	/// projects holds the visible buttons in search-result order; inactiveProjects is the pool of
	/// hidden buttons kept for reuse.
	/// </summary>
	public GUIHierarchyRelatedPageProject[] projects = new GUIHierarchyRelatedPageProject[0];
	public GUIHierarchyRelatedPageProject[] inactiveProjects = new GUIHierarchyRelatedPageProject[0];
	/// <summary>
	/// Bounds of the result window being built: results from creationIndexMin up to, but not
	/// including, creationIndexMax, moved forward by creationIndexCount on each expansion.
	/// </summary>
	public int creationIndexMax = 5;
	public int creationIndexMin = 0;
	public int creationIndexCount = 5;
	public bool createList = false;
    /// <summary>
    /// -1 means idle; otherwise it counts the frames left before a rebuild.
    /// </summary>
    public int createListCounter = -1;

	public bool expandList = false;
	/// <summary>
	/// Minimum number of seconds between two expansions; nextExpandTime holds the earliest next
	/// one.
	/// </summary>
	public float expandDelay = 2.0f;
	public float nextExpandTime = 0;
	public float lastScrollBarValue = -1;

	/// <summary>
	/// Keyword of the last build; it changes only when a list is built, so every frame before that
	/// still sees a changed keyword.
	/// </summary>
	protected string lastKeyword = "";
	protected float contentWrapperHeight;
	protected float scrollBarValue;

	public override void Awake ()
	{
		base.Awake ();
		pageId = "search";
	}

	public override void Start ()
	{
		base.Start ();
	}

	public override void Update ()
	{
		int i = 0;

		base.Update ();

		if (createContent)
		{
			CreateContent ();
			createContent = false;
		}

		if (updateTexts)
		{
			UpdateTexts ();
			updateTexts = false;
		}

		if (menu3DSearchPage != null)
		{
			menu3DSearchPage.Update ();
		}

		if (addRenderPlayerMenuProjectData != null)
		{
			CreateProject (addRenderPlayerMenuProjectData);
			addRenderPlayerMenuProjectData = null;
		}

		// The search object is fetched once from the page and then cached.
		if (renderPlayerMenuSearch == null)
		{
			if (menu3DSearchPage != null)
				{ renderPlayerMenuSearch = menu3DSearchPage.GetRenderPlayerMenuSearch (); }
		}

		if (menu3DSearchPage != null && renderPlayerMenuSearch != null && inputField != null && inputField.inputField != null)
		{
			// True only on a frame where the field's text differs from the keyword the search
			// already held.
			bool keywordEdited = renderPlayerMenuSearch.keyword != inputField.inputField.text;
			renderPlayerMenuSearch.keyword = inputField.inputField.text;

			bool resetScroll = false;

			// A new keyword hides the current projects right away, but the rebuild waits for the
			// countdown. Further edits during the countdown don't restart it, because it is only
			// set when idle (-1), or by an edit on its last frame (0), where the search has not yet
			// taken the new keyword and the build would list the older keyword's results.
			if (renderPlayerMenuSearch.keyword != lastKeyword)
			{
				// Trace: on the edit frame the counter is set to 4 and drops to 3; it then falls
				// 3, 2, 1, 0 over the next frames, and on the fifth frame the value 0 triggers the
				// build and leaves it at -1.
				if (createListCounter == -1 || (createListCounter == 0 && keywordEdited))
					{ createListCounter = 4; }
				// Runs on every frame until the build, but after the first call projects is
				// already empty.
				DestroyProjects ();
				resetScroll = true;
			}

			if (createListCounter >= 0)
			{
				if (createListCounter == 0)
					{ createList = true; }
				createListCounter--;
			}

			// A fresh build always starts from index 0. Expansion waits until no rebuild is pending
			// or running, so it never moves this window.
			if (createList)
			{
				creationIndexMin = 0;
				// With the default count of 5 a fresh build covers results 0 to 4.
				creationIndexMax = creationIndexCount;
			}

			if (scrollPanel != null && scrollPanel.scrollBar != null && scrollPanel.scrollBar.scrollBar != null)
			{
				// expand
				bool expand = false;
				if (Time.time > nextExpandTime && !createList && createListCounter == -1)
				{
					// A bar size near 1 means the content fits the view, so another batch is added
					// and the scroll is reset.
					if (scrollPanel.scrollBar.scrollBar.size > 0.99f)
					{
						expand = true;
						resetScroll = true;
					}
					// A bar value near 0 means the bar is at its low end, which also adds a batch.
					if (scrollPanel.scrollBar.scrollBar.value < 0.01f)
					{
						expand = true;
					}
				}
				if (expand)
				{
					expandList = true;
					nextExpandTime = Time.time + expandDelay;
				}
			}

			if (expandList)
			{
				// From a window of 0 to 5 this gives 5 to 10, and results 5 to 9 are appended
				// after the ones already shown.
				creationIndexMin += creationIndexCount;
				creationIndexMax += creationIndexCount;
				createList = true;
				expandList = false;
			}

			if (createList)
			{
				// Stops at the end of the results, so a window past the last result adds nothing.
				for (i = creationIndexMin; i < renderPlayerMenuSearch.searchResults.Length && i < creationIndexMax; i++)
				{
					projects = projects.Concat (new GUIHierarchyRelatedPageProject[] { CreateProject (renderPlayerMenuSearch.searchResults [i]) }).ToArray ();
				}
				lastSearchResultsLength = renderPlayerMenuSearch.searchResults.Length;
				lastKeyword = renderPlayerMenuSearch.keyword;
				if (resetScroll)
				{
					if (scrollPanel != null && scrollPanel.scrollContentRect != null)
					{
						scrollPanel.scrollContentRect.ResetContentPosition (1);
					}
				}
			}
			// Cleared every frame, so each trigger builds at most once.
			createList = false;

			// When the content height changes, the normalized position is set from the ratio of
			// old to new height; growth from 500 to 1000 sets it to 0.5.
			if (scrollPanel.scrollContentRect.contentWrapper.rectTransform.rect.height != contentWrapperHeight)
			{
				scrollPanel.scrollContentRect.scrollRect.verticalNormalizedPosition = 1f - (contentWrapperHeight / scrollPanel.scrollContentRect.contentWrapper.rectTransform.rect.height);
				contentWrapperHeight = scrollPanel.scrollContentRect.contentWrapper.rectTransform.rect.height;
			}

			scrollBarValue = scrollPanel.scrollBar.scrollBar.value;
		}

		if (scrollPanel != null)
		{
			Vector2 scrollPanelSizeDelta = scrollPanel.rectTransform.sizeDelta;
			// The scroll panel fills the body below the input field; a 500 high body minus the 70
			// high wrapper gives 430, and the projects wrapper is kept at least that tall.
			scrollPanelSizeDelta.y = bodyContent.rectTransform.rect.height - inputFieldWrapper.rectTransform.rect.height;
			scrollPanel.rectTransform.sizeDelta = scrollPanelSizeDelta;

			projectsWrapper.layoutElement.minHeight = scrollPanel.rectTransform.sizeDelta.y;
		}
	}

	public virtual void DestroyProjects ()
	{
		int i = 0;
		for (i = 0; i < projects.Length; i++)
		{
			// Buttons are deactivated and pooled rather than destroyed, so CreateProject can reuse
			// them by id.
			projects [i].gameObject.SetActive (false);
			inactiveProjects = inactiveProjects.Concat (new GUIHierarchyRelatedPageProject[] { projects [i] }).ToArray ();
		}
		projects = new GUIHierarchyRelatedPageProject[0];
	}

	public virtual void SetMenu3DSearchPage (Menu3DSearchPage _menu3DSearchPage)
	{
		menu3DSearchPage = _menu3DSearchPage;
	}

	public override void UpdateHeaderSize ()
	{
		base.UpdateHeaderSize ();
	}

	public override void UpdateContentFading ()
	{
		base.UpdateContentFading ();
	}

	public override void UpdateVisibility ()
	{
		base.UpdateVisibility ();
	}

	public override void Show ()
	{
		Debug.Log (gameObject.name + " - Show");
		base.Show ();
	}

	public override void Hide ()
	{
		Debug.Log (gameObject.name + " - Hide");
		base.Hide ();
	}

	public override void UpdateSprite ()
	{
		base.UpdateSprite ();
	}

	public override bool InitializationRequirementsMet ()
	{
		// Initialization also waits for a manager and for k.helpPage to report that it is
		// initialized.
		return !initialized && manager != null && k.helpPage.IsInitialized ();
	}

	public override bool ReadyToInitialize ()
	{
		return InitializationAllowed () && InitializationRequirementsMet ();
	}

	public override void Initialize ()
	{
		int i = 0;

		base.Initialize ();

		AddHierarchyElement (inputFieldWrapper);
		AddHierarchyElement (inputField);
		AddHierarchyElement (projectsWrapper);

		for (i = 0; i < projects.Length; i++)
		{
			AddHierarchyElement (projects [i]);
		}

		// Reads menu3DSearchPage, so SetMenu3DSearchPage must be called before Initialize.
		title.label = menu3DSearchPage.GetPageTitleLabel ();
	}

	public override void GetElementImageSettings ()
	{
		base.GetElementImageSettings ();
	}

	public override void InitializeHierarchy ()
	{
		base.InitializeHierarchy ();

		if (icon)
		{
			icon.id = "GUI Tool Button Icon Help";
			if (manager.imageDataManager)
				{ icon.SetImageData (manager.imageDataManager.GetImageData (icon.id)); }
		}

		if (!contentWrapper)
		{
			contentWrapper = manager.CreateGUIHierarchyElement ("contentWrapper", scrollPanel.scrollContentRect.contentWrapper.transform);
		}
		contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		contentWrapper.layoutGroupSettings.padding = new RectOffset (0, 6, 0, 0);
		contentWrapper.layoutGroupSettings.paddingMirror = true;
		contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
		contentWrapper.SetVerticalLayoutGroup (contentWrapper.layoutGroupSettings);
		contentWrapper.CreateRectTransformData (TextAnchor.MiddleCenter, new Vector2 (0, 0));
		// The size fitter lets the wrapper grow to its preferred height as content is added.
		contentWrapper.contentSizeFitter = contentWrapper.gameObject.AddComponent<ContentSizeFitter> ();
		contentWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

		CreateContent ();

		if (!inputFieldWrapper)
		{
			inputFieldWrapper = manager.CreateGUIHierarchyElement ("inputFieldWrapper", bodyContent.transform);
		}
		// The input field row is 70 high with 20 padding on each side, and the field is stretched
		// to fill it.
		inputFieldWrapper.CreateRectTransformData (TextAnchor.UpperCenter, new Vector2 (0, 70));
		inputFieldWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		inputFieldWrapper.layoutGroupSettings.padding = new RectOffset (20, 20, 20, 20);
		inputFieldWrapper.layoutGroupSettings.paddingMirror = true;
		inputFieldWrapper.layoutGroupSettings.childForceExpandWidth = true;
		inputFieldWrapper.layoutGroupSettings.childForceExpandHeight = true;
		inputFieldWrapper.SetHorizontalLayoutGroup (inputFieldWrapper.layoutGroupSettings);

		inputField = manager.CreateGUIHierarchyInputField ("inputField", inputFieldWrapper.transform, "GUI Input Field");

		if (!projectsWrapper)
		{
			projectsWrapper = manager.CreateGUIHierarchyElement ("projectsWrapper", scrollPanel.scrollContentRect.contentWrapper.transform);
		}
		layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings ();
		layoutGroupSettings.childForceExpandWidth = true;
		// The projects wrapper stacks buttons vertically at full width and grows with them through
		// its own size fitter.
		projectsWrapper.SetVerticalLayoutGroup (layoutGroupSettings);
		projectsWrapper.CreateRectTransformData (TextAnchor.MiddleCenter, new Vector2 (0, 0));
		contentSizeFitter = projectsWrapper.gameObject.AddComponent<ContentSizeFitter> ();
		contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

		// The scroll panel starts 430 high at the bottom, matching the projects wrapper's minimum
		// height; Update later resizes both from the body height.
		scrollPanel.CreateRectTransformData (TextAnchor.LowerCenter, new Vector2 (0, 430));
		projectsWrapper.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings ();
		projectsWrapper.layoutElementSettings.minHeight = 430;
		projectsWrapper.SetLayoutElement (projectsWrapper.layoutElementSettings);

		// Automatic resets at content init are turned off, so the scroll position is set only by
		// the resets and height tracking in Update.
		scrollPanel.scrollContentRect.autoResetAtContentInit = false;
	}

	public virtual GUIHierarchyRelatedPageProject CreateProject (RenderPlayerMenuProjectData renderPlayerMenuProjectData)
	{
		int i = 0;
		// A pooled button with the same id is reactivated and returned as is, without rebuilding
		// its data or title.
		for (i = 0; i < inactiveProjects.Length; i++)
		{
			if (renderPlayerMenuProjectData.id == inactiveProjects [i].guiHierarchyRelatedPageProjectData.id)
			{
				inactiveProjects [i].gameObject.SetActive (true);
				return inactiveProjects [i];
			}
		}	
		renderPlayerMenuProjectData.UpdateTitle ();
		// Builds the related-project data from the result's name, localized title, raw title and
		// image, with literal strings for category and the two urls.
		RelatedStruct relatedStruct = new RelatedStruct (renderPlayerMenuProjectData.name, "?category?", renderPlayerMenuProjectData.GetTitleText (kGlobals.languageId), renderPlayerMenuProjectData.title, "?url?", renderPlayerMenuProjectData.image, "?imageUrl?");

		GUIRelatedPageProjectData guiRelatedPageProjectData = new GUIRelatedPageProjectData (relatedStruct);
		GUIHierarchyRelatedPageProject guiHierarchyRelatedPageProject = CreateProject (guiRelatedPageProjectData, "project_" + relatedStruct.id, projectsWrapper.rectTransform);
		// The button's image is shown at a 1.6 aspect ratio.
		guiHierarchyRelatedPageProject.SetImageAspectRatio (1.6f);

		return guiHierarchyRelatedPageProject;
	}

	public virtual GUIHierarchyRelatedPageProject CreateProject (GUIRelatedPageProjectData relatedPageProjectData, string name, Transform parent)
	{
		GUIHierarchyRelatedPageProject relatedPageProject = manager.CreateUIElement (name, parent).gameObject.AddComponent<GUIHierarchyRelatedPageProject> ();
		relatedPageProject.relatedPageProjectData = relatedPageProjectData;
		relatedPageProject.guiHierarchyRelatedPageProjectData = new GUIHierarchyRelatedPageProjectData (relatedPageProjectData);
		relatedPageProject = manager.SetupGUIHierarchyButton (relatedPageProject, "", "") as GUIHierarchyRelatedPageProject;
		relatedPageProject.SetManager (manager);
		// Clicks are reported to this page's GameObject, where they arrive in OnButtonClick.
		relatedPageProject.SetClickCallbackObject (gameObject);
		relatedPageProject.Initialize ();
		return relatedPageProject;
	}

	public virtual void UpdateTexts ()
	{
	}

	public virtual void UpdateContent (GUIHierarchyHelpPageContent content, HelpContent helpPageContent)
	{
		if (helpPageContent != null && helpPageContent.label != null && content != null && content.label != null && content.label.label != null)
		{
			string txt = helpPageContent.label.GetRawText ();
			// The raw text is used when available, otherwise the processed text.
			if (txt == "")
				{ txt = helpPageContent.label.GetText (); }
			// For right-to-left languages the text goes in the second SetText argument and the
			// first is left empty; otherwise the reverse.
			if (k.data.IsRightToLeft ())
			{
				content.label.label.SetText ("", txt);
			}
			else
			{
				content.label.label.SetText (txt, "");
			}
		}
	}

	public virtual void CreateContent ()
	{
	}

	public virtual GUIHierarchyHelpPageContent CreateContent (HelpContent helpContent, string name, Transform parent)
	{
		GUIHierarchyHelpPageContent pageContent = manager.CreateUIElement (name, parent).gameObject.AddComponent<GUIHierarchyHelpPageContent> ();
		pageContent.helpContent = helpContent;
		pageContent.SetManager (manager);
		AddHierarchyElement (pageContent);
		return pageContent;
	}

	public override void SetManager ()
	{
		base.SetManager ();
	}

	public override void SetupAutoLayout ()
	{
		base.SetupAutoLayout ();
	}

	public override void UpdateAutoLayout ()
	{
		base.UpdateAutoLayout ();
	}

	public override void ForceUpdateAutoLayout (GUIHierarchyLayoutChangeType changeType)
	{
		base.ForceUpdateAutoLayout (changeType);
	}

	public override void UpdateLayoutOrientation ()
	{
		base.UpdateLayoutOrientation ();
	}

	public override void UpdateAnimationStates ()
	{
		base.UpdateAnimationStates ();
	}

	public override void StartContentChange ()
	{
		base.StartContentChange ();
	}

	public override void DoContentChange ()
	{
		base.DoContentChange ();
	}

	public override void EndContentChange ()
	{
		base.EndContentChange ();
	}

	public override void SetTitle (string _title)
	{
		base.SetTitle (_title);
	}

	public override void SetTitle (string _title, string _rawTitle)
	{
		base.SetTitle (_title, _rawTitle);
	}

	public override void OnButtonClick (object[] _params)
	{
		int i = 0;

		base.OnButtonClick (_params);

		// The parameters are expected in the order pointer event data, then the clicked button.
		PointerEventData _eventData = (PointerEventData)_params [0];

		GUIHierarchyButton button = (GUIHierarchyButton)_params [1];

		if (button != null)
		{
			for (i = 0; i < projects.Length; i++)
			{
				// Buttons are matched by rectTransform, and the match's index in projects is used
				// as the index into the current search results.
				if (button.rectTransform == projects [i].rectTransform)
				{
					menu3DSearchPage.manager.StartScene (menu3DSearchPage.GetRenderPlayerMenuSearch ().searchResults [i]);
					break;
				}
			}
		}
	}

	public override void OnReady ()
	{
		base.OnReady ();
	}

	public override void OnLanguageChanged (object[] _params)
	{
		base.OnLanguageChanged (_params);
	}

	public override void OnDrag ()
	{
		base.OnDrag ();
	}

	public override void OnDrag (PointerEventData eventData)
	{
		base.OnDrag (eventData);
	}
}
