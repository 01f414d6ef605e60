/*
 * Drives an info window whose title and text come from the language XML and, when an Animation is
 * linked, follow its playback as a day of a 365-day year. LoadXMLData builds textData from four
 * content nodes and monthData from the fifth node. Update picks the entry by contentIndex, turns
 * the animation time into a month name and day number, and pushes title and label to the hierarchy
 * window only when they change. Content draws the label and records the width that right-to-left
 * wrapping uses.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class WindowEvszakokTextData
{
	public string stillTitle;

	public string stillText;

	public string playTitle;

	public string playText;
}

[Serializable]
public class WindowEvszakokMonthData
{
	public string name;

	public int dayCount;
}

[Serializable]
public class WindowEvszakok : kWindow
{
	/// <summary>
	/// Holds one entry per content node, each with a title and text for still mode and for play
	/// mode; Update indexes it by contentIndex, which must be 0 to 3.
	/// </summary>
	public WindowEvszakokTextData[] textData = new WindowEvszakokTextData[0];

	public WindowEvszakokMonthData[] monthData = new WindowEvszakokMonthData[0];

	public bool stillMode = true;

	public int xmlChildIndex;

	public int contentIndex;

	public Animation anim;

	public string monthString;

	public string currentDate;

	private int lastContentIndex;

	private int contentWidth;

	private XMLNode rootNode;

	private GUIStyle spaceStyle;

	private GUIStyle labelStyle;

	private string label;

	private string lastLabel;

	private string lastTitle;

	protected GUIHierarchyWindowEvszakok guiHierarchyWindowEvszakok;

	public virtual void SetContentIndex(object[] _params)
	{
		contentIndex = Convert.ToInt32(_params[0]);
	}

	public override void Content(Rect rect, bool isRTL, Event eventReference)
	{
		float labelHeight = 0f;
		spaceStyle = new GUIStyle("Window Data Content");
		labelStyle = new GUIStyle("label");
		labelStyle.alignment = TextAnchor.UpperCenter;
		labelHeight = labelStyle.CalcHeight(new GUIContent(label), rect.width);
		Rect position = new Rect(0f, spaceStyle.padding.top, rect.width, labelHeight);
		GUI.Label(position, label, labelStyle);
		ResizeToContentSize(Mathf.FloorToInt(rect.width), Mathf.FloorToInt(position.height + (float)spaceStyle.padding.top + (float)spaceStyle.padding.bottom));
		// Stored so GetNodeAttribute can wrap right-to-left text to the drawn width; before the
		// first Content call it is 0 and the window width is used instead.
		contentWidth = Mathf.FloorToInt(rect.width);
	}

	public virtual void Start()
	{
		LoadXMLData();
	}

	public override void OnEnable()
	{
		LoadXMLData();
	}

	public override void OnLanguageChanged(object[] _params)
	{
		LoadXMLData();
	}

	public virtual string GetNodeAttribute(XMLNode node, string attributeName)
	{
		return GetNodeAttribute(node, attributeName, RTLize: false);
	}

	/// <summary>
	/// Returns null when the attribute is missing. For right-to-left languages the text is
	/// converted with a wrap width of the content or window width minus the label style's
	/// horizontal padding.
	/// </summary>
	public virtual string GetNodeAttribute(XMLNode node, string attributeName, bool RTLize)
	{
		string result = null;
		if (node.HasAttribute(attributeName))
		{
			if (k.data.IsRightToLeft())
			{
				int wrapWidth = ((contentWidth > 0) ? contentWidth : width) - ((labelStyle != null) ? labelStyle.padding.horizontal : 0);
				result = kConverter.TextToRTL(node.attributes[attributeName], wrapWidth, (labelStyle != null) ? labelStyle : new GUIStyle("label"), GetType().Name + node.attributes[attributeName]);
			}
			else
			{
				result = node.attributes[attributeName];
			}
		}
		return result;
	}

	public virtual void LoadXMLData()
	{
		int contentNodeIndex = 0;
		int monthIndex = 0;
		if (kData.language.dataXML != null)
		{
			rootNode = kData.language.dataXML;
			textData = new WindowEvszakokTextData[0];
			// Expects the node at xmlChildIndex to have at least five children: four content
			// nodes, each with a still child and a play child, followed by the months node.
			for (contentNodeIndex = 0; contentNodeIndex < 4; contentNodeIndex++)
			{
				WindowEvszakokTextData windowEvszakokTextData = new WindowEvszakokTextData();
				XMLNode contentNode = rootNode.children[xmlChildIndex].children[contentNodeIndex];
				windowEvszakokTextData.stillTitle = GetNodeAttribute(contentNode.children[0], "cim");
				windowEvszakokTextData.stillText = GetNodeAttribute(contentNode.children[0], "text");
				windowEvszakokTextData.playTitle = GetNodeAttribute(contentNode.children[1], "cim");
				windowEvszakokTextData.playText = GetNodeAttribute(contentNode.children[1], "text");
				textData = textData.Concat(new WindowEvszakokTextData[1]
				{
					windowEvszakokTextData
				}).ToArray();
			}
			XMLNode monthsNode = rootNode.children[xmlChildIndex].children[4];
			monthString = GetNodeAttribute(monthsNode, "text");
			monthData = new WindowEvszakokMonthData[0];
			for (monthIndex = 0; monthIndex < monthsNode.children.Length; monthIndex++)
			{
				WindowEvszakokMonthData windowEvszakokMonthData = new WindowEvszakokMonthData();
				windowEvszakokMonthData.name = GetNodeAttribute(monthsNode.children[monthIndex], "month");
				windowEvszakokMonthData.dayCount = Convert.ToInt32(GetNodeAttribute(monthsNode.children[monthIndex], "nolang_days"));
				monthData = monthData.Concat(new WindowEvszakokMonthData[1]
				{
					windowEvszakokMonthData
				}).ToArray();
			}
		}
	}

	public override void Update()
	{
		base.Update();
		if (contentIndex != lastContentIndex)
		{
			LoadXMLData();
			lastContentIndex = contentIndex;
		}
		if ((bool)anim)
		{
			stillMode = false;
			float time = anim[anim.clip.name].time;
			float length = anim[anim.clip.name].length;
			int day = getDayByTime(time, length);
			// The day from getDayByTime is shifted by 79 and wrapped past 365: day 1 becomes 80,
			// and day 300 becomes 379 - 365 = 14.
			int dayShift = 79;
			if (day + dayShift > 365)
			{
				day = day + dayShift - 365;
			}
			else
			{
				day += dayShift;
			}
			// While the animation is paused on one of these shifted days, the still texts are
			// shown instead of the play texts.
			if (anim[anim.clip.name].speed == 0f && (day == 79 || day == 80 || day == 173 || day == 266 || day == 356))
			{
				stillMode = true;
			}
			int monthEndDay = 0;
			for (int i = 0; i < monthData.Length; i++)
			{
				int dayCount = monthData[i].dayCount;
				monthEndDay += dayCount;
				// The first month whose running total reaches the day contains it: with counts 31,
				// 28, 31 and day 40, the total 59 is reached in the second month, giving 28 - (59
				// - 40) = 9. If no month reaches the day, currentDate keeps its previous value.
				if (monthEndDay >= day)
				{
					int dayOfMonth = dayCount - (monthEndDay - day);
					string name = monthData[i].name;
					if (k.data.IsRightToLeft())
					{
						currentDate = "." + dayOfMonth + " " + name + " " + monthString;
						break;
					}
					currentDate = monthString + " " + name + " " + dayOfMonth + ".";
					break;
				}
			}
		}
		if (stillMode)
		{
			title = textData[contentIndex].stillTitle;
			label = textData[contentIndex].stillText;
		}
		else
		{
			title = textData[contentIndex].playTitle;
			label = textData[contentIndex].playText;
			label += "\n\n";
			label += currentDate;
		}
		if (title != lastTitle)
		{
			if ((bool)guiHierarchyWindowEvszakok)
			{
				guiHierarchyWindowEvszakok.SetTitle(title);
			}
			lastTitle = title;
		}
		if (label != lastLabel)
		{
			if ((bool)guiHierarchyWindowEvszakok)
			{
				guiHierarchyWindowEvszakok.SetMonthString(label);
			}
			lastLabel = label;
		}
	}

	private int getDayByTime(float currentTime, float maxTime)
	{
		// A time within 0.001 of the clip length is treated as 0, giving day 1; otherwise the day
		// is ceil(time / (length / 364)) + 1, so length 10 and time 5 give 182 + 1 = 183.
		if (currentTime >= maxTime - 0.001f)
		{
			currentTime = 0f;
		}
		return Mathf.CeilToInt(currentTime / (maxTime / 364f)) + 1;
	}

	public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
	{
		base.SetGUIHierarchyWindow(_guiHierarchyWindow);
		guiHierarchyWindowEvszakok = (GUIHierarchyWindowEvszakok)(object)_guiHierarchyWindow;
	}

	public override Type GetGUIHierarchyWindowType()
	{
		return typeof(GUIHierarchyWindowEvszakok);
	}
}
