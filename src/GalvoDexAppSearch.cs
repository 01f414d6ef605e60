/*
 * Drives the finder's text search. A search coroutine claims the shared "Search" loading flag,
 * resets the category state, switches to the list view when needed, tints the header search icon
 * green and hands the text to app.manager.DoSearch. Update copies non-empty field text into
 * mSearchText and shows the cancel button only while the field holds text. The reset and cancel
 * methods clear the field and mSearchText, and some of them also turn the icon white, clear
 * app.controller.isSearchActive or restore the ALL category filter. While another "Search" load is
 * marked, the search coroutines do nothing, so overlapping calls are dropped rather than queued.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = RenderSharp.Debug;

[Serializable]
public class GalvoDexAppSearch : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public UnityEngine.UI.InputField searchInputField;
    public GameObject searchButton;
    public GameObject cancelSearchButton;

    /// <summary>
    /// Set true once a search is handed to the manager; nothing in this class sets it back to
    /// false.
    /// </summary>
    public bool doneWithSearching;

    /// <summary>
    /// Last non-empty text seen in the field, written by Update each frame and emptied by the reset
    /// and cancel methods.
    /// </summary>
    public string mSearchText;

    public virtual void InitFinder()
    {
        m3DStatic.FindObject(gameObject, "FinderFader").SetActive(true);
    }

    /// <summary>
    /// Raises focus on the native edit box only when the SearchInputField object exists and its
    /// NativeEditBox is enabled.
    /// </summary>
    public virtual void TransitionInFinishedFinder()
    {
        GameObject mTempGO = m3DStatic.FindObject(gameObject, "SearchInputField");
        if (mTempGO && mTempGO.GetComponent<NativeEditBox>().enabled)
        {
            mTempGO.GetComponent<NativeEditBox>().SetFocus(true);
        }
    }

    public virtual void Start()
    {
        cancelSearchButton.SetActive(false);
    }

    public virtual void Update()
    {
        // mSearchText is only overwritten by non-empty text, so emptying the field by hand keeps
        // the previous value until a reset or cancel clears it.
        if (searchInputField.text != string.Empty)
        {
            mSearchText = searchInputField.text;
            cancelSearchButton.SetActive(true);
        }
        else
        {
            cancelSearchButton.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only in GalvoDex_Ios player mode; in every other mode this call does nothing.
    /// </summary>
    public virtual void SearchFromUnityInputField()
    {
        if (RenderPlayer.renderPlayer.playerMode == RenderPlayerMode.GalvoDex_Ios)
        {
            Search();
        }
    }

    /// <summary>
    /// Reads the field at call time and passes that text to the coroutine; the field mSearchText is
    /// not written here.
    /// </summary>
    public virtual void Search()
    {
        string mSearchText = searchInputField.text;

        StartCoroutine(Search(mSearchText));
    }

    /// <summary>
    /// For non-empty text it backs out of the current panel, waits 0.1 s, resets both categories to
    /// None and starts the search, leaving the "Search" loading flag set. For empty text it
    /// releases the flag, then just cancels if no search was active or hard-resets if one was.
    /// </summary>
    public virtual IEnumerator Search(string thisSearch)
    {
        if (app.manager.IsLoading("Search") == false)
        {
            app.manager.SetLoading("Search");

            if (thisSearch != "" && thisSearch.Length > 0)
            {
                app.details.keywordSearchActive = false;
                app.panels.PanelHistory(true);

                yield return new WaitForSeconds(0.1f);
                app.category.CategoryReset();

                app.category.currentCategory = CatType.None;
                app.category.previousCategory = CatType.None;

                Debug.Log("Keresés indítása a " + thisSearch + " kulcsszóra.");
                app.controller.isSearchActive = true;

                // Results need the list view; the toggle is awaited so DoSearch starts only after
                // the view switch finishes.
                if (app.views.activeView.type != ViewType.list)
                {
                    yield return StartCoroutine(app.views.SetViewToggle());
                }

                GameObject.Find("HSearchImage").GetComponent<Image>().color = new Color(30.0f / 255.0f, 214.0f / 255.0f, 96.0f / 255.0f, 255.0f / 255.0f);
                this.doneWithSearching = true;

                cancelSearchButton.gameObject.SetActive(true);

                // DoSearch is started but not awaited, so the finder fader is hidden straight away
                // while results load.
                StartCoroutine(app.manager.DoSearch(thisSearch));
                m3DStatic.FindObject(this.gameObject, "FinderFader").SetActive(false);
            }
            else
            {
                app.manager.SetLoading(false, "Search");
                if (!app.controller.isSearchActive)
                {
                    CancelSearch();
                }
                else
                {
                    HardResetSearch();
                }
            }
            // Runs for empty and non-empty text alike, but only when the loading flag was free; it
            // is a separate flag from isSearchActive.
            app.controller.searchActive = true;
        }
    }

    /// <summary>
    /// Same flow as Search(string), but keywordSearchActive is left alone, the finder fader is not
    /// touched, and empty or null input only releases the loading flag.
    /// </summary>
    public virtual IEnumerator KeywordSearch(string searchKeyword)
    {
        if (app.manager.IsLoading("Search") == false)
        {
            app.manager.SetLoading("Search");

            if (string.IsNullOrEmpty(searchKeyword) == false)
            {
                app.panels.PanelHistory(true);

                yield return new WaitForSeconds(0.1f);
                app.category.CategoryReset();

                app.category.currentCategory = CatType.None;
                app.category.previousCategory = CatType.None;

                app.controller.isSearchActive = true;

                if (app.views.activeView.type != ViewType.list)
                {
                    yield return StartCoroutine(app.views.SetViewToggle());
                }

                GameObject.Find("HSearchImage").GetComponent<Image>().color = new Color(30.0f / 255.0f, 214.0f / 255.0f, 96.0f / 255.0f, 255.0f / 255.0f);
                this.doneWithSearching = true;

                cancelSearchButton.gameObject.SetActive(true);

                StartCoroutine(app.manager.DoSearch(searchKeyword));
            }
            else
            {
                app.manager.SetLoading(false, "Search");
            }
            app.controller.searchActive = true;
        }
    }

    /// <summary>
    /// Used when restoring state: it skips the panel change and the 0.1 s wait, reads the text from
    /// the field itself and does not set app.controller.searchActive.
    /// </summary>
    public virtual IEnumerator SearchWithoutTransition()
    {
        string m_SearchText = searchInputField.text;
        if (app.manager.IsLoading("Search") == false)
        {
            app.manager.SetLoading("Search");

            if (m_SearchText != "")
            {
                app.details.keywordSearchActive = false;
                app.category.CategoryReset();

                app.category.currentCategory = CatType.None;
                app.category.previousCategory = CatType.None;

                Debug.Log("Keresés indítása a " + m_SearchText + " kulcsszóra.");
                app.controller.isSearchActive = true;

                GameObject.Find("HSearchImage").GetComponent<Image>().color = new Color(30.0f / 255.0f, 214.0f / 255.0f, 96.0f / 255.0f, 255.0f / 255.0f);
                this.doneWithSearching = true;

                cancelSearchButton.gameObject.SetActive(true);

                if (app.views.activeView.type != ViewType.list)
                {
                    // The enumerator is yielded directly, which Unity runs as a nested coroutine,
                    // so DoSearch still waits for the toggle.
                    yield return app.views.SetViewToggle();
                }

                // Reads the field again; it matches m_SearchText unless the field changed during
                // the view toggle.
                StartCoroutine(app.manager.DoSearch(searchInputField.text));

            }
            else
            {
                app.manager.SetLoading(false, "Search");
            }
        }
    }

    /// <summary>
    /// Only clears the active flag and shows every category; the field text and icon colour are
    /// left as they are.
    /// </summary>
    public virtual void PageCancelSearch()
    {
        app.controller.isSearchActive = false;
        app.manager.SetCategoryFilter(CatType.ALL);
    }

    public virtual void ResetSearch()
    {
        GameObject.Find("HSearchImage").GetComponent<Image>().color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);

        searchInputField.text = "";
        mSearchText = "";

        app.controller.isSearchActive = false;

        cancelSearchButton.SetActive(false);
    }
    
    /// <summary>
    /// Unlike ResetSearch, this also backs out of the Finder panel when it is open, restores the
    /// ALL filter and shows the search button again.
    /// </summary>
    public virtual void HardResetSearch()
    {
        GameObject.Find("HSearchImage").GetComponent<Image>().color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f);
        app.controller.isSearchActive = false;

        searchInputField.text = "";
        mSearchText = "";

        if (app.panels.IsPanelActive("Finder"))
        {
            app.panels.PanelHistory(true);
        }

        app.manager.SetCategoryFilter(CatType.ALL);

        //  Handling the search button enabled
        EnableSearch();
    }

    public virtual void EnableSearch()
    {
        this.searchButton.gameObject.SetActive(true);
        this.cancelSearchButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The text must be in the field before the coroutine starts, since SearchWithoutTransition
    /// reads it from there.
    /// </summary>
    public virtual void LoadFromStateSearch(string searchText)
    {
        searchInputField.text = searchText;
        StartCoroutine(SearchWithoutTransition());
    }

    public virtual void NoSearchResults()
    {
        app.utilities.PopToast("no_search_results", 1);
    }

    /// <summary>
    /// Clears the text and closes the Finder panel and fader, but leaves isSearchActive and the
    /// icon colour unchanged.
    /// </summary>
    public virtual void CancelSearch()
    {
        searchInputField.text = "";

        cancelSearchButton.SetActive(false);

        mSearchText = "";

        if (app.panels.IsPanelActive("Finder")) app.panels.PanelHistory(true);

        m3DStatic.FindObject(gameObject, "FinderFader").SetActive(false);
    }

    /// <summary>
    /// Clears the native edit box as well as the Unity field so both inputs agree; the panel stays
    /// open.
    /// </summary>
    public virtual void CancelSearchButton()
    {
        searchInputField.text = "";

        cancelSearchButton.SetActive(false);

        mSearchText = "";

        searchInputField.gameObject.GetComponent<NativeEditBox>().SetTextNative("");
    }
}
