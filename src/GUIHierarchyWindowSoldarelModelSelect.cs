/*
 * Builds one content panel for each entry of a WindowSoldarelModelSelect's data array and
 * activates the panel at contentIndex. The link to WindowSoldarelModelSelect comes from
 * SetWindowSoldarelModelSelect or from InitializeCustomWindow, which reads it off the custom
 * window and registers this window back on it. Initialization waits for that link. Initialize
 * calls AddContent for each data index, which pads contents with null slots and fills a slot
 * through CreateContent. Every Show first resets the check boxes of all contents, and
 * rightSelection and lastGame are only stored here through their setters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowSoldarelModelSelect : GUIHierarchyWindow
{
    public GUIHierarchyWindowSoldarelModelSelectContent[] contents = new GUIHierarchyWindowSoldarelModelSelectContent[0];
    /// <summary>
    /// Index of the content activated at the end of Initialize; it has to fall inside the filled
    /// contents array or that call throws.
    /// </summary>
    public int contentIndex;
    public GUIHierarchyWindowSoldarelModelSelectContent currentContent;
    public WindowSoldarelModelSelect windowSoldarelModelSelect;
    public int rightSelection;
    public bool lastGame;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public virtual void SetWindowSoldarelModelSelect(WindowSoldarelModelSelect _windowSoldarelModelSelect)
    {
        windowSoldarelModelSelect = _windowSoldarelModelSelect;
    }

    public virtual void ResetCheckBoxes()
    {
        int i = 0;

        for (i = 0; i < contents.Length; i++)
        {
            contents[i].ResetCheckBoxes();
        }
    }

    public override void Show()
    {
        // Check boxes are cleared before the base Show runs, so the window opens with no earlier
        // choices ticked.
        ResetCheckBoxes();
        base.Show();
    }

    public override void Update()
    {
        base.Update();
    }

    public override bool InitializationRequirementsMet()
    {
        return !initialized && windowSoldarelModelSelect != null;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        int i = 0;
        base.Initialize();

        // Requires windowSoldarelModelSelect to be set, which InitializationRequirementsMet checks
        // first.
        for (i = 0; i < windowSoldarelModelSelect.data.Length; i++)
        {
            AddContent(i);
        }

        contents[contentIndex].SetContentActive();
    }

    public virtual GameObject GetCallbackObject()
    {
        if (windowSoldarelModelSelect != null)
        {
            return windowSoldarelModelSelect.GetCallbackObject();
        }
        return null;
    }

    public virtual void AddContent(int contentIndex)
    {
        // One-element array holding null, appended as padding: with contents empty, AddContent(2)
        // loops three times and leaves three null slots.
        GUIHierarchyWindowSoldarelModelSelectContent[] content = new GUIHierarchyWindowSoldarelModelSelectContent[1];
        
        while (contentIndex >= contents.Length)
        {
            contents = contents.Concat(content).ToArray();
        }

        WindowSoldarelModelSelectData contentData = windowSoldarelModelSelect.data[contentIndex];
        
        // A slot is filled only while it is still null and its data entry is not null, so calling
        // AddContent twice for an index creates one content, and a null data entry leaves its slot
        // null.
        if(contentIndex < contents.Length && contents[contentIndex] == null && contentData != null)
        {
            // Content is parented to contentWrapper's rect when a wrapper exists, otherwise to the
            // window's own rect.
            contents[contentIndex] = CreateContent("content_" + contentIndex, contentWrapper != null ? contentWrapper.rectTransform : rectTransform, contentData, contentIndex);
            contents[contentIndex].SetTitleText(contentData.title.GetText(), contentData.title.GetRawText());
        }
    }

    public virtual GUIHierarchyWindowSoldarelModelSelectContent CreateContent(string name, Transform parent, WindowSoldarelModelSelectData contentData, int contentIndex)
    {
        // The manager is set before anything else because the content depends on manager from the
        // start.
        GUIHierarchyWindowSoldarelModelSelectContent content = manager.CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchyWindowSoldarelModelSelectContent>();
        content.SetManager(manager);
        content.SetGUIHierarchyWindowSoldarelModelSelect(this);
        content.contentData = contentData;
        // The content is registered at its index before it is returned, and AddContent then sets
        // its title.
        RegisterContent(content, contentIndex);
        return content;
    }

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
        if (customWindow)
        {
            // Assumes the custom window carries a WindowSoldarelModelSelect; without one the next
            // line throws.
            windowSoldarelModelSelect = customWindow.gameObject.GetComponent<WindowSoldarelModelSelect>();
            // The back reference lets the WindowSoldarelModelSelect reach this hierarchy window.
            windowSoldarelModelSelect.SetGUIHierarchyWindowSoldarelModelSelect(this);
        }
    }

    public override void InitializeHierarchy()
    {
        int i = 0;

        base.InitializeHierarchy();

        if (windowSoldarelModelSelect != null)
        {
            for (i = 0; i < windowSoldarelModelSelect.data.Length; i++)
            {
            }
        }
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public virtual void UpdateText()
    {

    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        manager = _manager;
        SetManager();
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

    public override void LateUpdateAutoLayout()
    {
        base.LateUpdateAutoLayout();
    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    public override void StartContentChange()
    {
        base.StartContentChange();
    }

    public override void DoContentChange()
    {
        base.DoContentChange();
    }

    public override void EndContentChange()
    {
        base.EndContentChange();
    }

    public override void SetWindowContentIndex(int _windowContentIndex)
    {
        // Stores the index without calling the base implementation.
        windowContentIndex = _windowContentIndex;
    }

    public virtual void SetLastGame(bool _lastGame)
    {
        lastGame = _lastGame;
    }

    public virtual void SetRightSelection(int _rightSelection)
    {
        rightSelection = _rightSelection;
    }
}
