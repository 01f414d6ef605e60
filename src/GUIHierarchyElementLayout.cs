/*
 * Layout settings for groups and elements, including right-to-left variants. The RTL padding and
 * child alignment of a group are derived lazily from the left-to-right values each time they are
 * read, unless they were set explicitly. Element sizes default to -1.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyElementLayoutGroupSettings
{
  public float spacing;
  public RectOffset padding;
  public bool paddingMirror;
  public RectOffset fixPadding;
  public TextAnchor childAlignment;
  public bool childAlignmentMirror;
  public bool childForceExpandWidth;
  public bool childForceExpandHeight;
  public bool testMode;
  /// <summary>
  /// These RTL fields change only through the setters, which also turn mirroring off, or through
  /// the lazy derivation in the getters.
  /// </summary>
  private RectOffset paddingRTL;
  private TextAnchor childAlignmentRTL;

  public GUIHierarchyElementLayoutGroupSettings()
  {
    spacing = 0;
    paddingMirror = true;
    childAlignment = TextAnchor.UpperLeft;
    childAlignmentMirror = false;
    childAlignmentRTL = TextAnchor.UpperLeft;
    childForceExpandWidth = false;
    childForceExpandHeight = false;
  }

  virtual public void SetPaddingRTL(RectOffset _paddingRTL)
  {
    paddingRTL = _paddingRTL;
    paddingMirror = false;
  }

  virtual public RectOffset GetPaddingRTL()
  {
    if (paddingRTL == null)
    {
      this.paddingRTL = new RectOffset(0, 0, 0, 0);
    }
    if (padding != null)
    {
      // The RTL padding is rebuilt whenever mirroring is on, or when the stored RTL padding is all
      // zeros and so counts as unset. Mirroring swaps left and right: padding (10,4,2,2) becomes
      // (4,10,2,2). Without mirroring, an all-zero RTL padding is replaced by the padding object
      // itself, and when padding is null the stored or all-zero value is returned.
      if ((this.paddingRTL.left == 0 && this.paddingRTL.right == 0 && this.paddingRTL.top == 0 && this.paddingRTL.bottom == 0) || paddingMirror)
      {
        if (paddingMirror)
        {
          paddingRTL = new RectOffset(padding.right, padding.left, padding.top, padding.bottom);
        }
        else
        {
          paddingRTL = padding;
        }
      }
    }
    return paddingRTL;
  }

  virtual public void SetChildAlignmentRTL(TextAnchor _childAlignmentRTL)
  {
    childAlignmentRTL = _childAlignmentRTL;
    childAlignmentMirror = false;
  }

  virtual public TextAnchor GetChildAlignmentRTL(GUIHierarchyElement hierarchyElement)
  {
    // UpperLeft serves as the unset marker, so an explicitly set UpperLeft RTL alignment is
    // overwritten by childAlignment. hierarchyElement is used only when mirroring.
    if (childAlignmentRTL == TextAnchor.UpperLeft || childAlignmentMirror)
    {
      if (childAlignmentMirror)
      {
        childAlignmentRTL = hierarchyElement.MirrorTextAnchor(childAlignment);
      }
      else
      {
        childAlignmentRTL = childAlignment;
      }
    }
    return childAlignmentRTL;
  }
}

[System.Serializable]
public class GUIHierarchyElementLayoutElementSettings
{
  public bool ignoreLayout;
  public bool forcePixelValue;
  /// <summary>
  /// -1 is the default for every size, and the constructor resets the same values.
  /// </summary>
  public float minWidth = -1;
  public float minHeight = -1;
  public float preferredWidth = -1;
  public float preferredHeight = -1;
  public float flexibleWidth = -1;
  public float flexibleHeight = -1;

  public GUIHierarchyElementLayoutElementSettings()
  {
    ignoreLayout = false;
    minWidth = -1;
    minHeight = -1;
    preferredWidth = -1;
    preferredHeight = -1;
    flexibleWidth = -1;
    flexibleHeight = -1;
    forcePixelValue = false;
  }
}
