/*
 * Builds and runs the Help page, a scrolling list of rows made from the help data that k.helpPage
 * holds. InitializeHierarchy sets up a vertical wrapper, registers the page with k.helpPage and
 * calls CreateContent, which destroys any old rows and builds one GUIHierarchyHelpPageContent per
 * help entry. UpdateTexts later copies each entry's text into the row at the same index. The page
 * can only initialize once k.helpPage reports it is initialized, because row creation reads its
 * contents.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class GUIHierarchyHelpPage : GUIHierarchyPage, IDragHandler
{
    /// <summary>
    /// Rows in the same order as k.helpPage.GetContents(). UpdateTexts pairs them with help entries
    /// by index, so the order must not change.
    /// </summary>
    public GUIHierarchyHelpPageContent[] contents = new GUIHierarchyHelpPageContent[0];
    /// <summary>
    /// One-shot requests: setting either flag to true causes one call on the next Update, and then
    /// the flag clears.
    /// </summary>
    public bool updateTexts = false;
    public bool createContent = false;

    /// <summary>
    /// Frame countdown for InitializeContent. It stays idle at -1. A value of 2 decrements to 1 and
    /// then to 0 on the next two frames, and InitializeContent runs on the third frame, after which
    /// the value settles at -1.
    /// </summary>
    private int initializeContent = -1;

    public override void Awake()
    {
        base.Awake();

        pageId = "Help";
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        // Rebuilding runs before the text refresh, so a frame that requests both fills in the
        // newly built rows.
        if (createContent)
        {
            CreateContent();
            createContent = false;
        }
        if (updateTexts)
        {
            UpdateTexts();
            updateTexts = false;
        }
        if (initializeContent > -1)
        {
            if (initializeContent == 0)
            {
                InitializeContent();
            }
            initializeContent--;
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
        // Waits on the help data as well as the manager, because InitializeHierarchy and
        // CreateContent read k.helpPage.GetContents().
        return (!initialized && manager != null && k.helpPage.IsInitialized());
    }

    public override bool ReadyToInitialize()
    {
        return (InitializationAllowed() && InitializationRequirementsMet());
    }

    public override void Initialize()
    {
        int i = 0;

        base.Initialize();

        title.label = k.guiTextDataManager.helpPage.title;

        // Registers the wrapper and every row built so far with the page's element list.
        AddHierarchyElement(contentWrapper);
        for (i = 0; i < contents.Length; i++)
        {
            AddHierarchyElement(contents[i]);
        }
    }

    public override void GetElementImageSettings()
    {
        base.GetElementImageSettings();
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        // The icon's image is looked up only when the manager has an image data manager. Without
        // one, the id is set but no image data is applied.
        if (icon)
        {
            icon.id = "GUI Tool Button Icon Help";
            if (manager.imageDataManager)
            {
                icon.SetImageData(manager.GetImageData(icon.id));
            }
        }

        // Reuses an existing wrapper and only creates one under the scroll content when none
        // exists. The layout settings below are applied either way.
        if (!contentWrapper)
        {
            contentWrapper = manager.CreateGUIHierarchyElement("contentWrapper", scrollPanel.scrollContentRect.contentWrapper.transform);
        }
        contentWrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // The 6-unit right padding is marked for mirroring.
        contentWrapper.layoutGroupSettings.padding = new RectOffset(0, 6, 0, 0);
        contentWrapper.layoutGroupSettings.paddingMirror = true;
        contentWrapper.layoutGroupSettings.childForceExpandWidth = true;
        contentWrapper.SetVerticalLayoutGroup(contentWrapper.layoutGroupSettings);
        contentWrapper.CreateRectTransformData(TextAnchor.MiddleCenter, TextAnchor.UpperCenter, Vector2.zero);
        // A preferred-height fitter makes the wrapper grow with its rows, so the scroll panel has
        // a height to scroll through.
        contentWrapper.contentSizeFitter = contentWrapper.gameObject.AddComponent<ContentSizeFitter>();
        contentWrapper.contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        // The page is handed to k.helpPage before the rows are built, so the help data already
        // points at this page while rows are created.
        k.helpPage.SetGUIHierarchyHelpPage(this);
        CreateContent();

        AddGraphicException(scrollPanel);
        AddGraphicException(scrollPanel.scrollBar, true);
    }

    public virtual void UpdateTexts()
    {
        int i = 0;

        // Reads entry i for row i. This is only correct while contents was built from the same
        // GetContents() order.
        for (i = 0; i < contents.Length; i++)
        {
            UpdateContent(contents[i], k.helpPage.GetContent(i));
        }
    }

    public virtual void UpdateContent(GUIHierarchyHelpPageContent content, HelpContent helpPageContent)
    {
        string text = "";

        // Nothing is written unless the whole chain is non-null: help entry, its label, the row,
        // the row's label element, and that element's label.
        if (helpPageContent != null && helpPageContent.label != null)
        {
            if (content != null)
            {
                if (content.label != null)
                {
                    if (content.label.label != null)
                    {
                        // Prefers the raw text and falls back to GetText only when the raw text is
                        // empty.
                        text = helpPageContent.label.GetRawText();
                        if (text == "")
                        {
                            text = helpPageContent.label.GetText();
                        }

                        // For right-to-left languages the text goes into the second argument and
                        // the first is left empty; otherwise the reverse.
                        if (k.data.IsRightToLeft())
                        {
                            content.label.label.SetText("", text);
                        }
                        else
                        {
                            content.label.label.SetText(text, "");
                        }
                    }
                }
            }
        }
    }

    public virtual void InitializeContent()
    {
        int i = 0;

        for (i = 0; i < contents.Length; i++)
        {
            contents[i].Initialize();
        }
    }

    public virtual void CreateContent()
    {
        int i = 0;

        for (i = 0; i < contents.Length; i++)
        {
            // Old rows are destroyed right away rather than at frame end, so they are gone before
            // the new rows are created in the same call.
            DestroyImmediate(contents[i].gameObject);
        }
        contents = new GUIHierarchyHelpPageContent[0];
        for (i = 0; i < k.helpPage.GetContents().Length; i++)
        {
            // Rows are named "content0", "content1" and so on by index, and are parented to the
            // scroll content's wrapper.
            contents = contents.Concat(new GUIHierarchyHelpPageContent[] { CreateContent(k.helpPage.GetContents()[i], "content" + i, scrollPanel.scrollContentRect.contentWrapper.rectTransform) }).ToArray();
        }

        // Each entry was already registered once inside CreateContent, so AddHierarchyElement finds
        // it in the list and adds it no second time.
        for (i = 0; i < contents.Length; i++)
        {
            AddHierarchyElement(contents[i]);
        }
    }

    public virtual GUIHierarchyHelpPageContent CreateContent(HelpContent helpContent, string name, Transform parent)
    {
        // Each row is a new UI element with the row component added. Its help entry, manager and
        // page are set before Initialize, because the row's Initialize uses the page's scroll
        // panel.
        GUIHierarchyHelpPageContent hierarchyElement = manager.CreateUIElement(name, parent, null).gameObject.AddComponent<GUIHierarchyHelpPageContent>();

        hierarchyElement.CreateRectTransformData(TextAnchor.UpperCenter, Vector2.zero);

        hierarchyElement.helpContent = helpContent;
        hierarchyElement.SetManager(manager);
        hierarchyElement.SetHelpPage(this);

        hierarchyElement.Initialize();
        AddHierarchyElement(hierarchyElement);

        // The row's graphics are collected into the scroll panel only when a panel exists.
        if (scrollPanel != null)
        {
            AddGraphicsFromHierarchyElementList(scrollPanel, hierarchyElement);
        }

        return hierarchyElement;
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
