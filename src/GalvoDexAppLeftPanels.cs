/*
 * MonoBehaviour whose only field is a string hidden from the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class GalvoDexAppLeftPanels : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

}
