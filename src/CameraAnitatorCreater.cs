/*
 * Unity component that only stores one serialized string field.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class CameraAnitatorCreater : MonoBehaviour
{
    /// <summary>
    /// Hidden from the Inspector but still saved with the component.
    /// </summary>
    [HideInInspector]
    public string additionalProperties;
}
