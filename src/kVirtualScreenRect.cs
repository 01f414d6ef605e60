/*
 * Holds the pixel edges of a screen area and turns element sizes into positions inside it, either
 * as offsets from each edge or as centred coordinates.
 */
using UnityEngine;

/// @class kVirtualScreenRect
/// \brief Screen rectangle.

[System.Serializable]
public class VirtualScreenRect
{
    [HideInInspector]
    public int width;
    [HideInInspector]
    public int height;

    public int left;
    public int right;
    public int top;
    public int bottom;

    public VirtualScreenRect(int _left, int _right, int _top, int _bottom)
    {
        left = _left;
        right = _right;
        top = _top;
        bottom = _bottom;
        Update();
    }

    public VirtualScreenRect() : this(0, 0, 0, 0)
    {
    }
    /// <summary>
    /// Width and height are cached, so Update must be called again after any edge changes, or the
    /// centring methods use stale sizes.
    /// </summary>
    public virtual void Update()
    {
        width = Mathf.Abs(right - left);
        height = Mathf.Abs(bottom - top);
    }

    public virtual int Top(int elementHeight)
    {
        return top + elementHeight;
    }

    public virtual int Bottom(int elementHeight)
    {
        return bottom - elementHeight;
    }

    public virtual int Left(int elementWidth)
    {
        return left + elementWidth;
    }

    public virtual int Right(int elementWidth)
    {
        return right - elementWidth;
    }

    public virtual int HorzCenter(int elementWidth)
    {
        // Integer halves truncate: with left 0, width 101 and an element 50 wide, the result is 0
        // + (50 - 25) = 25.
        return left + ((width / 2) - (elementWidth / 2));
    }

    public virtual int VertCenter(int elementHeight)
    {
        return top + ((height / 2) - (elementHeight / 2));
    }
}
