/*
 * Pairs a bool result with a GameObject so one value carries both.
 */
using UnityEngine;
using System;


[System.Serializable]
public class ReturnStruct
{
    public bool value;
    public GameObject obj;
}
