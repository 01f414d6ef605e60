/*
 * Sorts Unity TextAnchor values into vertical groups (upper, middle, lower) and horizontal groups
 * (left, center, right), and mirrors horizontal alignment for right-to-left layouts.
 * ConvertGUIElementAlignment goes through the single-group overload of CheckGUIElementAlignment,
 * which wraps the array overload. The image and text render data subclasses call the conversion
 * before drawing, so their styles follow the reading direction.
 */
using UnityEngine;

[System.Serializable]
public class GUIElementRenderData
{
    /// <summary>
    /// Swaps left and right while keeping the row, so MiddleLeft becomes MiddleRight when isRTL is
    /// true. Center anchors, and every anchor when isRTL is false, come back unchanged. The Upper,
    /// Middle and Lower checks together cover every left or right anchor.
    /// </summary>
    public virtual TextAnchor ConvertGUIElementAlignment(TextAnchor alignment, bool isRTL)
    {
        if (isRTL)
        {
            if (CheckGUIElementAlignment(alignment, GUIElementAlignment.Left))
            {
                if (CheckGUIElementAlignment(alignment, GUIElementAlignment.Upper))
                {
                    alignment = TextAnchor.UpperRight;
                }
                else if (CheckGUIElementAlignment(alignment, GUIElementAlignment.Middle))
                {
                    alignment = TextAnchor.MiddleRight;
                }
                else if (CheckGUIElementAlignment(alignment, GUIElementAlignment.Lower))
                {
                    alignment = TextAnchor.LowerRight;
                }
            }
            else if (CheckGUIElementAlignment(alignment, GUIElementAlignment.Right))
            {
                if (CheckGUIElementAlignment(alignment, GUIElementAlignment.Upper))
                {
                    alignment = TextAnchor.UpperLeft;
                }
                else if (CheckGUIElementAlignment(alignment, GUIElementAlignment.Middle))
                {
                    alignment = TextAnchor.MiddleLeft;
                }
                else if (CheckGUIElementAlignment(alignment, GUIElementAlignment.Lower))
                {
                    alignment = TextAnchor.LowerLeft;
                }
            }
        }

        return alignment;
    }
    /// <summary>
    /// Wraps one group in a one-element array, so both overloads share the same classification.
    /// </summary>
    public virtual bool CheckGUIElementAlignment(TextAnchor alignment, GUIElementAlignment check)
    {
        return CheckGUIElementAlignment(alignment, new GUIElementAlignment[] { check });
    }
    /// <summary>
    /// Returns true if the anchor belongs to any of the given groups. For example, {Right, Center}
    /// matches UpperRight and LowerCenter but not MiddleLeft, and an empty array gives false.
    /// </summary>
    public virtual bool CheckGUIElementAlignment(TextAnchor alignment, GUIElementAlignment[] check)
    {
        var r = false;
        foreach (var i in check)
        {
            // A group value that is not listed in this switch matches nothing.
            switch (i)
            {
                case GUIElementAlignment.Upper:
                    if (alignment == TextAnchor.UpperCenter ||
                        alignment == TextAnchor.UpperLeft ||
                        alignment == TextAnchor.UpperRight)
                    {
                        r = true;
                    }
                    break;
                case GUIElementAlignment.Middle:
                    if (alignment == TextAnchor.MiddleCenter ||
                        alignment == TextAnchor.MiddleLeft ||
                        alignment == TextAnchor.MiddleRight)
                    {
                        r = true;
                    }
                    break;
                case GUIElementAlignment.Lower:
                    if (alignment == TextAnchor.LowerCenter ||
                        alignment == TextAnchor.LowerLeft ||
                        alignment == TextAnchor.LowerRight)
                    {
                        r = true;
                    }
                    break;
                case GUIElementAlignment.Left:
                    if (alignment == TextAnchor.UpperLeft ||
                        alignment == TextAnchor.MiddleLeft ||
                        alignment == TextAnchor.LowerLeft)
                    {
                        r = true;
                    }
                    break;
                case GUIElementAlignment.Center:
                    if (alignment == TextAnchor.UpperCenter ||
                        alignment == TextAnchor.MiddleCenter ||
                        alignment == TextAnchor.LowerCenter)
                    {
                        r = true;
                    }
                    break;
                case GUIElementAlignment.Right:
                    if (alignment == TextAnchor.UpperRight ||
                        alignment == TextAnchor.MiddleRight ||
                        alignment == TextAnchor.LowerRight)
                    {
                        r = true;
                    }
                    break;
            }

            // Stops at the first matching group, since a later group cannot turn the result back
            // to false.
            if (r)
            {
                break;
            }
        }
        return r;
    }
}
