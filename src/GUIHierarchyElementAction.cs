/*
 * Serializable data describing an action on a hierarchy element: a name, a type, a state, a
 * function name and a parameter holder. Each parameter constructor fills one kind of parameter (an
 * object array, a position, or a clip with a transition duration) and leaves the other fields at
 * their defaults.
 */
using UnityEngine;

[System.Serializable]
public class GUIHierarchyElementActionParameterData
{

  public object[] _params;
  public Vector2 position;
  public AnimationClip animationClip;
  public float transitionDuration;

  public GUIHierarchyElementActionParameterData(object[] _params)
  {
    this._params = _params;
  }

  public GUIHierarchyElementActionParameterData(Vector2 _position)
  {
    this.position = _position;
  }

  public GUIHierarchyElementActionParameterData(AnimationClip _animationClip, float _transitionDuration)
  {
    this.animationClip = _animationClip;
    this.transitionDuration = _transitionDuration;
  } 

}

[System.Serializable]
public class GUIHierarchyElementActionData
{
  public string name;
  public GUIHierarchyElementActionDataType type;
  public GUIHierarchyElementActionDataState state;
  public GUIHierarchyElementActionParameterData parameter;
  public string functionName;
}
