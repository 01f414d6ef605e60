using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This script calculates the delta of the mouse while draging and
/// manipulates the screenshot application box.
/// </summary>
[Serializable]
public class ScreenshotCropHandle : MonoBehaviour, IDragHandler
{
    /// <summary>Do not edit this value!</summary>
    [HideInInspector]public String additionalProperties;

    // Reference to the ScreenshotCropInterfaceManager which provides all methods
    public ScreenshotCropInterfaceManager screenshotCropInterfaceManager;

    /// <summary>
    /// Signals when the cursor is dragging while pressing the left mouse button.
    /// Calls the method AddDelta of the screenshotCropInterfaceManager with parameters
    /// delta and 'this'.
    /// </summary>
    /// <param name="eventData">The pointer data</param>
    public virtual void OnDrag(PointerEventData eventData)
    {
        screenshotCropInterfaceManager.AddDelta(eventData.delta, this);
    }
}
