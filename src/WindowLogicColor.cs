/*
 * Drives a window of XML-defined contents, each a set of groups holding toggle buttons and an
 * image. LoadkXMLData builds or refreshes contents from the language XML and hands them to the
 * hierarchy counterpart. Clicks and scripted SetGroup calls go through ButtonClick, which updates
 * item states under the group's preserved and deselectable rules. UpdateGroupEvent then matches
 * the group's ids and states against events to start templates. Update polls contentIndex for
 * changes while playing, and in edit mode rebuilds each event's display name.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class WindowLogicColor : kWindow
{
    public int contentIndex;
    public int xmlChildIndex;

    public Texture2D image;

    public WindowLogicColorContentData[] contents = new WindowLogicColorContentData[0];
    public WindowLogicColorEventData[] events = new WindowLogicColorEventData[0];

    public bool interactive = true;

    [NonSerialized]
    private XMLNode rootNode;
    [NonSerialized]
    private XMLNode windowNode;
    [NonSerialized]
    private XMLNode contentNode;

    protected GUIHierarchyWindowLogicColor guiHierarchyWindowLogicColor;

    /// <summary>
    /// Last index applied; Update compares contentIndex against it to spot changes made from
    /// outside.
    /// </summary>
    private int lastContentIndex = -1;
    /// <summary>
    /// Widest button label seen so far; it only grows until OnSkinChanged resets it.
    /// </summary>
    private float contentMaximumWidth;

    public override void Awake ()
    {
        base.Awake();

        // Seeded so the first Update does not treat the serialized index as a change.
        if (Application.isPlaying)
        {
            lastContentIndex = contentIndex;
        }
    }

    public virtual void Start ()
    {
        if (Application.isPlaying)
        {
            LoadkXMLData();
        }
    }

    public override void OnEnable ()
    {
        base.OnEnable();

        // Runs after loading so the groups of the current content start matching events straight
        // away.
        if (Application.isPlaying)
        {
            LoadkXMLData();
            InitGroupStateEvents();
        }
    }

    public override void Update ()
    {
        base.Update();

        if (Application.isPlaying)
        {
            if (rootNode != null)
            {
                // When the new index is out of range it is not applied but still recorded, so it
                // is not retried.
                if (contentIndex != lastContentIndex)
                {
                    if (contentIndex < contents.Length)
                    {
                        SetContentIndex(contentIndex);
                    }

                    lastContentIndex = contentIndex;
                }
            }
            else
            {
                LoadkXMLData();
            }
        }
        else
        {
            // Name format traced: ids ["a","b"], states [true,false] and event id "x" give "a b :
            // 1 0 -> x".
            foreach (WindowLogicColorEventData item in events)
            {
                item.name = "";

                foreach (string id in item.buttonIds)
                {
                    item.name += id + " ";
                }

                item.name += ": ";

                foreach (bool state in item.buttonStates)
                {
                    item.name += (state ? "1" : "0") + " ";
                }

                if (item.templateEvent)
                {
                    item.name += "-> " + item.templateEvent.id;
                }
            }
        }
    }

    /// <summary>
    /// Existing contents are re-set up by position and extra XML children appended; null children
    /// are skipped without shifting positions.
    /// </summary>
    public virtual void LoadkXMLData ()
    {
        int i = 0;
        lastContentIndex = contentIndex;

        if (kData.language.dataXML != null)
        {
            rootNode = kData.language.dataXML;

            if (rootNode != null)
            {
                if (rootNode.children.Length > xmlChildIndex)
                {
                    windowNode = rootNode.children[xmlChildIndex];

                    if (windowNode != null)
                    {
                        for (i = 0; i < windowNode.children.Length; i++)
                        {
                            if (windowNode.children[i] != null)
                            {
                                if (i < contents.Length)
                                {
                                    contents[i].Setup(windowNode.children[i], this);
                                }
                                else
                                {
                                    contents = contents.Concat(new WindowLogicColorContentData[1] {new WindowLogicColorContentData(windowNode.children[i], this) }).ToArray();
                                }
                            }
                        }
                    }
                }
            }

            // Resolved lazily from the base window's hierarchy reference.
            if (guiHierarchyWindowLogicColor == null)
            {
                guiHierarchyWindowLogicColor = (GUIHierarchyWindowLogicColor)guiHierarchyWindow;
            }

            if (guiHierarchyWindowLogicColor != null)
            {
                guiHierarchyWindowLogicColor.SetContents(contents);
            }
        }
    }

    public virtual float GetCurrentAlpha ()
    {
        return currentAlpha;
    }

    public void SetTitle (string _title)
    {
        title = _title;
    }

    public override void Content (Rect rect, bool isRTL, Event eventReference)
    {
        Rect lastRect = new Rect();

        if (contentIndex < contents.Length)
        {
            contents[contentIndex].Content(rect, isRTL, eventReference);
        }

        lastRect = GUILayoutUtility.GetLastRect();

        // Skips resizing when the last rect is the (0,0,1,1) placeholder or zero; width is the
        // largest of the draw width, minimum header width and widest label.
        if (lastRect.width > 1 || lastRect.height > 1 || lastRect.x > 0 || lastRect.y > 0)
        {
            float tempWidth = rect.width;
            tempWidth = Mathf.Max(tempWidth, minimumHeaderWidth);
            tempWidth = Mathf.Max(tempWidth, contentMaximumWidth);
            ResizeToContentSize(Mathf.FloorToInt(tempWidth), Mathf.FloorToInt(lastRect.y + lastRect.height));
        }
    }

    /// <summary>
    /// In a preserved group the clicked item is switched on unless deselectable, and every other
    /// item that is on is switched off; a deselectable group then toggles the clicked item. Events
    /// update only when a state actually changed.
    /// </summary>
    public virtual void ButtonClick (WindowLogicColorContentData content, WindowLogicColorGroupData group, WindowLogicColorItemData clickedItem)
    {
        bool stateChanged = false;

        if (group.preservedStates)
        {
            foreach (WindowLogicColorItemData item in group.items)
            {
                if (item == clickedItem)
                {
                    if (!GetItemState(item.id) && !group.deselectableStates)
                    {
                        // SetItemState works by id across all contents, so every item sharing this
                        // id changes too.
                        SetItemState(item.id, true);
                        stateChanged = true;
                    }
                }
                else if (GetItemState(item.id))
                {
                    SetItemState(item.id, false);
                }
            }
        }

        if (group.deselectableStates)
        {
            clickedItem.state = !clickedItem.state;
            stateChanged = true;
        }

        if (stateChanged)
        {
            UpdateEvents(clickedItem);
        }
    }

    /// <summary>
    /// Finds, by reference, the group holding the clicked item, scanning all contents, and
    /// re-evaluates that group's events.
    /// </summary>
    public virtual void UpdateEvents (WindowLogicColorItemData clickedItem)
    {
        WindowLogicColorGroupData group = null;

        if (group == null)
        {
            foreach (WindowLogicColorContentData content in contents)
            {
                if (group == null)
                {
                    foreach (WindowLogicColorGroupData tGroup in content.groups)
                    {
                        if (group == null)
                        {
                            foreach (WindowLogicColorItemData item in tGroup.items)
                            {
                                if (item == clickedItem)
                                {
                                    group = tGroup;
                                }
                            }
                        }
                    }
                }
            }
        }

        if (group != null)
        {
            UpdateGroupEvent(group);
        }
    }

    /// <summary>
    /// Only groups of the content at contentIndex are evaluated.
    /// </summary>
    public virtual void InitGroupStateEvents ()
    {
        int i = 0;

        for (i = 0; i < contents.Length; i++)
        {
            if (i == contentIndex)
            {
                foreach (WindowLogicColorGroupData group in contents[i].groups)
                {
                    UpdateGroupEvent(group);
                }
            }
        }
    }

    /// <summary>
    /// For a preserved, non-deselectable group only the items that are on are collected; otherwise
    /// every item in order. E.g. with only "b" on, ids ["b"] and states [true] are compared.
    /// </summary>
    public virtual void UpdateGroupEvent (WindowLogicColorGroupData parentGroup)
    {
        int i = 0;
        bool preservedStates = parentGroup.IsPreserved();
        bool deselectableStates = parentGroup.IsDeselectable();
        string[] groupCheckIndexIds = new string[0];
        bool[] groupCheckIndexStates = new bool[0];

        foreach (WindowLogicColorItemData groupItem in parentGroup.items)
        {
            if (preservedStates && !deselectableStates)
            {

                if (groupItem.state)
                {
                    groupCheckIndexIds = groupCheckIndexIds.Concat(new string[1] {groupItem.id}).ToArray();
                    groupCheckIndexStates = groupCheckIndexStates.Concat(new bool[1] {groupItem.state}).ToArray();
                }
            }
            else
            {
                groupCheckIndexIds = groupCheckIndexIds.Concat(new string[1] {groupItem.id}).ToArray();
                groupCheckIndexStates = groupCheckIndexStates.Concat(new bool[1] {groupItem.state}).ToArray();
            }
        }

        for (i = 0; i < events.Length; i++)
        {
            // Every matching event starts, so several templates can fire for one state.
            if (
                ArraysAreIdentical(events[i].buttonIds, groupCheckIndexIds)
                && ArraysAreIdentical(events[i].buttonStates, groupCheckIndexStates)
            )
            {
                events[i].templateEvent.StartEvent(new object[] {true, null});
            }
        }
    }

    /// <summary>
    /// Only the overlapping prefix is compared, so an empty array matches any array.
    /// </summary>
    public virtual bool ArraysAreIdentical (string[] arrayHaystack, string[] arrayNeedle)
    {
        int i = 0;

        for (i = 0; i < arrayHaystack.Length && i < arrayNeedle.Length; i++)
        {
            if (arrayHaystack[i] != arrayNeedle[i])
            {
                return false;
            }
        }

        return true;
    }

    public virtual bool ArraysAreIdentical (bool[] arrayHaystack, bool[] arrayNeedle)
    {
        int i = 0;

        for (i = 0; i < arrayHaystack.Length && i < arrayNeedle.Length; i++)
        {
            if (arrayHaystack[i] != arrayNeedle[i])
            {
                return false;
            }
        }

        return true;
    }

    public virtual void SetItemState (string itemId, bool itemState)
    {
        foreach (WindowLogicColorContentData content in contents)
        {
            foreach (WindowLogicColorGroupData group in content.groups)
            {
                group.SetItemState(itemId, itemState);
            }
        }
    }

    /// <summary>
    /// True if any group in any content reports the id as on.
    /// </summary>
    public virtual bool GetItemState (string itemId)
    {
        foreach (WindowLogicColorContentData content in contents)
        {
            foreach (WindowLogicColorGroupData group in content.groups)
            {
                if (group.GetItemState(itemId))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public virtual void UpdateContentMaximumWidth (float contentWidth)
    {
        contentMaximumWidth = Mathf.Max(contentMaximumWidth, contentWidth);
    }

    public override void OnLanguageChanged (object[] _params)
    {
        LoadkXMLData();
    }

    public virtual void OnSkinChanged (object[] _params)
    {
        contentMaximumWidth = 0;
    }

    public virtual void SetContentIndex (object[] _params)
    {
        int tValue = 0;

        if (_params.Length > 0)
        {
            tValue = System.Convert.ToInt32(_params[0]);
            SetContentIndex(tValue);
        }
    }

    /// <summary>
    /// _contentIndex must be within contents; it is used as a direct array index for the title.
    /// </summary>
    public virtual void SetContentIndex (int _contentIndex)
    {
        contentIndex = _contentIndex;
        SetTitle(contents[contentIndex].title);

        if (guiHierarchyWindowLogicColor == null)
        {
            guiHierarchyWindowLogicColor = (GUIHierarchyWindowLogicColor)guiHierarchyWindow;
        }

        if (guiHierarchyWindowLogicColor != null)
        {
            guiHierarchyWindowLogicColor.SetContentIndex(_contentIndex);
        }
    }

    /// <summary>
    /// Each parameter goes through Convert.ToBoolean, e.g. {1, 0} gives [true, false].
    /// </summary>
    public virtual bool[] GetStates (object[] _params)
    {
        int i = 0;
        bool[] states = new bool[0];

        for (i = 0; i < _params.Length; i++)
        {
            if (System.Convert.ToBoolean(_params[i]))
            {
                states = states.Concat(new bool[1] {true}).ToArray();
            }
            else
            {
                states = states.Concat(new bool[1] {false}).ToArray();
            }
        }

        return states;
    }

    /// <summary>
    /// Addresses the group containing the item with id "alacsony".
    /// </summary>
    public virtual void SetFenyero (object[] _params)
    {
        SetGroup("alacsony", GetStates(_params));
    }

    public virtual void SetSzin (object[] _params)
    {
        SetGroup("piros", GetStates(_params));
    }

    public virtual void SetInteractive (object[] _params)
    {
        bool tValue = false;

        if (_params.Length > 0)
        {
            tValue = System.Convert.ToBoolean(_params[0]);
            SetInteractive(tValue);
        }
    }

    public virtual void SetInteractive (bool _interactive)
    {
        interactive = _interactive;
    }

    public virtual bool IsInteractive ()
    {
        return interactive;
    }

    public virtual void SetSzinTevesztes (object[] _params)
    {
        SetGroup("piros_t", GetStates(_params));
    }

    /// <summary>
    /// Acts on the first group of the current content that contains itemId, simulating clicks so
    /// the usual state and event rules apply.
    /// </summary>
    public virtual void SetGroup (string itemId, bool[] states)
    {
        int j = 0;
        int i = 0;
        int k = 0;
        bool done = false;

        for (j = 0; j < contents[contentIndex].groups.Length; j++)
        {
            for (i = 0; i < contents[contentIndex].groups[j].items.Length; i++)
            {
                if (contents[contentIndex].groups[j].items[i].id == itemId)
                {
                    done = true;
                    break;
                }
            }

            if (done)
            {
                // For preserved groups the first true entry in states picks the item to select;
                // with no true entry, the checked item is clicked, which turns it off only if the
                // group is deselectable.
                if (contents[contentIndex].groups[j].preservedStates)
                {
                    int id = -1, checkedItemId = -1;

                    for (k = 0; k < states.Length; k++)
                    {
                        if (states[k])
                        {
                            id = k;
                            break;
                        }
                    }

                    for (k = 0; k < contents[contentIndex].groups[j].items.Length; k++)
                    {
                        if (contents[contentIndex].groups[j].items[k].state)
                        {
                            checkedItemId = k;
                            break;
                        }
                    }

                    // id indexes the group's items directly, so states must not be longer than the
                    // item list.
                    if (id > -1)
                    {
                        if (!contents[contentIndex].groups[j].items[id].state)
                        {
                            ButtonClick(contents[contentIndex], contents[contentIndex].groups[j], contents[contentIndex].groups[j].items[id]);
                        }
                    }
                    else if (checkedItemId > -1)
                    {
                        ButtonClick(contents[contentIndex], contents[contentIndex].groups[j], contents[contentIndex].groups[j].items[checkedItemId]);
                    }
                }
                else
                {
                    // Elsewhere, each item whose state differs from its entry is clicked, which
                    // toggles it only in a deselectable group.
                    for (i = 0; i < contents[contentIndex].groups[j].items.Length && i < states.Length; i++)
                    {
                        if (contents[contentIndex].groups[j].items[i].state != states[i])
                        {
                            ButtonClick(contents[contentIndex], contents[contentIndex].groups[j], contents[contentIndex].groups[j].items[i]);
                        }
                    }
                }

                // Stops after the first group that contains the id.
                break;
            }
        }
    }

    public override Type GetGUIHierarchyWindowType ()
    {
        return typeof(GUIHierarchyWindowLogicColor);
    }

}
