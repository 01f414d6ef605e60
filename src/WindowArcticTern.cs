/*
 * Shows a month-and-day label that follows an animation. It turns animation time into a day of the
 * year, and that day into a localized date string. LoadXMLData reads the title, the header text
 * and each month's name and day count from the language XML node at xmlChildIndex. It then builds
 * four keyframes, each pairing a day of the year with an animation time. Each frame, Update
 * samples the animations, interpolates the day between the surrounding keyframes and passes the
 * date to the optional hierarchy window. Content draws the label and resizes the window to fit it.
 */
using System;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class WindowArcticTern : kWindow
{
	public WindowArcticTernMonthData[] monthData = new WindowArcticTernMonthData[0];
    public WindowArcticTernAnimationData[] animData = new WindowArcticTernAnimationData[0];

    public int xmlChildIndex;
    public Animation anim;
    public Animation animLinear;
    public string monthString;
    public int currentDayCount;
    public string currentDate;

    private string[] twistedDates = new string[] { "en", "tr" };
    private XMLNode rootNode;

    protected GUIHierarchyWindowArcticTern guiHierarchyWindowArcticTern = null;

    /// <summary>
    /// Sums the day counts of the months before monthIndex (1-based) and adds dayIndex. With a
    /// 31-day January and a 28-day February, GetDayCount(3, 5) gives 31+28+5 = 64. With no months
    /// loaded, the result is just dayIndex.
    /// </summary>
    public virtual int GetDayCount(int monthIndex, int dayIndex)
    {
        var i = 0;
        var count = 0;

        for (i = 0; i < monthData.Length; i++)
        {
            if (i + 1 >= monthIndex)
            {
                break;
            }
            count += monthData[i].dayCount;
        }
        count += dayIndex;

        return count;
    }

    public virtual string GetCurrentDate(int dayCount)
    {
        var i = 0;
        var result = "";
        var newDayCount = dayCount;

        // Subtracts whole months until the remainder fits. With the months above, day 64 yields
        // day 5 of the third month. A day count past the last month leaves the result empty.
        for (i = 0; i < monthData.Length; i += 1)
        {
            if (newDayCount > monthData[i].dayCount)
            {
                newDayCount -= monthData[i].dayCount;
            }
            else
            {
                // Languages listed in twistedDates put the day number first; all others put the
                // month name first and end the number with a period.
                if (IsStringInArray(kGlobals.languageId, twistedDates))
                {
                    result = newDayCount + " " + monthData[i].name;
                }
                else
                {
                    result = monthData[i].name + " " + newDayCount + ".";
                }
                break;
            }
        }

        return result;
    }

    public virtual bool IsStringInArray(string s, string[] array)
    {
        var i = 0;

        for (i = 0; i < array.Length; i += 1)
        {
            if (s == array[i])
            {
                return true;
            }
        }

        return false;
    }

    public virtual void InitAnimationData()
    {
        animData = new WindowArcticTernAnimationData[0];

        // Keyframe times rise from first to last, which the segment search needs. The day counts
        // wrap past the year end between the second and third entries.
        animData = animData.Concat(new WindowArcticTernAnimationData[] { new WindowArcticTernAnimationData(GetDayCount(8, 15), 0) }).ToArray();
        animData = animData.Concat(new WindowArcticTernAnimationData[] { new WindowArcticTernAnimationData(GetDayCount(11, 30), 6.09f) }).ToArray();
        animData = animData.Concat(new WindowArcticTernAnimationData[] { new WindowArcticTernAnimationData(GetDayCount(4, 8), 7.28f) }).ToArray();
        animData = animData.Concat(new WindowArcticTernAnimationData[] { new WindowArcticTernAnimationData(GetDayCount(5, 30), 11.55f) }).ToArray();
    }

    public virtual int GetCurrentDayCount(Animation anim)
    {
        var i = 0;
        var time = anim[anim.clip.name].time;
        // The linear animation's time is rescaled to the main clip's length, so keyframe times are
        // measured on the main clip's time scale.
        var time2 = animLinear[animLinear.clip.name].time * (anim[anim.clip.name].length / animLinear[animLinear.clip.name].length);
        var animD1 = 0;
        var animD2 = 0;
        var diff = 0.0f;

        // Finds the segment whose time range contains time2, with an exclusive start and inclusive
        // end. If none does, both indexes stay 0 and diff stays 0, which gives the first
        // keyframe's day.
        for (i = 0; i < animData.Length - 1; i += 1)
        {
            if (time2 > animData[i].animTime && time2 <= animData[i + 1].animTime)
            {
                animD1 = i;
                animD2 = i + 1;
                diff = (time2 - animData[animD1].animTime) / (animData[animD2].animTime - animData[animD1].animTime);
                break;
            }
        }

        // A segment whose end day is smaller than its start day crosses the year end, so the end
        // is shifted by 365 and the result wrapped. Halfway from day 334 to day 98 gives Lerp(334,
        // 463, 0.5) = 398.5, which wraps to 33.
        if (animData[animD2].dayCount < animData[animD1].dayCount)
        {
            return Mathf.FloorToInt(Mathf.Lerp(animData[animD1].dayCount, animData[animD2].dayCount + 365, diff) % 365);
        }
        else
        {
            return Mathf.FloorToInt(Mathf.Lerp(animData[animD1].dayCount, animData[animD2].dayCount, diff));
        }
    }

    public override void Update()
    {
        base.Update();

        if (anim)
        {
            currentDayCount = GetCurrentDayCount(anim);
            currentDate = GetCurrentDate(currentDayCount);
            if (guiHierarchyWindowArcticTern != null)
            {
                guiHierarchyWindowArcticTern.SetCurrentDate(currentDate);
            }
        }
    }

    public override void Content(Rect rect, bool isRTL, Event eventReference)
    {
        var labelHeight = 0.0f;
        var dateLabelRect = new Rect();

        var contentStyle = new GUIStyle("Window Data Content");
        var dateLabelStyle = new GUIStyle("label");
        dateLabelStyle.alignment = TextAnchor.UpperCenter;

        var labelText = monthString + "\n" + currentDate;

        // Height is measured at the full content width so the two-line label wraps as it will be
        // drawn. The window is then resized to that height plus the content style's top and bottom
        // padding.
        labelHeight= dateLabelStyle.CalcHeight(new GUIContent(labelText), rect.width);
        dateLabelRect = new Rect(0, contentStyle.padding.top, rect.width, labelHeight);
        GUI.Label(dateLabelRect, labelText, dateLabelStyle);

        ResizeToContentSize(
            Mathf.FloorToInt(rect.width),
            Mathf.FloorToInt(dateLabelRect.height + contentStyle.padding.top + contentStyle.padding.bottom)
        );
    }

    public virtual void Start()
    {
        LoadXMLData();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        LoadXMLData();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        k.textToSpeech.StopAudio(GetType().ToString());
    }

    public override void OnLanguageChanged(object[] _params)
    {
        LoadXMLData();
    }

    public virtual string GetNodeAttribute(XMLNode node, string attributeName)
    {
        return GetNodeAttribute(node, attributeName, false);
    }

    public virtual string GetNodeAttribute(XMLNode node, string attributeName, bool RTLize)
    {
        // Returns null when the attribute is missing. In right-to-left mode the value is
        // converted, using the type name plus the raw value as the cache key.
        var r = (string)null;
        if (node.HasAttribute(attributeName))
        {
            if (k.data.IsRightToLeft())
            {
                r = kConverter.TextToRTL(node.attributes[attributeName], GetType().Name + node.attributes[attributeName]);
            }
            else
            {
                r = node.attributes[attributeName];
            }
        }
        return r;
    }

    public virtual void LoadXMLData()
    {
        var i = 0;

        if (kData.language.dataXML != null) {
            rootNode = kData.language.dataXML;
            var dataNode = rootNode.children[xmlChildIndex];
            title = GetNodeAttribute(dataNode, "title");
            rawTitle = dataNode.attributes["title"];
            if (guiHierarchyWindowArcticTern != null)
            {
                guiHierarchyWindowArcticTern.SetTitle(title);
            }

            monthString = GetNodeAttribute(dataNode, "text");
            if (guiHierarchyWindowArcticTern != null)
            {
                guiHierarchyWindowArcticTern.SetMonthString(monthString);
            }

            monthData = new WindowArcticTernMonthData[0];
            for (i = 0; i < dataNode.children.Length; i += 1)
            {
                var md = new WindowArcticTernMonthData();
                md.name = GetNodeAttribute(dataNode.children[i], "month");
                // Day counts come from the nolang_days attribute; a missing attribute gives null,
                // which Convert.ToInt32 turns into 0.
                md.dayCount = System.Convert.ToInt32(GetNodeAttribute(dataNode.children[i], "nolang_days"));
                monthData = monthData.Concat(new WindowArcticTernMonthData[] { md }).ToArray();
            }

            // Keyframes are rebuilt after the months because their day counts are computed from
            // monthData.
            InitAnimationData();
        }
    }

    public override void SetGUIHierarchyWindow(GUIHierarchyWindow _guiHierarchyWindow)
    {
        base.SetGUIHierarchyWindow(_guiHierarchyWindow);

        // The cast requires the passed window to be of the type returned by
        // GetGUIHierarchyWindowType.
        guiHierarchyWindowArcticTern = (GUIHierarchyWindowArcticTern)_guiHierarchyWindow;
    }

    public override System.Type GetGUIHierarchyWindowType()
    {
        return typeof(GUIHierarchyWindowArcticTern);
    }
}
