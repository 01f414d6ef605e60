/*
 * Serializable pairing of a Unity UI InputField with an integer length.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets Unity save instances and show them in the Inspector.
/// </summary>
[System.Serializable]
public class BookCodeFieldStruct
{
    public InputField field;
    public int fieldLength;

    public BookCodeFieldStruct () { }
}
