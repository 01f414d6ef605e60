/*
 * Controls the sort order and text filter of the project list through an immediate-mode GUI that
 * draws only at menu level 2. The sort and match-mode buttons each cycle an enum, save both enums
 * to PlayerPrefs and force a filter refresh. The text field and the quick-pick character buttons
 * edit the filter string, and a refresh runs only when that string changes. A refresh rebuilds the
 * suggested characters and sets isFiltered on every item of the shared devGUI.menuList. Sorting
 * rebuilds menuList from a clone of menuListOrig, so the original order is still there for the
 * chronological mode.
 */
using UnityEngine;
using System.Linq;
using System;

[System.Serializable]
public class RenderPlayerProjectFilter : MonoBehaviour {

    [HideInInspector] public string additionalProperties;

    /// <summary>
    /// NextProjectOrderState steps through this enum by integer value, and
    /// projectOrderStateMessages is indexed by the same value, so the label array must stay aligned
    /// with the member order.
    /// </summary>
    private enum ProjectOrderState { ASC, DSC, NewLast }
    private string PROJECT_ORDER_STATE = "RENDERPLAYER_PROJECT_ORDER_STATE";
    /// <summary>
    /// Counted from the enum, so the cycling wraps at the right point if members are added.
    /// </summary>
    private int projectOrderStateCount = Enum.GetValues(typeof(ProjectOrderState)).Length;
    
    private string[] projectOrderStateMessages = new string[] { "Rendezés:\nABC", "Rendezés:\nCBA", "Rendezés:\nIdőrendi" };

    /// <summary>
    /// Chronological by default; this stays until LoadProjectOrderAndFilterState finds both stored
    /// keys.
    /// </summary>
    private ProjectOrderState projectOrderState = ProjectOrderState.NewLast;

    /// <summary>
    /// Uses the same cycling and label-indexing scheme as ProjectOrderState, paired with
    /// projectFilterMatchModeMessages.
    /// </summary>
    private enum ProjectFilterMatchMode { StartWith, Contains }
    /// <summary>
    /// Despite the key's name, the int stored under it is the full ProjectFilterMatchMode value.
    /// </summary>
    private string PROJECT_ORDER_FILTER_STARTWITH = "RENDERPLAYER_PROJECT_ORDER_FILTER_STARTWITH";
    private int projectFilterMatchModeCount = Enum.GetValues(typeof(ProjectFilterMatchMode)).Length;
    
    private string[] projectFilterMatchModeMessages = new string[] { "Szűrés:\nkezdődik vele:", "Szűrés:\ntartalmazza:" };
    
    private ProjectFilterMatchMode projectFilterMatchMode = ProjectFilterMatchMode.StartWith;

    private string projectFilter = "";
    /// <summary>
    /// The filter value at the last refresh; comparing it with projectFilter lets UpdateFilter skip
    /// work on frames where the text did not change.
    /// </summary>
    private string projectFilterLast = "";

    /// <summary>
    /// Characters shown as quick-pick buttons: in StartWith mode the possible next characters, in
    /// Contains mode lowercase a to z.
    /// </summary>
    private string[] projectFilterChars = new string[0];

    /// <summary>
    /// Vertical offset added to most of the filter row's rectangles; it starts at zero.
    /// </summary>
    private int topOffset = 0;

    public virtual void Awake() {
        RenderPlayer.projectFilter = this;
    }

    public virtual void Start() {
        // Restores the saved order and match mode only; the list itself is not re-sorted here.
        LoadProjectOrderAndFilterState();
    }

    public virtual void ProjectFilterGUI(float leftW, float rowH) {
        // Widths are fractions of leftW: two buttons and a text field, each 40%, fill the first
        // 1.2 × leftW. The delete and clear buttons come next, then character buttons spaced 13%
        // of leftW apart.
        if (RenderPlayer.devGUI.GetMenuLevel() == 2) {
            float w = leftW * 0.4f;
            float w2 = leftW * 0.1f;
            float w3 = leftW * 0.13f;
            float wp = leftW * 0.03f;
            // i is a float so it can go straight into the rectangle math; it is floored back to an
            // int to index projectFilterChars.
            float i = 0;

            float middle = 0f;

            // A change of order re-sorts, saves, and forces a refresh with onlyFilterChange false,
            // so filtering is applied again to the newly sorted menuList.
            if (GUI.Button(new Rect(0, rowH + topOffset, w, rowH), projectOrderStateMessages[(int) projectOrderState])) {
                NextProjectOrderState();

                SortProjectList();

                StoreProjectOrderAndFilterState();
                UpdateFilter(false);
            }

            if (GUI.Button(new Rect(w, rowH + topOffset, w, rowH), projectFilterMatchModeMessages[(int)projectFilterMatchMode])) {
                NextProjectFilterMatchMode();

                StoreProjectOrderAndFilterState();
                UpdateFilter(false);
            }

            projectFilter = GUI.TextField(new Rect(w * 2, rowH + topOffset, w, rowH), projectFilter);

            // The Length check also hides the button when there is nothing to delete.
            if (projectFilter.Length > 0 && GUI.Button(new Rect(w * 3 + wp, 0, w2, rowH), "<")) {
                projectFilter = projectFilter.Substring(0, projectFilter.Length - 1);
            }

            if (projectFilter.Length > 0 && GUI.Button(new Rect(w * 3 + w3 + wp, 0, w2, rowH),  "X")) {
                projectFilter = "";
            }

            if (projectFilterChars.Length > 0) {
                for (i = 0; i < projectFilterChars.Length; i++) {
                    // Character buttons go on the top row while they fit inside Screen.width. The
                    // first one that does not fit stores its index in middle, and it and all later
                    // ones wrap to the second row, starting again at the first column. For
                    // example, if index 5 is the first to overflow, index 7 is drawn at offset w3
                    // * 2.
                    if (w * 3 + w3 * 2 + w3 * i + wp + w2 < Screen.width) {
                        if (GUI.Button(new Rect(w * 3 + w3 * 2 + w3 * i + wp, topOffset, w2, rowH), projectFilterChars[Mathf.FloorToInt(i)])) {
                            projectFilter += projectFilterChars[Mathf.FloorToInt(i)];
                        }
                    } else {
                        if (middle == 0) {
                            middle = i;
                        }

                        if (GUI.Button(new Rect(w * 3 + w3 * 2 + w3 * (i - middle) + wp, rowH + topOffset, w2, rowH), projectFilterChars[Mathf.FloorToInt(i)])) {
                            projectFilter += projectFilterChars[Mathf.FloorToInt(i)];
                        }
                    }
                }
            }

            // Passing true recomputes only when the text changed this frame, which covers typing,
            // quick-pick buttons, backspace and clear.
            UpdateFilter(true);
        }
    }

    public virtual void UpdateFilter(bool onlyFilterChange) {
        // The refresh runs when forced at menu level 2 or whenever the text differs from the last
        // refresh. Characters are gathered before items are enabled, and a non-empty filter resets
        // the project scroll to the top.
        if ((RenderPlayer.devGUI.GetMenuLevel() == 2 && !onlyFilterChange) || projectFilterLast != projectFilter) {
            projectFilterLast = projectFilter;

            GetFilterChars();
            SetFilterEnabledProjects();

            if (projectFilter != "") {
                RenderPlayer.devGUI.SetProjectScrollPosition(Vector2.zero);
            }
        }
    }

    public virtual void SetProjectFilter(string filter) {
        // Only sets the text; the lists update on the next UpdateFilter call that sees the change.
        projectFilter = filter;
    }

    private void NextProjectOrderState() {
        // This relies on the enum values running without gaps from zero. Past the last value it
        // wraps: NewLast (2) + 1 = 3, which is at least the count of 3, so the state becomes ASC.
        projectOrderState += 1;

        if ((int) projectOrderState >= projectOrderStateCount) {
            projectOrderState = ProjectOrderState.ASC;
        }
    }

    private void NextProjectFilterMatchMode() {
        projectFilterMatchMode += 1;

        if ((int) projectFilterMatchMode >= projectFilterMatchModeCount) {
            projectFilterMatchMode = ProjectFilterMatchMode.StartWith;
        }
    }

    private void StoreProjectOrderAndFilterState() {
        PlayerPrefs.SetInt(PROJECT_ORDER_STATE, (int) projectOrderState);
        PlayerPrefs.SetInt(PROJECT_ORDER_FILTER_STARTWITH, (int) projectFilterMatchMode);
    }

    private void LoadProjectOrderAndFilterState() {
        // Both keys must exist, otherwise the defaults stay.
        if (PlayerPrefs.HasKey(PROJECT_ORDER_STATE) && PlayerPrefs.HasKey(PROJECT_ORDER_FILTER_STARTWITH)) {
            projectOrderState = (ProjectOrderState) PlayerPrefs.GetInt(PROJECT_ORDER_STATE);
            projectFilterMatchMode = (ProjectFilterMatchMode) PlayerPrefs.GetInt(PROJECT_ORDER_FILTER_STARTWITH);
        }
    }

    /// <summary>
    /// An empty filter shows every item; otherwise isFiltered hides each item whose menuText fails
    /// the case-sensitive StartsWith or Contains test.
    /// </summary>
    private void SetFilterEnabledProjects() {
        int i = 0;

        for (i = 0; i < RenderPlayer.devGUI.menuList.Length; i++) {
            if (projectFilter == "") {
                RenderPlayer.devGUI.menuList[i].isFiltered = false;
            } else {
                if ((int) projectFilterMatchMode == (int) ProjectFilterMatchMode.StartWith) {
                    RenderPlayer.devGUI.menuList[i].isFiltered = !RenderPlayer.devGUI.menuList[i].menuText.StartsWith(projectFilter);
                } else {
                    RenderPlayer.devGUI.menuList[i].isFiltered = !RenderPlayer.devGUI.menuList[i].menuText.Contains(projectFilter);
                }
            }
        }
    }

    private void GetFilterChars() {
        int i = 0;

        projectFilterChars = new string[0];

        // In StartWith mode this collects the distinct characters that follow the current filter
        // in matching texts, then sorts them. With filter "Ca" and texts "Cat", "Car", "Cab" and
        // "Dog", the result is b, r, t. An empty filter collects distinct first characters
        // instead. Contains mode offers lowercase a to z whatever the menu texts are.
        if ((int) projectFilterMatchMode == (int) ProjectFilterMatchMode.StartWith) {
        
            for (i = 0; i < RenderPlayer.devGUI.menuList.Length; i++) {
                // The length test keeps menuText[projectFilter.Length] in range, so a text equal
                // to the filter adds no character.
                if (projectFilter != "" && RenderPlayer.devGUI.menuList[i].menuText != "" && RenderPlayer.devGUI.menuList[i].menuText.StartsWith(projectFilter) && RenderPlayer.devGUI.menuList[i].menuText.Length > projectFilter.Length) {
                    if (!IsStringInArray(projectFilterChars, RenderPlayer.devGUI.menuList[i].menuText[projectFilter.Length].ToString())) {
                        projectFilterChars = projectFilterChars.Concat(new string[] { RenderPlayer.devGUI.menuList[i].menuText[projectFilter.Length].ToString() }).ToArray();
                    }
                } else if (projectFilter == "" && RenderPlayer.devGUI.menuList[i].menuText != "") {
                    if (!IsStringInArray(projectFilterChars, RenderPlayer.devGUI.menuList[i].menuText[0].ToString())) {
                        projectFilterChars = projectFilterChars.Concat(new string[] { RenderPlayer.devGUI.menuList[i].menuText[0].ToString() }).ToArray();
                    }
                }
            }

            if (projectFilterChars.Length > 1) {
                Array.Sort(projectFilterChars);
            }

        } else if (projectFilterMatchMode == ProjectFilterMatchMode.Contains) {
            for (i = 0; i < "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length; i++) {
                projectFilterChars = projectFilterChars.Concat(new string[] { "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[i].ToString().ToLower() }).ToArray();
            }
        }
    }

    /// <summary>
    /// Linear membership test that keeps projectFilterChars free of duplicates.
    /// </summary>
    private bool IsStringInArray(string[] array, string str) {
        int i = 0;

        for (i = 0; i < array.Length; i++) {
            if (array[i] == str) {
                return true;
            }
        }

        return false;
    }

    private void SortProjectList() {
        // Always starts from a fresh copy of menuListOrig. ASC and DSC sort that copy with
        // LoaderMenuItem's own comparison. NewLast has no case, so the copy keeps the original
        // order.
        RenderPlayer.devGUI.menuList = (LoaderMenuItem[])RenderPlayer.devGUI.menuListOrig.Clone();

        switch (projectOrderState) {
            case ProjectOrderState.ASC:
                Array.Sort(RenderPlayer.devGUI.menuList);
                break;
            case ProjectOrderState.DSC:
                Array.Sort(RenderPlayer.devGUI.menuList);
                Array.Reverse(RenderPlayer.devGUI.menuList);
                break;
        }
    }
}
