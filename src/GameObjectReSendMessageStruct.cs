/*
 * Holds a method name and the argument array to pass with it, both stored as given.
 */
using System;

[System.Serializable]
public class GameObjectReSendMessageStruct {
  public string functionName;
  public object[] parameters;

  public GameObjectReSendMessageStruct(string _functionName, object[] _params) {
    functionName = _functionName;
    parameters = _params;
  }
}
