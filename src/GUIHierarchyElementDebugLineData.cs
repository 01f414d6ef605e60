/*
 * Holds a coloured line segment whose two ends can be set together or one at a time by line type,
 * with Vector3.zero read as an unset end.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class GUIHierarchyElementDebugLineData
{
  public Vector3 from = Vector3.zero;
  public Vector3 to = Vector3.zero;
  public Color color;

  public GUIHierarchyElementDebugLineData(Vector3 from, Vector3 to, Color color)
  {
    this.from = from;
    this.to = to;
    this.color = color;
  }

  public GUIHierarchyElementDebugLineData(Vector3 position, GUIHierarchyElementDebugLineType type, Color color)
  {
    SetPosition(position, type, color);
  }

  virtual public bool IsPositionSet(Vector3 position, GUIHierarchyElementDebugLineType type)
  {
    if (type == GUIHierarchyElementDebugLineType.From)
    {
      // An end placed exactly at the origin therefore reports as not set.
      return this.from != Vector3.zero;
    }
    if (type == GUIHierarchyElementDebugLineType.To)
    {
      return this.to != Vector3.zero;
    }

    return false;
  }

  virtual public void SetPosition(Vector3 position, GUIHierarchyElementDebugLineType type, Color color)
  {
    if (type == GUIHierarchyElementDebugLineType.From)
    {
      this.from = position;
    }
    if (type == GUIHierarchyElementDebugLineType.To)
    {
      this.to = position;
    }

    // The colour is replaced on every call; a type other than From or To changes only the colour.
    this.color = color;
  }

}
