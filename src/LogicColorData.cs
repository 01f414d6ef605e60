/*
 * Builds a two-level menu model from XML nodes, in which a content holds groups and a group holds
 * items, and draws it with Unity's immediate-mode GUI. Setup reads a node's children into the
 * matching array, re-running Setup on existing entries in place and appending new ones, then reads
 * the title and state attributes. Each constructor first empties its array and title, so the first
 * Setup call creates every child. Drawing flows down from content to groups to items. Button
 * clicks flow back up from item to group to content to the owning window.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class WindowLogicColorGroupData
{
    public string title;
    public bool preservedStates;
    public bool deselectableStates;
    public WindowLogicColorItemData[] items;

    private GUIStyle titleStyle;
    private GUIStyle separatorStyle;
    /// <summary>
    /// Owning content, set by Setup; both click forwarding and the title width report go upward
    /// through it.
    /// </summary>
    private WindowLogicColorContentData content;

    private string ATTR_GROUP_TITLE;
    private string ATTR_STATE;
    private string ATTR_STATE_PRESERVED;
    private string ATTR_STATE_DESELECTABLE;

    private float labelSpace;
    private float imageSpace;

    public virtual WindowLogicColorContentData GetContent ()
    {
        return content;
    }

    /// <summary>
    /// Must run before any attribute lookup, because the attribute names are plain fields filled
    /// here rather than constants; Setup calls it first.
    /// </summary>
    public virtual void SetConstants ()
    {
        ATTR_GROUP_TITLE = "title";
        ATTR_STATE = "nolang_state";
        ATTR_STATE_PRESERVED = "preserved";
        ATTR_STATE_DESELECTABLE = "deselectable";

        labelSpace = 1;
        imageSpace = 3f;
    }

    public virtual bool IsPreserved ()
    {
        return preservedStates;
    }

    public virtual bool IsDeselectable ()
    {
        return deselectableStates;
    }

    public virtual void Setup (XMLNode groupNode, WindowLogicColorContentData _content)
    {
        int i = 0;
        SetConstants();
        content = _content;

        // Child i of the node configures items[i] and extra children become new items. With a node
        // of 2 children and 3 existing items, items[2] is left unchanged.
        for (i = 0; i < groupNode.children.Length; i++)
        {
            if (i < items.Length)
            {
                items[i].Setup(groupNode.children[i], this);
            }
            else
            {
                items = items.Concat(new WindowLogicColorItemData[1] {new WindowLogicColorItemData(groupNode.children[i], this)}).ToArray();
            }
        }

        if (groupNode.HasAttribute(ATTR_GROUP_TITLE))
        {
            if (k.data.IsRightToLeft())
            {
                // In right-to-left mode the title goes through the converter together with a key
                // made of the runtime type name plus the raw title.
                title = kConverter.TextToRTL(groupNode.attributes[ATTR_GROUP_TITLE], this.GetType().Name + groupNode.attributes[ATTR_GROUP_TITLE]);
            }
            else
            {
                title = groupNode.attributes[ATTR_GROUP_TITLE];
            }
        }

        if (groupNode.HasAttribute(ATTR_STATE))
        {
            string state = groupNode.attributes[ATTR_STATE];
            // Both flags are substring matches, so a value containing both words, e.g. "preserved
            // deselectable", sets both. When the attribute is absent, the previous flags and title
            // stay as they were.
            preservedStates = state.IndexOf(ATTR_STATE_PRESERVED) > -1;
            deselectableStates = state.IndexOf(ATTR_STATE_DESELECTABLE) > -1;
        }
    }

    /// <summary>
    /// Starts from an empty title and item array, so that Setup's append branch builds every item
    /// from the node.
    /// </summary>
    public WindowLogicColorGroupData(XMLNode groupNode, WindowLogicColorContentData _content)
    {
        title = "";
        items = new WindowLogicColorItemData[0];
        Setup(groupNode, _content);
    }

    public virtual void Content (Rect rect, bool isRTL, Event eventReference)
    {
        int i = 0;

        // Nothing is drawn unless a current skin is available; the title style is rebuilt from
        // that skin on every call.
        if (kService.skinManager.GetCurrentGUISkin())
        {
            titleStyle = new GUIStyle((GUIStyle)"label");
            titleStyle.normal.background = kService.skinManager.GetCurrentGUISkin().GetStyle("Text Game Button Selected").normal.background;
            titleStyle.alignment = TextAnchor.MiddleCenter;
            // Title height scales with the skin size factor, e.g. 32 × 1.5 = 48 pixels.
            titleStyle.fixedHeight = 32f * kGlobals.skinSize;
            titleStyle.padding = new RectOffset(titleStyle.padding.left, titleStyle.padding.right, 0, 0);

            separatorStyle = GUI.skin.GetStyle("Text Game Button Separator");
            separatorStyle.fixedWidth = rect.width;

            if (title != "")
            {
                Vector2 titleContentSize = titleStyle.CalcSize(new GUIContent(title));

                // Reports the title's measured width to the window so the window can grow to fit
                // it; this is skipped when there is no content or window.
                if (GetContent() != null && GetContent().GetWindow())
                {
                    GetContent().GetWindow().UpdateContentMaximumWidth(titleContentSize.x);
                }

                GUILayout.BeginHorizontal();
                GUILayout.Label(title, titleStyle);
                GUILayout.EndHorizontal();

                // The last layout rect is the title label. One separator is drawn along its top
                // edge and one just inside its bottom edge, each spanning the full rect width.
                Rect lastRect = GUILayoutUtility.GetLastRect();
                GUI.Box(new Rect(0, lastRect.y, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
                GUI.Box(new Rect(0, lastRect.y + lastRect.height - separatorStyle.fixedHeight, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
            }

            for (i = 0; i < items.Length; i++)
            {
                // Spacing before and after each item is 1 for labels and 3 for images, times the
                // skin size, so with a skin size of 2 an image gets 6 pixels above and below.
                float space = labelSpace;

                if (items[i].type == WindowLogicColorItemType.Image)
                {
                    space = imageSpace;
                }

                GUILayout.Space(space * kGlobals.skinSize);
                GUILayout.BeginHorizontal();
                items[i].Content(rect, isRTL, eventReference);
                GUILayout.EndHorizontal();

                GUILayout.Space(space * kGlobals.skinSize);

                // Separators go between items only, not after the last one.
                if (i < items.Length - 1)
                {
                    GUILayout.Box("", separatorStyle);
                }
            }
        }
    }

    /// <summary>
    /// Forwards to the content, which forwards to the window; a group without content drops the
    /// click.
    /// </summary>
    public virtual void ButtonClick (WindowLogicColorItemData clickedItem)
    {
        if (content != null)
        {
            content.ButtonClick(this, clickedItem);
        }
    }

    /// <summary>
    /// Sets every item with a matching id; an id that matches nothing changes nothing.
    /// </summary>
    public virtual void SetItemState (string itemId, bool itemState)
    {
        foreach (WindowLogicColorItemData item in items)
        {
            if (item.id == itemId)
            {
                item.state = itemState;
            }
        }
    }


    /// <summary>
    /// Returns false when no item matches; with duplicate ids the last match in array order
    /// decides.
    /// </summary>
    public virtual bool GetItemState (string itemId)
    {
        bool retValue = false;

        foreach (WindowLogicColorItemData item in items)
        {
            if (item.id == itemId)
            {
                retValue = item.state;
            }
        }

        return retValue;
    }

}

[System.Serializable]
public class WindowLogicColorContentData
{
    public string title;
    public WindowLogicColorGroupData[] groups;

    private string ATTR_CONTENT_TITLE;
    private WindowLogicColor window;

    public virtual WindowLogicColor GetWindow ()
    {
        return window;
    }

    public virtual void SetConstants ()
    {
        ATTR_CONTENT_TITLE = "title";
    }

    /// <summary>
    /// Uses the same in-place-or-append scheme as the group's Setup, with one group per child node.
    /// </summary>
    public virtual void Setup (XMLNode contentNode, WindowLogicColor _window)
    {
        int i = 0;

        SetConstants();
        window = _window;

        for (i = 0; i < contentNode.children.Length; i++)
        {
            if (i < groups.Length)
            {
                groups[i].Setup(contentNode.children[i], this);
            }
            else
            {
                groups = groups.Concat(new WindowLogicColorGroupData[1] {new WindowLogicColorGroupData(contentNode.children[i], this)}).ToArray();
            }
        }

        if (contentNode.HasAttribute(ATTR_CONTENT_TITLE))
        {
            if (k.data.IsRightToLeft())
            {
                title = kConverter.TextToRTL(contentNode.attributes[ATTR_CONTENT_TITLE], this.GetType().Name + contentNode.attributes[ATTR_CONTENT_TITLE]);
            }
            else
            {
                title = contentNode.attributes[ATTR_CONTENT_TITLE];
            }

            // Pushes the title to the window only when this object is the content the window
            // currently selects. The length check keeps an out-of-range index from throwing.
            if (window && window.contentIndex < window.contents.Length && window.contents[window.contentIndex] == this)
            {
                window.SetTitle(title);
            }
        }
    }

    public WindowLogicColorContentData (XMLNode contentNode, WindowLogicColor _window)
    {
        title = "";
        groups = new WindowLogicColorGroupData[0];
        Setup(contentNode, _window);
    }

    public virtual void Content (Rect rect, bool isRTL, Event eventReference)
    {
        foreach (WindowLogicColorGroupData group in groups)
        {
            group.Content(rect, isRTL, eventReference);
        }

        // Trailing gap after the last group, scaled by skin size.
        GUILayout.Space(5f * kGlobals.skinSize);
    }

    public virtual void ButtonClick (WindowLogicColorGroupData group, WindowLogicColorItemData clickedItem)
    {
        if (window)
        {
            window.ButtonClick(this, group, clickedItem);
        }
    }

}
