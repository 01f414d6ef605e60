using UnityEngine;

/// <summary>
/// The parameter of the app's text processing calls (ProcessTextsAfterScaling, ScaleSimpleTexts):
/// the object whose Text components are processed, the factor their font sizes are scaled by, and
/// whether the one image beside a text is scaled with it.
/// </summary>
[System.Serializable]
public class ProccesTextParameterObject
{
    public GameObject obj;
    public float divider = 1f;
    public bool scaleMatchingImage = false;
}
