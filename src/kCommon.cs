/*
 * Unity component base that carries one inspector-hidden string, followed by three serializable
 * value holders: a width and height pair, an x and y position that can also be built from a
 * Vector2, and integer offsets per rectangle side. Each parameterless constructor delegates with
 * zeros.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Teltatix Assets NG/Base Classes/Common")]
public class kCommon: MonoBehaviour {
  #region kAssetsNGMaker Related Stuff

  [HideInInspector]
  public string additionalProperties;

  #endregion
}

[System.Serializable]
public class SizeStruct {
  public float width;
  public float height;
  
  public SizeStruct(float _width, float _height) {
    width = _width;
    height = _height;
  }
  
  public SizeStruct():this(0, 0) {
  }
}

[System.Serializable]
public class ClickPosition {
  public float x;
  public float y;
  
  public ClickPosition(float _x, float _y) {
    x = _x;
    y = _y;
  }
  
  public ClickPosition(Vector2 position) {
    x = position.x;
    y = position.y;
  }
  
  public ClickPosition():this(0, 0) {
  }
}

[System.Serializable]
public class RectSideOffset {
  [HideInInspector]
  public int horizontal;
  [HideInInspector]
  public int vertical;
  public int left;
  public int right;
  public int top;
  public int bottom;
  
  public RectSideOffset(int _left, int _right, int _top, int _bottom) {
    left = _left;
    right = _right;
    top = _top;
    bottom = _bottom;
    
    // horizontal and vertical are sums fixed at construction and are not recomputed if a side
    // changes later; sides (2, 3, 4, 5) give 5 and 9.
    horizontal = left + right;
    vertical = top + bottom;
  }
  
  public RectSideOffset():this(0, 0, 0, 0) {
  }
}
