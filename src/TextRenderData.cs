/*
 * Holds one piece of display text, draws it with GUILayout.Label and caches a right-to-left
 * rendering of it. GetText returns the raw text in left-to-right mode. In right-to-left mode it
 * reuses textRTL while the width and style name match the last conversion, and calls CreateRTL
 * again when either changes. Render mirrors the style's anchor and records the drawn rect and
 * size. On a mouse press inside that rect it asks the owning window for speech, or the
 * text-to-speech service directly when there is no window.
 */
using UnityEngine;

[System.Serializable]
public class TextRenderData : GUIElementRenderData
{
    public string text;
	public string textRTL;
	public int textWidth;
	public GUIStyle textStyle;
	public Rect usedTextRect;
    public GUITextData label = new GUITextData();
    public Vector2 textSize = Vector2.zero;
    public bool multiLanguage;

	public TextRenderData() {

	}
	public TextRenderData(string _text) {
		text = _text;
		textRTL = "";
		textWidth = 0;
		textStyle = null;
        multiLanguage = true;
	}
    public TextRenderData(string _text, bool _multiLanguage)
    {
        text = _text;
        textRTL = "";
        textWidth = 0;
        textStyle = null;
        multiLanguage = _multiLanguage;
    }

    /// <summary>
    /// Setup also pushes the text into the label object and clears the RTL cache fields, so the
    /// next GetText converts the text again.
    /// </summary>
    public virtual void Setup(string _text)
    {
        text = _text;
        textRTL = "";
        label.SetNewText(_text);
        textWidth = 0;
        textStyle = null;
        multiLanguage = true;
    }
    public virtual void Setup(string _text, bool _multiLanguage)
    {
        text = _text;
        textRTL = "";
        label.SetNewText(_text);
        textWidth = 0;
        textStyle = null;
        multiLanguage = _multiLanguage;
    }

    public virtual Rect Render(int width, GUIStyle style, GUILayoutOption[] layoutOptions, bool isRTL)
    {
        return Render(width, style, layoutOptions, isRTL, null);
    }

    public virtual Rect Render(int width, GUIStyle style, GUILayoutOption[] layoutOptions, bool isRTL, WindowBase window) {
        //set alignments
        style.alignment = ConvertGUIElementAlignment(style.alignment, isRTL);

        var rtlText = GetText(width, style);

		GUILayout.Label (rtlText, style, layoutOptions);
		usedTextRect = GUILayoutUtility.GetLastRect ();
        if (k.textToSpeech != null && Event.current.type == EventType.MouseDown && usedTextRect.Contains(Event.current.mousePosition))
        {
            if (window != null)
            {
                window.GetSpeech(this);
            }
            else
            {
                k.textToSpeech.GetSpeech(text);
            }
		}

        // The size is measured after drawing; GetSize keeps the previous textSize when Unity
        // reports a zero or one-by-one size.
        textSize = GetSize(rtlText, width, style);
        return usedTextRect;
	}
	
	public virtual Vector2 GetSize (string wrappedText, int width, GUIStyle style) {
        Vector2 size = new Vector2();
		// A positive width measures the wrapped height at that width, so width 300 gives (300,
		// calculated height); otherwise the text's natural single-line size is used.
		if (width > 0) {
            size = new Vector2(width, style.CalcHeight(new GUIContent(wrappedText), width));
        }
        else {
            size = style.CalcSize(new GUIContent(wrappedText));
        }
        if (IsSizeValid(size))
        {
            return size;
        }
        return textSize;
    }

    protected virtual bool IsSizeValid(Vector2 textSize)
    {
        if (textSize == Vector2.zero || textSize == Vector2.one)
        {
            return false;
        }
        return true;
    }

    public virtual GUITextData GetLabel()
    {
        return label;
    }

    public virtual string GetText(int width, GUIStyle style)
	{
		var result = "";
		if (text != "")
		{
			//if we are in right-to-left mode and are trying to display a non static text
			//that should be translatable
			if (k.data.IsRightToLeft() && text != "..." && multiLanguage)
			{
				var equalWidths = width == textWidth ? true : false;
				// A null style counts as matching any cached style; otherwise the two style names
				// must agree.
				var equalStyles = ((textStyle != null && style != null && textStyle.name == style.name) || style == null) ? true : false;
				if (textRTL != "" && equalWidths && equalStyles)
				{
					result = textRTL;
				}
				else
				{
					result = CreateRTL(width, style);
					textRTL = result;
					textWidth = width;
					textStyle = style;
                    // Clearing textSize means GetSize's fallback returns zero until a valid
                    // measurement exists for the new text.
                    textSize = Vector2.zero;
				}
			}
			else
			{
				result = text;
			}
		}

		return result;
	}

    public virtual string GetRawText()
    {
        var result = "";
        if (text != "")
        {
            result = text;
        }
        return result;
    }

    public virtual string CreateRTL(int width, GUIStyle style)
	{
		// The converter's cache key combines the concrete type name with the text itself.
		if (width > 0 && style != null) {
			return kConverter.TextToRTL(text, (float)width, style, GetType().Name + text);
		}else {
            return kConverter.TextToRTL(text, GetType().Name + text);
		}
	}
}
