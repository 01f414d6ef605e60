/*
 * Each time it is enabled, copies the font size of the assigned from Text onto its own Text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SetFieldSizeOnEnable : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    public Text from;

    public void OnEnable()
    {
        GetComponent<Text>().fontSize = from.fontSize;
    }
}
