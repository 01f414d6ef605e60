/*
 * A serializable pair of key and value strings, both set by the constructor.
 */
using System;

[Serializable]
public class ParameterObject
{
    #region Constructors
    public ParameterObject(string k, string v)
    {
        key = k;
        value = v;
    }

    #endregion

    #region Variables
    public string key;
    public string value;
    #endregion
}
