/*
 * Replaces the step buttons of WindowImages with one labelled button per image in the current
 * group. The labels come from a "button" attribute on each XML image node and are attached after
 * the base class has created the entries. Update sends the neighbouring images' labels to the
 * hierarchy as left and right button texts. ContentLabelButtons lays the buttons out in a row
 * under the image; clicking one starts a fade to that image.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(ImageLoader))]
public class WindowImagesLabeled : WindowImages
{
	/// <summary>
	/// Pixel gap between and before the label buttons; it is subtracted from each button's width.
	/// </summary>
	public int buttonGap = 3;

	string ATTR_LABEL = "button";


	public override void AddImageGroupData(XMLNode node)
	{
		int i = 0, j = 0;

		// The base call must run first so that every path already has an entry the search below
		// can find.
		base.AddImageGroupData(node);

		GUISkin currentSkin = k.skinManager.GetCurrentGUISkin();

		for (i = 0; i < node.children.Length; i++)
		{
            if (node.children[i].HasAttribute(ATTR_FILE_PATH))
            {
				Vector2 search = GetImageIndexByFilePath(node.children[i].attributes[ATTR_FILE_PATH]);
				string label = "";
				
				if (node.children[i].HasAttribute(ATTR_LABEL) && node.children[i].attributes[ATTR_LABEL] != "")
				{
					label = node.children[i].attributes[ATTR_LABEL];
				}

				// For right-to-left text, labels are converted at the current buttonWidth using
				// the skin style named "Window Button Disabled", if the skin has one.
				if (k.data.IsRightToLeft())
				{
					for (j = 0; j < currentSkin.customStyles.Length; j++)
                    {
                        if (currentSkin.customStyles[j].name == "Window Button Disabled")
                        {
                            label = kConverter.TextToRTL(label, buttonWidth, currentSkin.customStyles[j]);
                        }
                    }
				}

				// Nodes whose path is not found after the base call get no label.
				if (search != new Vector2(-1,-1))
                {
					imageGroupData[Mathf.FloorToInt(search.x)].imageData[Mathf.FloorToInt(search.y)].SetLabel(label);
				}
			}
		}
	}


	public override void OnLanguageChanged(params object[] _params)
	{
		base.OnLanguageChanged(_params);
	}


	public override void Update()
	{
		int i = 0;

		base.Update();

		string label = null;
		
		// Sends the label of the image before the current one as the left button text; on the
		// first image no left text is sent.
		for(i = 0; i < imageGroupData[imageGroupIndex].imageData.Length; i++){
			if(i == imageIndex - 1){
				label = imageGroupData[imageGroupIndex].imageData[i].GetLabel();
				
				if (guiHierarchyWindowImages != null)
				{
					guiHierarchyWindowImages.SetButtonLeftText(label);
				}
			}
		}

		// Sends the label of the image after the current one as the right text; on the last image
		// nothing is sent.
		for (i = imageGroupData[imageGroupIndex].imageData.Length - 1; i >= 0; i--)
        {
			if(i == imageIndex + 1){
				label = imageGroupData[imageGroupIndex].imageData[i].GetLabel();

				if (guiHierarchyWindowImages != null)
				{
					guiHierarchyWindowImages.SetButtonRightText(label);
				}
			}
        }
	}

    protected virtual void ContentLabelButtons(Rect rect, bool isRTL, Event eventReference)
    {
        int i = 0;
        Vector2 LVector = new Vector2();
        Vector2 RVector = new Vector2();
		string label = null;

        GUIStyle normalStyle = GUI.skin.GetStyle("Window Button Enabled");
        GUIStyle currentStyle = GUI.skin.GetStyle("Window Button Disabled");

        int labelcount = imageGroupData[imageGroupIndex].imageData.Length;
        // The row is split evenly: a content width of 400 with 4 images and a gap of 3 gives
        // buttons 97 wide.
        buttonWidth = Mathf.FloorToInt((contentRect.width * 1.0f) / (labelcount * 1.0f) - buttonGap);

		// The height is rebuilt every pass as the tallest label when wrapped at buttonWidth, plus
		// the style's vertical padding.
		buttonHeight = 0;
		
		for(i = 0; i < labelcount; i++)
        {
			label = imageGroupData[imageGroupIndex].imageData[i].GetLabel();
			if(buttonHeight < currentStyle.CalcHeight(new GUIContent(label), buttonWidth) + currentStyle.padding.top + currentStyle.padding.bottom)
            {
				buttonHeight = Mathf.FloorToInt(currentStyle.CalcHeight(new GUIContent(label), buttonWidth) + currentStyle.padding.top + currentStyle.padding.bottom);
			}
		}

        GUIStyle labelStyle = null;

        if (isRTL)
        {
			for (i = 0; i < labelcount; i++)
            {
				label = imageGroupData[imageGroupIndex].imageData[i].GetLabel();
				// The button of the image being faded to, or shown, uses the enabled style; the
				// others use the disabled style.
				labelStyle = i == desiredImageIndex ? normalStyle : currentStyle;
				
				LVector = labelStyle.CalcSize(new GUIContent(label));
                LVector.x = LVector.x + labelStyle.padding.left;
                LVector.x = LVector.x + labelStyle.padding.right;
				LVector.y = LVector.y + labelStyle.padding.top;
				LVector.y = LVector.y + labelStyle.padding.bottom;
				
				// Right-to-left mirrors the row, so the first image is on the right: with 4
				// buttons 97 wide and a gap of 3, i = 0 starts at 4·3 + 3·97 = 303.
				if (GUI.Button(new Rect((labelcount - i) * buttonGap + (labelcount - (i + 1)) * buttonWidth, imageRect.y + imageRect.height + imageBorder, buttonWidth, buttonHeight), label, labelStyle) && GUI.color.a > 0.75f)
                {
                    imageFadingState = WindowImagesFadingState.Fading;
                    desiredImageIndex = i;
                    lastImageIndex = imageIndex;
                }
            }
        }
        else
        {
            // Left-to-right places image i at (i + 1)·gap + i·width; with the numbers above, i = 1
            // starts at 6 + 97 = 103.
            for (i = imageGroupData[imageGroupIndex].imageData.Length - 1; i >= 0; i--)
            {
				label = imageGroupData[imageGroupIndex].imageData[i].GetLabel();
				labelStyle = i == desiredImageIndex ? normalStyle : currentStyle;

				RVector = labelStyle.CalcSize(new GUIContent(label));
                RVector.x = RVector.x + labelStyle.padding.left;
                RVector.x = RVector.x + labelStyle.padding.right;
				RVector.y = RVector.y + labelStyle.padding.top;
				RVector.y = RVector.y + labelStyle.padding.bottom;
				
				// A click counts only while the GUI colour is more than 75% opaque, and it starts
				// a fade from the current image to the chosen one.
				if (GUI.Button(new Rect((i + 1) * buttonGap + i * buttonWidth, imageRect.y + imageRect.height + imageBorder, buttonWidth, buttonHeight), label, labelStyle) && GUI.color.a > 0.75f)
                {
                    imageFadingState = WindowImagesFadingState.Fading;
                    desiredImageIndex = i;
                    lastImageIndex = imageIndex;
                }
            }
        }

        // Only the last label measured in the loop is used, and the content is made at least twice
        // its width.
        contentSizeWidth = Mathf.Max(contentSizeWidth, Mathf.Max(LVector.x, RVector.x) * 2);
    }

	/// <summary>
	/// Same order as the base Content, with the label row in place of the step buttons.
	/// </summary>
	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		ContentImage(rect, isRTL, eventReference);
		ContentLabelButtons(rect,isRTL, eventReference);
        ResizeToContentSize( Mathf.FloorToInt(contentSizeWidth), Mathf.FloorToInt(contentSizeHeight));
	}
}
