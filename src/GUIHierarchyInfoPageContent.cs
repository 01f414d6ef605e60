/*
 * Builds and maintains the on-screen blocks of an info page from the block list in infoStructData.
 * InitializeHierarchy sets up a vertical layout and calls CreateHtmlBlocks. CreateHtmlBlocks walks
 * the source blocks in order and, for each one, creates a child GameObject with a content
 * component, appends it to htmlBlocks, builds padding and label or image elements through manager,
 * and registers them with page and with this hierarchy. Each frame, Update first purges destroyed
 * or deprecated blocks, then syncs each block's selected flag with IsPageBlockSelected on
 * k.infoPage by array position. Text blocks are buttons whose clicks come back through
 * OnButtonClick, and UpdateContent flags all blocks as deprecated and builds a fresh set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Linq;

[System.Serializable]
public class GUIHierarchyInfoPageContent : GUIHierarchyWindowContent
{
    /// <summary>
    /// Blocks in creation order. Selection and clicks use positions in this array, not each block's
    /// index. The array can hold deprecated or destroyed entries until UpdateHtmlBlocksDeprecation
    /// compacts it.
    /// </summary>
    public GUIHierarchyInfoPageContentBase[] htmlBlocks = new GUIHierarchyInfoPageContentBase[] {};
    private GUIHierarchyInfoPageContentBase[] tempHtmlBlocks = new GUIHierarchyInfoPageContentBase[] {};

    public GUIHierarchyInfoPage page;
    public GUIInfoPageTextInfoStructData infoStructData;

    /// <summary>
    /// Set when a destroyed entry is found and cleared in the same UpdateHtmlBlocksDeprecation
    /// call, so it never carries over between frames.
    /// </summary>
    private bool needToRearrangeHtmlBlocks = false;

    //methods

    public override void Awake()
    {
        base.Awake();
    }

    //Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    //Update is called once per frame
    public override void Update()
    {
        base.Update();

        // The purge runs before the selection sync, so the positions compared there are those of
        // the compacted array.
        UpdateHtmlBlocksDeprecation();

        UpdatePageBoxSelection();
    }

    public void ResetSelection()
    {
        // Only the flags change here. Visuals change on a later UpdatePageBoxSelection, which
        // calls SetSelection only where a flag differs from the reported state.
        int i = 0;

        for (i = 0; i < htmlBlocks.Length; i += 1)
        {
            htmlBlocks[i].selected = false;
        }
    }

    public virtual void UpdateHtmlBlocksDeprecation()
    {
        // Runs in two passes: first destroy deprecated blocks and detect entries that are already
        // gone, then rebuild the array without them.
        int i = 0;

        for (i = 0; i < htmlBlocks.Length; i += 1)
        {
            if (htmlBlocks[i] != null)
            {
                if (htmlBlocks[i].IsDeprecated())
                {
                    // Unity destroys the GameObject at the end of the frame, so this entry still
                    // tests non-null for now. On a later call it compares equal to null, and the
                    // else branch schedules its removal.
                    Destroy(htmlBlocks[i].gameObject);
                }
            }
            else
            {
                needToRearrangeHtmlBlocks = true;
            }
        }

        if (needToRearrangeHtmlBlocks)
        {
            // Order is kept. For example, [A, null, B] becomes [A, B], which moves B from position
            // 2 to position 1.
            tempHtmlBlocks = new GUIHierarchyInfoPageContentBase[] {};

            for (i = 0; i < htmlBlocks.Length; i += 1)
            {
                if (htmlBlocks[i] != null)
                {
                    tempHtmlBlocks = tempHtmlBlocks.Concat(new GUIHierarchyInfoPageContentBase[] {htmlBlocks[i]} ).ToArray();
                }
            }

            htmlBlocks = tempHtmlBlocks;

            needToRearrangeHtmlBlocks = false;
        }
    }

    public override bool InitializationRequirementsMet()
    {
        bool initializationRequirementsMet = false;

        // Once initialized this always returns false. A null infoStructData or an empty block list
        // also keeps it false, so such a page never initializes.
        if (initialized == false)
        {
            if (infoStructData != null && infoStructData.htmlBlocks.Length > 0)
            {
                initializationRequirementsMet = true;
            }
        }

        return initializationRequirementsMet;
    }

    public override bool ReadyToInitialize()
    {
        return InitializationAllowed() && InitializationRequirementsMet();
    }

    public override void Initialize()
    {
        base.Initialize();

        k.infoPage.enabled = true;
    }

    public virtual GameObject CreateBlockGameObject(string name)
    {
        GameObject newBlockGameObject = new GameObject(name);
        // Block GameObjects are children of this content, but the UI elements built for a block
        // are separate children created by manager. That is why each block's Destroy removes them
        // itself.
        newBlockGameObject.transform.parent = transform;

        return newBlockGameObject;
    }

    public virtual void AddHTMLHeading(HTMLHeading htmlBlock, int index)
    {
        // Example name: a heading at source index 3 becomes "block_3[HTMLHeading]".
        GameObject newBlockGameObject = CreateBlockGameObject("block_" + index + "[HTMLHeading]");

        GUIHierarchyInfoPageContentHTMLHeading pageContent = newBlockGameObject.AddComponent<GUIHierarchyInfoPageContentHTMLHeading>();
        pageContent.index = index;
        pageContent.text = htmlBlock.text;
        pageContent.level = htmlBlock.level;
        pageContent.htmlBlock = htmlBlock;

        // Appending before the UI is built keeps htmlBlocks in creation order. Each append copies
        // the whole array.
        htmlBlocks = htmlBlocks.Concat(new GUIHierarchyInfoPageContentBase[] {pageContent} ).ToArray();

        pageContent.labelPadding = manager.CreateGUIHierarchyElement("labelPadding", transform);
        pageContent.labelPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // RectOffset takes left, right, top and bottom, so this gives 4 px at each side and 10 px
        // above and below.
        pageContent.labelPadding.layoutGroupSettings.padding = new RectOffset(4, 4, 10, 10);
        pageContent.labelPadding.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        pageContent.labelPadding.layoutGroupSettings.childAlignmentMirror = true;
        pageContent.labelPadding.layoutGroupSettings.childForceExpandWidth = true;
        pageContent.labelPadding.SetHorizontalLayoutGroup(pageContent.labelPadding.layoutGroupSettings);
        pageContent.labelPadding.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        pageContent.labelPadding.layoutElementSettings.flexibleWidth = 1.0f;
        pageContent.labelPadding.SetLayoutElement(pageContent.labelPadding.layoutElementSettings);

        // The style name carries the heading level; for example, level 2 gives "HTML h2".
        pageContent.labelReference = manager.CreateGUIHierarchyLabel("label", pageContent.labelPadding.rectTransform, "HTML h" + pageContent.level);
        pageContent.labelReference.label.text = pageContent.text;

        // Without a page the label is still built but is not registered with any page.
        if (page)
        {
            page.AddContentHierarchyGraphic(pageContent.labelReference);
        }
    }

    public virtual void AddHTMLText(HTMLText htmlBlock, int index)
    {
        GameObject newBlockGameObject = CreateBlockGameObject("block_" + index + "[HTMLText]");

        GUIHierarchyInfoPageContentHTMLText pageContent = newBlockGameObject.AddComponent<GUIHierarchyInfoPageContentHTMLText>();
        pageContent.index = index;
        pageContent.text = htmlBlock.text;
        pageContent.type = htmlBlock.type;
        pageContent.htmlBlock = htmlBlock;

        htmlBlocks = htmlBlocks.Concat(new GUIHierarchyInfoPageContentBase[] {pageContent} ).ToArray();

        // Unlike a heading, text sits in a button whose click callback object is this content.
        // This is how OnButtonClick receives the click.
        pageContent.labelPadding = manager.CreateGUIHierarchyButton("labelPadding", transform, "GUI Help Link");

        pageContent.labelPadding.SetClickCallbackObject(gameObject);
        // The button starts at 0.0001f. The text block's Update keeps it there until the block is
        // selected.
        pageContent.labelPadding.visibility = 0.0001f;
        pageContent.labelPadding.Initialize();
        pageContent.labelPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        pageContent.labelPadding.layoutGroupSettings.padding = new RectOffset(4, 4, 2, 2);
        pageContent.labelPadding.layoutGroupSettings.childAlignment = TextAnchor.MiddleLeft;
        pageContent.labelPadding.layoutGroupSettings.childAlignmentMirror = true;
        pageContent.labelPadding.SetHorizontalLayoutGroup(pageContent.labelPadding.layoutGroupSettings);
        pageContent.labelPadding.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        pageContent.labelPadding.layoutElementSettings.flexibleWidth = 1.0f;
        pageContent.labelPadding.SetLayoutElement(pageContent.labelPadding.layoutElementSettings);

        pageContent.labelReference = manager.CreateGUIHierarchyLabel("label", pageContent.labelPadding.rectTransform, "HTML p");
        pageContent.labelReference.label.text = pageContent.text;

        if (page)
        {
            page.AddContentHierarchyGraphic(pageContent.labelReference);
        }
    }

    public virtual void AddHTMLImage(HTMLImage htmlBlock, int index)
    {
        GameObject newBlockGameObject = CreateBlockGameObject("block_" + index + "[HTMLImage]");

        GUIHierarchyInfoPageContentHTMLImage pageContent = newBlockGameObject.AddComponent<GUIHierarchyInfoPageContentHTMLImage>();
        pageContent.index = index;
        pageContent.image = htmlBlock.image;
        pageContent.src = htmlBlock.src;
        pageContent.width = htmlBlock.width;
        pageContent.height = htmlBlock.height;
        pageContent.htmlBlock = htmlBlock;

        // The image block's own UpdateSprite calls manager.SetupImage, so manager must be handed
        // over before the block's first Update.
        pageContent.SetManager(manager);

        htmlBlocks = htmlBlocks.Concat(new GUIHierarchyInfoPageContentBase[] {pageContent} ).ToArray();

        pageContent.imagePadding = manager.CreateGUIHierarchyElement("imagePadding", transform);
        pageContent.imagePadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        pageContent.imagePadding.layoutGroupSettings.padding = new RectOffset(4, 4, 10, 10);
        pageContent.imagePadding.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        pageContent.imagePadding.SetHorizontalLayoutGroup(pageContent.imagePadding.layoutGroupSettings);
        pageContent.imagePadding.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        pageContent.imagePadding.layoutElementSettings.flexibleWidth = 1.0f;
        pageContent.imagePadding.SetLayoutElement(pageContent.imagePadding.layoutElementSettings);

        // Created without a sprite. The block's UpdateSprite sets it up once a texture is
        // available.
        pageContent.imageReference = manager.CreateGUIHierarchyImage("image", pageContent.imagePadding.rectTransform, "");

        if (page)
        {
            page.AddContentHierarchyGraphic(pageContent.imageReference);
        }
    }

    /// <summary>
    /// Takes an HTMLText because CreateHtmlBlocks routes two kinds of block here: HTMLImageCaption
    /// blocks and italic text that follows an image.
    /// </summary>
    public virtual void AddHTMLImageCaption(HTMLText htmlBlock, int index)
    {
        GameObject newBlockGameObject = CreateBlockGameObject("block_" + index + "[HTMLImageCaption]");

        GUIHierarchyInfoPageContentHTMLImageCaption pageContent = newBlockGameObject.AddComponent<GUIHierarchyInfoPageContentHTMLImageCaption>();
        pageContent.index = index;
        pageContent.text = htmlBlock.text;
        pageContent.htmlBlock = htmlBlock;

        htmlBlocks = htmlBlocks.Concat(new GUIHierarchyInfoPageContentBase[] {pageContent} ).ToArray();

        pageContent.labelPadding = manager.CreateGUIHierarchyButton("labelPadding", transform, "GUI Help Link");

        pageContent.labelPadding.SetClickCallbackObject(gameObject);
        pageContent.labelPadding.visibility = 0.0001f;
        pageContent.labelPadding.Initialize();
        pageContent.labelPadding.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        pageContent.labelPadding.layoutGroupSettings.padding = new RectOffset(4, 4, 2, 2);
        // Built the same way as AddHTMLText except for centred alignment and the caption label
        // style.
        pageContent.labelPadding.layoutGroupSettings.childAlignment = TextAnchor.MiddleCenter;
        pageContent.labelPadding.layoutGroupSettings.childAlignmentMirror = true;
        pageContent.labelPadding.SetHorizontalLayoutGroup(pageContent.labelPadding.layoutGroupSettings);
        pageContent.labelPadding.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
        pageContent.labelPadding.layoutElementSettings.flexibleWidth = 1.0f;
        pageContent.labelPadding.SetLayoutElement(pageContent.labelPadding.layoutElementSettings);

        pageContent.labelReference = manager.CreateGUIHierarchyLabel("label", pageContent.labelPadding.rectTransform, "HTML p lex-kep");
        pageContent.labelReference.label.text = pageContent.text;

        if (page)
        {
            page.AddContentHierarchyGraphic(pageContent.labelReference);
        }
    }

    public override void InitializeHierarchy()
    {
        base.InitializeHierarchy();

        layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
        // Left 2 px, right 8 px, no vertical padding and 5 px between blocks. CreateHtmlBlocks
        // runs after this layout group exists.
        layoutGroupSettings.padding = new RectOffset(2, 8, 0, 0);
        layoutGroupSettings.spacing = 5.0f;
        layoutGroupSettings.paddingMirror = true;
        layoutGroupSettings.childForceExpandWidth = true;
        SetVerticalLayoutGroup(layoutGroupSettings);

        CreateRectTransformData(TextAnchor.MiddleCenter, Vector2.zero);

        CreateHtmlBlocks();
    }

    public virtual void UpdateContent()
    {
        int i = 0;

        // Does nothing before initialization. Old blocks are only deactivated and flagged; they
        // stay in htmlBlocks ahead of the new ones until UpdateHtmlBlocksDeprecation removes them
        // on later frames.
        if (initialized)
        {
            for (i = 0; i < htmlBlocks.Length; i += 1)
            {
                htmlBlocks[i].Destroy();
            }

            CreateHtmlBlocks();
        }
    }

    public virtual bool IsItalic(string _text)
    {
        bool italic = false;

        _text = _text.Trim();

        // A null string would throw on Trim, which CreateHtmlBlocks guards against. Example: "
        // <i>Fig</i> " trims to 10 characters that start with "<i>" and end with "</i>", so the
        // result is true. "<i>x" has only 4 characters, so the result is false.
        if (_text.Length > 6)
        {
            if (_text.Substring(0, 3) == "<i>" && _text.Substring(_text.Length - 4, 4) == "</i>")
            {
                italic = true;
            }
        }

        return italic;
    }

    public virtual void CreateHtmlBlocks()
    {
        int i = 0;

        bool italicFlag = false;

        // Types are matched with exact GetType, so a subclass of these types matches no branch and
        // is skipped. The caption test comes before the text test, so flagged text becomes a
        // caption.
        for (i = 0; i < infoStructData.htmlBlocks.Length; i += 1)
        {
            italicFlag = false;

            if (i > 0)
            {
                // Italic text right after an image is treated as that image's caption. For
                // example, [HTMLImage, HTMLText "<i>Fig. 1</i>", HTMLText "Body"] yields an image,
                // a caption and a text block.
                if (infoStructData.htmlBlocks[i-1].GetType() == typeof(HTMLImage))
                {
                    HTMLText htmlText = infoStructData.htmlBlocks[i] as HTMLText;

                    if (htmlText != null && htmlText.text != null)
                    {
                        if (IsItalic(htmlText.text))
                        {
                            italicFlag = true;
                        }
                    }
                }
            }

            if (infoStructData.htmlBlocks[i].GetType() == typeof(HTMLHeading))
            {
                AddHTMLHeading((HTMLHeading)infoStructData.htmlBlocks[i], i);
            }
            else if (infoStructData.htmlBlocks[i].GetType() == typeof(HTMLImage))
            {
                AddHTMLImage((HTMLImage)infoStructData.htmlBlocks[i], i);
            }
            else if (infoStructData.htmlBlocks[i].GetType() == typeof(HTMLImageCaption) || italicFlag == true)
            {
                AddHTMLImageCaption((HTMLText)infoStructData.htmlBlocks[i], i);
            }
            else if (infoStructData.htmlBlocks[i].GetType() == typeof(HTMLText))
            {
                AddHTMLText((HTMLText)infoStructData.htmlBlocks[i], i);
            }
        }

        // Covers every entry in htmlBlocks, including older ones when called from UpdateContent.
        // The array cast succeeds only when GetElements built its array with GUIHierarchyGraphic
        // or a derived element type, so each block type must override it that way.
        for (i = 0; i < htmlBlocks.Length; i += 1)
        {
            AddHierarchyGraphic((GUIHierarchyGraphic[])htmlBlocks[i].GetElements());
        }
    }

    public override void UpdateSprite()
    {
        base.UpdateSprite();
    }

    public virtual void SetPage(GUIHierarchyInfoPage _page)
    {
        page = _page;
    }

    public override void SetManager(GUIHierarchyManager _manager)
    {
        // Stores the manager, then runs the parameterless overload, which defers to the base.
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

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {
        base.ForceUpdateAutoLayout(changeType);
    }

    public override void UpdateLayoutOrientation()
    {
        base.UpdateLayoutOrientation();
    }

    public virtual void OnButtonClick(object[] _params)
    {
        int i = 0;
        // _params[0] must be the PointerEventData and _params[1] the clicked button, or these
        // casts throw.
        PointerEventData eventData = (PointerEventData)_params[0];
        GUIHierarchyButton button = (GUIHierarchyButton)_params[1];

        GUIHierarchyInfoPageContentHTMLText pageContent = null;

        // Only text blocks are matched, so a caption's button finds no match. ClickPageBlock
        // receives the position i in htmlBlocks, not the block's index.
        for (i = 0; i < htmlBlocks.Length; i += 1)
        {
            pageContent = htmlBlocks[i] as GUIHierarchyInfoPageContentHTMLText;

            if (pageContent != null && pageContent.labelPadding == button)
            {
                k.infoPage.ClickPageBlock(i);
                break;
            }
        }
    }

    public virtual void UpdatePageBoxSelection()
    {
        int i = 0;

        bool exerciseReadyStateChanged = false;

        // Only blocks whose flag differs from IsPageBlockSelected(i) get SetSelection.
        // UpdateExerciseReady runs at most once per frame, and only when at least one block
        // differed.
        for (i = 0; i < htmlBlocks.Length; i += 1)
        {
            if (htmlBlocks[i].selected != k.infoPage.IsPageBlockSelected(i))
            {
                exerciseReadyStateChanged = true;

                htmlBlocks[i].SetSelection(k.infoPage.IsPageBlockSelected(i));
            }
        }

        if (exerciseReadyStateChanged)
        {
            k.infoPage.UpdateExerciseReady();
        }
    }
}
