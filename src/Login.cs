/*
 * Sizes and fills UI texts by named text groups, picks and switches the active layout view, and
 * opens server pages in a web view or the system browser. GalvoDexAppText keeps a registry of text
 * elements. ProcessTexts resets every group to its device default size, writes each element's size
 * and value, lowers a group to the smallest size a member ended up with, then copies the group
 * size back onto its members so one group shares one size. GalvoDexAppViews loads view containers
 * in Awake and chooses a default view from tablet detection; SetView swaps the active holder
 * behind a loading panel and then resizes the scroll area around header and footer. Text sizing
 * and view logic both read IsDeviceTablet and the active view's textDivider, and
 * GalvoDexAppWebView builds language-prefixed addresses for a web view controller.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;

[Serializable]
public class GalvoDexAppText : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
    /// <summary>
    /// Registry of elements that ProcessTexts and the GameObject-based methods work on; AddToText
    /// adds an element only if Contains does not already find it.
    /// </summary>
    public System.Collections.Generic.List<GalvoDexAppTextElement> _texts = new System.Collections.Generic.List<GalvoDexAppTextElement>();
    /// <summary>
    /// Group settings; GetGroup and CheckIfGroupExist match an element to the first entry whose
    /// type equals the element's group.
    /// </summary>
    public GalvoDexAppTextGroup[] groups = new GalvoDexAppTextGroup[0];
    public bool logGroupChanges = false;

	/// <summary>
	/// When true on a tablet, predefinedSizeOnTablet is skipped and the size is the mobile size
	/// scaled by the active view's textDivider.
	/// </summary>
	[Space(10)]
	public bool useGlobalDivider = false;

    public virtual void AddToText(GalvoDexAppTextElement element)
    {
        if (!_texts.Contains(element))
        {
            _texts.Add(element);
        }
    }
    public virtual void ProcessTexts()
    {
        ProcessTexts(_texts);
    }
    /// <summary>
    /// Two passes: reset group sizes, size and fill each element while lowering group sizes, then
    /// push the final group sizes onto all matching elements.
    /// </summary>
    void ProcessTexts(System.Collections.Generic.List<GalvoDexAppTextElement> texts)
    {
        bool resetSizes = true;
        // Only resets here (setTexts false), so every group starts from its device default before
        // the elements below can lower it.
        SetGroupSizes(texts, resetSizes, false);
        foreach (GalvoDexAppTextElement element in texts)
        {
            if (!element.ignore)
            {
                // The field's object must carry a GalvoDexAppTextItem; GetComponent returns null
                // otherwise and reading element from it throws.
                GalvoDexAppTextItem textItemComponent = element.field.gameObject.GetComponent<GalvoDexAppTextItem>();
                GalvoDexAppTextElement textItem = textItemComponent.element;
                // An element whose group is not defined is moved to TextGroup.None. GetGroup then
                // returns null, which leads to the log message below.
                CheckIfGroupExist(element);
                // Phones always use predefinedSizeOnMobile; tablets prefer a non-zero
                // predefinedSizeOnTablet unless useGlobalDivider is set.
                if (!app.views.IsDeviceTablet())
                {
                    if (GetGroup(element) != null)
                    {
                        element.field.fontSize = GetGroup(element).predefinedSizeOnMobile;
                    }
                    else
                    {
                        Debug.Log(element.field.name + " missing a text group");
                    }
                }
                else if (GetGroup(element) == null)
                {
                    Debug.Log(element.field.name + " missing a text group");
                }
                else if (GetGroup(element).predefinedSizeOnTablet != 0 && !useGlobalDivider)
                {
					element.field.fontSize = GetGroup(element).predefinedSizeOnTablet;
				}
				else if(app.views.activeView.textDivider != 0)
				{
					element.field.fontSize = Mathf.FloorToInt(GetGroup(element).predefinedSizeOnMobile * app.views.activeView.textDivider);
				}

                RectTransform elementRectTransform = element.field.GetComponent<RectTransform>();
                // Elements marked doNotTranslate keep whatever text the field already shows.
                if(!element.doNotTranslate){
                    element.field.text = element.value;
                }
                if (element.fitText)
                {
                    // Fitting is attempted only when the rect is smaller than the text's preferred
                    // width or height; any size change made to the field here is what the group
                    // comparison below picks up.
                    if (elementRectTransform.rect.width < element.field.preferredWidth || elementRectTransform.rect.height < element.field.preferredHeight)
                    {
                        if(!element.doNotTranslate){
                            m3DStatic.FitTextToRectWithSize(element.value, element.field);
                            element.field.text = element.value;
                        }
                    }
                }
                else if(!element.doNotTranslate){
                    element.field.text = element.value;
                }
                // Shrinks the group to the element's size, e.g. group 24 and a fitted element at
                // 20 make the group 20, so the second pass sets every member to 20; doNotSetGroup
                // lets an element shrink alone.
                if (GetGroup(element) != null && element.field.fontSize < GetGroup(element).size && !element.doNotSetGroup)
                {
                    if (logGroupChanges)
                    {
                        Debug.Log("Setting group to smaller Group: <color=#FF0000>" + element.group + "</color> Field: " + element.field.gameObject.name + " Old size: " + GetGroup(element).size + " New size: " + element.field.fontSize);
                    }
                    GetGroup(element).size = element.field.fontSize;
                }
            }else if(!element.doNotTranslate){
                element.field.text = element.value;
            }
        }
        resetSizes = false;
        // Applies group sizes without resetting, so sizes lowered in the loop above are kept.
        SetGroupSizes(texts, resetSizes, true);
    }
    public virtual void SetGroupSizes(bool resetPredefined, bool setTexts)
    {
        SetGroupSizes(_texts, resetPredefined, setTexts);
    }
    void SetGroupSizes(System.Collections.Generic.List<GalvoDexAppTextElement> texts, bool resetPredefined, bool setTexts)
    {
        if (resetPredefined)
        {
            ResetGroupPredefinedSize();
        }
        if (setTexts)
        {
            SetGroupSizesOnText(texts);
        }
    }
    /// <summary>
    /// Same precedence as the per-element sizing: mobile size on phones, tablet size when set and
    /// no global divider, otherwise mobile size times textDivider.
    /// </summary>
    void ResetGroupPredefinedSize()
    {
        foreach (GalvoDexAppTextGroup localGroup in groups)
        {
            if (!app.views.IsDeviceTablet())
            {
                localGroup.size = localGroup.predefinedSizeOnMobile;
            }
            else if (localGroup.predefinedSizeOnTablet != 0 && !useGlobalDivider)
            {
                localGroup.size = localGroup.predefinedSizeOnTablet;
            }
            else if(app.views.activeView.textDivider != 0)
            {
                localGroup.size = Mathf.FloorToInt(localGroup.predefinedSizeOnMobile * app.views.activeView.textDivider);
            }
        }
    }
    /// <summary>
    /// Skips TextGroup.None, ignored elements and doNotSetFromGroup elements; every other element
    /// gets its group's current size.
    /// </summary>
    void SetGroupSizesOnText(System.Collections.Generic.List<GalvoDexAppTextElement> texts)
    {
        foreach (GalvoDexAppTextGroup group in groups)
        {
            foreach(GalvoDexAppTextElement text in texts)
            {
                if (text.group == group.type && group.type != TextGroup.None && !text.ignore && !text.doNotSetFromGroup)
                {
                    text.field.fontSize = group.size;
                }
            }
        }
    }
    public virtual void ProccessTextUnderGameObject(GameObject parent)
    {
        ProccessTextUnderGameObject(parent, false);
    }
    /// <summary>
    /// Picks the registered elements whose field is one of the parent's Text children, inactive
    /// ones included, and processes only those.
    /// </summary>
    public virtual void ProccessTextUnderGameObject(GameObject parent, bool resetPredefined)
    {
        Text[] textComponents = parent.GetComponentsInChildren<Text>(true);
        System.Collections.Generic.List<GalvoDexAppTextElement> toTranslate = new System.Collections.Generic.List<GalvoDexAppTextElement>();
        if (!app.language.isRTL)
        {
            if (parent != null)
            {
                foreach (Text component in textComponents)
                {
                    foreach (GalvoDexAppTextElement values in _texts)
                    {
                        // The break keeps one element per Text component, and Contains prevents
                        // the same element being added twice.
                        if (component == values.field && !toTranslate.Contains(values))
                        {
                            toTranslate.Add(values);
                            break;
                        }
                    }
                }
                ProcessTexts(toTranslate);
                return;
            }
        } else
        {
            // For right-to-left languages the list is still empty here, so this only resets group
            // sizes when resetPredefined is true and writes no text.
            SetGroupSizes(toTranslate, resetPredefined, true);
            return;
        }
    }

    /// <summary>
    /// Same matching as ProccessTextUnderGameObject but for obj.obj; does nothing for right-to-left
    /// languages or a null parameter object.
    /// </summary>
    public virtual void ProcessTextsAfterScaling(ProccesTextParameterObject obj)
    {
        if (!app.language.isRTL && obj != null)
        {
            Text[] textComponents = obj.obj.GetComponentsInChildren<Text>(true);
            System.Collections.Generic.List<GalvoDexAppTextElement> toTranslate = new System.Collections.Generic.List<GalvoDexAppTextElement>();
            foreach (Text component in textComponents)
            {
                foreach (GalvoDexAppTextElement values in _texts)
                {
                    if (component == values.field && !toTranslate.Contains(values))
                    {
                        toTranslate.Add(values);
                        break;
                    }
                }
            }
            ProcessTexts(toTranslate);
        }
    }

    /// <summary>
    /// Scales plain Text components (no GalvoDexAppTextItem) by obj.divider; the AppScaledText
    /// marker stores the text at scaling time so a text is scaled again only after its value
    /// changes, e.g. 30 at divider 0.5 becomes 15, and 7 after a later text change.
    /// </summary>
    public virtual void ScaleSimpleTexts(ProccesTextParameterObject obj)
    {
        if (obj != null)
        {
            // Without the includeInactive flag only active Text children are found.
            Text[] textComponents = obj.obj.GetComponentsInChildren<Text>();
            foreach (Text component in textComponents)
            {
                if (component.GetComponent<GalvoDexAppTextItem>() == null)
                {
                    // Simple text component
                    if (component.gameObject.GetComponent<AppScaledText>())
                    {
                        if (component.GetComponent<AppScaledText>().scaledValue != component.text)
                        {
                            component.fontSize = Mathf.FloorToInt(component.fontSize * obj.divider);
                            component.GetComponent<AppScaledText>().scaledValue = component.text;
                        }
                    }
                    else
                    {
                        // First visit: scale, then attach the marker so a repeated call with the
                        // same text leaves the size alone.
                        component.fontSize = Mathf.FloorToInt(component.fontSize * obj.divider);
                        component.gameObject.AddComponent<AppScaledText>().scaledValue = component.text;
                    }
                }
                // When the text has exactly one sibling, that sibling's size is multiplied too,
                // e.g. (100, 40) at divider 0.5 becomes (50, 20); this is not guarded by the
                // marker, so it runs on every call.
                if (obj.scaleMatchingImage && component.transform.parent.childCount == 2)
                {
                    for (int i = 0; i < component.transform.parent.childCount; i++)
                    {
                        if (component.transform.parent.GetChild(i) != component.transform)
                        {
                            component.transform.parent.GetChild(i).GetComponent<RectTransform>().sizeDelta *= obj.divider;
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rewrites the element's group to TextGroup.None when no configured group has its type; the
    /// change stays on the element.
    /// </summary>
    public virtual void CheckIfGroupExist(GalvoDexAppTextElement text)
    {
        bool groupExist = false;
        foreach (GalvoDexAppTextGroup localGroup in groups)
        {
            if (localGroup.type == text.group)
            {
                groupExist = true;
                break;
            }
        }
        if (!groupExist)
        {
            text.group = TextGroup.None;
        }
    }
    /// <summary>
    /// Returns the first group whose type matches, or null when none does.
    /// </summary>
    public virtual GalvoDexAppTextGroup GetGroup(GalvoDexAppTextElement t)
    {
        GalvoDexAppTextGroup group = null;
        foreach (GalvoDexAppTextGroup localGroup in groups)
        {
            if (t.group == localGroup.type)
            {
                group = localGroup;
                break;
            }
        }
        return group;
    }
    /// <summary>
    /// Right-to-left text is converted by kConverter to the field's width using the field's default
    /// style; otherwise it is fitted with trailing dots when dot is true, or by size.
    /// </summary>
    public virtual void SetTextBasedOnReadingDirection(string text, Text field, bool dot)
    {
        if (app.language.isRTL)
        {
            GUIStyle style = m3DStatic.GetDefaultStyle(field);
            RectTransform rect = field.rectTransform;

            field.text = kConverter.TextToRTL(text, rect.rect.width, style);
        }
        else
        {
            if (dot)
            {
                field.text = m3DStatic.FitTextToRectWithDots(text, field);
            }
            else
            {
                field.text = m3DStatic.FitTextToRectWithSize(text, field);
            }
        }
    }
}

/// <summary>
/// One layout: its holder receives page tiles, and its container prefab is loaded by name from
/// Resources.
/// </summary>
[Serializable]
public class View
{
	public string name;
	public ViewType type;
	public GameObject holder;

	public string containerName;
	public GameObject container;
	/// <summary>
	/// Passed as the head index to m3DStatic.DestroyAllChildren when the holder is cleared.
	/// </summary>
	public int firstIndex;
	
	/// <summary>
	/// Vector2.zero means no override; any other value becomes the page holder's grid cell size.
	/// </summary>
	public Vector2 gridSizeOverride;
    public float headerSize;
    public float textDivider; // Value: 0 - 1, 1: no scaling, 0.5: scale to the half of original
    // We need to decrease some text because the big tablet texts are made for mobile
    // those fonts would be much more to big then.

	public virtual void LoadContainerFromResources()
	{
		// Resources.Load returns null when no asset exists at that path, leaving container null.
		container = (GameObject)Resources.Load("Prefabs/Containers/" + containerName, typeof(GameObject));
	}
}

[Serializable]
public class GalvoDexAppViews : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;
	public View[] views = new View[0];
	public View activeView;

    /// <summary>
    /// Makes IsDeviceTablet return true and makes the default view the tablet view.
    /// </summary>
    public bool devForceTablet;

    public GameObject appObject;
    public GameObject appBackgroundObject;

	/// <summary>
	/// Last applied values, kept so SetScrollBasedOnHeader changes the scroll rect only by the
	/// difference.
	/// </summary>
	private bool lastSetMore;
	private float lastHeaderSize;
	private float lastFooterSize;

	private float iOSStatusBarSpace;
    /// <summary>
    /// When not none, SetView shows this type whatever view was requested.
    /// </summary>
    public ViewType forcedViewType;
    public bool testXR;
    public float footerExtraSpace = 0;

	public bool tabletModeEnabled;
	/// <summary>
	/// Multiplier on the header height applied on tablets in ViewExtraSettings.
	/// </summary>
	public float tabletModifier;
    
	public virtual void Awake()
	{
        if (devForceTablet)
        {
            TabletMain.Test = true;
        }

		TabletMain.TabletModeEnabled = tabletModeEnabled;

        PrepareViews();
    }

	public virtual bool IsDeviceTablet()
	{
        if (devForceTablet)
        {
            return true;
        }
		
		return GalvoDexAppUtils.IsDeviceTablet();
	}

    /// <summary>
    /// Every frame: opaque background near the top of the scroll (normalized position above 0.995),
    /// while a panel is active or while loading; half transparent otherwise.
    /// </summary>
    public virtual void Update()
    {
        if (app.scrollRect.verticalNormalizedPosition > 0.995f || (app.panels && app.panels.IsPanelActive()) || app.manager.IsLoading())
        {
            FadeIosStatusBarBackground(true);
        }
        else
        {
            FadeIosStatusBarBackground(false);
        }
    }

	public virtual View GetViewByType(ViewType type)
	{
		foreach(View localView in views)
		{
			if(localView.type == type)
			{
				return localView;
			}
		}
		return null;
	}

	/// <summary>
	/// Containers are loaded before SetDefaultView because SetView reads the new view's container.
	/// </summary>
	void PrepareViews()
	{
		foreach(View localView in views)
		{
			localView.LoadContainerFromResources();
		}

		GalvoDexAppUtils.CheckScreenPhysicalSize();

		if(GalvoDexAppUtils.IsDeviceTablet())
		{
			iOSStatusBarSpace = 0;
		}

		SetPlatformDependentDisplaySettings();
		SetDefaultView();
	}

    private float IsDeviceHasNotch(float statusBarSpace)
    {
        // Width over height, e.g. 1920 by 1080 gives about 1.78.
        float deviceRatio = (1.0f * Screen.width) / (1.0f * Screen.height);

        if (1.4f < deviceRatio && deviceRatio < 1.6f)
        {
            return statusBarSpace;
        }
        else if (1.7f < deviceRatio && deviceRatio < 1.8f)
        {
            return statusBarSpace;
        }
        else if (2.1f < deviceRatio && deviceRatio < 2.2f)
        {
            if (testXR)
            {
                return statusBarSpace;
            }
        }

        return statusBarSpace;
    }

	/// <summary>
	/// Forced tablet uses the tablet view; real tablets use tablet or list depending on
	/// tabletModeEnabled; other devices use big.
	/// </summary>
	void SetDefaultView()
	{
        if (devForceTablet)
        {
            forcedViewType = ViewType.tablet;
            StartCoroutine(SetView(GetViewByType(forcedViewType)));
        }
        else
        {
            if (IsDeviceTablet())
            {
                if (app.views.tabletModeEnabled)
                {
                    forcedViewType = ViewType.tablet;
                }
                else
                {
                    forcedViewType = ViewType.list;
                }
                StartCoroutine(SetView(GetViewByType(forcedViewType)));
            }
            else
            {
                StartCoroutine(SetView(GetViewByType(ViewType.big)));
            }
        }
	}
	public virtual IEnumerator SetViewToggle()
	{
		yield return StartCoroutine(SetViewToggle(""));
	}
	/// <summary>
	/// Toggles only between big and list; any other active type leaves the view unchanged.
	/// </summary>
	public virtual IEnumerator SetViewToggle(string promise)
	{
		if (activeView.type == ViewType.big)
		{
			yield return StartCoroutine(SetView(GetViewByType(ViewType.list), promise));
		}
		else if (activeView.type == ViewType.list)
		{
			yield return StartCoroutine(SetView(GetViewByType(ViewType.big), promise));
		}
	}
	public virtual IEnumerator SetView(View viewToSet)
	{
		yield return StartCoroutine(SetView(viewToSet, ""));
	}
	/// <summary>
	/// Shows the loading background, waits for the loading panel plus 0.2 seconds, clears all
	/// holders, switches holder, tile prefab and scroll content when the type differs, then clears
	/// the "View" loading state.
	/// </summary>
	public virtual IEnumerator SetView(View viewToSet, string promise)
	{
		StartCoroutine(app.loading.SetBackgroundImmediate(true));
		app.manager.SetLoading("View");
		yield return StartCoroutine(app.loading.WaitForLoadingPanel());
		yield return new WaitForSeconds(0.2f);
		// Clears the children of every view's holder, including the view that stays active.
		DestroyHoldersChildrens();
		View viewTarget = viewToSet;

        if (forcedViewType != ViewType.none)
        {
            viewTarget = GetViewByType(forcedViewType);
        }

		// A request for the current type skips rebinding, but the holders were already cleared
		// above.
		if (viewTarget.type != activeView.type)
		{
			if(activeView.holder != null)
			{
				activeView.holder.SetActive(false);
			}
			activeView = viewTarget;
			activeView.holder.SetActive(true);
			app.manager.pageHolder = activeView.holder;
			app.manager.sceneTilePrefab = activeView.container.GetComponent<RectTransform>();
			app.scrollRect.content = activeView.holder.GetComponent<RectTransform>();
            ViewExtraSettings(activeView);
			SetScrollBasedOnHeader();
		}
		// An empty promise means none is passed on.
		if (promise != "")
		{
			app.manager.SetPromise(promise);
		}
		app.manager.SetLoading(false,"View");
    }

    /// <summary>
    /// Alpha 255 for the opaque state, 150 for the see-through one.
    /// </summary>
    public virtual void FadeIosStatusBarBackground(bool b)
    {
        Graphic bgImage = appBackgroundObject.GetComponent<Image>();

        if (b)
        {
            bgImage.color = new Color32(0, 0, 0, 255);
        }
        else
        {
            bgImage.color = new Color32(0, 0, 0, 150);
        }
    }

    /// <summary>
    /// pageHolder has just been set to this view's holder by SetView.
    /// </summary>
    public virtual void ViewExtraSettings(View v)
    {
        if (v.gridSizeOverride != Vector2.zero)
        {
            app.manager.pageHolder.GetComponent<GridLayoutGroup>().cellSize = v.gridSizeOverride;
        }
        
		if(IsDeviceTablet()){
			// For bigger tablet texts
			float height = app.header.header.sizeDelta.y * tabletModifier;
			StartCoroutine(app.header.ResizeHeader(height));
		}
    }
    private Vector2 tempVec2;
    /// <summary>
    /// Shrinks the scroll rect by header and footer heights, anchoring the pivot so each change
    /// moves one edge: header 0 to 120 turns height 1000 into 880 with the bottom fixed; a footer
    /// of 80 plus extra 10 then gives 790 with the top fixed.
    /// </summary>
    public virtual void SetScrollBasedOnHeader()
    {

        float headerHeight = app.header.header.sizeDelta.y;
        float footerHeight = 0;
        // Requires an active object named "Scroll" in the scene.
        RectTransform scrollRect = GameObject.Find("Scroll").GetComponent<RectTransform>();

		bool isMoreActive = app.controller.IsMoreActive();
		if (isMoreActive)
		{
			// The footer counts only while the "More" area is active; footerExtraSpace is added to
			// its measured height.
			footerHeight = GalvoDexAppUtils.GetUIElementSize(app.om.GetObject("MoreHolder")).y + footerExtraSpace;
		}
		else
		{
			footerHeight = 0;
		}

        if (lastHeaderSize != headerHeight)
        {
            GalvoDexAppUtils.SetPivot(scrollRect, new Vector2(0.5f, 0f));

			tempVec2 = scrollRect.sizeDelta;
            tempVec2.y += lastHeaderSize;
            scrollRect.sizeDelta = tempVec2;
            tempVec2.y -= headerHeight;
            scrollRect.sizeDelta = tempVec2;

			lastHeaderSize = headerHeight;
        }
		
		if (lastFooterSize != footerHeight || isMoreActive != lastSetMore)
        {
            GalvoDexAppUtils.SetPivot(scrollRect, new Vector2(0.5f, 1f));

			tempVec2 = scrollRect.sizeDelta;
            tempVec2.y += lastFooterSize;
			tempVec2.y -= footerHeight;
            scrollRect.sizeDelta = tempVec2;
			
			lastSetMore = isMoreActive;
			lastFooterSize = footerHeight;
        }
        GalvoDexAppUtils.SetPivot(scrollRect, new Vector2(0.5f, 0.5f));
    }

	public virtual void SetPlatformDependentDisplaySettings()
	{
		if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios)
		{
			RectTransform appTransform = appObject.GetComponent<RectTransform>();
        }
    }
	/// <summary>
	/// Returns 0 when the active view has no holder.
	/// </summary>
	public virtual int GetHolderChildCount()
	{
        if (activeView.holder != null)
        {
            return activeView.holder.transform.childCount;
        }
        return 0;
    }
	public virtual void DestroyHoldersChildrens()
	{
        for (int i = 0; i < this.views.Length; i++)
        {
            m3DStatic.DestroyAllChildren(views[i].holder, GetHeadOfView(views[i]));
        }
    }

    private int GetHeadOfView(View view)
    {
        return view.firstIndex;
    }
}

/// <summary>
/// Settings for one web view request; the single-argument constructor passes no container and sets
/// all flags false.
/// </summary>
[Serializable]
public class WebviewParameters
{
    public string url;
    public GalvoDex3DContainer container;
    public bool isLoginRequired;
    public bool isLoginTokenRequired;
    public bool showInExternalBrowser;
    public bool landscape;
    public bool hasToolbar;

    public WebviewParameters(string url) : this(url,null,false,false,false, false, false)
    {
        
    }

    public WebviewParameters(string url, GalvoDex3DContainer container, bool isLoginRequired, bool isLoginTokenRequired, bool showInExternalBrowser, bool landscape, bool hasToolbar)
    {
        this.url = url;
        this.container = container;
        this.isLoginRequired = isLoginRequired;
        this.isLoginTokenRequired = isLoginTokenRequired;
        this.showInExternalBrowser = showInExternalBrowser;
        this.landscape = landscape;
        this.hasToolbar = hasToolbar;
    }
}

[Serializable]
public class GalvoDexAppWebView : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public virtual void ShowWebViewPayPal()
	{
        ShowWebViewPayPal(null);
	}

	public virtual void ShowWebViewPayPal(GalvoDex3DContainer container)
	{
		// refreshLogin is set before opening so the login can be refreshed afterwards; this page
		// requires both login and login token.
		app.webviewController.refreshLogin = true;
        WebviewParameters param;
        param = new WebviewParameters(app.server.CreateUrl() + "/" + LanguageData.GetUppercaseLanguageId(app.manager.languageId) + "/shop.php?cmd=software_details&type=galvodex", container, true, true, false, false, false);
		app.webviewController.InitWebView(param, SiteType.paypal);
	}

	public virtual void ShowWebViewLeia()
	{
        string url;
        // Uses one portal address when IsPlayServicesAvailable returns 0 and the other otherwise.
        if (GalvoDexAppUtils.IsPlayServicesAvailable() == 0)
        {
            url = "https://us.portal.example/Social/login?provider=Leia";
        } else
        {
            url = "https://cn.portal.example/Social/login?provider=Leia";
        }

        WebviewParameters param;
        param = new WebviewParameters(url);

		app.webviewController.InitWebView(param, SiteType.oauth);
    }

	public virtual void ShowWebViewFacebook()
    {
        WebviewParameters param;
		param = new WebviewParameters(app.server.CreateUrl()+ "/" + LanguageData.GetUppercaseLanguageId(app.manager.languageId) + "/Social/login?provider=Facebook");

        app.webviewController.InitWebView(param, SiteType.oauth);
    }

    public virtual void ShowWebViewMicrosoft()
    {
        WebviewParameters param;
        param = new WebviewParameters(app.server.CreateUrl()+ "/" + LanguageData.GetUppercaseLanguageId(app.manager.languageId) + "/Social/login?provider=MicrosoftGraph");

        app.webviewController.InitWebView(param, SiteType.oauth);
    }

    /// <summary>
    /// The url is appended straight after the language id, so it has to start with a slash.
    /// </summary>
    public virtual void ShowWebViewLegalNotice(string url)
    {
        WebviewParameters param;
		param = new WebviewParameters(app.server.CreateUrl()+ "/" + LanguageData.GetUppercaseLanguageId(app.manager.languageId) + url);

        app.webviewController.InitWebView(param, SiteType.legalnotice);
    }

	public virtual void ShowWebViewEula()
    {
        WebviewParameters param;
        // showInExternalBrowser is true only in the Android player mode.
        param = new WebviewParameters(app.server.CreateUrl()+ "/" + LanguageData.GetUppercaseLanguageId(app.manager.languageId) + "/eula", null, false, false, RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Android, false, false);

        app.webviewController.InitWebView(param, SiteType.eula);
    }

	public virtual void ShowWebViewPrivacy()
	{
        WebviewParameters param;
        param = new WebviewParameters(app.server.CreateUrl()+ "/" + LanguageData.GetUppercaseLanguageId(app.manager.languageId) + "/privacy", null, false, false, RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Android, false, false);

        app.webviewController.InitWebView(param, SiteType.privacy);
    }

	public virtual void ShowWebViewUserSettings()
	{
        WebviewParameters param;
        // Requires the login token, and like the legal pages opens externally only on Android.
        param = new WebviewParameters(app.server.CreateUrl()+ "/" + LanguageData.GetUppercaseLanguageId(app.manager.languageId) + "/user.php?cmd=adatlap", null, false, true, RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Android, false, false);

        app.webviewController.InitWebView(param, SiteType.other);
    }

    public virtual void ShowWebViewOther(WebviewParameters _params)
    {
        app.webviewController.InitWebView(_params, SiteType.other);
    }

	public virtual void WebViewAfterLogin() {
		app.webviewController.WebViewAfterLogin();
	}

	public virtual void OpenURL(string url)
	{
		OpenURL(url, false);
	}

	/// <summary>
	/// Marks app.login for a refresh before handing the URL to the system through
	/// Application.OpenURL.
	/// </summary>
	public virtual void OpenURL(string url, bool refreshLoginOnReturn)
	{
		if (refreshLoginOnReturn) {
			app.login.refreshLogin = true;
		}
		Application.OpenURL(url);
	}

	public virtual void OpenURLWithPost(string post)
	{
		OpenURLWithPost(post, false);
	}

	/// <summary>
	/// The language segment comes from a GalvoDexFreeViewManager found in the scene rather than
	/// from GetUppercaseLanguageId; FindObjectOfType returns null when none exists, and reading
	/// languageId then throws.
	/// </summary>
	public virtual void OpenURLWithPost(string post, bool refreshLoginOnReturn) {
		GalvoDexFreeViewManager manager = FindObjectOfType<GalvoDexFreeViewManager>();
		string url = app.server.CreateUrl() + "/" + manager.languageId + "/" + post;
        OpenURL(url, refreshLoginOnReturn);
	}
}

/// <summary>
/// Holds the address, site type, token requirement and container of one web view request.
/// </summary>
[Serializable]
public class WebViewRequest
{
	public string url;
	public SiteType type;
    public bool isLoginTokenRequired;
    public GalvoDex3DContainer container;

    public WebViewRequest (string url, SiteType type, bool isLoginTokenRequired, GalvoDex3DContainer container)
	{
		this.url = url;
		this.type = type;
        this.isLoginTokenRequired = isLoginTokenRequired;
        this.container = container;
	}
}
