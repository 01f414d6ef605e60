/*
 * Shows a quiz question in an IMGUI window, optionally followed by an event block and a year
 * block, then a list of answer buttons marked with letters or numbers. Each event and year block
 * has a header set between separators. The setters store the raw text and pass it to a
 * GUIHierarchyWindowQuizIdospiral companion when one exists. Update fetches that companion and,
 * once it reports initialized, pushes the stored question, event and year to it a single time. For
 * right-to-left languages, ContentQuiz rebuilds the display strings from the raw ones, because
 * wrapping needs the drawing width, and the *Updated flags record which strings are current.
 * ContentQuiz moves a vertical cursor down as it draws and, until heightUpdated is set, resizes
 * the window to fit.
 */
using System;
using System.Linq;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Accessories/Windows/WindowQuiz")]
public class WindowQuizIdospiral : WindowQuiz
{
    /// <summary>
    /// Extra height added to each section header, multiplied by kGlobals.skinSize; with 10 and a
    /// skin size of 2, a header gets 20 more pixels than its text needs.
    /// </summary>
    public int textPadding = 10;

    /// <summary>
    /// The unprefixed strings are what gets drawn and may be RTL-converted and wrapped. The raw*
    /// copies keep the text as set and feed speech, the companion window and every later
    /// reconversion.
    /// </summary>
    protected string questionEvent = "";
    protected string rawQuestionEvent = "";
    protected string questionEventHeader = "";
    protected string rawQuestionEventHeader = "";

    protected string questionYear = "";
    protected string rawQuestionYear = "";
    protected string questionYearHeader = "";
    protected string rawQuestionYearHeader = "";

    /// <summary>
    /// False means the display copy of that text must be rebuilt in ContentQuiz before drawing;
    /// true means it is current for the present width.
    /// </summary>
    protected bool questionEventUpdated = false;
    protected bool questionYearUpdated = false;

    protected GUIHierarchyWindowQuizIdospiral guiHierarchyWindowQuizIdospiral;
    /// <summary>
    /// Makes the full push of texts to the companion happen once, on the first frame the companion
    /// is found and initialized.
    /// </summary>
    protected bool guiHierarchyWindowQuizIdospiralSet = false;

    /// <summary>
    /// Clearing both flags makes the next draw in RTL mode rebuild the event and year display
    /// strings.
    /// </summary>
    public override void ResetWindow()
    {
        base.ResetWindow();
        questionEventUpdated = false;
        questionYearUpdated = false;
    }

    /// <summary>
    /// The comparison with lastWidth happens before base.SetSize runs. Under RTL, the Update* calls
    /// clear their flags so the next draw rewraps at the new width; under LTR, they only ask for a
    /// height update.
    /// </summary>
    public override void SetSize(int newWidth, int newHeight)
    {
        if (lastWidth != newWidth)
        {
            UpdateQuestionEvent();
            UpdateQuestionYear();
        }
            base.SetSize(newWidth, newHeight);
    }

    public override void Update()
    {
        base.Update();

        // The window title is fetched once, on the first Update after textsUpdated is cleared.
        if (!textsUpdated)
        {
            GetWindowTitle();
            textsUpdated = true;
        }

        // In Update, guiHierarchyWindowQuizIdospiral may not have been fetched yet here, so it is
        // only used when set; the question is pushed again once the window is initialized.
        if (!questionUpdated)
        {
            if (guiHierarchyWindowQuizIdospiral)
            {
                guiHierarchyWindowQuizIdospiral.SetQuestion(rawQuestion);
            }
            // The question uses the single-argument TextToRTL, without the width and style that
            // the event and year texts get in ContentQuiz.
            question = kConverter.TextToRTL(rawQuestion);
            UpdateHeight();
            questionUpdated = true;
        }

        // Retried every frame while no companion is held, so a companion that appears later is
        // still picked up.
        if (guiHierarchyWindowQuizIdospiral == null)
        {
            guiHierarchyWindowQuizIdospiral = (GUIHierarchyWindowQuizIdospiral)GetGUIHierarchyWindow();
        }
        // Passes the raw event and year strings, which carry the newlines added by the setters,
        // while the setters themselves pass the companion the bare text.
        if (!guiHierarchyWindowQuizIdospiralSet && guiHierarchyWindowQuizIdospiral && guiHierarchyWindowQuizIdospiral.IsInitialized())
        {
            guiHierarchyWindowQuizIdospiral.SetQuestion(rawQuestion);
            guiHierarchyWindowQuizIdospiral.SetQuestionEvent(rawQuestionEventHeader, rawQuestionEvent);
            guiHierarchyWindowQuizIdospiral.SetQuestionYear(rawQuestionYearHeader, rawQuestionYear);
            guiHierarchyWindowQuizIdospiralSet = true;
        }
    }

    public override void SetQuestion(string s)
    {
        base.SetQuestion(s, true);
    }

    public override void ReadContent()
    {
        // Question and event are read as one utterance. Speech is requested only when this
        // combination differs from the last one read and is not blank. For example, question "Q"
        // with no event gives "Q ", which trims to "Q" and is spoken once.
        string combinedSpeech = rawQuestion + " " + rawQuestionEvent;
        if (lastSpeechText != combinedSpeech)
        {
            if(combinedSpeech != null && combinedSpeech.Trim() != "")
            {
                k.textToSpeech.GetSpeechByType(combinedSpeech, "WindowQuiz");
            }
            lastSpeechText = combinedSpeech;
        }
    }

    public virtual void SetQuestionEvent(string header, string text)
    {
        // The newline on each side gives the event body a blank line above and below in the label.
        // The raw copy gets the same wrapping, so later RTL conversion starts from identical text.
        questionEvent = "\n" + text + "\n";
        rawQuestionEvent = "\n" + text + "\n";

        questionEventHeader = header;
        rawQuestionEventHeader = header;

        if (guiHierarchyWindowQuizIdospiral)
        {
            guiHierarchyWindowQuizIdospiral.SetQuestionEvent(header, text);
        }
    }

    public virtual void SetQuestionYear(string header, string text)
    {
        questionYear = "\n" + text + "\n";
        rawQuestionYear = "\n" + text + "\n";

        questionYearHeader = header;
        rawQuestionYearHeader = header;
        // Speech for the year is requested here, at the moment it is set, because ReadContent only
        // covers the question and the event.
        if(!kUtils.StringsEqual(rawQuestionYear, "?"))
        {
            k.textToSpeech.GetSpeechByType(rawQuestionYear, "WindowQuiz");
        }

        if (guiHierarchyWindowQuizIdospiral)
        {
            guiHierarchyWindowQuizIdospiral.SetQuestionYear(header, text);
        }
    }

    /// <summary>
    /// Under RTL, clearing the flag defers conversion to the next ContentQuiz, which knows the rect
    /// width and styles. Under LTR, the display copy is already usable and only the height needs
    /// recomputing.
    /// </summary>
    public virtual void UpdateQuestionEvent()
    {
        if (kService.data.IsRightToLeft())
        {
            questionEventUpdated = false;
        }
        else
        {
            UpdateHeight();
            questionEventUpdated = true;
        }
    }

    public virtual void UpdateQuestionYear()
    {
        if (kService.data.IsRightToLeft())
        {
            questionYearUpdated = false;
        }
        else
        {
            UpdateHeight();
            questionYearUpdated = true;
        }
    }

    /// <summary>
    /// Lays out from top to bottom using buttonY as a running cursor: question, optional event
    /// block, optional year block, then the answer rows. The final cursor value decides the window
    /// height.
    /// </summary>
    protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
    {
        bool isLatin = kService.data.IsLatin();
        GUIStyle questionButtonStyle = GUI.skin.GetStyle("Quiz Game Button"); ;
        GUIStyle answerLetterStyle = GUI.skin.GetStyle("Quiz Game Letter Normal");
        GUIStyle questionStyle = GUI.skin.GetStyle("Quiz Game Question Label");
        GUIStyle answerStyle = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
        GUIStyle separatorStyle = GUI.skin.GetStyle("Quiz Game Button Separator");
        GUIStyle tmpStyle = null;

        // The header style is a new copy of the label style given the selected-button background,
        // so the changes below do not touch the skin's own label style.
        tmpStyle = new GUIStyle((GUIStyle)"label");
        tmpStyle.normal.background = kService.skinManager.GetCurrentGUISkin().GetStyle("Text Game Button Selected").normal.background;
        tmpStyle.alignment = TextAnchor.MiddleCenter;
        tmpStyle.margin = new RectOffset(0, 0, 0, 0);
        tmpStyle.padding = new RectOffset(0, 0, 0, 0);

        GUIStyle hTmpStyle = new GUIStyle((GUIStyle)"label");
        hTmpStyle.alignment = TextAnchor.MiddleCenter;
        hTmpStyle.margin = new RectOffset(0, 0, 0, 0);
        hTmpStyle.padding = new RectOffset(0, 0, 0, 0);

        // These margin and padding changes apply to the skin's separator style itself, not to a
        // copy.
        separatorStyle.margin = new RectOffset(0, 0, 0, 0);
        separatorStyle.padding = new RectOffset(0, 0, 0, 0);


        int buttonY = 0;
        int i = 0;


        // Conversion happens here because it needs rect.width. Headers are wrapped with tmpStyle
        // and bodies with questionStyle, matching the styles used to draw them below.
        if (!questionEventUpdated & isRTL)
        {
            questionEventHeader = kConverter.TextToRTL(rawQuestionEventHeader, rect.width, tmpStyle);
            questionEvent = kConverter.TextToRTL(rawQuestionEvent, rect.width, questionStyle);

            UpdateHeight();
            questionEventUpdated = true;
        }

        if (!questionYearUpdated & isRTL)
        {
            questionYearHeader = kConverter.TextToRTL(rawQuestionYearHeader, rect.width, tmpStyle);
            questionYear = kConverter.TextToRTL(rawQuestionYear, rect.width, questionStyle);

            UpdateHeight();
            questionYearUpdated = true;
        }

        buttonY += questionStyle.margin.top;

        // The question label is measured at the full rect width so its rect fits the wrapped text.
        int questionHeight = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(question), rect.width));

        GUI.Label(new Rect(0, buttonY, rect.width, questionHeight), question, questionStyle);

        buttonY += questionHeight + questionStyle.margin.bottom;


        // The event block is drawn only when its display copy is non-empty, in this order:
        // separator, header, separator, body.
        if (!kUtils.StringEmpty(questionEvent))
        {
            //Draw Separator
            GUI.Box(new Rect(0, buttonY, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
            buttonY += Mathf.FloorToInt(separatorStyle.fixedHeight);

            //Draw Header
            int questionEventHeaderHeight = Mathf.CeilToInt(tmpStyle.CalcHeight(new GUIContent(questionEventHeader), rect.width) + (textPadding * kGlobals.skinSize));

            GUI.Label(new Rect(0, buttonY, rect.width, questionEventHeaderHeight), questionEventHeader, tmpStyle);
            buttonY += questionEventHeaderHeight;

            //Draw Separator
            GUI.Box(new Rect(0, buttonY, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
            buttonY += Mathf.FloorToInt(separatorStyle.fixedHeight);

            //Draw Content
            int questionEventHeight = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(questionEvent), rect.width));
            GUI.Label(new Rect(0, buttonY, rect.width, questionEventHeight), questionEvent, questionStyle);
            buttonY += questionEventHeight;
        }

        // The year block uses the same layout as the event block and is drawn below it.
        if (!kUtils.StringEmpty(questionYear))
        {
            //Draw Separator
            GUI.Box(new Rect(0, buttonY, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
            buttonY += Mathf.FloorToInt(separatorStyle.fixedHeight);

            //Draw Header
            int questionYearHeaderHeight = Mathf.CeilToInt(tmpStyle.CalcHeight(new GUIContent(questionYearHeader), rect.width) + (textPadding * kGlobals.skinSize));

            GUI.Label(new Rect(0, buttonY, rect.width, questionYearHeaderHeight), questionYearHeader, tmpStyle);
            buttonY += questionYearHeaderHeight;

            //Draw Separator
            GUI.Box(new Rect(0, buttonY, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
            buttonY += Mathf.FloorToInt(separatorStyle.fixedHeight);

            //Draw Content
            int questionYearHeight = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(questionYear), rect.width));

            GUI.Label(new Rect(0, buttonY, rect.width, questionYearHeight), questionYear, questionStyle);
            buttonY += questionYearHeight;
        }


        int max_answer_width = 0;
        int offset_x = 0;
        float answerBoxOriginX = 0;

        //Calc Max Text Size
        max_answer_width = 0;
        // Width of the letter column: for example, a letter fixedWidth of 40 with left and right
        // margins of 5 gives 50.
        offset_x = Mathf.FloorToInt(answerLetterStyle.fixedWidth + answerLetterStyle.margin.left + answerLetterStyle.margin.right);
        // Finds the widest answer, with each width capped at the space left beside the letter
        // column. For example, with a rect of 400 and offset 50 the cap is 350, so answers
        // measuring 120 and 500 count as 120 and 350, and the maximum is 350.
        for (i = 0; i < rawAnswers.Length; i++)
        {
            float answerWidth = rect.width - offset_x;
            string answer = isRTL ? kConverter.TextToRTL(rawAnswers[i]) : rawAnswers[i];
            Vector2 textSize = answerStyle.CalcSize(new GUIContent(answer));
            if (textSize.x <= answerWidth)
            {
                answerWidth = textSize.x;
            }
            if (answerWidth > max_answer_width)
            {
                max_answer_width = Mathf.FloorToInt(answerWidth);
            }
        }
        //Calc Max Text Size

        if (!answersUpdated & isRTL)
        {
            answers = new string[] { };
            for (i = 0; i < rawAnswers.Length; i++)
            {
                answers = answers.Concat(new string[] { kConverter.TextToRTL(rawAnswers[i], max_answer_width, answerStyle) }).ToArray();
            }
            UpdateHeight();
            answersUpdated = true;
        }

        // Centres the text-plus-letter block. For example, rect 400, max 200 and offset 50 give an
        // LTR origin of 200 - 100 + 25 = 125, with the letter at 75; under RTL the origin is 325,
        // the text starts at 75 and the letter at 275 plus its left margin. The max_answer_width /
        // 2 and offset_x / 2 terms use integer division.
        answerBoxOriginX = isRTL ? rect.width / 2 + max_answer_width / 2 + offset_x / 2 : rect.width / 2 - max_answer_width / 2 + offset_x / 2;

        for (i = 0; i < answers.Length; i++)
        {
            // Colouring begins only after both a click and a correct answer are known. The styles
            // are reassigned for every row, so each row gets its own state; before that, all rows
            // keep the Normal styles.
            if (clickedAnswer > -1 && correctAnswer > -1)
            {
                if (i == clickedAnswer && i != correctAnswer)
                {
                    answerLetterStyle = GUI.skin.GetStyle("Quiz Game Letter Wrong");
                    answerStyle = GUI.skin.GetStyle("Quiz Game Answer Label Wrong");
                }
                else if(i == correctAnswer)
                {
                    answerLetterStyle = GUI.skin.GetStyle("Quiz Game Letter Correct");
                    answerStyle = GUI.skin.GetStyle("Quiz Game Answer Label Correct");
                }
                else
                {
                    answerLetterStyle = GUI.skin.GetStyle("Quiz Game Letter Normal");
                    answerStyle = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
                }
            }

            // Row height is the larger of the button's fixed height and the wrapped answer text
            // height, plus the button's top and bottom margins.
            int answerHeight = Mathf.FloorToInt(questionButtonStyle.fixedHeight);

            int answerTextHeight = Mathf.FloorToInt(answerStyle.CalcHeight(new GUIContent(answers[i]), max_answer_width));
            if (answerTextHeight > answerHeight)
            {
                answerHeight = answerTextHeight;
            }
            answerHeight += questionButtonStyle.margin.top + questionButtonStyle.margin.bottom;

            //Draw Button
            Rect answerRect = new Rect(0, buttonY, rect.width, answerHeight);
            // An invisible full-row button. Because of short-circuit evaluation, GUI.Button is
            // only called while buttons are enabled and nothing has been clicked, so after one
            // click no row responds.
            if (buttonsEnabled && clickedAnswer < 0 && GUI.Button(answerRect, "", GUIStyle.none))
            {
                DoAnswerClick(i);
            }

            //Draw Number


            GUI.Label(new Rect(isRTL ? answerBoxOriginX - max_answer_width - offset_x : answerBoxOriginX, buttonY, max_answer_width, answerHeight), answers[i], answerStyle);

            string answerLetter;
            // Non-Latin languages show the 1-based index, so row 0 shows 1. Latin languages take
            // letters from the alphabet string by index, so row 0 is A and row 2 is C.
            if (!isLatin)
            {
                answerLetter = kConverter.TextToRTL((i + 1) + "");
            }
            else
            {
                answerLetter = ("ABCDEFGHIJKLMNOPQRSTUVWXYZ")[i].ToString();
            }

            // The letter is centred vertically in the row; for example, a row of 60 and a letter
            // height of 40 give an offset of 10.
            GUI.Label(new Rect(isRTL ? answerBoxOriginX - offset_x + answerLetterStyle.margin.left : answerBoxOriginX - offset_x, buttonY + (answerHeight / 2 - answerLetterStyle.fixedHeight / 2), answerLetterStyle.fixedWidth, answerLetterStyle.fixedHeight), answerLetter, answerLetterStyle);
            buttonY += answerHeight;   

            // Dividers go only between rows, never after the last one.
            if (i < answers.Length - 1)
            {
                //Draw Divider
                GUI.Box(new Rect(0, buttonY, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
                buttonY += Mathf.FloorToInt(separatorStyle.fixedHeight);
            }
        }

        // Height is header + footer + content padding + cursor + 4 and is applied once, until
        // heightUpdated is cleared again.
        if (!heightUpdated)
        {
            int height = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + buttonY + 4);
            SetSize(width, height);
            heightUpdated = true;
        }
    }

    /// <summary>
    /// Tells the base class which companion type to create or look up for this window.
    /// </summary>
    public override Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowQuizIdospiral);
    }
}
