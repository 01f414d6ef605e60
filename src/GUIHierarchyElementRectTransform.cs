/*
 * Data for positioning a RectTransform, together with an ordered list of hierarchy elements that
 * holds each element at most once.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GUIHierarchyElementRectTransformData
{
  public TextAnchor alignment;
  public TextAnchor pivotAlignment;
  public Vector2 size;
  public Vector2 anchorMin;
  public Vector2 anchorMax;
  public Vector2 offsetMin;
  public Vector2 offsetMax;
  public Vector2 pivot;
  public Vector2 sizeDelta;
  public Vector2 anchoredPosition;
  public Vector3 anchoredPosition3D;
  public Vector3 localEulerAngles;
  public Vector3 localScale;
  /// <summary>
  /// Only the two constructors set this to true.
  /// </summary>
  private bool initialized = false;

  public GUIHierarchyElementRectTransformData(TextAnchor alignment, Vector2 size)
  {
    this.alignment = alignment;
    this.size = size;
    this.initialized = true;
  }

  public GUIHierarchyElementRectTransformData(TextAnchor alignment, TextAnchor pivotAlignment, Vector2 size)
  {
    this.alignment = alignment;
    this.pivotAlignment = pivotAlignment;
    this.size = size;
    this.initialized = true;
  }

  virtual public bool IsInitialized()
  {
    return this.initialized;
  }

}

[System.Serializable]
public class GUIHierarchyElementRectTransformOrder
{
  public GUIHierarchyElement[] elements = new GUIHierarchyElement[0];

  virtual public void AddElement(GUIHierarchyElement element)
  {
    int i = 0;
    bool exists = false;
    // A linear scan with Unity's == finds an element already present; duplicates are ignored, and
    // the order of first addition is kept.
    for (i = 0; i < this.elements.Length; i++)
    {
      if (this.elements[i] == element) exists = true;
    }
    if (!exists) this.elements = this.elements.Concat(new GUIHierarchyElement[] { element }).ToArray();
  }
}
