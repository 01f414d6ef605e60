/*
 * A window page that is a GUI hierarchy graphic. When setContentActive is raised, the next Update
 * tells the linked guiHierarchyWindow to show the content at windowContentIndex and to take this
 * page's title. The page can be shown or hidden by reparenting its rect transform under
 * parentElement or under hiddenParentElement. It initializes at most once, because its
 * requirements hold only while it is not yet initialized. Most other overrides pass straight
 * through to the base graphic.
 */
using System;

using UnityEngine;


[Serializable]
public class GUIHierarchyWindowContent : GUIHierarchyGraphic
{
    public GUITextData title = new GUITextData();

    /// <summary>
    /// One-shot trigger. Update runs SetContentActive and then clears this flag, so setting it true
    /// switches the window once.
    /// </summary>
    public bool setContentActive;

    /// <summary>
    /// Index passed to the window's SetWindowContentIndex to select this page.
    /// </summary>
    public int windowContentIndex;

    /// <summary>
    /// Visible parent used by SetDefaultParent; hiddenParentElement below is the parking parent
    /// used by SetHiddenParent.
    /// </summary>
    public GUIHierarchyElement parentElement = null;
    public GUIHierarchyElement hiddenParentElement = null;

    public GUIHierarchyWindow guiHierarchyWindow = null;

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

        if (setContentActive)
        {
            SetContentActive();

            setContentActive = false;
        }
    }

    public virtual void SetDefaultParent()
    {
        if (parentElement != null)
        {
            SetParent(parentElement.rectTransform);

            // The layout is refreshed only when the visual parent exists and differs from the
            // default parent.
            if (visualParent != null && visualParent != defaultParent)
            {
                UpdateAutoLayout();
            }
        }
        else
        {
            RenderSharp.Debug.Log("parentElement == null");
        }
    }

    public virtual void SetHiddenParent()
    {
        if (hiddenParentElement != null)
        {
            SetParent(hiddenParentElement.rectTransform);
        }
        else
        {
            RenderSharp.Debug.Log("hiddenParentElement == null");
        }
    }

    public virtual void SetContentActive()
    {
        if (guiHierarchyWindow != null)
        {
            guiHierarchyWindow.SetWindowContentIndex(windowContentIndex);

            if (title != null) guiHierarchyWindow.SetTitle(title);
        }
        else
        {
            RenderSharp.Debug.Log(gameObject.name + " - SetContentActive() - guiHierarchyWindow == null");
        }
    }

    public virtual void SetTitleText(GUITextData _titleLabel)
    {
        title = _titleLabel;
    }

    public virtual void SetTitleText(string _title, string _rawtitle)
    {
        // A null title is replaced before SetText is called, so this overload never fails on null.
        // The other overload can store null, and SetContentActive then skips SetTitle.
        if (title == null) title = new GUITextData();

        title.SetText(_title, _rawtitle);
    }

    public override bool InitializationRequirementsMet()
    {
        // True only until initialization has happened, so ReadyToInitialize turns false afterwards
        // even if InitializationAllowed stays true.
        return !initialized;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        // Runs after the base setup so the rect transform data is created centred, with a zero
        // offset.
        CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetManager()
    {
        base.SetManager();
    }

    public override void SetupAutoLayout()
    {
        base.SetupAutoLayout();
    }

    public override void UpdateAutoLayout()
    {
        base.UpdateAutoLayout();
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

}
