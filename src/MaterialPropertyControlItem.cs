using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic; // required to use Lists

// note that the "Serializable" attribute is CRITICAL!
[System.Serializable]
public class MaterialPropertyControlItem
{

  // this string is editable/visible from the editor
  public string AniMatCurveComment = "";

  /// <summary>
  /// Plain serialized data with no logic. Ids and indices are stored as given, with no range
  /// checks.
  /// </summary>
  public int curveID;
  
  // refers to a material we want to change in the editor
  public int materialID;
  
  public int materialPropertyPropActiveItem;
  public string materialPropertyName = "";
  public int materialPropertyTypeActiveItem;
  public bool AniMatCurveEnabled = true;
  public string materialPropertyType = "";

}
