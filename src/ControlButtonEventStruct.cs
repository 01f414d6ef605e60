/*
 * Serializable pairing of a button id with GameObjects, both starting empty rather than null.
 */
using System;
using UnityEngine;

[Serializable]
public class ControlButtonEventStruct
{
    public string buttonId = "";
    public GameObject[] templateEvents = new GameObject[0];
}
