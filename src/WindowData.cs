/*
 * Shows a window of text rows read from the language XML node chosen by xmlChildIndex and
 * contentIndex. Update watches both indices, and while textsUpdated is false it reloads the title
 * and rows and passes flagged rows through the right-to-left conversion. Content runs on every GUI
 * event in a fixed order. ContentInit re-measures the title and column widths only when an input
 * has changed, ContentData lays out each row as one full-width label or as two columns, and
 * ContentWindowResize fits the window on Repaint. Releasing Fire1 over the content sends the raw
 * row text to text-to-speech. A linked GUIHierarchyWindowData, when set, receives the widths, the
 * content index and the parsed rows.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class WindowData : kWindow
{
    public static string version = "1.0.5";

    /// <summary>
    /// Picks a child of the language XML root; it supplies the title and, through GetNode, the
    /// rows. Update notices a change and reloads.
    /// </summary>
    public int xmlChildIndex = 0;// level
    /// <summary>
    /// Picks a child of the level node, but GetNode only uses it when some child of the level has
    /// children of its own.
    /// </summary>
    public int contentIndex = 0;// section

    /// <summary>
    /// Pixels between the two columns, and part of every total width. ContentInit raises negative
    /// values to 0.
    /// </summary>
    public int columnGap = 10;
    public int rowGap = 4;

    public bool autosize = true;
    /// <summary>
    /// Per-column settings; each column's maxWidth caps measured widths and is the fallback when
    /// nothing was measured.
    /// </summary>
    public ItemStruct texts = new ItemStruct();

    [HideInInspector] public GUIStyle windowStyle;

    public bool readOnContentIndexChange = false;

    /// <summary>
    /// False means the next Update must rebuild the title and rows. UpdateTexts only clears this
    /// flag, so many calls in one frame cost a single reload.
    /// </summary>
    protected bool textsUpdated = false;

    /// <summary>
    /// Widths currently used for layout. A value of 0 means not measured, and CalcColumnsWidth then
    /// falls back to maxWidth.
    /// </summary>
    protected int currentTitleWidth = 0;
    protected int currentColumnWidth1 = 0;
    protected int currentColumnWidth2 = 0;

    /// <summary>
    /// The maxWidth values from the inspector, captured in Awake. OnSkinChanged scales from these
    /// so repeated skin changes do not compound.
    /// </summary>
    protected int originalColumnWidth1 = 0;
    protected int originalColumnWidth2 = 0;

    /// <summary>
    /// Snapshot of the inputs from the last width measurement. ContentInit re-measures only when
    /// one of them differs from its current value.
    /// </summary>
    protected int lastMaxTitleWidth = 0;
    protected int lastMaxColumnWidth1 = 0;
    protected int lastMaxColumnWidth2 = 0;
    /// <summary>
    /// Starts at -1 so the first Update always sees a change and calls ContentIndexChanged.
    /// </summary>
    protected int lastXmlChildIndex = -1;
    protected int lastContentIndex = -1;
    protected bool lastClosable = false;
    protected bool lastAutosize = false;
    protected WindowIconType lastIconType;

    /// <summary>
    /// Content width: column1 + columnGap + column2, widened by ContentInit when the title bar
    /// needs more room.
    /// </summary>
    protected int newWidth = 0;

    /// <summary>
    /// Set when Fire1 is released with the pointer over the content, and cleared once the text has
    /// been read.
    /// </summary>
    protected bool contentClicked = false;

    /// <summary>
    /// Rows parsed by GetWindowData. Only rows with text in data1 or data2 are kept.
    /// </summary>
    protected WindowDataStruct[] data = new WindowDataStruct[0];

    protected GUIHierarchyWindowData guiHierarchyWindowData;

    public override void Awake()
    {
        // Captured before base.Awake, so the values are the unscaled inspector widths later used
        // by OnSkinChanged and reported to the hierarchy window.
        this.originalColumnWidth1 = this.texts.column1.maxWidth;
        this.originalColumnWidth2 = this.texts.column2.maxWidth;
        this.lastMaxColumnWidth1 = this.texts.column1.maxWidth;
        this.lastMaxColumnWidth2 = this.texts.column2.maxWidth;

        base.Awake();
    }

    public virtual void UpdateTexts()
    {
        this.textsUpdated = false;
    }

    public virtual void SetContentIndex(object[] _params)
    {
        // Only _params[0] is read, converted to int. An empty array throws
        // IndexOutOfRangeException.
        this.contentIndex = System.Convert.ToInt32(_params[0]);
        this.UpdateTexts();
    }

    public virtual void SetXmlChildIndex(object[] _params)
    {
        this.xmlChildIndex = System.Convert.ToInt32(_params[0]);
        this.UpdateTexts();
    }

    protected virtual void ContentData(Rect rect, bool isRTL, Event eventReference)
    {
        // Copies of the skin's Label style, so the colour, padding and alignment changes below
        // leave the shared skin style untouched.
        GUIStyle titleColumn1Normal = new GUIStyle(GUI.skin.GetStyle("Label"));
        GUIStyle titleColumn2Normal = new GUIStyle(GUI.skin.GetStyle("Label"));
        GUIStyle titleFullWidthNormal = new GUIStyle(GUI.skin.GetStyle("Label"));

        if (this.texts.column1.customTextColor == true)
        {
            titleColumn1Normal.normal.textColor = this.texts.column1.textColor;
        }

        if (this.texts.column2.customTextColor == true)
        {
            titleColumn2Normal.normal.textColor = this.texts.column2.textColor;
        }

        if (this.texts.fullWidthColumn.customTextColor == true)
        {
            titleFullWidthNormal.normal.textColor = this.texts.fullWidthColumn.textColor;
        }

        // With padding and margin zeroed, a row's width is only the given label widths plus
        // columnGap, which is the figure newWidth is built from.
        titleColumn1Normal.padding = new RectOffset(0, 0, 0, 0);
        titleColumn2Normal.padding = new RectOffset(0, 0, 0, 0);
        titleFullWidthNormal.padding = new RectOffset(0, 0, 0, 0);

        titleColumn1Normal.margin = new RectOffset(0, 0, 0, 0);
        titleColumn2Normal.margin = new RectOffset(0, 0, 0, 0);
        titleFullWidthNormal.margin = new RectOffset(0, 0, 0, 0);

        // In right-to-left mode Left and Right swap, so the alignment follows the reading
        // direction. Center is the same in both modes.
        switch (this.texts.column1.align)
        {// RTL
            case WindowHorizontalAlign.Left:
                titleColumn1Normal.alignment = isRTL == true ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
                break;

            case WindowHorizontalAlign.Center:
                titleColumn1Normal.alignment = TextAnchor.UpperCenter;
                break;

            case WindowHorizontalAlign.Right:
                titleColumn1Normal.alignment = isRTL == true ? TextAnchor.UpperLeft : TextAnchor.UpperRight;
                break;
        }

        switch (this.texts.column2.align)
        {// RTL
            case WindowHorizontalAlign.Left:
                titleColumn2Normal.alignment = isRTL == true ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
                break;

            case WindowHorizontalAlign.Center:
                titleColumn2Normal.alignment = TextAnchor.UpperCenter;
                break;

            case WindowHorizontalAlign.Right:
                titleColumn2Normal.alignment = isRTL == true ? TextAnchor.UpperLeft : TextAnchor.UpperRight;
                break;
        }

        switch (this.texts.fullWidthColumn.align)
        {// RTL
            case WindowHorizontalAlign.Left:
                titleFullWidthNormal.alignment = isRTL == true ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
                break;

            case WindowHorizontalAlign.Center:
                titleFullWidthNormal.alignment = TextAnchor.UpperCenter;
                break;

            case WindowHorizontalAlign.Right:
                titleFullWidthNormal.alignment = isRTL == true ? TextAnchor.UpperLeft : TextAnchor.UpperRight;
                break;
        }

        for (int i = 0; i < this.data.Length; i++)
        {
            WindowDataStruct item = this.data[i];

            if (item.HasData() == true)
            {
                // A one-column row uses color1 for its full-width label, and color2 applies only
                // to the second column.
                if (item.hasCustomColor1 == true)
                {
                    titleColumn1Normal.normal.textColor = item.color1; 
                    
                    if (item.OneColumn() == true)
                    {
                        titleFullWidthNormal.normal.textColor = item.color1;
                    }
                }

                if (item.hasCustomColor2 == true)
                {
                    titleColumn2Normal.normal.textColor = item.color2;
                }

                GUILayout.BeginHorizontal();
                
                // One-column rows span newWidth. Two-column rows put data2 first in right-to-left
                // mode, so column 1 ends up on the right.
                if (item.OneColumn() == true)
                {
                    GUILayout.Label(item.data1, titleFullWidthNormal, GUILayout.Width(this.newWidth));
                }
                else
                {
                    if (item.TwoColumns() == true)
                    {
                        if (isRTL == true)
                        {
                            GUILayout.Label(item.data2, titleColumn2Normal, GUILayout.Width(this.currentColumnWidth2));
                            GUILayout.Space(this.columnGap);
                            GUILayout.Label(item.data1, titleColumn1Normal, GUILayout.Width(this.currentColumnWidth1));
                        }
                        else
                        {
                            GUILayout.Label(item.data1, titleColumn1Normal, GUILayout.Width(this.currentColumnWidth1));
                            GUILayout.Space(this.columnGap);
                            GUILayout.Label(item.data2, titleColumn2Normal, GUILayout.Width(this.currentColumnWidth2));
                        }
                    }
                }

                GUILayout.EndHorizontal();

                // Inserts a spacer rowGap high between rows, but not after the last array entry.
                if (i < this.data.Length - 1)
                {
                    GUILayout.BeginHorizontal(GUILayout.Height(this.rowGap));
                    GUILayout.Space(3);
                    GUILayout.EndHorizontal();
                }
            }
        }
    }

    /// <summary>
    /// Builds the spoken text from rawData, not from the converted display text. For rows
    /// ("Name","Ann") and ("Intro") it yields "Name. Ann. Intro ". Line breaks become spaces, and
    /// the "WindowData" tag matches the one used by StopAudio.
    /// </summary>
    public virtual void ReadContent()
    {
        string content = "";

        foreach (WindowDataStruct item in this.data)
        {
            if (item.HasData() == true)
            {
                if (item.OneColumn() == true)
                {
                    content += item.rawData1 + " ";
                }
                else
                {
                    if (item.TwoColumns() == true)
                    {
                        content += item.rawData1 + ". " + item.rawData2 + ". ";
                    }
                }
            }
        }

        k.textToSpeech.GetSpeechByType(content.Replace("\n", " "), "WindowData");
    }

    public override void Update()
    {
        base.Update();

        // The index check runs first, so ContentIndexChanged clears textsUpdated and the reload
        // happens in this same Update.
        if ((this.lastXmlChildIndex != this.xmlChildIndex) || (this.lastContentIndex != this.contentIndex))
        {
            this.ContentIndexChanged();
        }

        if (this.textsUpdated == false)
        {
            // Order matters here. GetWindowData also pushes rows to the hierarchy window, and
            // ConvertToRTL works on the freshly parsed rows using the column widths measured so
            // far.
            this.GetWindowTitle();
            this.GetWindowData();
            this.ConvertToRTL();

            this.textsUpdated = true;
        }

        // Recomputed every frame from the current widths; ContentInit may widen it again for the
        // title bar.
        this.newWidth = this.currentColumnWidth1 + this.currentColumnWidth2 + this.columnGap;

        if (this.guiHierarchyWindowData != null)
        {
            this.guiHierarchyWindowData.SetContentWidth(this.origWidth, this.originalColumnWidth1, this.originalColumnWidth2);
        }
    }

    protected virtual void ContentInit(Rect rect, bool isRTL, Event eventReference)
    {
        // Mathf.Clamp(x, 0, x) turns a negative value into 0 and returns a non-negative value
        // unchanged.
        this.columnGap = Mathf.Clamp(this.columnGap, 0, this.columnGap);
        this.rowGap = Mathf.Clamp(this.rowGap, 0, this.rowGap);

        GUIStyle iconStyle = this.GetCurrentIconStyle(k.data.IsRightToLeft());
        Vector2 iconSize = iconStyle.CalcSize(new GUIContent(""));

        GUIStyle titleLabelStyle = GUI.skin.GetStyle("Window Title Label");

        GUIStyle closeStyle = GUI.skin.GetStyle("Window Close Button");
        float closeWidth = closeStyle.fixedWidth;

        GUIStyle titleStyle = GUI.skin.GetStyle("Window Header");

        // Width the title bar needs: icon margin and width, title width, and the title label's
        // margins and padding. For example, 4 + 20 + 150 + 2 + 2 + 3 + 3 gives 184, or 204 when
        // closable with a 20 px close button.
        float iconLabelWidth = iconStyle.margin.right + iconSize.x + currentTitleWidth + titleLabelStyle.margin.left + titleLabelStyle.margin.right + titleLabelStyle.padding.left + titleLabelStyle.padding.right;
        this.newWidth = this.currentColumnWidth1 + this.currentColumnWidth2 + this.columnGap;

        if (this.newWidth < (this.closable == true ? iconLabelWidth + closeWidth : iconLabelWidth))
        {
            // With columns 80 + 10 + 60 = 150 and a needed 204, newWidth becomes 204 and column 2
            // becomes 204 - (80 + 10) = 114, so all the extra room goes to column 2.
            this.newWidth = Mathf.FloorToInt(this.closable == true ? iconLabelWidth + closeWidth : iconLabelWidth);

            this.currentColumnWidth2 = this.newWidth - (this.currentColumnWidth1 + this.columnGap);
        }

        // Re-measures only when a max width, the widened width, closable, the icon or autosize
        // changed. CalcTitleWidth zeroes the column widths first, so CalcColumnsWidth measures
        // from scratch.
        if (this.lastMaxColumnWidth1 != this.texts.column1.maxWidth ||
            this.lastMaxColumnWidth2 != this.texts.column2.maxWidth ||
            this.lastMaxTitleWidth != this.newWidth ||
            this.lastClosable != this.closable ||
            this.lastIconType != this.iconType ||
            this.lastAutosize != this.autosize)
        {
            this.lastMaxTitleWidth = this.newWidth;
            this.lastMaxColumnWidth1 = this.texts.column1.maxWidth;
            this.lastMaxColumnWidth2 = this.texts.column2.maxWidth;
            this.lastAutosize = this.autosize;

            this.lastClosable = this.closable;
            this.lastIconType = this.iconType;

            this.CalcTitleWidth();

            // CalcColumnsWidth measures every two-column row itself.
            this.CalcColumnsWidth(Vector2.zero, Vector2.zero);
        }

        // Fetched on every call; ContentWindowResize reads its horizontal padding.
        this.windowStyle = GUI.skin.GetStyle("Window Data Content");
    }

    protected virtual void ContentWindowResize(Rect rect, bool isRTL, Event eventReference)
    {
        // GUI resize based on window title and column width
        if (eventReference.type == EventType.Repaint)
        {
            // Only on Repaint does GetLastRect hold the real rect of the vertical content group
            // laid out just before; during Layout it is a placeholder.
            Rect lastRect = GUILayoutUtility.GetLastRect();

            this.ResizeToContentSize(this.newWidth + this.windowStyle.padding.left + this.windowStyle.padding.right,
                Mathf.FloorToInt(lastRect.height));
        }
    }

    public override void Content(Rect rect, bool isRTL, Event eventReference)
    {
        // Widths must be settled before ContentData lays out rows with them.
        this.ContentInit(rect, isRTL, eventReference);

        GUILayout.BeginVertical(this.windowStyle);

        this.ContentData(rect, isRTL, eventReference);

        GUILayout.EndVertical();

        // Both checks run in the same call, so a release of Fire1 over the content sets the flag
        // and then, in the block below, reads the text and clears it at once.
        if (!this.contentClicked && GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition) && Input.GetButtonUp("Fire1"))
        {
            this.contentClicked = true;
        }

        if (contentClicked && Input.GetButtonUp("Fire1"))
        {
            if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
            {
                this.ReadContent();
            }

            this.contentClicked = false;
        }

        // Runs after EndVertical so GetLastRect refers to the whole content group.
        this.ContentWindowResize(rect, isRTL, eventReference);
    }

    public virtual void ContentIndexChanged()
    {
        // Stops any reading of the previous content before the texts change.
        k.textToSpeech.StopAudio("WindowData");

        // Recording the indices keeps Update from calling this again until one of them changes.
        this.lastXmlChildIndex = this.xmlChildIndex;
        this.lastContentIndex = this.contentIndex;

        this.UpdateTexts();

        if (this.guiHierarchyWindowData != null)
        {
            this.guiHierarchyWindowData.SetContentIndex(this.contentIndex);
        }
    }

    private void GetWindowTitle()
    {
        // "..." stays as the title if both reads below fail; every exception is ignored.
        this.title = "...";

        XMLNode node = null;

        try
        {
            // First reads the level node's "cim" attribute. A successful read from the section
            // node below replaces it, so the section title wins and the level title is the
            // fallback.
            node = this.GetNode(false);

            this.title = node.attributes["cim"] ?? "";

            this.rawTitle = this.title;

            if (k.data.IsRightToLeft() == true)
            {
                this.title = kConverter.TextToRTL(this.title);
            }
        }
        catch (System.Exception e)
        {
        }

        try
        {
            node = this.GetNode(true);

            this.title = node.attributes["cim"] ?? "";

            this.rawTitle = this.title;

            if (k.data.IsRightToLeft() == true)
            {
                this.title = kConverter.TextToRTL(this.title);
            }
        }
        catch (System.Exception e)
        {
        }
    }

    /// <summary>
    /// Returns the root child at xmlChildIndex, which throws when out of range (both callers catch
    /// it). With includeChildren it steps to children[contentIndex] only if at least one child has
    /// its own children and contentIndex is in range. Example: three children, the second with
    /// children, and contentIndex 2 gives children[2]; with contentIndex 5 it returns the level
    /// node.
    /// </summary>
    private XMLNode GetNode(bool includeChildren)
    {
        int i = 0;
        XMLNode node = kData.language.dataXML.children[this.xmlChildIndex];

        if (includeChildren == false)
        {
            return node;
        }

        {
            // step into children
            if (node.children.Length != 0)
            {
                for (i = 0; i < node.children.Length; i++)
                {
                    if (node.children[i].children.Length != 0)
                    {
                        if (node.children.Length <= this.contentIndex)
                        {
                            break;
                        }

                        node = node.children[this.contentIndex];

                        break;
                    }
                }
            }
        }

        return node;
    }

    private void GetWindowData()
    {
        int i = 0;
        // Cleared first, so any failure leaves an empty row list rather than stale rows.
        this.data = new WindowDataStruct[0];

        try
        {
            XMLNode node = this.GetNode(true);

            for (i = 0; i < node.children.Length; i++)
            {
                WindowDataStruct item = new WindowDataStruct();

                try
                {
                    // Each read sits in its own try, so a failing read keeps the earlier value.
                    // When both keys succeed, "adatok1"/"adatok2" replace "adat1"/"adat2".
                    item.data1 = node.children[i].attributes["adat1"] ?? "";
                    item.rawData1 = node.children[i].attributes["adat1"] ?? "";
                    item.rtl1 = kConverter.StringToBoolean(node.children[i].attributes["nolang_rtl1"] ?? "");
                }
                catch (System.Exception e1)
                {
                }

                try
                {
                    item.data1 = node.children[i].attributes["adatok1"] ?? "";
                    item.rawData1 = node.children[i].attributes["adatok1"] ?? "";
                    item.rtl1 = kConverter.StringToBoolean(node.children[i].attributes["nolang_rtl1"] ?? "");
                }
                catch (System.Exception e2)
                {
                }

                try
                {
                    item.data2 = node.children[i].attributes["adat2"] ?? "";
                    item.rawData2 = node.children[i].attributes["adat2"] ?? "";
                    item.rtl2 = kConverter.StringToBoolean(node.children[i].attributes["nolang_rtl2"] ?? "");
                }
                catch (System.Exception e1)
                {
                }

                try
                {
                    item.data2 = node.children[i].attributes["adatok2"] ?? "";
                    item.rawData2 = node.children[i].attributes["adatok2"] ?? "";
                    item.rtl2 = kConverter.StringToBoolean(node.children[i].attributes["nolang_rtl2"] ?? "");
                }
                catch (System.Exception e2)
                {
                }

                try
                {
                    // "nolang_color" sets both column colours; the per-column keys below then
                    // override each side on their own.
                    item.color1 = kConverter.HexToColor(node.children[i].attributes["nolang_color"] ?? "");
                    item.hasCustomColor1 = true;
                    item.color2 = kConverter.HexToColor(node.children[i].attributes["nolang_color"] ?? "");
                    item.hasCustomColor2 = true;
                }
                catch (System.Exception e1)
                {
                }

                try
                {
                    item.color1 = kConverter.HexToColor(node.children[i].attributes["nolang_color1"] ?? "");
                    item.hasCustomColor1 = true;
                }
                catch (System.Exception e2)
                {
                }

                try
                {
                    item.color2 = kConverter.HexToColor(node.children[i].attributes["nolang_color2"] ?? "");
                    item.hasCustomColor2 = true;
                }
                catch (System.Exception e)
                {
                }

                if (kUtils.StringEmpty(item.data1) == false || kUtils.StringEmpty(item.data2) == false)
                {
                    // Concat builds a new array for every kept row.
                    this.data = this.data.Concat(new WindowDataStruct[] { item }).ToArray();
                }
            }
        }
        catch (System.Exception e)
        {
        }

        // Runs even after a failure, so the hierarchy window always receives the current, possibly
        // empty, row list.
        this.SetupGUIHierarchyWindowData();
    }

    /// <summary>
    /// Sets currentTitleWidth to the title's measured width, capped at column1.maxWidth + columnGap
    /// + column2.maxWidth. With maxima of 200, 10 and 150 the cap is 360: a 400 px title gets 360
    /// and a 120 px title gets 120. When a skin exists it also zeroes both column widths for
    /// CalcColumnsWidth.
    /// </summary>
    public virtual void CalcTitleWidth()
    {
        GUISkin skin = kService.skinManager.GetCurrentGUISkin();
        GUIStyle titleStyle = GUI.skin.GetStyle("Window Title Label");

        if (skin != null)
        {
            this.currentTitleWidth = 0;
            this.currentColumnWidth1 = 0;
            this.currentColumnWidth2 = 0;

            GUIStyle label = skin.label;
            bool previousWordWrap = label.wordWrap;

            // Word wrap is turned off on the skin label during measuring and restored afterwards.
            label.wordWrap = false;

            Vector2 titleSize = titleStyle.CalcSize(new GUIContent(this.title));

            if (titleSize.x > this.texts.column1.maxWidth + this.columnGap + this.texts.column2.maxWidth)
            {
                this.currentTitleWidth = this.texts.column1.maxWidth + this.columnGap + this.texts.column2.maxWidth;
            }
            else if (titleSize.x > this.currentTitleWidth)
            {
                this.currentTitleWidth = Mathf.FloorToInt(titleSize.x);
            }

            label.wordWrap = previousWordWrap;
        }

        // Without a skin, or with an empty title, the full capped width is used.
        if (this.currentTitleWidth == 0)
        {
            this.currentTitleWidth = this.texts.column1.maxWidth + this.columnGap + this.texts.column2.maxWidth;
        }
    }

    /// <summary>
    /// The arguments are overwritten inside the loop, so callers pass Vector2.zero. With autosize,
    /// each column grows to the widest text among two-column rows, floored and capped at its
    /// maxWidth. For example, widths 80.6 and 95.2 give 95, and a 140 px text with max 120 gives
    /// 120. Widths left at 0, such as when autosize is off or there are no two-column rows, fall
    /// back to maxWidth.
    /// </summary>
    public virtual void CalcColumnsWidth(Vector2 size1, Vector2 size2)
    {
        int i = 0;
        if (this.autosize == true)
        {
            // calc content width
            for (i = 0; i < this.data.Length; i++)
            {
                WindowDataStruct item = this.data[i];

                if (item.HasData() == true && item.TwoColumns() == true)
                {
                    size1 = GUI.skin.label.CalcSize(new GUIContent(item.data1));
                    size2 = GUI.skin.label.CalcSize(new GUIContent(item.data2));

                    if (size1.x > this.texts.column1.maxWidth)
                    {
                        this.currentColumnWidth1 = this.texts.column1.maxWidth;
                    }
                    else if (size1.x > this.currentColumnWidth1)
                    {
                        this.currentColumnWidth1 = Mathf.FloorToInt(size1.x);
                    }

                    if (size2.x > this.texts.column2.maxWidth)
                    {
                        this.currentColumnWidth2 = this.texts.column2.maxWidth;
                    }
                    else if (size2.x > this.currentColumnWidth2)
                    {
                        this.currentColumnWidth2 = Mathf.FloorToInt(size2.x);
                    }
                }
            }
        }

        if (this.currentTitleWidth == 0)
        {
            this.currentTitleWidth = this.texts.column1.maxWidth + this.columnGap + this.texts.column2.maxWidth;
        }

        if (this.currentColumnWidth1 == 0)
        {
            this.currentColumnWidth1 = this.texts.column1.maxWidth;
        }

        if (this.currentColumnWidth2 == 0)
        {
            this.currentColumnWidth2 = this.texts.column2.maxWidth;
        }
    }

    /// <summary>
    /// Only acts when a skin exists and the language is right-to-left, and only on rows whose
    /// rtl1/rtl2 flag is set. It always starts from rawData, so repeated runs do not convert text
    /// twice. One-column rows are fitted to the full width column1 + gap + column2, and two-column
    /// rows to each column's width.
    /// </summary>
    private void ConvertToRTL()
    {
        int i = 0;
        GUISkin skin = k.skinManager.GetCurrentGUISkin();

        if (skin != null && kService.data.IsRightToLeft() == true)
        {
            for (i = 0; i < this.data.Length; i++)
            {
                WindowDataStruct item = this.data[i];

                if (item.HasData() == true)
                {
                    if (item.OneColumn() == true)
                    {
                        if (item.rtl1 == true)
                        {
                            if (kService.data.IsRightToLeft() == true)
                            {
                                item.data1 = kConverter.TextToRTL(item.rawData1, this.currentColumnWidth1 + this.currentColumnWidth2 + this.columnGap, skin.label);
                            }
                            else
                            {
                                item.data1 = kConverter.WordWrap(item.rawData1, this.currentColumnWidth1 + this.currentColumnWidth2 + this.columnGap, skin.label);
                            }
                        }
                    }
                    else
                    {
                        if (item.rtl1 == true)
                        {
                            if (kService.data.IsRightToLeft() == true)
                            {
                                item.data1 = kConverter.TextToRTL(item.rawData1, this.currentColumnWidth1, skin.label);
                            }
                            else
                            {
                                item.data1 = kConverter.WordWrap(item.rawData1, this.currentColumnWidth1, skin.label);
                            }
                        }

                        if (item.rtl2 == true)
                        {
                            if (kService.data.IsRightToLeft() == true)
                            {
                                item.data2 = kConverter.TextToRTL(item.rawData2, this.currentColumnWidth2, skin.label);
                            }
                            else
                            {
                                item.data2 = kConverter.WordWrap(item.rawData2, this.currentColumnWidth2, skin.label);
                            }
                        }
                    }
                }
            }
        }
    }

    public override void OnDisable()
    {
        // The speech service may already be gone when the window is disabled, hence the null
        // check.
        if (k.textToSpeech != null)
        {
            k.textToSpeech.StopAudio("WindowData");
        }

        // Resets widths and snapshots to the current max widths and marks the texts stale, so the
        // window rebuilds after it is enabled again.
        this.currentColumnWidth1 = this.texts.column1.maxWidth;
        this.currentColumnWidth2 = this.texts.column2.maxWidth;

        this.lastMaxColumnWidth1 = this.texts.column1.maxWidth;
        this.lastMaxColumnWidth2 = this.texts.column2.maxWidth;

        this.UpdateTexts();

        base.OnDisable();
    }

    public override void OnLanguageChanged(object[] _params)
    {
        // Before initialization there is nothing to reload.
        if (this.initialized == true)
        {
            this.UpdateTexts();
        }
    }

    public virtual void OnSkinChanged(object[] _params)
    {
        // Scales from the Awake values; 200 at skinSize 1.5 gives 300. The new maxWidth differs
        // from the snapshot, which makes ContentInit re-measure.
        this.texts.column1.maxWidth = Mathf.FloorToInt(this.originalColumnWidth1 * kGlobals.skinSize);
        this.texts.column2.maxWidth = Mathf.FloorToInt(this.originalColumnWidth2 * kGlobals.skinSize);
    }

    public virtual void SetGUIHierarchyWindowData(GUIHierarchyWindowData _guiHierarchyWindow)
    {
        // Stores the GUIHierarchyWindowData component found on the passed object's GameObject.
        this.guiHierarchyWindowData = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyWindowData>();
    }

    public virtual void SetupGUIHierarchyWindowData()
    {
        if (this.guiHierarchyWindowData != null)
        {
            // Called after every row reload with the content index, display title, raw title and
            // rows.
            this.guiHierarchyWindowData.AddContentData(this.contentIndex, this.title, this.rawTitle, this.data);
        }
    }

    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowData);
    }
}
