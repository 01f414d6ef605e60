/*
 * Holds one string identifier as plain data with no behavior.
 */
using UnityEngine;

/// <summary>
/// Lets Unity serialize instances stored as fields of serialized objects.
/// </summary>
[System.Serializable]
public class ButtonCaseGlobalState
{
    public string id;
}
