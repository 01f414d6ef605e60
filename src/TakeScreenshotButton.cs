using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// This script is responsible for taking a screenshot, either cropped to the
/// application box or of the full screen, and for leaving the screenshot mode.
/// </summary>
[Serializable]
public class TakeScreenshotButton : MonoBehaviour
{
    /// <summary>Do not edit this value!</summary>
    [HideInInspector]public String additionalProperties;

    /// <summary>Canvas scale factor</summary>
    public CanvasScaler canvasScaler;

    /// <summary>Screenshot panel</summary>
    public GameObject screenshotPanel;

    /// <summary>Screenshot crop interface manager</summary>
    public ScreenshotCropInterfaceManager screenshotCropInterfaceManager;

    /// <summary>Cropping rectangle</summary>
    private Rect cropRect;

    /// <summary>Scale factor</summary>
    private float scaleFactor;

    public virtual void ShowScreenshotUI()
    {
        screenshotPanel.SetActive(true);
    }

    public virtual void CallTakeScreenshot(int isCropped)
    {
        screenshotPanel.SetActive(false);
        TakeScreenshot(isCropped);
    }

    public virtual void ExitScreenshotMode()
    {
        k.control.SetScreenshot(false);
    }

    /// <summary>
    /// This method calls the screenshotTool CreateAndSendScreenshot() method to take a screenshot,
    /// then resets the application box and leaves the screenshot mode.
    /// </summary>
    /// <param name="isCropped">Greater than zero, if the screenshot is cropped to the application box</param>
    public virtual void TakeScreenshot(int isCropped)
    {
        if (scaleFactor != canvasScaler.scaleFactor)
        {
            scaleFactor = canvasScaler.scaleFactor;
        }

        // Screenshot will be cropped
        if (isCropped > 0)
        {
            Rect cropRect = new Rect(
            screenshotCropInterfaceManager.rectTransform.offsetMin.x * scaleFactor,
            screenshotCropInterfaceManager.rectTransform.offsetMin.y * scaleFactor,
            screenshotCropInterfaceManager.rectTransform.sizeDelta.x * scaleFactor,
            screenshotCropInterfaceManager.rectTransform.sizeDelta.y * scaleFactor);

            StartCoroutine(k.screenshotTool.CreateAndSendScreenshot(cropRect));
        }
        // Screenshot will not be cropped
        else
            StartCoroutine(k.screenshotTool.CreateAndSendScreenshot());

        // Disable fullscreen
        k.screenshotTool.DisableFullscreenMode();

        // Reset screenshot crop interface manager position and size
        screenshotCropInterfaceManager.ResetRect();

        // Disable screenshot mode
        k.control.SetScreenshot(false);
    }
}
