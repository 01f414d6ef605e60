/*
 * Holds one item of an info page built from an XML node: optional header and body texts, an
 * optional image and its collapse state. Setup rebuilds everything on each call. It takes each
 * text from the first candidate attribute present, and the image from the path, scale and
 * multi-language attributes. It always resets the item to not closable and open.
 */
using System;
using UnityEngine;
using System.Globalization;

[Serializable]
public class WindowInfoItemData
{
	public TextRenderData headerData;
	public TextRenderData textData;
	public ImageRenderData imageData;
	public bool closable;
	public bool closed;
	
	protected TextRenderData tempTextData;
	
	protected string[] ATTR_HEADER;
	protected string[] ATTR_TEXT;
	protected string ATTR_IMAGE;
	protected string ATTR_IMAGE_SCALE;
	protected string ATTR_MULTILANG;
	
	public WindowInfoItemData(XMLNode contentNode, int[] indexList, WindowBase windowBase)
	{
		headerData = new TextRenderData();
		textData = new TextRenderData();
		imageData = new ImageRenderData();
		ATTR_HEADER = new string[]{"header", "adatok1"};
		ATTR_TEXT = new string[]{"text", "adatok2"};
		ATTR_IMAGE = "nolang_image";
		ATTR_IMAGE_SCALE = "nolang_imagescale";
		ATTR_MULTILANG = "nolang_multilang";
		Setup(contentNode, indexList, windowBase);
	}
	
	public virtual void Setup(XMLNode contentNode, int[] indexList, WindowBase windowBase)
	{
		headerData = new TextRenderData();
		textData = new TextRenderData();
		imageData = new ImageRenderData();
		string appropriateTextAttribute = GetAppropriateAttribute(ATTR_HEADER, contentNode);
		if(appropriateTextAttribute != "")
		{
			tempTextData = windowBase.AddText(appropriateTextAttribute, indexList);
			if(tempTextData != null)
			{
				headerData.label.Set(tempTextData.label);
			}
		}
		
		appropriateTextAttribute = GetAppropriateAttribute(ATTR_TEXT, contentNode);
		if(appropriateTextAttribute != "")
		{
			tempTextData = windowBase.AddText(appropriateTextAttribute, indexList);
			if(tempTextData != null)
			{
				textData.label.Set(tempTextData.label);
			}
		}
		
		// Without the image attribute, imageData stays the empty default made above.
		if(contentNode.HasAttribute(ATTR_IMAGE))
		{
			// Scale text that is empty, "..." or unparsable leaves the scale at 1.
			// Invariant-culture parsing turns "0.75" into 0.75 whatever the system locale.
			string path = windowBase.AddText(ATTR_IMAGE, indexList, false).text;
			string scale = windowBase.AddText(ATTR_IMAGE_SCALE, indexList, false).text;
			float scaleResult = 1f;
			try
			{
				if(scale != "" && scale != "...")
				{
					scaleResult = float.Parse(scale, CultureInfo.InvariantCulture.NumberFormat);
				}
			}
			catch(Exception _exception)
			{
			}
			// Multi-language is on only when the text is exactly 1.
			bool multilang = (windowBase.AddText(ATTR_MULTILANG, indexList, false).text == "1");
			imageData = new ImageRenderData(path, scaleResult, multilang);
		}

		closable = false;
		closed = false;
	}
	
	public virtual string GetAppropriateAttribute(string[] attributes, XMLNode contentNode)
	{
		foreach(string attribute in attributes)
		{
			if(contentNode.HasAttribute(attribute))
			{
				return attribute;
			}
		}
		return "";
	}
}
