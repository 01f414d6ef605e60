/*
 * Draws a search page in Unity's immediate-mode GUI: a text field for the keyword, a clear button,
 * and up to maximumItemCount result rows, each with an image and a title. Update turns the
 * initialize, show and hide flags into calls to Initialize, CallShow and CallHide, which route
 * through the page manager. It also finds the RenderPlayerMenuSearch in the scene by type and
 * creates the GUI hierarchy page once the page is initialized. Content rebuilds its styles
 * whenever searchFieldStyle is null; skin changes and HideImmediate set it to null. Content keeps
 * clickedProject between a MouseDown and the matching MouseUp, and starting a scene through the
 * manager needs both events to land on the same row. Showing and hiding the page sends JSON
 * keyboard messages.
 */
using UnityEngine;

using System;
using System.Collections;

using System.Linq;

[Serializable]
/// <summary>
/// Page (canvas) that shows the search
/// </summary>
public class Menu3DSearchPage : kPage
{
    /// <summary>
    /// Number of results we want to maximally show
    /// </summary>
    public int maximumItemCount = 100;
    public int imageHeight = 50;

    public Menu3DManager manager;

    /// <summary>
    /// Started by HideImmediate if one is assigned; Hide does not start it.
    /// </summary>
    public TemplateEvent hideEvent;
    /// <summary>
    /// Public, but Content replaces it with a new style each time it rebuilds searchFieldStyle, so
    /// a value set in the Inspector does not survive.
    /// </summary>
    public GUIStyle searchFieldLabelStyle;

    /// <summary>
    /// Each flag acts once: Update calls the matching method on the next frame and then clears the
    /// flag.
    /// </summary>
    public bool initialize;
    public bool show, hide;

    /// <summary>
    /// Stays null until a RenderPlayerMenuSearch exists in the scene; Update and Content both retry
    /// the lookup by type.
    /// </summary>
    protected RenderPlayerMenuSearch search;
    /// <summary>
    /// The result row that got a left MouseDown; a later MouseUp over the same row starts its
    /// scene.
    /// </summary>
    protected RenderPlayerMenuProjectData clickedProject;

    /// <summary>
    /// Null means the field styles must be rebuilt from the current skin on the next Content pass.
    /// </summary>
    protected GUIStyle searchFieldStyle;

    /// <summary>
    /// One screen rect per search result, captured on a Repaint pass; reallocating the array resets
    /// every entry.
    /// </summary>
    protected Rect[] projectRects = new Rect[0];

    protected string jsonShowKeyboard = "";

    /// <summary>
    /// lastRect is the text field area after the button's share is removed; clearRect is the square
    /// clear button to its right.
    /// </summary>
    private Rect clearRect, lastRect;
    private GUIStyle closeStyle;
    private int clearRectOffset;
    /// <summary>
    /// Inset of the clear button, scaled by kGlobals.skinSize and floored: with a skin size of 2 it
    /// becomes 14.
    /// </summary>
    private int clearRectOffsetBase = 7;

    private Color tempColor;

    protected string jsonHideKeyboard = "";

    protected GUIHierarchyMenu3DSearchPage guiHierarchyMenu3DSearchPage;
    protected GUIHierarchyLayoutDefault guiHierarchyLayoutDefault;


    /// <summary>
    /// Returns whatever Update or Content last found, which can be null.
    /// </summary>
    public virtual RenderPlayerMenuSearch GetRenderPlayerMenuSearch()
    {
        return search;
    }

    /// <summary>
    /// Unity callback to initialize this object.
    /// </summary>
    public override void Awake()
    {
        // Set before base.Awake; GetPageTitle also uses it as the key in the pages/<id>/title
        // lookup.
        id = "search";
        base.Awake();

        // Json send keyboard

        jsonShowKeyboard = "";
        // The message ends in the only "}}" in the string; SendShowMessage relies on that to
        // insert the lang field.
        jsonShowKeyboard += "{\"UnityCallKeyboard\": {";
        jsonShowKeyboard += "	\"show\": 1,";
        jsonShowKeyboard += "	\"type\": \"alphanum\",";
        jsonShowKeyboard += "	\"x\": 0,";
        jsonShowKeyboard += "	\"y\": 0,";
        jsonShowKeyboard += "	\"width\": 500,";
        jsonShowKeyboard += "	\"height\": 200,";
        jsonShowKeyboard += "	\"stagew\": 800,";
        jsonShowKeyboard += "	\"stageh\": 600";
        jsonShowKeyboard += "}}";

        // Same shape as the show message, with show set to 0; HideImmediate sends it unchanged.
        jsonHideKeyboard = "";
        jsonHideKeyboard += "{\"UnityCallKeyboard\": {";
        jsonHideKeyboard += "	\"show\": 0,";
        jsonHideKeyboard += "	\"type\": \"alphanum\",";
        jsonHideKeyboard += "	\"x\": 0,";
        jsonHideKeyboard += "	\"y\": 0,";
        jsonHideKeyboard += "	\"width\": 500,";
        jsonHideKeyboard += "	\"height\": 200,";
        jsonHideKeyboard += "	\"stagew\": 800,";
        jsonHideKeyboard += "	\"stageh\": 600";
        jsonHideKeyboard += "}}";

        // Register with the k events
        k.events.AddToReceivers(gameObject, MessageSendingMethod.Send, false);
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    public override void Update()
    {
        base.Update();

        // Initialize runs before CallShow, so a show requested in the same frame can already
        // create the hierarchy page, which needs initialized to be true.
        if (initialize)
        {
            Initialize();
            initialize = false;
        }

        if (show)
        {
            CallShow();
            show = false;
        }

        if (hide)
        {
            CallHide();
            hide = false;
        }

        // Unity's object truth test, so a destroyed search object also triggers a new lookup.
        if (!search)
        {
            search = FindObjectOfType<RenderPlayerMenuSearch> ();
        }

        // Does nothing until initialized; after that it only fills in references that are still
        // missing.
        UpdateGUIHierarchyLayoutDefaultCreation();
    }

    public virtual void SendShowMessage()
    {
		string jsonKeyboard = jsonShowKeyboard;
		// Replaces the closing braces with a lang field followed by the braces, so the message
		// ends with ,\t"lang": "<uppercase language id>"}}.
		jsonKeyboard = jsonKeyboard.Replace("}}", ",\t\"lang\": \"" + LanguageData.GetUppercaseLanguageId(kData.language.id) + "\"}}");

		k.events.DoSendJsonMsgToTelriLia(jsonKeyboard);
		Debug.Log (gameObject.name + " - k.events.DoSendJsonMsgToTelriLia(jsonShowKeyboard); " ?? "");
    }

    /// <summary>
    /// Shows the search page.
    /// </summary>
    public override void ShowImmediate()
    {
        base.ShowImmediate();

        SendShowMessage();

        // Before the hierarchy page exists, only the keyboard message is sent.
        if (guiHierarchyMenu3DSearchPage)
        {
            guiHierarchyMenu3DSearchPage.Show();
        }
    }

    public virtual void UpdateGUIHierarchyLayoutDefaultCreation()
    {
        if (initialized)
        {
            if (guiHierarchyLayoutDefault == null)
            {
                // Found by type; once initialized, this assumes a GUIHierarchyLayoutDefault exists
                // in the scene, because the next block calls into it.
                guiHierarchyLayoutDefault = FindObjectOfType<GUIHierarchyLayoutDefault>();
            }
            if (guiHierarchyMenu3DSearchPage == null)
            {
                // Created once and kept; the page is also passed back through SetMenu3DSearchPage.
                guiHierarchyMenu3DSearchPage = guiHierarchyLayoutDefault.CreateMenu3DSearchPage(this);
                guiHierarchyMenu3DSearchPage.SetMenu3DSearchPage(this);
            }
        }
    }

    /// <summary>
    /// Show the search page.
    /// </summary>
    public override IEnumerator Show()
    {
        // Runs the base coroutine on its own, so the keyboard message and the hierarchy show
        // happen at once, without waiting for it.
        StartCoroutine(base.Show());

        SendShowMessage();

        if (guiHierarchyMenu3DSearchPage)
        {
            guiHierarchyMenu3DSearchPage.Show();
        }

        yield return null;
    }

    public override void Hide()
    {
        base.Hide();

        if (guiHierarchyMenu3DSearchPage)
        {
            guiHierarchyMenu3DSearchPage.Hide();
        }
    }

    /// <summary>
    /// Hide the search page
    /// </summary>
    public override void HideImmediate()
    {
        base.HideImmediate();

        if (hideEvent) { hideEvent.StartEvent(); }

        // Forces Content to rebuild both field styles the next time the page draws.
        searchFieldStyle = null;

        k.events.DoSendJsonMsgToTelriLia(jsonHideKeyboard);
        Debug.Log (gameObject.name + " - k.events.DoSendJsonMsgToTelriLia(jsonHideKeyboard); " ?? "");
    }

    /// <summary>
    /// Called when the skin has changed
    /// </summary>
    public override void OnSkinChanged(object[] _params)
    {
        // Dropping the cached style makes the next Content pass rebuild the field styles from the
        // new skin.
        searchFieldStyle = null;
    }

    /// <summary>
    /// Called when the language has changed
    /// </summary>
    public override void OnLanguageChanged(object[] _params)
    {
        base.OnLanguageChanged(_params);

        // Resends the show message only while this component is enabled, so the keyboard gets the
        // new language id.
        if(enabled == true)
        {
            SendShowMessage();
        }
    }

    protected override string GetPageTitle()
    {
        string title = "";

        // Override the page title
        if (kJson.JsonContainsKey(kData.language.service, "pages") == true)
        {
            try
            {
                title = kJson.JsonToString(kData.language.service["pages"][id]["title"]);
                if (kService.data.IsRightToLeft() == true)
                {
                    title = kConverter.TextToRTL(title);
                }
            }
            catch (Exception)
            {
                Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_DBINIT_LANG + " - pages/" + id + "/title");
            }
        }

        // Also pushes the title, even when it is empty, to the hierarchy page.
        if (guiHierarchyMenu3DSearchPage)
        {
            guiHierarchyMenu3DSearchPage.SetTitle(title);
        }

        return title;
    }

    /// <summary>
    /// Initialize this object
    /// </summary>
    public override void Initialize()
    {
        // This guard stops the page from being appended to externalPages twice; Concat builds a
        // new array each time.
        if (initialized == false)
        {
            base.Initialize();

            k.pageManager.externalPages = k.pageManager.externalPages.Concat(new kPage[]{ this }).ToArray();
        }
    }

    /// <summary>
    /// Shows the page
    /// </summary>
    public virtual void CallShow()
    {
        // Creates the hierarchy page first, so the Show and ShowImmediate overrides called by the
        // page manager can forward to it.
        UpdateGUIHierarchyLayoutDefaultCreation();

        k.pageManager.ShowPage(this);
    }

    /// <summary>
    /// Hides the page
    /// </summary>
    public virtual void CallHide()
    {
        k.pageManager.HidePage(this);
    }

    /// <summary>
    /// Returns the page style.
    /// </summary>
    /// <returns>The page style.</returns>
    public override GUIStyle GetPageStyle()
    {
        GUISkin GUISkinClone = kService.skinManager.GetCurrentGUISkin();
        GUIStyle pageStyle = new GUIStyle(GUISkinClone.GetStyle(GetPageStylePrefix()));
        GUIStyle imageStyle = GUISkinClone.GetStyle("Related Image");
        // Widens the page by 0.827 times the image height: an image height of 100 adds 82.7 to
        // fixedWidth.
        pageStyle.fixedWidth = pageStyle.fixedWidth + imageStyle.fixedHeight * 0.827f;

        return pageStyle;
    }

    /// <summary>
    /// Content of this object
    /// </summary>
    protected override void Content(bool isRTL, Event eventReference)
    {
        Rect entryRect = new Rect();
        GUIStyle style = null;

        base.Content(isRTL, eventReference);

        // If no search object exists, only the base content is drawn.
        if (!search)
        {
            search = FindObjectOfType<RenderPlayerMenuSearch>();
        }

        if (initialized == true && search != null)
        {
            if (searchFieldStyle == null)
            {
                style = GUI.skin.GetStyle("Related Label");
                searchFieldLabelStyle = new GUIStyle("textfield");
                // 1.25 times the Related Label font size, floored: 16 becomes 20.
                searchFieldLabelStyle.fontSize = Mathf.FloorToInt(style.fontSize * 1.25f);
                searchFieldLabelStyle.border = new RectOffset(6, 6, 6, 6);
                searchFieldLabelStyle.padding = new RectOffset(Mathf.FloorToInt(10*kGlobals.skinSize), Mathf.FloorToInt(10 * kGlobals.skinSize), Mathf.FloorToInt(5 * kGlobals.skinSize), Mathf.FloorToInt(5 * kGlobals.skinSize));
                searchFieldLabelStyle.fixedWidth = pageRect.width * 0.75f;
                // The label style shows text in the focused color with no background, so it can
                // draw the keyword on top of the invisible field.
                searchFieldLabelStyle.normal.textColor = searchFieldLabelStyle.focused.textColor;
                searchFieldLabelStyle.normal.background = null;

                searchFieldStyle = new GUIStyle("textfield");
                searchFieldStyle.fontSize = Mathf.FloorToInt(style.fontSize * 1.25f);
                searchFieldStyle.border = new RectOffset(6, 6, 6, 6);
                searchFieldStyle.padding = new RectOffset(Mathf.FloorToInt(10*kGlobals.skinSize), Mathf.FloorToInt(10 * kGlobals.skinSize), Mathf.FloorToInt(5 * kGlobals.skinSize), Mathf.FloorToInt(5 * kGlobals.skinSize));
                searchFieldStyle.fixedWidth = pageRect.width * 0.75f;
                // Alpha 0 on all four states hides the text field's own text; the label drawn at
                // the same rect shows the visible keyword.
                tempColor = searchFieldStyle.normal.textColor; tempColor.a = 0; searchFieldStyle.normal.textColor = tempColor;
                tempColor = searchFieldStyle.hover.textColor; tempColor.a = 0; searchFieldStyle.hover.textColor = tempColor;
                tempColor = searchFieldStyle.active.textColor; tempColor.a = 0; searchFieldStyle.active.textColor = tempColor;
                tempColor = searchFieldStyle.focused.textColor; tempColor.a = 0; searchFieldStyle.focused.textColor = tempColor;
            }

            GUILayout.Space(20 * kGlobals.skinSize);
            GUILayout.BeginHorizontal("", "Related");

            GUILayout.Space(20 * kGlobals.skinSize);

            GUI.SetNextControlName("TextField");
            // This box only reserves the field's place in the layout; its rect is then read back
            // and the real TextField is placed there by hand.
            GUILayout.Box(search.keyword, searchFieldStyle);

            lastRect = GUILayoutUtility.GetLastRect();
            closeStyle = GUI.skin.GetStyle("Window Close Button");
            searchFieldStyle.normal.background = null;
            searchFieldStyle.hover.background = null;

            // Leaves a square the height of the field for the clear button: a 300×40 rect gives a
            // 260-wide field.
            lastRect.width = lastRect.width - lastRect.height;
            search.keyword = GUI.TextField(lastRect, search.keyword, searchFieldStyle);
            // Input is capped at 20 characters on every pass.
            if (search.keyword.Length > 20) {
                search.keyword = search.keyword.Substring(0, 20);
            }
            GUI.Label(lastRect, search.keyword, searchFieldLabelStyle);

            clearRectOffset = Mathf.FloorToInt(clearRectOffsetBase * kGlobals.skinSize);
            // The button is inset on all sides: with lastRect at (20,10,260,40) and an offset of
            // 7, clearRect is (287,17,26,26).
            clearRect = new Rect(lastRect.x + lastRect.width + clearRectOffset, lastRect.y + clearRectOffset, lastRect.height - clearRectOffset * 2, lastRect.height - clearRectOffset * 2);

            if (GUI.Button(clearRect, "", closeStyle))
            {
                search.keyword = "";
            }

            // Keeps keyboard focus on the search field on every pass.
            if (GUI.GetNameOfFocusedControl() != "TextField")
            {
                GUI.FocusControl("TextField");
            }

            GUILayout.Space(20 * kGlobals.skinSize);
            GUILayout.EndHorizontal();
            GUILayout.Space(20 * kGlobals.skinSize);

            GUIStyle languageBoxStyle = new GUIStyle("Related Image");
            GUIStyle languageTitleBoxStyle = new GUIStyle("Related Title");

            languageBoxStyle.fixedWidth = languageBoxStyle.fixedHeight * 1.827f;
            int availableWidth = GetContentMaxWidth();
            style = k.skinManager.GetCurrentGUISkin().GetStyle("Related Label");
            availableWidth -= style.margin.left + style.margin.right;
            // Removes the label margins, the image box margins and the image box width: 600 − 8 −
            // 10 − 182.7 floors to 399, and the title column gets that width.
            availableWidth = Mathf.FloorToInt(availableWidth - (languageBoxStyle.margin.left + languageBoxStyle.margin.right + languageBoxStyle.fixedWidth));
            languageTitleBoxStyle.fixedWidth = availableWidth;

            // Reallocating when the result count changes clears all cached rects, so they are
            // captured again for the new results.
            if (projectRects.Length!=search.searchResults.Length) {
                projectRects = new Rect[search.searchResults.Length];
            }

            //Making sure it renders at most maximumItemCount projects
            for(int i=0; i<search.searchResults.Length && i<maximumItemCount; i++)
            {
                // Null results and results without an image draw no row and never get a rect
                // captured, but they still use their index i.
                if(search.searchResults[i] && search.searchResults[i].image)
                {
                String iconTitle = null;
                // In right-to-left mode the title is built with the label style and the available
                // width; otherwise only the language id is passed.
                if(k.data.IsRightToLeft()){
                    iconTitle = search.searchResults[i].GetTitleText(k.data.languageId, style, availableWidth);
                }else{
                    iconTitle = search.searchResults[i].GetTitleText(k.data.languageId);
                }
                    
                    Texture2D iconImage = search.searchResults[i].image;

                    GUILayout.BeginHorizontal("", "Related");

                    // Right-to-left rows put the title column first and the image last.
                    if (isRTL)
                    {
                        GUILayout.BeginVertical("", languageTitleBoxStyle);
                        GUILayout.Label(iconTitle, "Related Label");
                        GUILayout.FlexibleSpace();
                        GUILayout.Box("", "Related Separator");
                        GUILayout.EndVertical();

                        if (iconImage)
                        {
                            GUILayout.Box("", languageBoxStyle);
                            entryRect = GUILayoutUtility.GetLastRect();
                            GUI.DrawTexture(new Rect(entryRect.x + languageBoxStyle.padding.left, entryRect.y + languageBoxStyle.padding.top, entryRect.width - languageBoxStyle.padding.left - languageBoxStyle.padding.right, entryRect.height - languageBoxStyle.padding.top - languageBoxStyle.padding.bottom), iconImage);
                        }
                    }
                    else
                    {
                        if (iconImage)
                        {
                            GUILayout.Box("", languageBoxStyle);
                            entryRect = GUILayoutUtility.GetLastRect();
                            GUI.DrawTexture(new Rect(entryRect.x + languageBoxStyle.padding.left, entryRect.y + languageBoxStyle.padding.top, entryRect.width - languageBoxStyle.padding.left - languageBoxStyle.padding.right, entryRect.height - languageBoxStyle.padding.top - languageBoxStyle.padding.bottom), iconImage);
                        }

                        GUILayout.BeginVertical("", languageTitleBoxStyle);
                        GUILayout.Label(iconTitle, "Related Label");
                        GUILayout.FlexibleSpace();
                        GUILayout.Box("", "Related Separator");
                        GUILayout.EndVertical();
                    }

                    GUILayout.EndHorizontal();

                    // Clicks need a captured rect and no scrolling; in any other case the pending
                    // click is dropped.
                    if (projectRects[i] != kConstants.NULLRECT && isScrolling == false)
                    {
                        if (eventReference.type == EventType.MouseDown && eventReference.button == ((int)kMouseButtons.Left) && projectRects[i].Contains(eventReference.mousePosition) && kGlobals.sceneStarted)
                        {
                            clickedProject = search.searchResults[i];
                        }
                        else if (eventReference.type == EventType.MouseUp && eventReference.button == ((int)kMouseButtons.Left) && clickedProject == search.searchResults[i] && projectRects[i].Contains(eventReference.mousePosition))
                        {
                            manager.StartScene(search.searchResults[i]);
                            clickedProject = null;
                        }
                    }
                    else
                    {
                        clickedProject = null;
                    }

                    // Captured once per row, on the first Repaint after guiUpdated is set;
                    // GetLastRect here returns the whole row from EndHorizontal.
                    if (guiUpdated == true && projectRects[i] == kConstants.NULLRECT && eventReference.type == EventType.Repaint)
                    {
                        projectRects[i] = GUILayoutUtility.GetLastRect();
                    }

                    // Passes this row's image box y and the current vertical scroll to the
                    // manager.
                    manager.UpdateProjectScrollPositionDifference(search.searchResults[i], entryRect.y, scrollPosition.y);
                }
            }
        }
    }

    public virtual void OnReady(object[] _params)
    {
        if (!initialized)
        {
            // Initializes lazily if the page has not been initialized yet.
            Initialize();
        }
    }

    /// <summary>
    /// Cleanup
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();
    }
}
