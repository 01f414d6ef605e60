/*
 * Builds a notation window in which each NotationWindowData entry in notaionData becomes a
 * GUIHierarchyWindowNotationContent created under contentWrapper. The content whose index matches
 * notationWindow.contentIndex is then made active. InitializeCustomWindow fetches the
 * NotationWindow component on the custom window and hands it a reference back to this object.
 * Content rows later reach iconSize through that reference. Data added before initialization is
 * only stored and gets its content when InitializeHierarchy runs, while data added afterwards gets
 * its content at once.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GUIHierarchyWindowNotation : GUIHierarchyWindow
{
    public GUIHierarchyWindowNotationContent[] notaionContent = new GUIHierarchyWindowNotationContent[0];
    public NotationWindowData[] notaionData = new NotationWindowData[0];

    public NotationWindow notationWindow;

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
    /// True only until the element is initialized, so ReadyToInitialize turns false after the first
    /// initialization.
    /// </summary>
    public override bool InitializationRequirementsMet()
    {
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

    public override void InitializeCustomWindow()
    {
        base.InitializeCustomWindow();
        if(customWindow)
        {
            // Set only when a custom window exists; InitializeHierarchy later reads contentIndex
            // from this reference.
            notationWindow = customWindow.gameObject.GetComponent<NotationWindow>();
            notationWindow.SetGUIHierarchyWindowNotation(this);
        }
    }


    public override void InitializeHierarchy()
    {
        int i = 0;

        base.InitializeHierarchy();

        //-------------------------------

        for(i=0; i<notaionData.Length; i++)
        {
            // Builds one content per stored entry in order, so while contentWrapper exists,
            // content i corresponds to notaionData[i].
            AddContent(notaionData[i]);
        }

        if (notaionContent.Length > 0)
        {
            // SetContentIndex ignores an index outside 0..Length-1.
            SetContentIndex(notationWindow.contentIndex);
        }
    }

    public virtual void SetContentIndex(int _index)
    {
        if (notaionContent.Length > _index && _index >= 0)
        {
            notaionContent[_index].SetContentActive();
        }
    }

    public virtual void AddNotationWindowData(NotationWindowData _data, int index)
    {
        Debug.Log("" + gameObject.name + " - AddNotationWindowData");
        // An index inside the array overwrites that entry through Set and builds no new content.
        // Any index at or past the end appends instead, so with two entries stored, index 5 lands
        // at position 2.
        if (index < notaionData.Length)
        {
            notaionData[index].Set(_data);
        }
        else
        {
            notaionData = notaionData.Concat(new NotationWindowData[] { _data }).ToArray();

            // Before initialization the appended entry is only stored, because the loop in
            // InitializeHierarchy builds content for every entry then.
            if (initialized)
            {
                AddContent(_data);
            }
        }
    }

    public virtual void AddContent(NotationWindowData _data)
    {
        // Without contentWrapper nothing is built and notaionContent is left as it was, though the
        // data stays in notaionData. The name suffix is the count before appending, so the first
        // content is notationContent_0.
        if (contentWrapper != null)
        {
            notaionContent = notaionContent.Concat(new GUIHierarchyWindowNotationContent[] { CreateContent("notationContent_" + notaionContent.Length, contentWrapper.rectTransform, _data) }).ToArray();
        }
    }

    public virtual GUIHierarchyWindowNotationContent CreateContent(string name, Transform parent, NotationWindowData contentData)
    {
        GUIHierarchyWindowNotationContent _GUIHierarchyWindowNotationContent = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyWindowNotationContent>();
        // Manager, data and back reference are all set before RegisterContent and Initialize, so
        // any setup Initialize triggers can already read contentData and reach this window.
        _GUIHierarchyWindowNotationContent.SetManager(manager);
        _GUIHierarchyWindowNotationContent.contentData = contentData;
        _GUIHierarchyWindowNotationContent.SetGUIHierarchyWindowNotation(this);

        RegisterContent(_GUIHierarchyWindowNotationContent);

        _GUIHierarchyWindowNotationContent.Initialize();

        return _GUIHierarchyWindowNotationContent;
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // Stores the manager first, then runs the parameterless overload, which defers to the base
        // class.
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
}
