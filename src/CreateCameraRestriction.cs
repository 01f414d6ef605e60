/*
 * Edit-mode MonoBehaviour whose only member is a hidden serialized string.
 */
using UnityEngine;
using System;

#region Class CreateCameraRestriction
[System.Serializable]
[ExecuteInEditMode]
public class CreateCameraRestriction : MonoBehaviour
{
    #region External Variables
    [HideInInspector] public string additionalProperties;
    #endregion
}
#endregion
