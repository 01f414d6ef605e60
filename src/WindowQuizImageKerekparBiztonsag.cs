/*
 * Draws an image at the left with the question text beside it, centred vertically when the image
 * is taller than the text. The companion GUIHierarchyWindowQuizImageKerekparBiztonsag is not
 * fetched here; it is handed in through SetGUIHierarchyWindowQuizRobot, and SetTitle and SetImage
 * forward to it once set. GetWindowTitle reads the title from the language service data and
 * converts it for right-to-left display.
 */
using System;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class WindowQuizImageKerekparBiztonsag : WindowQuiz
{
    public Texture2D image;
    /// <summary>
    /// Used as the image's left x and added twice to the width reserved for it.
    /// </summary>
    public int imageBorder = 4;

    private GUIHierarchyWindowQuizImageKerekparBiztonsag guiHierarchyWindowQuizImageKerekparBiztonsag;

    public virtual void SetGUIHierarchyWindowQuizRobot(GUIHierarchyWindowQuizImageKerekparBiztonsag _guiHierarchyWindowQuizRobot)
    {
        guiHierarchyWindowQuizImageKerekparBiztonsag = _guiHierarchyWindowQuizRobot;
    }

    public override Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowQuizImageKerekparBiztonsag);
    }

    public override void Awake()
    {
        base.Awake();
    }

    protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
    {
        if(!textsUpdated)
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

        // With no image the rect stays at width 0, so the question takes the full content width.
        Rect imageRect = new Rect(imageBorder, buttonY, 0, 0);
        if (image)
        {
            // For example, a 100x80 image with border 4 reserves x 4, width 108 and height 80, and
            // the question then starts at x 112.
            imageRect.width = image.width + imageBorder * 2;
            imageRect.height = image.height;
            GUI.DrawTexture(imageRect, image);
        }

        int questionHeight = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(question), rect.width - imageRect.width));

        float ypos = 0;
        // Centring example: an image 80 high, a question 40 high and margins of 5 and 5 give
        // minTextHeight 50 and ypos 15.
        float minTextHeight = questionHeight + questionStyle.margin.top + questionStyle.margin.bottom;
        if (imageRect.height > minTextHeight)
        {
            ypos = (imageRect.height - minTextHeight) * 0.5f;
        }
        GUI.Label(new Rect(imageRect.x + imageRect.width, buttonY + ypos, rect.width - imageRect.width, questionHeight), question, questionStyle);

        // The cursor moves down by the taller of the question and the image, so neither is clipped
        // by the resize.
        buttonY += Mathf.FloorToInt(Mathf.Max(questionHeight, imageRect.height) + questionStyle.margin.bottom);


        //Height Adjust
        if (!heightUpdated)
        {
            int height = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + buttonY + 4);
            SetSize(width, height);
            heightUpdated = true;
        }
    }

    protected override void Footer(Rect rect, bool isRTL, Event eventReference)
    {
        base.Footer(rect, isRTL, eventReference);
    }

    protected override void GetWindowTitle()
    {
        // The title is read only when the windows entry for this window type exists; a lookup
        // failure inside is logged, not thrown.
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
            catch (Exception ex)
            {
                Debug.LogError(kLogMessages.ERR_DATA_MISSINGKEY_SERVICE_LANG);
            }
        }
    }

    public virtual void SetTitle(string _title)
    {
        title = _title;
        // The companion receives the unconverted title, and the local copy is converted for RTL
        // afterwards.
        if(guiHierarchyWindowQuizImageKerekparBiztonsag)
        {
            guiHierarchyWindowQuizImageKerekparBiztonsag.SetTitle(_title);
        }

        if (kService.data.IsRightToLeft())
        {
            title = kConverter.TextToRTL(title);
        }

    }

    public virtual void SetImage(Texture2D _image)
    {
        image = _image;
        if (guiHierarchyWindowQuizImageKerekparBiztonsag)
        {
            guiHierarchyWindowQuizImageKerekparBiztonsag.SetImage(_image);
        }
    }
}
