using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This class is responsible for changing the skin for the screenshot interface
/// </summary>
[Serializable]
public class ChangeSkinButton : MonoBehaviour, IPointerClickHandler
{
    /// <summary>Do not edit this value!</summary>
    [HideInInspector] public String additionalProperties;

    /// <summary>The default skin is active by default</summary>
    public bool isDefaultSkin = true;

    // Screenshot skin changer
    public ScreenshotSkinChanger screenshotSkinChanger;

    /// <summary>
    /// Singals when the button is clicked.
    /// </summary>
    /// <param name="pointerEventData">The pointer where the button got clicked</param>
    public virtual void OnPointerClick(PointerEventData pointerEventData)
    {
        if (pointerEventData.button == PointerEventData.InputButton.Left)
        {
            isDefaultSkin = !isDefaultSkin; // Change the chosen skin

            screenshotSkinChanger.ChangeSkin(isDefaultSkin);
        }
    }

    /// <summary>
    ///  Changes the skin accordingly when the 'skin changed event' is being triggered
    /// </summary>
    /// <param name="_params">Parameter object</param>
    public virtual void OnSkinChanged(object[] _params)
    {
        object skinId = _params[0];

        screenshotSkinChanger.ChangeSkin(k.skinManager.GetCurrentSkinBaseId() == "Default");
    }
}
