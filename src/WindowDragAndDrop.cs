/*
 * Quiz window for the drag-and-drop game that gets its texts from the XML node chosen by the
 * LogicDragAndDrop's xmlChildIndex. The node is looked up lazily in Start, Update and ContentQuiz,
 * and OnLanguageChanged clears it so that it is looked up again. Update reads the title and item
 * label attributes and converts them for right-to-left languages. ContentQuiz draws the question,
 * a clickable item label bar that toggles a help row with the item name and triggers
 * text-to-speech, and then resizes the window to fit. Footer draws the score and the Next or
 * Evaluate button, mirrored for RTL. Once help has been shown, GetScorePercent caps the score at
 * 90.
 */
using System;
using UnityEngine;

[Serializable]
public class WindowDragAndDrop : WindowQuiz
{
    /// <summary>
    /// Starts at 27 and is recomputed on each draw from the label's text height plus padding. The
    /// click rectangle is built before that recomputation, so it always uses the previous frame's
    /// value.
    /// </summary>
    private int itemLabelHeight = 27;

    public Texture2D itemLabelBackground;
    public Texture2D helpIcon;
    /// <summary>
    /// helpVisible is the current toggle. helpWasVisible latches in SetScores once help has been
    /// open, and only ResetHelp clears it again.
    /// </summary>
    private bool helpVisible;
    private bool helpWasVisible;

    private GUITextData expandLabel = new GUITextData();
    private GUITextData expandButtonLabel = new GUITextData();

    /// <summary>
    /// Keeps its last computed value while the item name is empty, because ContentQuiz only
    /// recomputes it for a non-empty name.
    /// </summary>
    private int itemNameHeight = 27;

    private LogicDragAndDrop logic;
    private XMLNode logicNode;

    /// <summary>
    /// itemName holds the displayed text, which may be RTL-converted, and rawItemName holds the
    /// source text used for speech. itemNameUpdated is false while an RTL conversion is still
    /// pending.
    /// </summary>
    private string itemName = "";
    private string rawItemName = "";
    private bool itemNameUpdated;

    protected GUIHierarchyWindowDragAndDrop guiHierarchyWindowDragAndDrop;

    /// <summary>
    /// itemLabelRaw caches the attribute value, and Update compares against it to tell when the
    /// label must be rebuilt.
    /// </summary>
    protected string itemLabel = "";
    protected string itemLabelRaw = "";

    public override void Awake()
    {
        base.Awake();
        logic = FindObjectOfType<LogicDragAndDrop>();
    }

    public virtual void Start()
    {
        // Only the upper bound of xmlChildIndex is checked, and the node is only assigned while no
        // node is set yet.
        if (logic && logicNode == null && logic.xmlChildIndex < kData.language.dataXML.children.Length)
        {
            logicNode = kData.language.dataXML.children[logic.xmlChildIndex];
        }
    }

    public override void Update()
    {
        base.Update();

        if (logic && logicNode == null && logic.xmlChildIndex < kData.language.dataXML.children.Length)
        {
            logicNode = kData.language.dataXML.children[logic.xmlChildIndex];
        }

        // GetWindowTitle leaves the placeholder "..." when the node or its title attribute is
        // missing, so the title is fetched again on every frame until a real title is available.
        if (!textsUpdated || title == "..." || title == "")
        {
            title = "";
            GetWindowTitle();
            textsUpdated = true;
        }

        // Rebuilds the label only when the attribute value differs from the cached raw text, so an
        // unchanged label is not converted again on every frame.
        if (logicNode != null && logicNode.HasAttribute(logic.settings.xml.attributeItemLabel) && itemLabelRaw != logicNode.attributes[logic.settings.xml.attributeItemLabel])
        {
            Debug.Log(gameObject.name + " - if(itemLabelRaw != logicNode.attributes[logic.settings.xml.attributeItemLabel]){" ?? "");
            itemLabelRaw = logicNode.attributes[logic.settings.xml.attributeItemLabel];
            if (k.data.IsRightToLeft())
            {
                itemLabel = kConverter.TextToRTL(logicNode.attributes[logic.settings.xml.attributeItemLabel],
                    GetType().Name + logicNode.attributes[logic.settings.xml.attributeItemLabel]);
            }
            else
            {
                itemLabel = logicNode.attributes[logic.settings.xml.attributeItemLabel];
            }

            // The expand button gets the raw text rather than the RTL-converted one.
            expandButtonLabel.SetNewText(itemLabelRaw);
        }
    }

    /// <summary>
    /// Fixed window setup: the window cannot be closed, the title is centered and the icon and type
    /// are set to the quiz kind.
    /// </summary>
    public override void Reset()
    {
        closable = false;
        iconType = WindowIconType.OtherGame;
        titleAlign = WindowTitleAlign.Center;
        windowType = WindowType.Quiz;
    }

    public virtual void ResetHelp()
    {
        helpVisible = false;
        helpWasVisible = false;
    }

    public override void Show()
    {
        base.Show();
    }

    public override void SetScores(int _scoreCorrect, int _scoreWrong, int _currentQuestion, int _maxQuestion, bool showTextures)
    {
        base.SetScores(_scoreCorrect, _scoreWrong, _currentQuestion, _maxQuestion, showTextures);
        // Help that is open when scores are set counts as used for the rest of the round.
        // GetScorePercent then caps the result at 90 until ResetHelp runs.
        if (helpVisible)
        {
            helpWasVisible = true;
        }
    }

    public override void ClearQuestion()
    {
        base.ClearQuestion();
    }

    public override void SetQuestion(string s)
    {
        base.SetQuestion(s);
    }

    public virtual void ClearItemName()
    {
        itemName = "";
        rawItemName = "";
        expandLabel.SetNewText(rawItemName);
    }

    public virtual void SetItemName(string s)
    {
        ClearItemName();
        itemName = s;
        rawItemName = s;
        expandLabel.SetNewText(rawItemName);
        UpdateItemName();
        // Speaks only when help is open and the name contains more than whitespace.
        if (helpVisible && !string.IsNullOrEmpty(rawItemName) && rawItemName.Trim() != "")
        {
            k.textToSpeech.GetSpeechByType(rawItemName, "WindowQuiz");
        }
    }

    public virtual void UpdateItemName()
    {
        // An RTL conversion needs the content width and style, which only ContentQuiz has, so for
        // RTL the flag is left false and the conversion happens there. Left-to-right text is
        // final, so the height is updated right away.
        if (kService.data.IsRightToLeft())
        {
            itemNameUpdated = false;
        }
        else
        {
            UpdateHeight();
            itemNameUpdated = true;
        }
    }

    public virtual bool IsHelpVisible()
    {
        return helpVisible;
    }

    public virtual void SwitchHelp()
    {
        helpVisible = !helpVisible;
    }

    protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
    {
        // These stay zero if their branch is skipped. With an empty item name, for example, the
        // name row uses height 0 text inside the previous itemNameHeight.
        var itemLabelLabelSize = new Vector2();
        var itemLabelNameSize = new Vector2();

        if (logic && logicNode == null && logic.xmlChildIndex < kData.language.dataXML.children.Length)
        {
            logicNode = kData.language.dataXML.children[logic.xmlChildIndex];
        }

        if (!textsUpdated)
        {
            GetWindowTitle();
            textsUpdated = true;
        }

        var defaultIsLatin = kService.data.IsLatin();

        var questionLabelStyle = new GUIStyle("Quiz Game Question Label");
        var itemLabelStyle = new GUIStyle("Quiz Game Question Label");
        var separationLabelStyle = new GUIStyle("Quiz Game Button Separator");

        var total = 0;
        var padding = 10;

        // Converts the question for RTL once per reset of questionUpdated, using the current
        // content width for line wrapping.
        if (!questionUpdated & isRTL)
        {
            question = kConverter.TextToRTL(rawQuestion, rect.width, questionLabelStyle);
            UpdateHeight();
            questionUpdated = true;
        }

        if (!itemNameUpdated & isRTL)
        {
            itemName = kConverter.TextToRTL(rawItemName, rect.width, questionLabelStyle);
            UpdateHeight();
            itemNameUpdated = true;
        }

        // total is the running y offset of the content, and its final value gives the window
        // height.
        total += questionLabelStyle.margin.top;
        // Question
        var questionHeight = Mathf.FloorToInt(questionLabelStyle.CalcHeight(new GUIContent(question), rect.width));
        GUI.Label(new Rect(0, total, rect.width, questionHeight), question, questionLabelStyle);
        total += questionHeight + questionLabelStyle.margin.bottom;

        // Separator
        var separator = new Rect(0, 0, rect.width, 2f);

        // Items Item Label "help"
        var eventRect = new Rect(0, total, rect.width, itemLabelHeight);
        // The click area is active even when no background texture is set and the bar is not
        // drawn. Toggling help shows or hides the item name row, so the height is marked for
        // recomputation.
        if (Event.current.type == EventType.MouseDown && eventRect.Contains(Event.current.mousePosition))
        {
            SwitchHelp();
            heightUpdated = false;
            if (k.textToSpeech)
            {
                k.textToSpeech.GetSpeechByType(itemLabelRaw, "WindowQuiz");
            }
        }

        // Items Item Label / Question
        if (itemLabelBackground)
        {
            GUI.DrawTexture(eventRect, itemLabelBackground);

            if (helpVisible) { itemLabelStyle.fontStyle = FontStyle.Bold; }
            else { itemLabelStyle.fontStyle = FontStyle.Normal; }

            itemLabelLabelSize = itemLabelStyle.CalcSize(new GUIContent(itemLabel));
            // Example: a text height of 17 plus padding 10 gives 27, and the vertical margin below
            // is then (27 - 17) / 2 = 5, which centers the text.
            itemLabelHeight = Mathf.FloorToInt(itemLabelLabelSize.y + padding);

            var itemLabelLabelVMargin = (itemLabelHeight - itemLabelLabelSize.y) * 0.5f;
            GUI.Label(new Rect(0, total + itemLabelLabelVMargin, rect.width, itemLabelLabelSize.y), itemLabel, itemLabelStyle);

            var itemLabelIconVMargin = (itemLabelHeight - helpIcon.height * kGlobals.skinSize) * 0.5f;
            Rect itemLabelIcon;
            // For RTL the icon sits at the left edge, inset by half its width. Otherwise it sits
            // at the right: with a content width of 300, a 20 px icon and skinSize 1, x = 300 - 20
            // - 10 = 270.
            if (isRTL)
            {
                itemLabelIcon = new Rect(helpIcon.width * kGlobals.skinSize * 0.5f,
                    eventRect.y + itemLabelIconVMargin, helpIcon.width * kGlobals.skinSize, helpIcon.height * kGlobals.skinSize);
            }
            else
            {
                itemLabelIcon = new Rect(eventRect.width - helpIcon.width * kGlobals.skinSize - helpIcon.width * kGlobals.skinSize * 0.5f,
                    eventRect.y + itemLabelIconVMargin, helpIcon.width * kGlobals.skinSize, helpIcon.height * kGlobals.skinSize);
            }
            GUI.DrawTexture(itemLabelIcon, helpIcon);

            // Draw Separators for Item Label
            separator.y = eventRect.y;
            // The separator lines are drawn at the top and bottom edges of the label bar.
            GUI.Label(separator, "", separationLabelStyle);
            separator.y = separator.y + eventRect.height;
            GUI.Label(separator, "", separationLabelStyle);

            // increment total for item separators
            total += Mathf.FloorToInt(eventRect.height);

            // The item name row is drawn only while help is visible, and its height is added to
            // total so that the window grows to fit it.
            if (helpVisible)
            {
                // Question
                if (itemName != "")
                {
                    itemLabelNameSize = questionLabelStyle.CalcSize(new GUIContent(itemName));
                    itemNameHeight = Mathf.FloorToInt(itemLabelNameSize.y + padding);
                }
                var itemNameLabelVMargin = (itemNameHeight - itemLabelNameSize.y) * 0.5f;
                var itemNameEventRect = new Rect(0, total + itemNameLabelVMargin, rect.width, itemLabelNameSize.y);
                GUI.Label(itemNameEventRect, itemName, questionLabelStyle);
                // Clicking the item name closes help again and speaks the raw, unconverted name.
                if (Event.current.type == EventType.MouseDown && itemNameEventRect.Contains(Event.current.mousePosition))
                {
                    helpVisible = !helpVisible;
                    if (k.textToSpeech)
                    {
                        k.textToSpeech.GetSpeechByType(rawItemName, "WindowQuiz");
                    }
                }
                total += itemNameHeight;
            }
        }

        // Example: header 40, footer 50, padding 10 + 10, total 120 and skinSize 1 give 40 + 50 +
        // 20 + 120 + 4 = 234. The size is set once and only recomputed after heightUpdated is
        // cleared.
        if (!heightUpdated)
        {
            var height = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + total + 4 * kGlobals.skinSize);
            SetSize(width, height);
            heightUpdated = true;
        }
    }

    protected override void Footer(Rect rect, bool isRTL, Event eventReference)
    {
        var scoreStyle = GUI.skin.GetStyle("Quiz Game Score Label");
        // Separators
        var stateSep = GUI.skin.GetStyle("Quiz State Button Separator");
        var stateButtonStyle = GUI.skin.GetStyle("Quiz State Button");

        GUILayout.BeginArea(rect);
        GUILayout.BeginHorizontal();
        // The RTL layout mirrors the left-to-right one: the button comes first and each score
        // label comes before its icon.
        if (isRTL)
        {
            if (GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)), stateButtonStyle))
            {
                // Next moves to the next question and Evaluate restarts. Any other state does
                // nothing on click.
                if (buttonState == QuizButtonState.Next)
                {
                    DoNextClick();
                }
                else if (buttonState == QuizButtonState.Evaluate)
                {
                    DoRestartClick();
                }
            }

            GUILayout.Box("", stateSep);

            // Score
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // currentQuestion is zero-based, so one is added for display.
            GUILayout.Label((currentQuestion + 1) + "/" + maxQuestion, scoreStyle);
            GUILayout.Box("", "Quiz Game Score Icon All");
            GUILayout.FlexibleSpace();
            GUILayout.Label("" + scoreCorrect, scoreStyle);
            GUILayout.Box("", "Quiz Game Score Icon Correct");
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
        }
        else
        {
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Box("", "Quiz Game Score Icon All");
            GUILayout.Label((currentQuestion + 1) + "/" + maxQuestion, scoreStyle);
            GUILayout.FlexibleSpace();
            GUILayout.Box("", "Quiz Game Score Icon Correct");
            GUILayout.Label("" + scoreCorrect, scoreStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.Box("", stateSep);

            if (GUILayout.Button(new GUIContent(GetButtonTexture(buttonState)), stateButtonStyle))
            {
                if (buttonState == QuizButtonState.Next)
                {
                    DoNextClick();
                }
                else if (buttonState == QuizButtonState.Evaluate)
                {
                    DoRestartClick();
                }
            }
        }

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    public virtual GUITextData GetExpandButtonLabel()
    {
        return expandButtonLabel;
    }

    public virtual GUITextData GetExpandLabel()
    {
        return expandLabel;
    }

    protected override void GetWindowTitle()
    {
        base.GetWindowTitle();
        // The "..." placeholder tells Update to try again while no title attribute is available.
        title = "...";
        if (logicNode != null && logicNode.HasAttribute(logic.settings.xml.attributeWindowTitle))
        {
            if (k.data.IsRightToLeft())
            {
                title = kConverter.TextToRTL(logicNode.attributes[logic.settings.xml.attributeWindowTitle],
                    GetType().Name + logicNode.attributes[logic.settings.xml.attributeWindowTitle]);
            }
            else
            {
                title = logicNode.attributes[logic.settings.xml.attributeWindowTitle];
            }
        }

        // Pushes the resolved title to the hierarchy window, if one has been set.
        if (guiHierarchyWindowDragAndDrop)
        {
            guiHierarchyWindowDragAndDrop.SetTitle(title);
        }
    }

    protected override int GetScorePercent(int _scoreCorrect, int _scoreWrong)
    {
        var result = 0;
        if (_scoreCorrect + _scoreWrong > 0)
        {
            // Example: 2 correct and 1 wrong gives 100 / 3 * 2 ≈ 66.7, which is rounded up to 67.
            // With no answers at all the result is 0.
            result = Mathf.CeilToInt(100f / (_scoreCorrect + _scoreWrong) * _scoreCorrect);
        }
        else
        {
            result = 0;
        }

        if (result > 100)
        {
            result = 100;
        }

        // With help used, 10 correct and 0 wrong gives 90 instead of 100.
        if (helpWasVisible && result > 90)
        {
            result = 90;
        }

        return result;
    }

    public virtual void SetGUIHierarchyWindowDragAndDrop(GUIHierarchyWindowDragAndDrop _guiHierarchyWindowDragAndDrop)
    {
        guiHierarchyWindowDragAndDrop = _guiHierarchyWindowDragAndDrop;
    }
    public override void OnLanguageChanged(params object[] _params)
    {
        ClearItemName();
        base.OnLanguageChanged(_params);
        textsUpdated = false;
        // A single space differs from any label attribute except a single space, so Update
        // rebuilds the label. Clearing logicNode makes the node be looked up again for the new
        // language.
        itemLabelRaw = " ";
        itemName = " ";
        rawItemName = " ";
        logicNode = null;
        if (expandButtonLabel != null)
        {
            expandButtonLabel.Reset();
        }
    }

    public override Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowDragAndDrop);
    }
}
