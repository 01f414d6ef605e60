/*
 * State is a snapshot of category, search and view settings. GalvoDexAppState finds the search,
 * views and category components in Start, saves an initial snapshot from the current category and
 * copies it into a separate current snapshot. RefreshCurrentState then overwrites the current
 * snapshot from those components, so it must not run before Start.
 */
using UnityEngine;
using System;
using Debug = RenderSharp.Debug;

[Serializable]
public class State
{
    public string activeCategory = "ALL";
    public bool isCategorySelected;

    public bool isSearchActive;
    public string activeSearch = "";

    public ViewType activeView;

    public State(bool iCS, string aC, bool iSA, string aS, ViewType aV)
    {
        isCategorySelected = iCS;
        activeCategory = aC;

        isSearchActive = iSA;
        activeSearch = aS;

        activeView = aV;
    }

    /// <summary>
    /// Copies field by field; every field is a string, bool or enum, so changing the copy never
    /// alters the source.
    /// </summary>
    public State(State otherState)
    {
        isCategorySelected = otherState.isCategorySelected;
        activeCategory = otherState.activeCategory;

        isSearchActive = otherState.isSearchActive;
        activeSearch = otherState.activeSearch;

        activeView = otherState.activeView;
    }
}

[Serializable]
public class GalvoDexAppState : MonoBehaviour {

    #region Variables

    [HideInInspector]
    public string additionalProperties;

    public bool shouldUpdateState = true;

    private State savedState;
    private State currentState;

    private GalvoDexAppController appController;
    private GalvoDexAppSearch search;
    private GalvoDexAppViews views;
    private GalvoDexAppCategory category;

    #endregion

    #region Initialize

    public virtual void Start()
    {
        appController = FindObjectOfType<GalvoDexAppController>();
        search = FindObjectOfType<GalvoDexAppSearch>();
        views = FindObjectOfType<GalvoDexAppViews>();
        category = FindObjectOfType<GalvoDexAppCategory>();

        // Throws NullReferenceException if no GalvoDexAppCategory was found in the scene.
        savedState = new State(false, category.currentCategory.ToString(), false, "", ViewType.big);
        currentState = new State(savedState);
    }

    public virtual void RefreshCurrentState() {
        //Category
        currentState.activeCategory = category.currentCategory.ToString();
        // Any category other than "ALL" counts as selected.
        if (currentState.activeCategory != "ALL")
            currentState.isCategorySelected = true;
        else
            currentState.isCategorySelected = false;

        //View
        currentState.activeView = views.activeView.type;

        //Search
        currentState.activeSearch = search.mSearchText;
        // Only the empty string counts as no search, so a null search text marks the search
        // active.
        if (search.mSearchText != "")
            currentState.isSearchActive = true;
        else
            currentState.isSearchActive = false;
    }

    public virtual void SaveState(bool iCS, string aC, bool iSA, string aS, ViewType aV) {
        Debug.Log("Current State elmentése");
        // Replaces only the saved snapshot; currentState is left unchanged.
        savedState = new State(iCS, aC, iSA, aS, aV);
    }

    public virtual void SaveState() {

    }

    public virtual void SetState() {

    }
    #endregion
}
