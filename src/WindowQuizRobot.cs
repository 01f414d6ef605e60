/*
 * Draws a multiple-choice quiz window with the question, an image that can be drawn over a
 * silhouette texture, and a centred column of lettered answers. Clicking a row calls
 * DoAnswerClick. Once both clickedAnswer and correctAnswer are set, the wrong clicked answer and
 * the correct answer switch to their wrong and correct styles. For right-to-left languages the
 * question and answers are converted and wrapped once, and the letter badge moves to the right of
 * the text. Both image setters reset the answer rectangles and re-enable the buttons.
 */
using System;
using System.Linq;

using UnityEngine;


[Serializable]
public class WindowQuizRobot : WindowQuiz
{
	public Texture2D image;
	public Texture2D imageSilouette;

	/// <summary>
	/// Multiplies the image's pixel size, both for drawing and for the minimum content width.
	/// </summary>
	public float imageScale = 1;
	
	private Rect correctRect;
	private Rect wrongRect;
	
	private GUIHierarchyWindowQuizRobot guiHierarchyWindowQuizRobot;
	
	public virtual void SetGUIHierarchyWindowQuizRobot(GUIHierarchyWindowQuizRobot _guiHierarchyWindowQuizRobot)
	{
		guiHierarchyWindowQuizRobot = _guiHierarchyWindowQuizRobot;
	}
	
	public virtual void SetImage(Texture2D _image)
	{
		image = _image;
		
		wrongRect = new Rect(0, 0, 0, 0);
		correctRect = new Rect(0, 0, 0, 0);
		
		SetButtonsEnabled(true);
		
		if (guiHierarchyWindowQuizRobot)
		{
			guiHierarchyWindowQuizRobot.SetImage(_image);
		}
	}
	
	public virtual void SetImageSilouette(Texture2D _image)
	{
		imageSilouette = _image;
		
		wrongRect = new Rect(0, 0, 0, 0);
		correctRect = new Rect(0, 0, 0, 0);
		
		SetButtonsEnabled(true);
	}
	
	protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
	{
		if (!textsUpdated)
		{
			GetWindowTitle();
			textsUpdated = true;
		}
		
		bool isLatin = kService.data.IsLatin();
		
		GUIStyle buttonStyle = GUI.skin.GetStyle("Quiz Game Button");
		GUIStyle letterNormal = GUI.skin.GetStyle("Quiz Game Letter Normal");
		GUIStyle questionStyle = GUI.skin.GetStyle("Quiz Game Question Label");
		GUIStyle answerNormal = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
		GUIStyle separator = GUI.skin.GetStyle("Quiz Game Button Separator");
		
		int offsetX = 0;
		int offsetY = 0;
		int i = 0;
		
		if (image)
		{
			// Widens the layout so the question and answers are laid out at least as wide as the
			// scaled image.
			rect.width = Mathf.Max(rect.width, image.width * imageScale);
		}
		
		if (!questionUpdated && isRTL)
		{
			question = kConverter.TextToRTL(rawQuestion, rect.width, questionStyle);
			UpdateHeight();
			questionUpdated = true;
		}
		
		offsetY += questionStyle.margin.top;
		int height = Mathf.FloorToInt(questionStyle.CalcHeight(new GUIContent(question), rect.width));
		GUI.Label(new Rect(0, offsetY, rect.width, height), question, questionStyle);
		offsetY += height + questionStyle.margin.bottom;
		
		if (image)
		{
			float imageOffsetX = Mathf.Max(0, (rect.width - image.width * imageScale) * 0.5F);
			Rect imageRect = new Rect(imageOffsetX, offsetY, image.width * imageScale, image.height * imageScale);
			if (imageSilouette)
			{
				// The silhouette is drawn first in the same rectangle, so the image lies on top of
				// it.
				GUI.DrawTexture(imageRect, imageSilouette);
			}
			GUI.DrawTexture(imageRect, image);
			
			offsetY += Mathf.FloorToInt(image.height * imageScale);
		}
		
		int maxWidth = 0;
		// Space reserved for the letter badge: its fixed width plus its left and right margins.
		int margin = Mathf.FloorToInt(letterNormal.fixedWidth + letterNormal.margin.left + letterNormal.margin.right);
		
		for (i = 0; i < rawAnswers.Length; i++)
		{
			// maxWidth becomes the widest answer, capped at rect.width - margin. With a 400 px
			// rect and a 50 px margin, answers measuring 200 and 500 px give 200 and 350, so
			// maxWidth is 350.
			float possibleWidth = rect.width - margin;
			string temp = isRTL ? kConverter.TextToRTL(rawAnswers[i]) : rawAnswers[i];
			Vector2 temp2 = answerNormal.CalcSize(new GUIContent(temp));
			if (temp2.x <= possibleWidth) possibleWidth = temp2.x;
			if (possibleWidth > maxWidth) maxWidth = Mathf.FloorToInt(possibleWidth);
		}
		
		if (!answersUpdated && isRTL)
		{
			answers = new string[0];
			for (i = 0; i < rawAnswers.Length; i++)
			{
				answers = answers.Concat(new string[] { kConverter.TextToRTL(rawAnswers[i], maxWidth, answerNormal) }).ToArray();
			}
			UpdateHeight();
			answersUpdated = true;
		}
		
		// Centres the block of badge plus text. With rect 400, maxWidth 200 and margin 50,
		// left-to-right gives 125, so the text runs from 125 to 325 and the badge sits at 75.
		// Right-to-left gives 325, which puts the text at 75 and the badge on its right.
		float offsetC = isRTL ? rect.width * 0.5F + maxWidth * 0.5F + margin * 0.5F : rect.width * 0.5F - maxWidth * 0.5F + margin * 0.5F;
		
		for (i = 0; i < answers.Length; i++)
		{
			if (clickedAnswer > -1 && correctAnswer > -1)
			{
				if (i == clickedAnswer && i != correctAnswer)
				{
					letterNormal = GUI.skin.GetStyle("Quiz Game Letter Wrong");
					answerNormal = GUI.skin.GetStyle("Quiz Game Answer Label Wrong");
				}
				else if (i == correctAnswer)
				{
					letterNormal = GUI.skin.GetStyle("Quiz Game Letter Correct");
					answerNormal = GUI.skin.GetStyle("Quiz Game Answer Label Correct");
				}
				else
				{
					letterNormal = GUI.skin.GetStyle("Quiz Game Letter Normal");
					answerNormal = GUI.skin.GetStyle("Quiz Game Answer Label Normal");
				}
			}

			// A row is as tall as the button style's fixed height or the wrapped answer text,
			// whichever is larger, plus the button margins.
			int height2 = Mathf.FloorToInt(buttonStyle.fixedHeight);
			int temp = Mathf.FloorToInt(answerNormal.CalcHeight(new GUIContent(answers[i]), maxWidth));
			if (temp > height2) height2 = temp;
			height2 += buttonStyle.margin.top + buttonStyle.margin.bottom;

			Rect r2 = new Rect(0, offsetY, rect.width, height2);
			// The full-row click area exists only until an answer is clicked, so each question
			// takes one answer.
			if (buttonsEnabled && clickedAnswer < 0)
			{
				if (GUI.Button(r2, "", GUIStyle.none))
				{
					DoAnswerClick(i);
				}
			}

			GUI.Label(new Rect(isRTL ? offsetC - maxWidth - margin : offsetC, offsetY, maxWidth, height2), answers[i], answerNormal);

			// Latin scripts label rows A, B, C and so on by index, which allows up to 26 answers;
			// other scripts use the 1-based number.
			string l = !isLatin ? kConverter.TextToRTL("" + (i + 1)) : "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[i] + "";
			GUI.Label(new Rect(isRTL ? offsetC - margin + letterNormal.margin.left : offsetC - margin, offsetY + ((height2 / 2 - letterNormal.fixedHeight / 2)), letterNormal.fixedWidth, letterNormal.fixedHeight), l, letterNormal);
			offsetY += height2;

			// Separators go between rows only, not after the last one.
			if (i < answers.Length - 1)
			{
				GUI.Box(new Rect(0, offsetY, rect.width, separator.fixedHeight), "", separator);
				offsetY += Mathf.FloorToInt(separator.fixedHeight);
			}
		}
		
		if (!heightUpdated)
		{
			int clientLocationHeight = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + offsetY + 4);
			SetSize(width, clientLocationHeight);
			heightUpdated = true;
		}
	}
	
	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowQuizRobot);
	}
}
