/*
 * Keeps a text-game button's state and three prepared copies of its label, one for each
 * TextGameButtonState, so that GetText returns the copy that matches the current state. SetText
 * fills those copies. Until it is called, every copy is an empty string. The rect, drag and 2D/3D
 * text fields are only stored here.
 */
using UnityEngine;

[System.Serializable]
public class TextGameButton
{
	public TextGameButtonState state;
	
	public int height;

	public kText2D text2D;
	public kText3D text3D;
	
	public bool dragged;
	public Vector2 dragPosition;
	
	public Rect rect;

	public string textNormal	= "";
	public string textSelected	= "";
	public string textWrong		= "";

	public string rawText		= "";
	
	public TextGameItem textGameItem;
	
	/// <summary>
	/// Remembers the item, then builds the strings from the item's label text.
	/// </summary>
	public virtual void SetText(TextGameItem _textGameItem, int width)
	{
		textGameItem = _textGameItem;
		SetText(textGameItem.label.GetText(), width);
	}
	
	/// <summary>
	/// rawText keeps the input unchanged. The three display copies have their newlines removed.
	/// </summary>
	public virtual void SetText(string _text, int width)
	{
		rawText = _text;
		
		_text = kUtils.RemoveNewlines(_text);
		textNormal = _text;
		textSelected = _text;
		textWrong = _text;

		// In right-to-left mode, each copy is converted against its own skin style and the given
		// width, so the three strings can differ from each other.
		if (k.data.IsRightToLeft())
		{
			GUISkin skin = k.skinManager.GetCurrentGUISkin();
			if (skin)
			{
				GUIStyle textGameButtonNormalStyle = skin.GetStyle("Text Game Button Normal");
				GUIStyle textGameButtonSelectedStyle = skin.GetStyle("Text Game Button Selected");
				GUIStyle textGameButtonWrongStyle = skin.GetStyle("Text Game Button Wrong");
				
				textNormal   = kConverter.TextToRTL(_text, (float)width, textGameButtonNormalStyle);
				textSelected = kConverter.TextToRTL(_text, (float)width, textGameButtonSelectedStyle);
				textWrong    = kConverter.TextToRTL(_text, (float)width, textGameButtonWrongStyle);
			}
			else
			{
				// Without a skin, one conversion without a width or style is shared by all three
				// states.
				textNormal   = kConverter.TextToRTL(_text);
				textSelected = textNormal;
				textWrong    = textNormal;
			}
		}
	}
	
	/// <summary>
	/// A state outside the three handled cases returns an empty string.
	/// </summary>
	public virtual string GetText()
	{
		string text = "";

		switch (state)
		{
			case TextGameButtonState.None:
				text = textNormal;
				break;
			
			case TextGameButtonState.Selected:
				text = textSelected;
				break;
			
			case TextGameButtonState.Wrong:
				text = textWrong;
				break;
		}
		
		return text;
	}
	
	public virtual void SetState(TextGameButtonState _state)
	{
		state = _state;
	}

	// --- CHECKERS -------------------------------------------------------------------------------

	public virtual bool IsSelected()
	{
		return (state == TextGameButtonState.Selected);
	}
	
	public virtual bool IsWrong()
	{
		return (state == TextGameButtonState.Wrong);
	}
}
