/*
 * Draws the text UI of a chess-puzzle quiz window and passes its button presses to a LogicChess
 * instance. Update watches the type field and reloads the title and texts whenever it changes.
 * ContentQuiz builds its GUIStyles from the current skin only when they are null, and
 * OnSkinChanged nulls them so the next draw rebuilds them. For Intro it places the question text
 * at absolute positions using a running y offset. For KnightStep it uses GUILayout to lay out two
 * counter rows and the Restart, Back and Solution buttons. Both paths then size the window once
 * from the measured row widths and the final y, and the title is also forwarded to an optional
 * GUIHierarchyLogicChessWindow companion.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class LogicChessWindow : WindowQuiz
{
    /// <summary>
    /// Chooses which content ContentQuiz draws; changing it at runtime makes Update reload the
    /// title and texts, because it is compared with lastType.
    /// </summary>
    public LogicChessWindowType type;

    /// <summary>
    /// Label and value strings for the two counter rows, set from outside and drawn exactly as
    /// given on every frame.
    /// </summary>
    public string stepCountLabelString;
    public string stepCountString;
    public string minStepCountLabelString;
    public string minStepCountString;

    /// <summary>
    /// Captions of the three lower buttons; their measured widths also feed the window width.
    /// </summary>
    public string buttonRestartString;
    public string buttonBackString;
    public string buttonSolutionString;

    /// <summary>
    /// Puzzle whose state the Restart, Back and Solution buttons change.
    /// </summary>
    public LogicChess logic;

    /// <summary>
    /// Starts at Intro, so if type starts as KnightStep, the first Update already sees a change and
    /// reloads the texts.
    /// </summary>
    protected LogicChessWindowType lastType = LogicChessWindowType.Intro;

    /// <summary>
    /// A null style means "rebuild from the skin on the next ContentQuiz"; OnSkinChanged puts them
    /// back to null.
    /// </summary>
    protected GUIStyle buttonStyle = null;
    protected GUIStyle lowerButtonStyle = null;
    protected GUIStyle letterStyle = null;
    protected GUIStyle questionStyle = null;
    protected GUIStyle labelStyle = null;
    protected GUIStyle answerStyle = null;
    protected GUIStyle separatorStyle = null;

    /// <summary>
    /// Rect of the last layout row; during Unity's layout pass GetLastRect returns a 1x1 dummy, so
    /// a height above 1 marks a real measurement.
    /// </summary>
    protected Rect lastRect = new Rect();

    /// <summary>
    /// Running vertical offset in pixels of the drawn content; its final value is the content
    /// height passed to SetSize.
    /// </summary>
    protected int y = 0;

    /// <summary>
    /// Scratch copy used to change only the alpha of GUI.color.
    /// </summary>
    protected Color tempColor = new Color();

    /// <summary>
    /// Optional companion that also receives the title and label updates; every use is guarded by a
    /// null check.
    /// </summary>
    protected GUIHierarchyLogicChessWindow guiHierarchyLogicChessWindow;

    public override void Awake()
	{
        base.Awake();
	}

    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// Forwards to the companion when one is assigned, otherwise does nothing.
    /// </summary>
    public void UpdateLabels()
    {
        if (guiHierarchyLogicChessWindow)
        {
            guiHierarchyLogicChessWindow.UpdateLabels();
        }
    }

    public override void Update()
    {
        base.Update();

        // lastType is updated before the reload, so one change of type triggers exactly one
        // reload.
        if (type != lastType)
        {
            textsUpdated = false;
            lastType = type;
        }

        // textsUpdated is shared with ContentQuiz, which can also reload the title for Intro and
        // set the flag.
        if (!textsUpdated)
        {
            GetWindowTitle();
            GetWindowTexts();

            textsUpdated = true;
        }
    }

    /// <summary>
    /// Only Intro computes a new title: it starts as "...", and that value stays if the language
    /// JSON has no windows/&lt;windowDataType&gt; entry or if reading "title" throws. An RTL
    /// language converts the text. For other types the current title is simply applied again.
    /// </summary>
    protected override void GetWindowTitle()
    {
        if (type == LogicChessWindowType.Intro)
        {
            title = "...";

            if (kJson.JsonContainsKey(kData.language.service, "windows/" + windowDataType))
            {
                try
                {
                    title = kJson.JsonToString(kData.language.service["windows"][windowDataType]["title"]);

                    if (kService.data.IsRightToLeft())
                    {
                        title = kConverter.TextToRTL(title);
                    }
                }
                catch (Exception)
                {
                    Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG);
                }
            }
        }

        SetWindowTitle(title);
    }

    /// <summary>
    /// Stores the title and pushes it to the companion, so both always show the same text.
    /// </summary>
    public virtual void SetWindowTitle(string _title)
    {
        title = _title;

        if (guiHierarchyLogicChessWindow)
        {
            guiHierarchyLogicChessWindow.SetTitle(_title);
        }
    }

    /// <summary>
    /// Dropping the cached styles is enough to pick up the new skin, because ContentQuiz recreates
    /// every null style before it draws.
    /// </summary>
    public override void OnSkinChanged(object[] _params)
    {
        base.OnSkinChanged(_params);

        this.buttonStyle = null;
        this.lowerButtonStyle = null;
        this.letterStyle = null;
        this.questionStyle = null;
        this.answerStyle = null;
        this.separatorStyle = null;
        this.labelStyle = null;
    }

    protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
    {
        float w = 0;
        var isLatin = kService.data.IsLatin();

        if (this.buttonStyle == null)
        {
            this.buttonStyle = new GUIStyle("Quiz Game Button");
        }

        if (this.lowerButtonStyle == null)
        {
            this.lowerButtonStyle = new GUIStyle("Window Button Disabled");
        }

        if (this.letterStyle == null)
        {
            this.letterStyle = new GUIStyle("Quiz Game Letter Normal");
        }

        if (this.questionStyle == null)
        {
            this.questionStyle = new GUIStyle("Quiz Game Question Label");
        }

        // Built from the question style's name, then given its vertical margins and padding so
        // label rows space like the question.
        if (this.labelStyle == null)
        {
            this.labelStyle = new GUIStyle("Quiz Game Question Label");
            this.labelStyle.margin.top = this.questionStyle.margin.top;
            this.labelStyle.margin.bottom = this.questionStyle.margin.bottom;
            this.labelStyle.padding.top = this.questionStyle.padding.top;
            this.labelStyle.padding.bottom = this.questionStyle.padding.bottom;
        }

        if (this.answerStyle == null)
        {
            this.answerStyle = new GUIStyle("Quiz Game Answer Label Normal");
            this.answerStyle.margin.top = this.questionStyle.margin.top;
            this.answerStyle.margin.bottom = this.questionStyle.margin.bottom;
            this.answerStyle.padding.top = this.questionStyle.padding.top;
            this.answerStyle.padding.bottom = this.questionStyle.padding.bottom;

            // The label takes the answer style's alignment, so the two columns of a counter row
            // align the same way; this only happens when answerStyle is rebuilt.
            if (this.labelStyle != null)
            {
                this.labelStyle.alignment = this.answerStyle.alignment;
            }
        }

        // Top margin is twice the label's top margin, so a top margin of 4 gives 8; labelStyle is
        // always built above, so it is never null here.
        if (this.separatorStyle == null)
        {
            this.separatorStyle = new GUIStyle("Quiz Game Button Separator");
            this.separatorStyle.margin.top = Mathf.FloorToInt(this.labelStyle.margin.top * 2);
        }

        // One entry per drawn row; its maximum becomes the content width.
        var widths = new float[] { };

        if (type == LogicChessWindowType.Intro)
        {
            this.y = 0;

            if (!this.textsUpdated)
            {
                GetWindowTitle();
                this.textsUpdated = true;
            }

            // RTL conversion needs the width and style to wrap lines, so it runs once per
            // questionUpdated reset, and UpdateHeight is called after the text changes.
            if (this.questionUpdated == false && isRTL == true)
            {
                this.question = kConverter.TextToRTL(this.rawQuestion, rect.width, this.questionStyle);
                UpdateHeight();

                this.questionUpdated = true;
            }

            this.y += this.questionStyle.margin.top;

            // Height of the question wrapped to the rect width, floored to whole pixels.
            var questionHeight = Mathf.FloorToInt(this.questionStyle.CalcHeight(new GUIContent(this.question), rect.width));

            GUI.Label(new Rect(0, this.y, rect.width, questionHeight), this.question, this.questionStyle);

            // y ends below the question's bottom margin and becomes the content height for Intro.
            this.y += questionHeight + this.questionStyle.margin.bottom;
        }

        // Positions come from GUILayout here, so row widths cannot be read back and are summed by
        // hand in w.
        if (type == LogicChessWindowType.KnightStep)
        {
            // LIST

            GUILayout.Space(this.questionStyle.margin.top);

            // step count

            GUILayout.BeginHorizontal();

            // w adds the fixed spaces and text widths while FlexibleSpace adds nothing, giving the
            // row's minimum width; with skinSize 1, a label 80 wide and a value 20 wide, w =
            // 10+80+20+20+10 = 140.
            w = 0;

            GUILayout.Space(10 * kGlobals.skinSize);
            w += 10 * kGlobals.skinSize;

            GUILayout.Label(this.stepCountLabelString, this.labelStyle);
            w += this.labelStyle.CalcSize(new GUIContent(this.stepCountLabelString)).x;

            GUILayout.FlexibleSpace();

            GUILayout.Space(20 * kGlobals.skinSize);
            w += 20 * kGlobals.skinSize;

            GUILayout.Label(this.stepCountString, this.answerStyle);
            w += this.labelStyle.CalcSize(new GUIContent(this.stepCountString)).x;

            GUILayout.Space(10 * kGlobals.skinSize);
            w += 10 * kGlobals.skinSize;

            widths = widths.Concat(new[] { w }).ToArray();

            GUILayout.EndHorizontal();

            // An empty Box in the separator style draws the divider between rows.
            GUILayout.Box("", this.separatorStyle);

            // min step count

            GUILayout.BeginHorizontal();

            w = 0;

            GUILayout.Space(10 * kGlobals.skinSize);
            w += 10 * kGlobals.skinSize;

            GUILayout.Label(this.minStepCountLabelString, this.labelStyle);
            w += this.labelStyle.CalcSize(new GUIContent(this.minStepCountLabelString)).x;

            GUILayout.FlexibleSpace();

            GUILayout.Space(20 * kGlobals.skinSize);
            w += 20 * kGlobals.skinSize;

            GUILayout.Label(this.minStepCountString, this.answerStyle);
            w += this.labelStyle.CalcSize(new GUIContent(this.minStepCountString)).x;

            GUILayout.Space(10 * kGlobals.skinSize);
            w += 10 * kGlobals.skinSize;

            widths = widths.Concat(new[] { w }).ToArray();

            GUILayout.EndHorizontal();

            GUILayout.Box("", this.separatorStyle);

            // buttons

            GUILayout.BeginHorizontal();

            w = 0;

            GUILayout.Space(10 * kGlobals.skinSize);
            w += 10 * kGlobals.skinSize;

            if (GUILayout.Button(this.buttonRestartString, this.lowerButtonStyle))
            {
                DoRestart();
            }
            // The button row counts 10 leading, 30 for the gap and 10 trailing plus both captions
            // measured with the default button style; with skinSize 1 and captions 60 and 50 this
            // gives 160.
            w += 30 * kGlobals.skinSize;
            w += GUI.skin.button.CalcSize(new GUIContent(this.buttonRestartString)).x;

            GUILayout.FlexibleSpace();

            // Back is drawn at half alpha when there is no logic or no recorded step, but it stays
            // clickable, and DoStepBack checks again.
            if (logic && CanStepBack())
            {
                this.tempColor = GUI.color;
                this.tempColor.a = 1;
                GUI.color = this.tempColor;
            }
            else
            {
                this.tempColor = GUI.color;
                this.tempColor.a = 0.5f;
                GUI.color = this.tempColor;
            }

            if (GUILayout.Button(this.buttonBackString, this.lowerButtonStyle))
            {
                DoStepBack();
            }
            GUILayout.Space(10 * kGlobals.skinSize);
            w += 10 * kGlobals.skinSize;
            w += GUI.skin.button.CalcSize(new GUIContent(this.buttonBackString)).x;

            widths = widths.Concat(new[] { w }).ToArray();

            GUILayout.EndHorizontal();

            // Restores full alpha so the Solution row and anything drawn after it are not left
            // dimmed by the Back button's colour.
            this.tempColor = GUI.color;
            this.tempColor.a = 1;
            GUI.color = this.tempColor;

            GUILayout.BeginHorizontal();

            w = 0;

            GUILayout.Space(10 * kGlobals.skinSize);
            w += 10 * kGlobals.skinSize;

            if (GUILayout.Button(this.buttonSolutionString, this.lowerButtonStyle))
            {
                DoSolution();
            }
            GUILayout.Space(10 * kGlobals.skinSize);
            w += 10 * kGlobals.skinSize;
            w += GUI.skin.button.CalcSize(new GUIContent(this.buttonSolutionString)).x;

            widths = widths.Concat(new[] { w }).ToArray();

            GUILayout.EndHorizontal();

            // Taken after the last row so that y reaches the bottom of the whole list once layout
            // has produced real rects.
            this.lastRect = GUILayoutUtility.GetLastRect();

            if (this.lastRect.height > 1)
            {
                this.y = Mathf.FloorToInt(this.lastRect.y + this.lastRect.height);
            }
        }

        // The current width is one of the candidates, so the window never shrinks; for Intro,
        // widths is empty and Unity's Mathf.Max returns 0 for it, leaving the choice to widths2.
        var widths2 = new[] {
            Convert.ToSingle(this.width),
            this.minimumHeaderWidth
        };

        // Example: width 300, minimumHeaderWidth 250 and widest row 320 give 320.
        this.width = Mathf.Max(widths2) > Mathf.Max(widths) ? Mathf.FloorToInt(Mathf.Max(widths2)) : Mathf.FloorToInt(Mathf.Max(widths));

        // The size is applied only once; for KnightStep it waits until lastRect holds a real
        // measurement, otherwise y would still be 0.
        if (this.heightUpdated == false && (type != LogicChessWindowType.KnightStep || this.lastRect.height > 1))
        {
            // Header and footer heights, content padding, content height y and 4 extra pixels;
            // with 40, 30, 10, 10 and y 200 the height is 294.
            var localHeight = Mathf.FloorToInt(this.headerStyle.fixedHeight + this.footerStyle.fixedHeight + this.contentStyle.padding.top + this.contentStyle.padding.bottom + this.y + 4);

            SetSize(this.width, localHeight);

            this.heightUpdated = true;
        }
    }

    /// <summary>
    /// True once logic has recorded at least one step position; callers check logic first.
    /// </summary>
    public bool CanStepBack()
    {
        return logic.stepPositions.Length > 0;
    }

    /// <summary>
    /// Does nothing unless the current layout has a move; the move is reset and the puzzle
    /// re-entered before playback and movement updates are switched on.
    /// </summary>
    public void DoSolution()
    {
        if (logic.currentLayout && logic.currentLayout.move)
        {
            logic.currentLayout.move.Reset();
            logic.DoEnterLogic(true);

            logic.currentLayout.move.play = true;
            logic.currentLayout.move.updateMovement = true;
        }
    }
    public void DoStepBack()
    {
        // The repeated check makes a click on the dimmed Back button harmless.
        if (logic && logic.stepPositions.Length > 0)
        {
            logic.StepBack();
        }
    }

    /// <summary>
    /// Restarting means re-entering the logic with a reset.
    /// </summary>
    public void DoRestart()
    {
        if (logic)
        {
            logic.DoEnterLogic(true);
        }
    }

    /// <summary>
    /// Stores the GUIHierarchyLogicChessWindow component found on the given object's GameObject,
    /// after logging this object's name.
    /// </summary>
    public virtual void SetGUIHierarchyLogicChessWindow(GUIHierarchyLogicChessWindow _guiHierarchyWindow)
    {
        Debug.Log("<color=white>" + this.gameObject.name + " SetGUIHierarchyLogicChessWindow  </color>");
        this.guiHierarchyLogicChessWindow = _guiHierarchyWindow.gameObject.GetComponent<GUIHierarchyLogicChessWindow>();
    }

    public virtual void SetupGUIHierarchyLogicChessWindow()
    {
    }

    /// <summary>
    /// Tells the base window which companion type to pair with.
    /// </summary>
    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyLogicChessWindow);
    }
}
