/*
 * Holds a GalvoDexAppTextElement reference, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GalvoDexAppTextItem : MonoBehaviour {
    [HideInInspector]
    public string additionalProperties;
    public GalvoDexAppTextElement element;
}
