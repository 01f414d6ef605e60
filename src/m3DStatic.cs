using System;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static helpers of the app's screens: finding objects by name, small array operations, text
/// fitting and the app's outward actions (feedback, share, rating). app.m3 can hold an instance,
/// but every member is static.
/// </summary>
[System.Serializable]
public class m3DStatic
{
    #region Objects

    /// <summary>
    /// Looks for an object by name anywhere in the scene, inactive ones included, so a hidden
    /// object can be found and shown. Returns null when there is none.
    /// </summary>
    public static GameObject FindObject(string name)
    {
        GameObject found = GameObject.Find(name);
        if (found != null)
        {
            return found;
        }
        foreach (Transform t in Resources.FindObjectsOfTypeAll<Transform>())
        {
            if (t.gameObject.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Looks for an object by name among all descendants of parent, inactive ones included.
    /// The parent itself is not a match. Returns null when there is none.
    /// </summary>
    public static GameObject FindObject(GameObject parent, string name)
    {
        foreach (Transform t in parent.GetComponentsInChildren<Transform>(true))
        {
            if (t != parent.transform && t.gameObject.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Direct children only, in sibling order, inactive ones and ones already marked for
    /// destruction included.
    /// </summary>
    public static GameObject[] GetChildGameObjects(GameObject parent)
    {
        GameObject[] children = new GameObject[parent.transform.childCount];
        for (int i = 0; i < children.Length; i++)
        {
            children[i] = parent.transform.GetChild(i).gameObject;
        }
        return children;
    }

    /// <summary>
    /// All descendants of parent (inactive ones included) whose name is name, or with
    /// partialMatch whose name contains it.
    /// </summary>
    public static GameObject[] GetChildGameObjectsByName(GameObject parent, string name, bool partialMatch)
    {
        GameObject[] result = new GameObject[0];
        foreach (Transform t in parent.GetComponentsInChildren<Transform>(true))
        {
            if (t == parent.transform)
            {
                continue;
            }
            if (partialMatch ? t.gameObject.name.Contains(name) : t.gameObject.name == name)
            {
                result = result.Concat(new GameObject[] { t.gameObject }).ToArray();
            }
        }
        return result;
    }

    /// <summary>
    /// The first object of the array with exactly this name, or null.
    /// </summary>
    public static GameObject GetObjectFromArrayByName(GameObject[] objects, string name)
    {
        foreach (GameObject o in objects)
        {
            if (o != null && o.name == name)
            {
                return o;
            }
        }
        return null;
    }

    public static void DestroyAllChildren(GameObject parent)
    {
        DestroyAllChildren(parent, 0, 0);
    }

    public static void DestroyAllChildren(GameObject parent, int keepFirst)
    {
        DestroyAllChildren(parent, keepFirst, 0);
    }

    /// <summary>
    /// Destroys the children of parent except the first keepFirst and the last keepLast ones.
    /// Destroy takes effect at the end of the frame, so the children are still counted until then.
    /// </summary>
    public static void DestroyAllChildren(GameObject parent, int keepFirst, int keepLast)
    {
        GameObject[] children = GetChildGameObjects(parent);
        for (int i = keepFirst; i < children.Length - keepLast; i++)
        {
            UnityEngine.Object.Destroy(children[i]);
        }
    }

    /// <summary>
    /// A new object with an animation component, for an animation that is not tied to a panel.
    /// </summary>
    public static GalvoDexAppAnimation CreateAnimationObject(string name)
    {
        return new GameObject(name).AddComponent<GalvoDexAppAnimation>();
    }

    /// <summary>
    /// Moves the anchors to the rect's current corners in its parent and zeroes the offsets, so
    /// the rect keeps its place and size but stretches with the parent from now on.
    /// </summary>
    public static void AnchorsToCorners(RectTransform rectTransform)
    {
        RectTransform parent = rectTransform.parent as RectTransform;
        if (parent == null)
        {
            return;
        }

        Rect parentRect = parent.rect;
        Vector2 anchorMin = new Vector2(rectTransform.anchorMin.x + rectTransform.offsetMin.x / parentRect.width,
            rectTransform.anchorMin.y + rectTransform.offsetMin.y / parentRect.height);
        Vector2 anchorMax = new Vector2(rectTransform.anchorMax.x + rectTransform.offsetMax.x / parentRect.width,
            rectTransform.anchorMax.y + rectTransform.offsetMax.y / parentRect.height);

        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }

    #endregion

    #region Arrays

    public static bool ArrayContains<T>(T[] array, T item)
    {
        return Array.IndexOf(array, item) > -1;
    }

    /// <summary>
    /// A new array without any element equal to item.
    /// </summary>
    public static T[] RemoveFromArray<T>(T[] array, T item)
    {
        return array.Where(element => !Equals(element, item)).ToArray();
    }

    /// <summary>
    /// A new array without the null elements, the others keeping their order.
    /// </summary>
    public static T[] CleanArray<T>(T[] array) where T : class
    {
        return array.Where(element => element != null).ToArray();
    }

    public static T[] ReverseArray<T>(T[] array)
    {
        return Enumerable.Reverse(array).ToArray();
    }

    /// <summary>
    /// Shuffles the stack's containers in place and returns the same stack.
    /// </summary>
    public static GalvoDex3DContainerStack RandomizeContainerStack(GalvoDex3DContainerStack stack)
    {
        GalvoDex3DContainer[] containers = stack.containers;
        for (int i = containers.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            GalvoDex3DContainer swap = containers[i];
            containers[i] = containers[j];
            containers[j] = swap;
        }
        return stack;
    }

    #endregion

    #region Strings

    /// <summary>
    /// Runs of spaces become one space and the ends are trimmed: " 3  7" gives "3 7".
    /// </summary>
    public static string TrimExtraSpaces(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return Regex.Replace(text, " {2,}", " ").Trim();
    }

    /// <summary>
    /// A full id is "sceneId#lexikonID": two non-empty parts around a single '#'.
    /// </summary>
    public static bool ValidateFullId(string fullId)
    {
        if (string.IsNullOrEmpty(fullId))
        {
            return false;
        }
        string[] parts = fullId.Split('#');
        return parts.Length == 2 && parts[0].Trim() != "" && parts[1].Trim() != "";
    }

    public static bool ValidateEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            return false;
        }
        return Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    /// <summary>
    /// "true" (any case) and "1" are true, everything else is false.
    /// </summary>
    public static bool StringToBoolean(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }
        string v = value.Trim().ToLower();
        return v == "true" || v == "1";
    }

    /// <summary>
    /// Rewrites a date such as "2024-05-31": localized gives the short date form of the current
    /// culture, otherwise year-month-day. Text that is not a date comes back unchanged.
    /// </summary>
    public static string FormatDate(string date, bool localized)
    {
        DateTime parsed;
        if (string.IsNullOrEmpty(date) || !DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
        {
            return date;
        }
        return localized ? parsed.ToString("d", CultureInfo.CurrentCulture) : parsed.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    #endregion

    #region Texts

    /// <summary>
    /// A GUIStyle with the field's font settings, for measuring text as the field would lay it out.
    /// </summary>
    public static GUIStyle GetDefaultStyle(Text field)
    {
        GUIStyle style = new GUIStyle();
        style.font = field.font;
        style.fontSize = field.fontSize;
        style.fontStyle = field.fontStyle;
        style.alignment = field.alignment;
        style.wordWrap = true;
        return style;
    }

    /// <summary>
    /// Right-to-left languages align left-aligned texts to the right; otherwise right-aligned
    /// texts go back to the left. Centred texts stay, so calling it again changes nothing.
    /// </summary>
    public static void RevereseTextAlignment(Text field)
    {
        bool rightToLeft = app.language.isRTL;
        switch (field.alignment)
        {
            case TextAnchor.UpperLeft:
                if (rightToLeft) field.alignment = TextAnchor.UpperRight;
                break;
            case TextAnchor.MiddleLeft:
                if (rightToLeft) field.alignment = TextAnchor.MiddleRight;
                break;
            case TextAnchor.LowerLeft:
                if (rightToLeft) field.alignment = TextAnchor.LowerRight;
                break;
            case TextAnchor.UpperRight:
                if (!rightToLeft) field.alignment = TextAnchor.UpperLeft;
                break;
            case TextAnchor.MiddleRight:
                if (!rightToLeft) field.alignment = TextAnchor.MiddleLeft;
                break;
            case TextAnchor.LowerRight:
                if (!rightToLeft) field.alignment = TextAnchor.LowerLeft;
                break;
        }
    }

    /// <summary>
    /// The text cut word by word from the end, with "...", until it fits the field's rect. Text
    /// that fits comes back unchanged.
    /// </summary>
    public static string FitTextToRectWithDots(string text, Text field)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        GUIStyle style = GetDefaultStyle(field);
        Rect rect = field.rectTransform.rect;
        if (TextFits(text, style, rect))
        {
            return text;
        }

        string[] words = text.Split(' ');
        for (int count = words.Length - 1; count > 0; count--)
        {
            string cut = string.Join(" ", words, 0, count).TrimEnd() + "...";
            if (TextFits(cut, style, rect))
            {
                return cut;
            }
        }
        return "...";
    }

    /// <summary>
    /// Lowers the field's font size until the text fits its rect and returns the text. The field
    /// keeps the new size.
    /// </summary>
    public static string FitTextToRectWithSize(string text, Text field)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        GUIStyle style = GetDefaultStyle(field);
        Rect rect = field.rectTransform.rect;
        int size = field.fontSize;
        while (size > 1 && !TextFits(text, style, rect))
        {
            size--;
            style.fontSize = size;
        }
        field.fontSize = size;
        return text;
    }

    private static bool TextFits(string text, GUIStyle style, Rect rect)
    {
        return style.CalcHeight(new GUIContent(text), rect.width) <= rect.height;
    }

    #endregion

    #region Outward actions

    /// <summary>
    /// Opens the mail client with a feedback message started, its subject taken from the app
    /// language.
    /// </summary>
    public static void SendFeedback()
    {
        Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(app.language.GetLanguageItem("feedback_header")));
    }

    /// <summary>
    /// Hands the app's promotion text to the mail client, the sharing that every platform has.
    /// </summary>
    public static void ShareApp()
    {
        Application.OpenURL("mailto:?body=" + Uri.EscapeDataString(app.language.GetLanguageItem("share_promo_text")));
    }

    /// <summary>
    /// Rating goes through the device's app store, and this platform has none, so it is only
    /// logged.
    /// </summary>
    public static void RateUsPlatformDependent()
    {
        RenderSharp.Debug.LogWarning("m3DStatic.RateUsPlatformDependent: no app store on this platform (" + Application.platform + ")");
    }

    #endregion
}
