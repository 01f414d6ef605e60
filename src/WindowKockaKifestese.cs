/*
 * Shows a colour-picking quiz window: a centred grid of brush colour swatches, five per row,
 * followed by the question text. Each swatch is drawn with its texture, an optional border and, on
 * the selected one, the brush overlay. Clicking a swatch sets colorIndex through ClickButton. On
 * the first draw, the window height is fitted to the grid and question, and a right-to-left
 * question is converted once.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class BrushColor
{
	public Color color;
	public Texture2D texture;
	public string caption = "";
}

[Serializable]
public class WindowKockaKifestese : WindowQuiz
{	
	public BrushColor[] brushColors = new BrushColor[0];

	public int colorIndex;
	public int index;
	public int border = 5;
	public int verticalGap = 8;
	public int horizontalGap = 8;
	public Texture2D borderTexture;
	public Texture2D brushTexture;
	
	private GUIHierarchyWindowKockaKifestese guiHierarchyWindowKockaKifestese;

	public virtual void SetGUIHierarchyWindowKockaKifestese(GUIHierarchyWindowKockaKifestese _guiHierarchyWindowKockaKifestese)
	{
		guiHierarchyWindowKockaKifestese = _guiHierarchyWindowKockaKifestese;
	}

	protected override void ContentQuiz(Rect rect, bool isRTL, Event eventReference)
	{
		GUIStyle style = GUI.skin.GetStyle("Quiz Game Question Label");
		int finalWidth = Mathf.FloorToInt(rect.width - border*2);//width of the whole question
		int finalHeight = Mathf.FloorToInt(22*kGlobals.skinSize);//height of one color cube
		int maximumRowCount = 5;//how many cubes in one row
		float finalGap = finalHeight + horizontalGap*kGlobals.skinSize;//gap between the starts of two cubes horizontally
		// With rect width 300, skin size 1 and horizontalGap 8, a full row is (22+8)*5-8 = 142
		// wide, so the margin is floor((300-142)/2) = 79.
		int finalLeftMargin = Mathf.FloorToInt((rect.width - ((finalHeight + horizontalGap*kGlobals.skinSize) * maximumRowCount - horizontalGap*kGlobals.skinSize)) / 2);//gap between the very left side of the window and the position of the first (top-left) cube
		float finalVerticalGap = finalHeight + verticalGap*kGlobals.skinSize;//gap between the start of two cubes vertically
		int gapAfterCube = Mathf.FloorToInt(verticalGap*kGlobals.skinSize);//additional gap after a cube in order to calculate the question's y position properly
		int x = finalLeftMargin;
		int y = gapAfterCube;
		if(!questionUpdated & isRTL)
		{
			question = kConverter.TextToRTL(rawQuestion, finalWidth, style);
			UpdateHeight();
			questionUpdated = true;
		}

		// An out-of-range selection falls back to the first swatch.
		if(colorIndex >= brushColors.Length)
		{
			colorIndex = 0;
		}

		int i = 0;
		for(i = 0; i < brushColors.Length; i++)
		{		
			Rect tempRect = new Rect(x, y, finalHeight, finalHeight);
			if(brushColors[i].texture)
			{
				GUI.DrawTexture(tempRect, brushColors[i].texture);
			}
			if(borderTexture)
			{
				GUI.DrawTexture(tempRect, borderTexture);
			}
			if(i == colorIndex && brushTexture)
			{
				GUI.DrawTexture(tempRect, brushTexture);
			}
			// After every fifth swatch (i = 4, 9, ...), the next one starts a new row at the left
			// margin.
			if(i > 0 && ((i+1)%maximumRowCount) == 0)
			{
				x = finalLeftMargin;
				y = Mathf.FloorToInt(y + finalVerticalGap);
			}
			else
			{
				x = Mathf.FloorToInt(x + finalGap);
			}
			// Clicks are tested against each swatch rect while drawing, on MouseDown events only.
			if(Event.current.type == EventType.MouseDown)
			{
				if(tempRect.Contains(Event.current.mousePosition))
				{
					ClickButton(i);
				}
			}
		}
		// A full last row already moved y down when it wrapped, so only a partial row needs this
		// step; with 7 swatches, i ends at 7 and one row height is added.
		if(i % maximumRowCount != 0)
		{
			y = Mathf.FloorToInt(y + finalVerticalGap);
		}
		float questionHeight = style.CalcHeight(new GUIContent(question), finalWidth);
		GUI.Label(new Rect(border, y + border, finalWidth, questionHeight), question, style);
		y = Mathf.FloorToInt(y + questionHeight + border * 2);
		// The height is set only once, from header, footer, content padding, the laid-out y and 4
		// pixels of slack.
		if(!heightUpdated)
		{
			int finalHeightWithUpdate = Mathf.FloorToInt(headerStyle.fixedHeight + footerStyle.fixedHeight + contentStyle.padding.top + contentStyle.padding.bottom + y + 4.0f);
			SetSize(width, finalHeightWithUpdate);
			heightUpdated = true;
		}
	}
	
	public virtual void SetWindowTitle(string _title)
	{
		title = _title;
		if(kService.data.IsRightToLeft())
		{
			title = kConverter.TextToRTL(title);
		}
	}

	public virtual void ClickButton(int index)
	{
    	colorIndex = index;
	}

	/// <summary>
	/// Empty, so this window draws no footer.
	/// </summary>
	protected override void Footer(Rect rect, bool isRTL, Event eventReference)
	{
	}

	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowKockaKifestese);
	}
}
