/*
 * Lists the current scene's translatable strings so the user can pick one and copy it to the
 * clipboard as JSON with Ctrl+C. The strings come from control-button labels, 2D/3D text with
 * hints, quiz questions and answers, and info text. GetDatas rebuilds the item list as a
 * coroutine, started on Initialize and on every language change. Content draws the items with
 * IMGUI and records their rects on Repaint. It turns a mouse down and up at the same spot into a
 * click that selects a single item. ExportDatas then writes that item's scene-qualified
 * translation id and raw text. Show clears the selection, and Hide resets pending clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class extends base kPage class
/// <summary>

[Serializable]
public class kExportPage : kPage
{
	/// <summary>
	/// Ordered items drawn by Content and searched by ExportDatas; replaced wholesale by each
	/// GetDatas run.
	/// </summary>
	private ExportPageItemStruct[] exportPageItems = new ExportPageItemStruct[] { };
	private GUIStyle paragraphStyle;
	private GUIStyle paragraphSelectedStyle;
	private Texture2D selectedBackground;
	/// <summary>
	/// Filled once in Awake, so quiz windows created later are not searched.
	/// </summary>
	private WindowQuiz[] windowQuiz = new WindowQuiz[] { };
	/// <summary>
	/// Latch so that holding Ctrl+C copies only once; it is reset by any other Ctrl+key press.
	/// </summary>
	private bool textCopiedToClipboard;

	public override void Awake()
	{
		base.Awake();
		id = "export";
		windowQuiz = UnityEngine.GameObject.FindObjectsOfType<WindowQuiz>();
	}

	public override void Initialize()
	{
		base.Initialize();
		speed = k.infoPage.speed;
		// Items stay empty until the coroutine finishes, at least 0.7 seconds later.
		StartCoroutine(GetDatas());
	}

	public override IEnumerator Show()
	{
		yield return StartCoroutine(base.Show());
		ClearSelections();
	}

	public override void Hide()
	{
		base.Hide();
		// ExportPageItemStruct is a reference type (it is used with "as" and null checks), so
		// setting the flag through the foreach variable changes the stored item.
		foreach (ExportPageItemStruct item in exportPageItems)
		{
			item.clicked = false;
		}
	}

	public override void HideImmediate()
	{
		base.HideImmediate();

		foreach (ExportPageItemStruct item in exportPageItems)
		{
			item.clicked = false;
		}
	}

	public override GUIStyle GetPageStyle()
	{
		GUIStyle s = new GUIStyle(k.skinManager.GetCurrentGUISkin().GetStyle(GetPageStylePrefix()));
		// The style is copied from the skin so that setting fixedWidth does not alter the shared
		// skin style.
		if (defaultWidth > -1) { s.fixedWidth = defaultWidth; }
		return s;
	}

	public virtual void ClearSelections()
	{
		int i = 0;
		for (i = 0; i < exportPageItems.Length; i++)
		{
			exportPageItems[i].selected = false;
		}
	}

	/// <summary>
	/// Only the first selected item is exported. Example: scene "s1", id "controlButtons.play",
	/// text "Play" gives {"trans_id":"s1.controlButtons.play","text":"Play"}. With no selection
	/// nothing is copied.
	/// </summary>
	public virtual void ExportDatas()
	{
		int i = 0;
		string result = "";

		for (i = 0; i < exportPageItems.Length; i++)
		{
			if (exportPageItems[i].selected)
			{
				result = result + @"""trans_id"":""" + kData.sceneId + "." + exportPageItems[i].translationId + @""",";
				result = result + @"""text"":""" + exportPageItems[i].rawText + @"""";
				break;
			}
		}

		if (!kUtils.StringEmpty(result))
		{
			result = @"{" + result + @"}";
			kUtils.CopyTextToClipboard(result);
		}
	}

	public virtual IEnumerator GetDatas()
	{
		int i = 0;
		int j = 0;

		yield return new WaitForSeconds(0.7f);

		// Control Buttons
		ExportPageItemStruct item = null;

		exportPageItems = new ExportPageItemStruct[] { };

		for (i = 0; i < kControlButtons.buttons.Length; i++)
		{
			// Only button-type control buttons are listed, each with the id
			// "controlButtons.<button id>".
			if (kControlButtons.buttons[i].type == ControlButtonType.Button || kControlButtons.buttons[i].type == ControlButtonType.ButtonFixed || kControlButtons.buttons[i].type == ControlButtonType.ButtonStretched)
			{
				item = new ExportPageItemStruct();
				item.rawText = kControlButtons.buttons[i].label.GetText();
				item.text = item.rawText;
				item.type = ExportPageItemType.Button;
				item.translationId = "controlButtons." + kControlButtons.buttons[i].id;
				exportPageItems = exportPageItems.Concat(new ExportPageItemStruct[] { item }).ToArray();
			}
		}

		ExportPageItemStruct[] text2DItems = new ExportPageItemStruct[] { };

		// 2D and 3D texts are gathered into one temporary array. Each is shown in bold with a
		// ".text" id, and a non-empty hint is added as a separate ".hint" item.
		for (i = 0; i < k.textManager.text2Ds.Length; i++)
		{
			item = new ExportPageItemStruct();
			item.rawText = k.textManager.text2Ds[i].text;
			item.text = "<b>" + k.textManager.text2Ds[i].text + "</b>";
			item.type = ExportPageItemType.Text;
			item.translationId = k.textManager.text2Ds[i].GetTranslationId() + ".text";
			text2DItems = text2DItems.Concat(new ExportPageItemStruct[] { item }).ToArray();

			if (!kUtils.StringEmpty(k.textManager.text2Ds[i].hint))
			{
				item = new ExportPageItemStruct();
				item.rawText = k.textManager.text2Ds[i].hint;
				item.text = k.textManager.text2Ds[i].hint;
				item.type = ExportPageItemType.Text;
				item.translationId = k.textManager.text2Ds[i].GetTranslationId() + ".hint";
				text2DItems = text2DItems.Concat(new ExportPageItemStruct[] { item }).ToArray();
			}
		}

		for (i = 0; i < k.textManager.text3Ds.Length; i++)
		{
			item = new ExportPageItemStruct();
			item.rawText = k.textManager.text3Ds[i].GetRawText();
			item.text = "<b>" + k.textManager.text3Ds[i].GetRawText() + "</b>";
			item.type = ExportPageItemType.Text;
			item.translationId = k.textManager.text3Ds[i].GetTranslationId() + ".text";
			text2DItems = text2DItems.Concat(new ExportPageItemStruct[] { item }).ToArray();

			if (!kUtils.StringEmpty(k.textManager.text3Ds[i].hint))
			{
				item = new ExportPageItemStruct();
				item.rawText = k.textManager.text3Ds[i].hint;
				item.text = k.textManager.text3Ds[i].hint;
				item.type = ExportPageItemType.Text;
				item.translationId = k.textManager.text3Ds[i].GetTranslationId() + ".hint";
				text2DItems = text2DItems.Concat(new ExportPageItemStruct[] { item }).ToArray();
			}
		}

		// Removes items with a repeated translationId, keeping the first, and then orders the rest
		// with ExportPageItemCompareText before appending them after the buttons.
		text2DItems = RemoveDuplicatesFromArray(text2DItems);

		if (text2DItems.Length != 0)
		{
			kUtils.QuickSort(text2DItems, 0, text2DItems.Length - 1, ExportPageItemCompareText);
		}

		for (i = 0; i < text2DItems.Length; i++)
		{
			exportPageItems = exportPageItems.Concat(new ExportPageItemStruct[] { text2DItems[i] }).ToArray();
		}

		// Quiz questions & answers
		QuizItem[] quizItems = new QuizItem[] { };
		// If several quiz windows qualify, the last one wins, since quizItems is overwritten. The
		// exact type-name check leaves out subclasses.
		for (i = 0; i < windowQuiz.Length; i++)
		{
			if (windowQuiz[i] && kUtils.StringsEqual(windowQuiz[i].GetType().Name, "WindowQuiz"))
			{
				quizItems = windowQuiz[i].GetQuizItems();
			}
		}

		for (i = 0; i < quizItems.Length; i++)
		{
			item = new ExportPageItemStruct();
			item.rawText = quizItems[i].question;
			item.text = "<b>" + item.rawText + "</b>";
			item.type = ExportPageItemType.Quiz;
			// Questions get the suffix ".kerdes" and answers ".valasz1", ".valasz2" and so on,
			// numbered from 1.
			item.translationId = quizItems[i].translationId + ".kerdes";
			exportPageItems = exportPageItems.Concat(new ExportPageItemStruct[] { item }).ToArray();

			j = 0;
			if (quizItems[i].answers != null)
			{
				for (j = 0; j < quizItems[i].answers.Length; j++)
				{
					item = new ExportPageItemStruct();
					item.rawText = quizItems[i].answers[j];
					item.text = item.rawText;
					item.type = ExportPageItemType.Quiz;
					item.translationId = quizItems[i].translationId + ".valasz" + (j + 1).ToString();
					exportPageItems = exportPageItems.Concat(new ExportPageItemStruct[] { item }).ToArray();
				}
			}
		}

		// Info texts
		string[] infos = k.infoPage.GetInfoTexts();

		// Raw text drops b and i tags. Every info item takes its id from the current button's
		// infoId and is added only when that button exists, its infoId is set and the raw text is
		// not blank.
		for (i = 0; i < infos.Length; i++)
		{
			if (!string.IsNullOrEmpty(infos[i]))
			{
				item = new ExportPageItemStruct();
				item.text = infos[i];
				item.rawText = item.text.Replace(@"<b>", "").Replace(@"</b>", "").Replace(@"<i>", "").Replace(@"</i>", "");
				item.type = ExportPageItemType.Info;
				if (k.controlButtons.GetCurrentButton() != null)
				{
					item.translationId = "infos." + k.controlButtons.GetCurrentButton().infoId + ".text";
					if (!string.IsNullOrEmpty(item.rawText.Trim()) && !string.IsNullOrEmpty(k.controlButtons.GetCurrentButton().infoId))
					{
						exportPageItems = exportPageItems.Concat(new ExportPageItemStruct[] { item }).ToArray();
					}
				}
			}
		}
	}

	/// <summary>
	/// After a removal, j is stepped back so the item shifted into slot j is checked too. Example:
	/// ids a,b,a,a become a,b.
	/// </summary>
	public static ExportPageItemStruct[] RemoveDuplicatesFromArray(ExportPageItemStruct[] _array)
	{
		int i = 0;
		int j = 0;

		for (i = 0; i < _array.Length - 1; i++)
		{
			j = i + 1;
			for (; j < _array.Length; j++)
			{
				if (_array[i].translationId == _array[j].translationId)
				{
					_array = RemoveItemFromArrayAtIndex(_array, j);
					j--;
				}
			}
		}

		return _array;
	}

	/// <summary>
	/// Always returns a new array; an index outside the range yields a full copy.
	/// </summary>
	public static ExportPageItemStruct[] RemoveItemFromArrayAtIndex(ExportPageItemStruct[] _array, int _index)
	{
		int i = 0;
		ExportPageItemStruct[] result = new ExportPageItemStruct[] { };

		for (i = 0; i < _array.Length; i++)
		{
			if (i != _index)
			{
				result = result.Concat(new ExportPageItemStruct[] { _array[i] }).ToArray();
			}
		}

		return result;
	}

	/// <summary>
	/// Compares the dot-separated id segments in turn. In each round a segment present in only one
	/// id shifts the result by 1000 and ends the loop, and a nonzero result from the previous round
	/// also ends it. At the same position "text" sorts before "hint". Example: "t1.text" against
	/// "t1.hint" gives -1.
	/// </summary>
	public static int ExportPageItemCompareText(object _i1, object _i2)
	{
		ExportPageItemStruct i1 = _i1 as ExportPageItemStruct;
		ExportPageItemStruct i2 = _i2 as ExportPageItemStruct;

		int i = 0;
		int result = 0;

		string[] arr1 = i1.translationId.Split('.');
		string[] arr2 = i2.translationId.Split('.');

		for (i = 0; i < Mathf.Max(arr1.Length, arr2.Length); i++)
		{
			if (i < arr1.Length) { result += 1000; }
			if (i < arr2.Length) { result -= 1000; }
			if (result != 0) { break; }

			if (kUtils.StringsEqual(arr1[i], "text") && kUtils.StringsEqual(arr2[i], "hint")) { result = -1; break; }
			if (kUtils.StringsEqual(arr2[i], "text") && kUtils.StringsEqual(arr1[i], "hint")) { result = 1; break; }

			result = string.Compare(arr1[i], arr2[i]);
		}

		return result;
	}

	protected override void Content(bool isRTL, Event eventReference)
	{
		int i = 0;
		ExportPageItemType previousItemType = ExportPageItemType.Button;

		base.Content(isRTL, eventReference);

		// Styles are rebuilt lazily here after skin or language changes set them to null.
		if (paragraphStyle == null)
		{
			paragraphStyle = new GUIStyle("HTML p");
		}

		if (paragraphSelectedStyle == null)
		{
			paragraphSelectedStyle = new GUIStyle("HTML p");
			paragraphSelectedStyle.normal.background = selectedBackground;
			paragraphSelectedStyle.normal.textColor = Color.white;
		}

		if (exportPageItems.Length > 0)
		{
			for (i = 0; i < exportPageItems.Length; i++)
			{
				bool selected = false;
				if (exportPageItems[i] != null)
				{
					selected = exportPageItems[i].selected;
				}

				GUIStyle currentStyle = selected ? paragraphSelectedStyle : paragraphStyle;


				// A separator is drawn wherever the item type changes. previousItemType starts as
				// Button, so none appears before the leading buttons.
				if (previousItemType != exportPageItems[i].type)
				{
					GUILayout.Box("", "Help Separator");
				}

				GUILayout.Label(exportPageItems[i].text, currentStyle);
				// Layout rects are valid only on Repaint; mouse hit tests use the rects stored by
				// the previous repaint.
				if (eventReference.type == EventType.Repaint)
				{
					exportPageItems[i].rect = GUILayoutUtility.GetLastRect();
				}

				if (eventReference.type == EventType.MouseDown)
				{
					if (exportPageItems[i].rect.Contains(eventReference.mousePosition))
					{
						if (exportPageItems[i] != null)
						{
							exportPageItems[i].mouseDownPosition = eventReference.mousePosition;
							exportPageItems[i].mouseUpPosition = Vector2.zero;
						}
					}
				}


				if (eventReference.type == EventType.MouseUp)
				{
					if (exportPageItems[i].rect.Contains(eventReference.mousePosition)
						&& exportPageItems[i].type != ExportPageItemType.None
						&& exportPageItems[i] != null)
					{
						exportPageItems[i].mouseUpPosition = eventReference.mousePosition;
						//no dragging occurred, it means it was a regular mouseclick
						if (exportPageItems[i].mouseDownPosition == exportPageItems[i].mouseUpPosition)
						{
							exportPageItems[i].clicked = true;
						}

					}
				}

				// ClearSelections also clears this item, so the toggle always leaves exactly this
				// item selected.
				if (exportPageItems[i].clicked)
				{
					ClearSelections();
					exportPageItems[i].selected = !exportPageItems[i].selected;
					exportPageItems[i].clicked = false;
				}

				previousItemType = exportPageItems[i].type;
			}
		}

		if (eventReference.type == EventType.KeyDown && eventReference.control)
		{
			if (eventReference.keyCode == KeyCode.C)
			{
				if (!textCopiedToClipboard)
				{
					textCopiedToClipboard = true;
					ExportDatas();
				}
			}
			else
			{
				textCopiedToClipboard = false;
			}
		}
	}

	public override void OnSkinChanged(object[] _params)
	{
		base.OnSkinChanged(_params);
		paragraphStyle = null;
		paragraphSelectedStyle = null;
		// The styles are set to null so that Content rebuilds them with the newly loaded
		// background.
		selectedBackground = k.skinManager.LoadTextureFromSkin("GUI Help Link");
	}

	public override void OnLanguageChanged(object[] _params)
	{
		base.OnLanguageChanged(_params);
		paragraphStyle = null;
		paragraphSelectedStyle = null;
		// The items are gathered again so that they show the texts of the new language.
		StartCoroutine(GetDatas());
	}

}
