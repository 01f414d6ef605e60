/*
 * Shows a quiz window with the question text above a single image, scaled to fit the width and an
 * optional height limit. SetImage swaps the picture, re-enables the answer buttons and passes the
 * image to the GUIHierarchyWindowQuizNezetek counterpart if one has been linked. The window is
 * resized to the drawn content only while heightUpdated is false.
 */
using System;

using UnityEngine;


[Serializable]
public class WindowQuizNezetek : WindowQuiz
{
	public Texture2D image;
	/// <summary>
	/// Zero or less means no height limit; otherwise the value is in unscaled pixels and is
	/// multiplied by kGlobals.skinSize.
	/// </summary>
	public int maxImageHeight;
	
	private Rect correctRect;
	private Rect wrongRect;
	
	private GUIHierarchyWindowQuizNezetek guiHierarchyWindowQuizNezetek;
	
	public virtual void SetImage(Texture2D _image)
	{
		image = _image;
		
		wrongRect = new Rect(0, 0, 0, 0);
		correctRect = new Rect(0, 0, 0, 0);
		
		SetButtonsEnabled(true);
		
		if (guiHierarchyWindowQuizNezetek)
		{
			guiHierarchyWindowQuizNezetek.SetImage(_image);
		}
	}
	
	public virtual void SetGUIHierarchyWindowQuizNezetek(GUIHierarchyWindowQuizNezetek _guiHierarchyWindowQuizNezetek)
	{
		guiHierarchyWindowQuizNezetek = _guiHierarchyWindowQuizNezetek;
	}
	
	public override void SetCorrectAnswer(int index)
	{
		correctAnswer = index;
		// Setting this to -1 marks the new question as not yet answered.
		clickedAnswer = -1;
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
		
		GUIStyle imageStyle = new GUIStyle();
		
		int offsetY = 0;
		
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
		
		if (image && image.name != "")
		{
			// Example with skinSize 1: an 800x600 image in a 400 px rect becomes 400x300. With
			// maxImageHeight 200 it is cut to 200 high and about 266.7 wide, which keeps the
			// aspect ratio.
			float imageWidth = image.width * kGlobals.skinSize;
			if (imageWidth > rect.width) imageWidth = rect.width;
			float imageHeight = image.height * 1f / image.width * 1f * imageWidth;
			if (maxImageHeight > 0)
			{
				if (imageHeight > maxImageHeight * kGlobals.skinSize)
				{
					imageHeight = maxImageHeight * kGlobals.skinSize;
					imageWidth = image.width * 1f / image.height * 1f * imageHeight;
				}
			}
			Rect imageRect = new Rect((rect.width - imageWidth) * 0.5F, offsetY, imageWidth, imageHeight);
			imageStyle.normal.background = image;
			GUI.Box(imageRect, "", imageStyle);
			offsetY += Mathf.FloorToInt(imageHeight);
		}
		
		if (!heightUpdated)
		{
			// The window is sized from the content rectangle's width and the laid-out height plus
			// 4 px.
			ResizeToContentSize(Mathf.FloorToInt(rect.width), offsetY + 4);
			
			heightUpdated = true;
		}
	}
	
	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowQuizNezetek);
	}
}
