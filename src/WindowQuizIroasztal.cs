/*
 * Draws a question, three free labels positioned at fixed offsets relative to the question height,
 * and an image centred below at its native size. The setters store the image and labels and pass
 * them to a GUIHierarchyWindowQuizIroasztal obtained by casting guiHierarchyWindow on first need.
 * ContentQuiz resizes the window to its content once per heightUpdated reset.
 */
using System;
using UnityEngine;

[System.Serializable]
public class WindowQuizIroasztal : WindowQuiz
{
    public Texture2D image;
    /// <summary>
    /// Pixel offsets added to the question height to place each label; they do not move the layout
    /// cursor.
    /// </summary>
    public int labelElolOffsetY;
    public int labelOldalOffsetY;
    public int labelFelulOffsetY;

    public string labelElol = "";
    public string labelOldal = "";
    public string labelFelul = "";

    private Rect correctRect;
    private Rect wrongRect;

    protected GUIHierarchyWindowQuizIroasztal guiHierarchyWindowQuizIroasztal;

    public virtual void SetImage(Texture2D _image)
    {
        image = _image;

        wrongRect = new Rect(0, 0, 0, 0);
        correctRect = new Rect(0, 0, 0, 0);
        SetButtonsEnabled(true);

        if (guiHierarchyWindowQuizIroasztal == null)
        {
            guiHierarchyWindowQuizIroasztal = (GUIHierarchyWindowQuizIroasztal)guiHierarchyWindow;
        }
        if (guiHierarchyWindowQuizIroasztal != null)
        {
            guiHierarchyWindowQuizIroasztal.SetImage(_image);
        }
    }

    /// <summary>
    /// Resets clickedAnswer to -1 so no earlier click mark remains; the index is not passed to the
    /// companion.
    /// </summary>
    public override void SetCorrectAnswer(int index)
    {
        #region Clear Marker on SetCorrectAnswer, bugfix

        correctAnswer = index;
        clickedAnswer = -1;

        #endregion
    }

    public virtual void SetLabels(string _labelElol, string _labelOldal, string _labelFelul)
    {
        labelElol = _labelElol;
        labelOldal = _labelOldal;
        labelFelul = _labelFelul;

        if (guiHierarchyWindowQuizIroasztal == null)
        {
            guiHierarchyWindowQuizIroasztal = (GUIHierarchyWindowQuizIroasztal)guiHierarchyWindow;
        }
        if (guiHierarchyWindowQuizIroasztal != null)
        {
            guiHierarchyWindowQuizIroasztal.SetLabels(_labelElol, _labelOldal, _labelFelul);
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
        GUIStyle answerStyle = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
        GUIStyle separatorStyle = GUI.skin.GetStyle("Quiz Game Button Separator");

        int buttonY = 0;

        if (!questionUpdated & isRTL)
        {
            question = kConverter.TextToRTL(rawQuestion, rect.width, questionStyle);
            UpdateHeight();
            questionUpdated = true;
        }

        buttonY += questionStyle.margin.top;

        int questionHeight = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(question), rect.width));

        GUI.Label(new Rect(0, buttonY, rect.width, questionHeight), question, questionStyle);

        // Each label's y is questionHeight plus its offset; for example, a height of 50 and an
        // offset of 120 put the label at 170. Each label box is as tall as the question.
        GUI.Label(new Rect(0, questionHeight + labelElolOffsetY, rect.width, questionHeight), labelElol, questionStyle);
        GUI.Label(new Rect(0, questionHeight + labelOldalOffsetY, rect.width, questionHeight), labelOldal, questionStyle);
        GUI.Label(new Rect(0, questionHeight + labelFelulOffsetY, rect.width, questionHeight), labelFelul, questionStyle);

        buttonY += questionHeight + questionStyle.margin.bottom;

        #region Support Centered Visual

        // The image is drawn unscaled and centred; for example, a rect 400 wide and an image 300
        // wide give x 50.
        if (image)
        {
            Vector2 scale = new Vector2(image.width * 0.5f, image.height * 0.5f);
            float imgX = (rect.width - image.width) * 0.5f;

            GUI.DrawTexture(new Rect(imgX, buttonY, image.width, image.height), image);
            buttonY += image.height;
        }

        #endregion

        if (!heightUpdated)
        {
            // The window height is the cursor plus 4; the labels are not counted in it.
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
        return typeof(GUIHierarchyWindowQuizIroasztal);
    }
}
