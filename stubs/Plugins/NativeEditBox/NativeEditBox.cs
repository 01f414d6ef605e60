// Stand-in for the native edit box plug-in: a component beside the engine's InputField that puts a
// native text box over it on phones. There is no native text box here, so the text lives in the
// InputField on the same object (or in the component itself where there is none); focus, visibility
// and the rectangle that the native box would cover are kept as state, and activating the box
// activates the InputField.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NativeEditBox : MonoBehaviour
{
    string ownText = "";
    bool focused;
    bool visible = true;
    RectTransform nativeRect;

    public string text
    {
        get
        {
            InputField input = GetComponent<InputField>();
            return input != null ? input.text : ownText;
        }
        set
        {
            InputField input = GetComponent<InputField>();
            if (input != null) input.text = value;
            else ownText = value;
        }
    }

    public void SetTextNative(string newText) => text = newText;

    public void SetFocus(bool focus) => focused = focus;

    public void SetVisible(bool show) => visible = show;

    public void SetRectNative(RectTransform rect) => nativeRect = rect;

    public IEnumerator ActivateInputField()
    {
        focused = true;
        InputField input = GetComponent<InputField>();
        if (input != null) input.ActivateInputField();
        yield break;
    }
}
