/*
 * Once, at Start, resizes a rect so the Text on this object fits. If either side of sizeDelta is
 * below the text's preferred width or height, both sides are set to the preferred size, which can
 * also shrink the other side. When rectOverride is assigned, that rect is resized instead of this
 * object's own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PreferedSizeFitter : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties;

    private readonly Vector2 _spacing = Vector2.zero;
    public RectTransform rectOverride;

    private void Start()
    {
        var rt = GetComponent<RectTransform>();

        if (rectOverride != null)
        {
            rt = rectOverride;
        }
        Text txt = GetComponent<Text>();

        if (rt.sizeDelta.x < txt.preferredWidth || rt.sizeDelta.y < txt.preferredHeight)
        {
            rt.sizeDelta = new Vector2(txt.preferredWidth + _spacing.x, txt.preferredHeight + _spacing.y);
        }
    }
}
