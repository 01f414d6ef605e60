/*
 * A MonoBehaviour holding one string hidden from the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class GalvoDexAppStructs : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;
}
