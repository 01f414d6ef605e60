/*
 * Component with no behaviour that only carries a hidden serialized string.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CreateTools : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties = "";
    
    
}
