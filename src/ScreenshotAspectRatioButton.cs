using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This script is responsible for changing the aspect ratio of the screenshot application box.
/// </summary>
[Serializable]
public class ScreenshotAspectRatioButton : MonoBehaviour, IPointerClickHandler
{
    /// <summary>Do not edit this value!</summary>
    [HideInInspector] public String additionalProperties;

    /// <summary>Aspect ratio width value</summary>
    public float widthRatio;

    /// <summary>Aspect ratio height value</summary>
    public float heightRatio;

    // ScreenshotCropInterfaceManager, which stores the include the AspectRatioFitter
    public ScreenshotCropInterfaceManager screenshotCropInterfaceManager;

    /// <summary>
    /// Signals when the button is clicked.
    /// </summary>
    /// <param name="pointerEventData">The pointer where the button got clicked</param>
    public virtual void OnPointerClick(PointerEventData pointerEventData)
    {
        if (pointerEventData.button == PointerEventData.InputButton.Left)
        {
            screenshotCropInterfaceManager.SetRatio(widthRatio, heightRatio);
        }
    }
}
