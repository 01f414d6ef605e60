/*
 * Runs the Info page, which keeps one content panel per entry in kInfos.infos and shows one panel
 * at a time. Each Update compares the text manager's current info with the last one seen, looks up
 * its panel index, and starts a content change when the index moves. DoContentChange then resets
 * the scroll position and activates that panel. SetInfo calls are deferred to the next Update.
 * Before initialization, the info is remembered and replayed from InitializeHierarchy. A language
 * change refetches every panel's data and resets the scroll position.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class GUIHierarchyInfoPage : GUIHierarchyPage, IDragHandler
{
    public GUIHierarchyInfoPageContent[] content = new GUIHierarchyInfoPageContent[0];

    /// <summary>
    /// Index of the panel to show, or -1 when the current info matches no panel.
    /// </summary>
    public int contentIndex;

    protected InfoStruct lastCurrentInfo;
    /// <summary>
    /// Starts at 0, so an initial index of 0 does not start a content change. InitializeHierarchy's
    /// SelectContent shows that first panel directly.
    /// </summary>
    protected int lastContentIndex;

    protected InfoStruct initializationInfoStruct;

    /// <summary>
    /// Asks the next Update to run the wrapper's auto-layout once, after SelectContent has changed
    /// which panels are active.
    /// </summary>
    protected bool contentWrapperUpdateAutoLayout = false;

    public override void Awake()
    {
        base.Awake();

        pageId = "Info";
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        if (lastCurrentInfo != k.guiTextDataManager.infoPage.currentInfo)
        {
            contentIndex = GetContentIndex(k.guiTextDataManager.infoPage.currentInfo);
            lastCurrentInfo = k.guiTextDataManager.infoPage.currentInfo;
        }

        // lastContentIndex is updated immediately, so each new index starts only one content
        // change. An index of -1 never starts one.
        if (contentIndex != -1 && contentIndex != lastContentIndex)
        {
            StartContentChange();
            lastContentIndex = contentIndex;
        }

        if (contentWrapperUpdateAutoLayout)
        {
            contentWrapper.UpdateAutoLayout();
            contentWrapperUpdateAutoLayout = false;
        }

        // Runs after the index check. A switch requested through SetInfo therefore starts its
        // content change on the following Update.
        if (doSetInfo)
        {
            DoSetInfo(setInfo, setInfoAndSwitch);
            doSetInfo = false;
        }
    }

    private bool doSetInfo = false;
    private InfoStruct setInfo;
    private bool setInfoAndSwitch = false;
    /// <summary>
    /// Only the most recent call before the next Update is applied, because each call overwrites
    /// the stored info and switch flag.
    /// </summary>
    public virtual void SetInfo(InfoStruct info, bool switchContent)
    {
        doSetInfo = true;
        setInfo = info;
        setInfoAndSwitch = switchContent;
    }

    public virtual void DoSetInfo(InfoStruct info, bool switchContent)
    {
        int i = 0;

        // Before initialization, the info is kept so that InitializeHierarchy can replay it with
        // switching enabled.
        if (!initialized)
        {
            initializationInfoStruct = info;
        }

        for (i = 0; i < content.Length; i++)
        {
            // Panels are matched by info id. Only the first match is used, and its data is
            // refreshed only after initialization.
            if (content[i].infoStructData.infoStruct.id == info.id)
            {
                if (initialized)
                {
                    content[i].infoStructData = k.guiTextDataManager.infoPage.GetInfoStructData(info);
                    content[i].UpdateContent();
                }
                if (switchContent)
                {
                    contentIndex = i;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first panel whose stored info is equal to the argument under ==, or -1 when none
    /// is.
    /// </summary>
    public virtual int GetContentIndex(InfoStruct infoStruct)
    {
        int i = 0;

        for (i = 0; i < content.Length; i++)
        {
            if (content[i].infoStructData.infoStruct == infoStruct)
            {
                return i;
            }
        }

        return -1;
    }

    public virtual void UpdateContent()
    {
        int i = 0;

        for (i = 0; i < content.Length; i++)
        {
            // Panels with no info struct keep their data but still get UpdateContent.
            if (content[i].infoStructData.infoStruct != null)
            {
                content[i].infoStructData = k.guiTextDataManager.infoPage.GetInfoStructData(content[i].infoStructData.infoStruct);
            }
            content[i].UpdateContent();
        }

        if (scrollPanel != null)
        {
            if (scrollPanel.scrollContentRect != null)
            {
                // The scroll position is reset after refreshing so that the new text starts from
                // the top position.
                scrollPanel.scrollContentRect.ResetContentPosition();
            }
        }
    }

    public override void UpdateHeaderSize()
    {
        base.UpdateHeaderSize();
    }

    public override void UpdateContentFading()
    {
        base.UpdateContentFading();
    }

    public override void UpdateVisibility()
    {
        base.UpdateVisibility();
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public override bool InitializationRequirementsMet()
    {
        // Waits for kInfos, because InitializeHierarchy builds one panel per entry in
        // kInfos.infos.
        return (!initialized && manager != null && k.infos.IsInitialized());
    }

    public override bool ReadyToInitialize()
    {
        return (InitializationAllowed() && InitializationRequirementsMet());
    }

    public override void Initialize()
    {
        base.Initialize();

        title.label = k.guiTextDataManager.infoPage.title;
    }

    public override void GetElementImageSettings()
    {
        base.GetElementImageSettings();
    }

    public override void InitializeHierarchy()
    {
        int i = 0;

        base.InitializeHierarchy();

        if (icon)
        {
            icon.id = "GUI Tool Button Icon Info";
            if (manager.imageDataManager)
            {
                icon.SetImageData(manager.GetImageData(icon.id));
            }
        }

        // Both arrays are rebuilt from empty. windowContents mirrors content in the same order, so
        // an index selects the same panel in both.
        content = new GUIHierarchyInfoPageContent[0];
        windowContents = new GUIHierarchyWindowContent[0];

        for (i = 0; i < kInfos.infos.Length; i++)
        {
            // Panels are named "content_0", "content_1" and so on, in kInfos.infos order.
            content = content.Concat(new GUIHierarchyInfoPageContent[] { CreateContent("content_" + i, scrollPanel.scrollContentRect.contentWrapper.rectTransform, kInfos.infos[i]) }).ToArray();
        }

        for (i = 0; i < content.Length; i++)
        {
            windowContents = windowContents.Concat(new GUIHierarchyWindowContent[] { content[i] }).ToArray();
        }

        // Replays an info that was set before initialization. The panel switch itself takes effect
        // through the deferred SetInfo path on later Updates.
        if (initializationInfoStruct != null)
        {
            SetInfo(initializationInfoStruct, true);
        }

        SelectContent(contentIndex);
    }

    public virtual GUIHierarchyInfoPageContent CreateContent(string name, Transform parent, InfoStruct infoStruct)
    {
        GUIHierarchyInfoPageContent hierarchyElement = manager.CreateUIElement(name, parent).gameObject.AddComponent<GUIHierarchyInfoPageContent>();

        // The panel's data is built from a new InfoStruct made from the kInfos entry.
        hierarchyElement.infoStructData = k.guiTextDataManager.infoPage.GetInfoStructData(new InfoStruct(infoStruct));
        hierarchyElement.SetPage(this);
        hierarchyElement.SetManager(manager);

        return hierarchyElement;
    }

    public override void SelectContent(int contentIndex)
    {
        int i = 0;

        // The parameter shadows the field. A negative index is raised to 0, so -1 shows the first
        // panel. An index at or past the end deactivates every panel.
        contentIndex = Mathf.Max(0, contentIndex);

        for (i = 0; i < content.Length; i++)
        {
            if (contentIndex == i)
            {
                content[i].gameObject.SetActive(true);
            }
            else
            {
                content[i].gameObject.SetActive(false);
            }
        }

        contentWrapperUpdateAutoLayout = true;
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

    public override void UpdateAnimationStates()
    {
        base.UpdateAnimationStates();
    }

    public override void StartContentChange()
    {
        base.StartContentChange();
    }

    public override void DoContentChange()
    {
        base.DoContentChange();

        // The scroll is reset before the new panel is activated. Block selection is then cleared
        // on k.infoPage and in every panel.
        ResetScroll();

        if (contentIndex > -1)
        {
            SelectContent(contentIndex);
        }
        k.infoPage.ResetBlockSelection();
        ResetSelection();
    }

    public void ResetSelection()
    {
        int i = 0;

        for (i = 0; i < content.Length; i++)
        {
            content[i].ResetSelection();
        }
    }

    public override void EndContentChange()
    {
        base.EndContentChange();
    }

    public override void SetTitle(string _title)
    {
        base.SetTitle(_title);
    }

    public override void SetTitle(string _title, string _rawTitle)
    {
        base.SetTitle(_title, _rawTitle);
    }

    public override void OnReady()
    {
        base.OnReady();
    }

    public override void OnLanguageChanged(object[] _params)
    {
        base.OnLanguageChanged(_params);

        // After the base language handling, all panels refetch their data so the text follows the
        // new language.
        UpdateContent();
    }

    public override void OnDrag()
    {
        base.OnDrag();
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
    }
}
