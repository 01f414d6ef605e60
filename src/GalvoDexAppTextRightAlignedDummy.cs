/*
 * Serializable component holding only a hidden additionalProperties string.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppTextRightAlignedDummy : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;
}
