/*
 * Keeps the rows of a docked data window, finds which row is under the mouse, and passes mouse
 * movement on to scrollbars. GUIHierarchyWindowDataContent resolves each row by name through the
 * manager, clears row data, and computes scroll limits from a key/value pair picked by its own
 * scrollbar manager. Its mouse-move handlers first test whether the pointer is over a row or over
 * the content itself, then forward the move to the scrollbars of the docking window's scrollbar
 * manager. GUIHierarchyWindowDataContentScrollbarManager stores the key/value pairs and chooses
 * one from hierarchyWindowDataType, trying a core key, then the plain type, then a fallback key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms.Impl;
using System.Linq;
using System.ComponentModel.Design;
using System.Security.Principal;
using static GUIHierarchyReference;

#region GUIHierarchyWindowDataContent
[Serializable]
public class GUIHierarchyWindowDataContent : GUIHierarchyHorizontalLayoutGroup
{
    /// <summary>
    /// Number of rows in use: GetLineIndex, IsMouseOverLine and GetIndexInLines call GetLine for
    /// indices 0 to totalLines - 1, so it must not exceed lines.Length.
    /// </summary>
    public int totalLines;
    /// <summary>
    /// Row count that GetTotalLimits subtracts from the vertical lower limit and adds one to before
    /// taking the maximum.
    /// </summary>
    public int maxLines;
    public int originalMaxLines;

    public float scrollbarPixelValue;

    public Vector2 content1MinMaxWidth;
    public Vector2 content2MinMaxWidth;

    public bool updateLabels;

    /// <summary>
    /// Only GetTotalLimits uses this instance; the mouse-move handlers go through the scrollbar
    /// manager of guiHierarchyDockingWindow instead.
    /// </summary>
    public GUIHierarchyWindowDataContentScrollbarManager guiHierarchyWindowDataContentScrollbarManager;
    /// <summary>
    /// Starts empty; ResetLines and ResetHiddenLines walk every entry, not only the first
    /// totalLines, and read line.data, so each entry must be non-null.
    /// </summary>
    public GUIHierarchyWindowDataRow[] lines = new GUIHierarchyWindowDataRow[] { };
    public GUIHierarchyWindowData guiHierarchyWindowData;

    /// <summary>
    /// Must be assigned before any mouse-move handler runs, since every one of them reaches its
    /// scrollbars through this reference without a null check.
    /// </summary>
    public GUIHierarchyDockingWindow guiHierarchyDockingWindow;

    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
        base.Start();
    }
    public override void Update()
    {
        base.Update();
    }
    #region GetLines/References etc
    public virtual int GetTotalLines()
    {
        return totalLines;
    }
    public virtual int GetMaxLines()
    {
        return maxLines;
    }
    public virtual GUIHierarchyWindowDataRow[] GetLines()
    {
        return lines;
    }
    public virtual GUIHierarchyWindowDataRow GetLine(int _index)
    {
        // Looks the row up again by name through the manager, so the result is whatever element is
        // currently registered under that name. The index must be within lines.
        return (GUIHierarchyWindowDataRow)manager.FindElementByName(lines[_index].name);
    }
    public virtual int GetLineIndex(GUIHierarchyWindowDataRow _guiHierarchyWindowDataRow)
    {
        // The argument is resolved by name in the same way, so the comparison uses the same
        // instances that GetLine returns. Returns -1 when the row is not among the first
        // totalLines rows.
        _guiHierarchyWindowDataRow = (GUIHierarchyWindowDataRow)manager.FindElementByName(_guiHierarchyWindowDataRow.name);
        // GetTotalLines is virtual, so an override changes how many rows are searched.
        for (int i = 0; i < GetTotalLines(); i++)
        {
            GUIHierarchyWindowDataRow line = GetLine(i);
            if (line == _guiHierarchyWindowDataRow)
            {
                return i;
            }
        }
        return -1;
    }
    #endregion
    public virtual void UpdateReferences()
    {
    }
    #region Get Content Min/Max Width
    public virtual Vector2 GetContent1MinMaxWidth()
    {
        return content1MinMaxWidth;
    }
    public virtual Vector2 GetContent2MinMaxWidth()
    {
        return content2MinMaxWidth;
    }
    #endregion
    #region Is Mouse Over Line/Content/And Get Line If So
    public virtual GUIHierarchyWindowDataRow IsMouseOverLine()
    {
        // Only the first totalLines rows are checked, so totalLines must not exceed lines.Length.
        for(int i = 0; i < totalLines; i++)
        {
            GUIHierarchyWindowDataRow line = GetLine(i);
            if(line != null && line.IsMouseOver())
            {
                return line;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns true only when one of the manager's raycast hits is this element's own game object;
    /// a hit on a child object does not count.
    /// </summary>
    public virtual bool IsInContent()
    {
        foreach (RaycastResult hit in manager.MultiCast())
        {
            if (hit.gameObject == base.gameObject)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first row under the mouse, or -1. Unlike IsMouseOverLine it calls IsMouseOver
    /// without a null check, so every row returned by GetLine in range must resolve.
    /// </summary>
    public virtual int GetIndexInLines()
    {
        for(int i = 0; i < GetTotalLines(); i++)
        {
            GUIHierarchyWindowDataRow line = GetLine(i);
            if(line.IsMouseOver())
            {
                return i;
            }
        }
        return -1;
    }
    #endregion
    public virtual Vector2 GetTotalLimits()
    {
        // Both components are overwritten below, so the zero start value is never returned.
        Vector2 totalLimits = new Vector2(0, 0);
        // x = max(maxLines + 1, vertical limit x) - maxLines, which is always at least 1. With
        // maxLines 10, a limit of 4 gives 1 and a limit of 15 gives 5. y is at least totalLines. A
        // matching key pair must exist for this lookup.
        totalLimits.x = Mathf.Max(maxLines + 1, guiHierarchyWindowDataContentScrollbarManager.GetKeyValuePair().value.data.verticalLimits.x) - maxLines;
        totalLimits.y = Mathf.Max(totalLines, guiHierarchyWindowDataContentScrollbarManager.GetKeyValuePair().value.data.verticalLimits.y);
        return totalLimits;
    }
    public virtual void ResetLines()
    {
        // Marks every row hidden and clears its raw text and colours. The display texts data1 and
        // data2 are kept.
        foreach (GUIHierarchyWindowDataRow line in lines)
        {
            line.data.visible = false;
            line.data.rawData1 = "";
            line.data.rawData2 = "";
            line.data.color1 = Color.clear;
            line.data.color2 = Color.clear;
        }
    }
    public virtual void ResetHiddenLines()
    {
        // Does the same clearing, but only for rows that are already hidden. Visible rows are left
        // untouched.
        foreach (GUIHierarchyWindowDataRow line in lines)
        {
            if (!line.data.visible)
            {
                line.data.rawData1 = "";
                line.data.rawData2 = "";
                line.data.color1 = Color.clear;
                line.data.color2 = Color.clear;
            }
        }
    }
    #region UI Events
    public virtual void MouseMoveEvent()
    {
        // Movement over a row and movement over the content background are handled in the same
        // way.
        if(IsMouseOverLine() != null)
        {
            OnMouseMoveInContent();
        }
        else if(IsInContent())
        {
            OnMouseMoveInContent();
        }
    }
    /// <summary>
    /// Same pointer test as MouseMoveEvent, but the move skips the scrollbar hit test and always
    /// goes to the vertical scrollbar, then the general one.
    /// </summary>
    public virtual void MouseMoveEventVertical()
    {
        if (IsMouseOverLine() != null)
        {
            OnMouseMoveInContentVertical();
        }
        else if (IsInContent())
        {
            OnMouseMoveInContentVertical();
        }
    }
    /// <summary>
    /// Horizontal counterpart of MouseMoveEventVertical with the same pointer test.
    /// </summary>
    public virtual void MouseMoveEventHorizontal()
    {
        if (IsMouseOverLine() != null)
        {
            OnMouseMoveInContentHorizontal();
        }
        else if (IsInContent())
        {
            OnMouseMoveInContentHorizontal();
        }
    }
    public virtual void OnMouseMoveInContent()
    {
        // Only the first scrollbar found under the mouse receives the move, and the general
        // scrollbar always receives it as well.
        if(guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.guiHierarchyScrollbar.IsMouseOver())
        {
            guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.guiHierarchyScrollbar.OnMouseMove();
        }
        else if(guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.scrollbarVertical.IsMouseOver())
        {
            guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.scrollbarVertical.OnMouseMove();
            guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.guiHierarchyScrollbar.OnMouseMove();
        }
        else if(guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.scrollbarHorizontal.IsMouseOver())
        {
            guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.scrollbarHorizontal.OnMouseMove();
            guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.guiHierarchyScrollbar.OnMouseMove();
        }
        else
        {
            guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.guiHierarchyScrollbar.OnMouseMove();
        }
    }
    /// <summary>
    /// The vertical scrollbar gets the move before the general scrollbar.
    /// </summary>
    public virtual void OnMouseMoveInContentVertical()
    {
        guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.scrollbarVertical.OnMouseMove();
        guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.guiHierarchyScrollbar.OnMouseMove();
    }
    /// <summary>
    /// The horizontal scrollbar gets the move before the general scrollbar.
    /// </summary>
    public virtual void OnMouseMoveInContentHorizontal()
    {
        guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.scrollbarHorizontal.OnMouseMove();
        guiHierarchyDockingWindow.guiHierarchyWindowDataContentScrollbarManager.guiHierarchyScrollbar.OnMouseMove();
    }
    #endregion
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }
}
#endregion
#region GUIHierarchyWindowDataContentScrollbarManager
/// <summary>
/// One entry of the lookup list: keys are compared exactly, and the lookup uses "CORE_" plus the
/// data type, the plain data type, or "NONE".
/// </summary>
[Serializable]
public class GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs
{
    public string key;
    public GUIHierarchyWindowDataContentScrollbarManager value;

    /// <summary>
    /// Leaves the key empty and value null; GetTotalLimits reads value.data, so a pair it ends up
    /// using needs a non-null value.
    /// </summary>
    public GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs()
    {
        key = "";
        value = null;
    }
    public GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs(string _key, GUIHierarchyWindowDataContentScrollbarManager _value)
    {
        key = _key;
        value = _value;
    }
}
[Serializable]
public class GUIHierarchyWindowDataContentScrollbarManagerSettingsData
{
    public int maxLines;
    public int maxLinesBeforeException;
}
[Serializable]
public class GUIHierarchyWindowDataContentScrollbarManagerSettings : GUIHierarchyHorizontalLayoutGroup
{
    public GUIHierarchyWindowDataContentScrollbarManagerSettingsData data = new GUIHierarchyWindowDataContentScrollbarManagerSettingsData();
}
/// <summary>
/// Holds the key/value list and the vertical and horizontal scrollbars; its scroll limits come from
/// the data of the manager stored in the chosen pair, which may be a different instance from this
/// one.
/// </summary>
[Serializable]
public class GUIHierarchyWindowDataContentScrollbarManager : GUIHierarchyHorizontalLayoutGroup
{
    public List<GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs> guiHierarchyWindowDataContentScrollbarManagerKeyValuePairs = new List<GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs> { };

    public GUIHierarchyWindowDataContentScrollbarManagerSettings guiHierarchyWindowDataContentScrollbarManagerSettings;

    public GUIHierarchyScrollbar scrollbarVertical;
    public GUIHierarchyScrollbar scrollbarHorizontal;

    /// <summary>
    /// Selects the pair: with type X the lookup tries "CORE_X" when the manager reports a core tab
    /// for X, otherwise "X", then "NONE" in both cases.
    /// </summary>
    public string hierarchyWindowDataType;

    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
        base.Start();
    }
    public override void Update()
    {
        base.Update();
    }
    /// <summary>
    /// Linear scan in list order; returns null for an empty list or when no key matches exactly.
    /// </summary>
    public virtual GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs SearchKeyValuePairsByKeyExact(string _key)
    {
        for(int i = 0; i < guiHierarchyWindowDataContentScrollbarManagerKeyValuePairs.Count; i++)
        {
            // The first exact match wins, so later entries with a duplicate key are never
            // returned.
            if (kSearch.SearchStringExact(guiHierarchyWindowDataContentScrollbarManagerKeyValuePairs[i].key, _key))
            {
                return guiHierarchyWindowDataContentScrollbarManagerKeyValuePairs[i];
            }
        }
        return null;
    }
    public virtual GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs GetKeyValuePair()
    {
        // Lookup order: "CORE_" plus the type when the core tab exists, otherwise the plain type.
        // Either way it falls back to "NONE", then to null.
        if(manager.CoreTabExists(hierarchyWindowDataType))
        {
            // When the core tab exists the plain type key is never tried, even if no "CORE_" entry
            // matches.
            GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs keyValuePair = SearchKeyValuePairsByKeyExact("CORE_" + hierarchyWindowDataType);
            if (keyValuePair != null)
            {
                return keyValuePair;
            }
        }
        else
        {
            GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs keyValuePair = SearchKeyValuePairsByKeyExact(hierarchyWindowDataType);
            if (keyValuePair != null)
            {
                return keyValuePair;
            }
        }
        // The fallback is reached both when the chosen key is missing and when it matches nothing,
        // so one "NONE" entry serves every data type.
        GUIHierarchyWindowDataContentScrollbarManagerKeyValuePairs fallbackKeyValuePair = SearchKeyValuePairsByKeyExact("NONE");
        if(fallbackKeyValuePair != null)
        {
            return fallbackKeyValuePair;
        }
        // A null here makes GetTotalLimits fail on .value, so the list needs a matching key or a
        // "NONE" entry wherever limits are requested.
        return null;
    }
    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }
}
#endregion
