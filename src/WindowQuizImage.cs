/*
 * Shows a quiz question, then an image scaled to the content width and an optional maximum height,
 * or a separator when there is no image, then optional label and answer texts. The setters store
 * the values, converting and wrapping the label and answer for right-to-left languages. They pass
 * the original values to a GUIHierarchyWindowQuizImage obtained by casting the base
 * guiHierarchyWindow on first need. ContentQuiz draws no answer buttons and resizes the window
 * once through ResizeToContentSize.
 */
using System;
using UnityEngine;

[System.Serializable]
public class WindowQuizImage : WindowQuiz
{
    public Texture2D image;
    /// <summary>
    /// Given in unscaled units and multiplied by kGlobals.skinSize when applied; a value of 0 or
    /// less means the image height is not capped.
    /// </summary>
    public int maxImageHeight;



    protected string answer = "";
    protected string label = "";
    private Rect correctRect;
    private Rect wrongRect;

    private float contentWidth;

    protected GUIHierarchyWindowQuizImage guiHierarchyWindowQuizImage;

    /// <summary>
    /// A new image resets both marker rects and re-enables the buttons before the companion
    /// receives the image.
    /// </summary>
    public virtual void SetImage(Texture2D _image)
    {
        image = _image;

        wrongRect = new Rect(0, 0, 0, 0);
        correctRect = new Rect(0, 0, 0, 0);
        SetButtonsEnabled(true);

        if (guiHierarchyWindowQuizImage == null)
        {
            guiHierarchyWindowQuizImage = (GUIHierarchyWindowQuizImage)guiHierarchyWindow;
        }
        if (guiHierarchyWindowQuizImage != null)
        {
            guiHierarchyWindowQuizImage.SetImage(_image);
        }
    }

    /// <summary>
    /// Setting clickedAnswer to -1 removes any earlier click mark before the new correct index
    /// applies; the index is also passed to the companion.
    /// </summary>
    public override void SetCorrectAnswer(int index)
    {
        #region Clear Marker on SetCorrectAnswer, bugfix

        correctAnswer = index;
        clickedAnswer = -1;

        if (guiHierarchyWindowQuizImage == null)
        {
            guiHierarchyWindowQuizImage = (GUIHierarchyWindowQuizImage)guiHierarchyWindow;
        }
        if (guiHierarchyWindowQuizImage != null)
        {
            guiHierarchyWindowQuizImage.SetCorrectAnswer(index);
        }

        #endregion
    }

    public virtual void SetAnswer(string _answer)
    {
        if (k.data.IsRightToLeft())
        {
            // Wrapped at the working width used for drawing, which is known before the first draw.
            answer = kConverter.TextToRTL(_answer, width - GetContentSizeOffset().x, GetCurrentContentStyle());
        }
        else
        {
            answer = _answer;
        }

        if (guiHierarchyWindowQuizImage == null)
        {
            guiHierarchyWindowQuizImage = (GUIHierarchyWindowQuizImage)guiHierarchyWindow;
        }
        if (guiHierarchyWindowQuizImage != null)
        {
            // The companion receives the original text, not the RTL-converted copy.
            guiHierarchyWindowQuizImage.SetAnswer(_answer);
        }
    }

    public virtual void SetLabel(string _label)
    {
        if (k.data.IsRightToLeft())
        {
            // The label uses the same width and style as the answer, so both wrap like the drawn
            // content.
            label = kConverter.TextToRTL(_label, width - GetContentSizeOffset().x, GetCurrentContentStyle());
        }
        else
        {
            label = _label;
        }

        if (guiHierarchyWindowQuizImage == null)
        {
            guiHierarchyWindowQuizImage = (GUIHierarchyWindowQuizImage)guiHierarchyWindow;
        }
        if (guiHierarchyWindowQuizImage != null)
        {
            guiHierarchyWindowQuizImage.SetLabel(_label);
        }

    }

    protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
    {
        if (!textsUpdated)
        {
            GetWindowTitle();
            textsUpdated = true;
        }

        bool isLatin = kService.data.IsLatin();
        GUIStyle questionButtonStyle = GUI.skin.GetStyle("Quiz Game Button"); ;
        GUIStyle answerLetterStyle = GUI.skin.GetStyle("Quiz Game Letter Normal");
        GUIStyle questionStyle = GUI.skin.GetStyle("Quiz Game Question Label");
        GUIStyle answerStyle = questionStyle;
        GUIStyle separatorStyle = GUI.skin.GetStyle("Quiz Game Button Separator");
        GUIStyle boxStyle = new GUIStyle();
        GUIStyle contentStyleTemp = GetCurrentContentStyle();

        int buttonY = 0;

        // contentWidth records the incoming width before rect.width is replaced by the window
        // width minus the content offset. That is the same width the setters wrap to.
        contentWidth = rect.width;

        // These changes apply to the style object returned by GetCurrentContentStyle.
        contentStyleTemp.padding.top = 0;
        contentStyleTemp.padding.bottom = 0;


        answerStyle.alignment = TextAnchor.MiddleCenter;

        rect.width = width - GetContentSizeOffset().x;

        if (!questionUpdated & isRTL)
        {
            question = kConverter.TextToRTL(rawQuestion, rect.width, questionStyle);
            UpdateHeight();
            questionUpdated = true;
        }

        buttonY += questionStyle.margin.top;

        // Two font sizes are added as extra space; a fontSize of 20 adds 40 pixels below the
        // measured height.
        int questionHeight = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(question), rect.width) + (questionStyle.fontSize * 2));

        GUI.Label(new Rect(0, buttonY, rect.width, questionHeight), question, questionStyle);
        buttonY += questionHeight + questionStyle.margin.bottom;

        // Needs both a texture and a non-empty texture name; otherwise a separator is drawn
        // instead.
        if (image && image.name != "")
        {
            // Scaling example with skin size 1 and rect 400: an 800x600 image is narrowed to
            // 400x300. With maxImageHeight 200, it becomes 200 high and about 266.7 wide, and is
            // centred at x of about 66.7.
            float imageWidth = image.width * kGlobals.skinSize;
            if (imageWidth > rect.width)
            {
                imageWidth = rect.width;
            }
            float imageHeight = (image.height * 1.0f / (image.width * 1.0f)) * imageWidth;
            if (maxImageHeight > 0 && imageHeight > (maxImageHeight * kGlobals.skinSize))
            {
                imageHeight = (maxImageHeight * kGlobals.skinSize);
                imageWidth = (image.width * 1.0f / (image.height * 1.0f)) * imageHeight;
            }

            Rect imagePlacement = new Rect((rect.width - imageWidth) / 2, buttonY, imageWidth, imageHeight);
            boxStyle.normal.background = image;

            GUI.Box(imagePlacement, "", boxStyle);
            buttonY += Mathf.FloorToInt(imageHeight);
        }
        else
        {
            //Draw Separator
            GUI.Box(new Rect(0, buttonY, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
            buttonY += Mathf.FloorToInt(separatorStyle.fixedHeight);
        }

        if (!kUtils.StringEmpty(label))
        {
            buttonY += answerStyle.margin.top;
            int labelHeight = Mathf.FloorToInt(answerStyle.CalcHeight(new GUIContent(label), rect.width) + (answerStyle.fontSize * 2));
            GUI.Label(new Rect(0, buttonY, rect.width, labelHeight), label, answerStyle);
            buttonY += labelHeight + answerStyle.margin.bottom;
        }

        // The answer is preceded by a separator, so it is set apart from the image or label above
        // it.
        if(!kUtils.StringEmpty(answer))
        {
            //Draw Separator
            GUI.Box(new Rect(0, buttonY, rect.width, separatorStyle.fixedHeight), "", separatorStyle);
            buttonY += Mathf.FloorToInt(separatorStyle.fixedHeight);

            ////Draw Header
            buttonY += answerStyle.margin.top;
            int labelHeight = Mathf.FloorToInt((answerStyle.CalcHeight(new GUIContent(answer), rect.width)) + (answerStyle.fontSize * 2));
            GUI.Label(new Rect(0, buttonY, rect.width, labelHeight), answer, answerStyle);
            buttonY += labelHeight + answerStyle.margin.bottom;
        }
        if (!heightUpdated)
        {
            // Resizes to the content width and the cursor plus 4, once per heightUpdated reset.
            ResizeToContentSize
            (
                Mathf.FloorToInt(rect.width),
                buttonY + 4
            );

            heightUpdated = true;
        }
    }

    public override Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowQuizImage);
    }
}
