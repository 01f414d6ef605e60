using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This script is reponsible for moving and resizing the screenshot application box.
/// </summary>
[Serializable]
public class ScreenshotCropInterfaceManager : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    /// <summary>Do not edit this value!</summary>
    [HideInInspector] public String additionalProperties;

    /// <summary>Reference to the screenshot application box RectTransform</summary>
    public RectTransform rectTransform;

    /// <summary>Minimum size of the application box width or height</summary>
    private float minSize = 150;

    /// <summary>
    /// Passes aspect ratio value to the AspectRatioFitter,
    /// which automatically changes the width or height, depending on
    /// which is being edited.
    /// </summary>
    private float aspRatio;

    /// <summary>AspectRatioFitter reference</summary>
    public AspectRatioFitter aspectRatioFitter;

    /// <summary>Resolution</summary>
    public Vector2 res;

    /// <summary>CanvasScaler reference, which handles the canvas scaling</summary>
    public CanvasScaler canvasScaler;

    /// <summary>CanvasScaler reference scale factor</summary>
    public float scaleFactor;

    /// <summary>Indicates, if the box is in portrait mode</summary>
    public bool isPortrait = true;

    /// <summary>
    /// Indicates, if the buttons are under the box.
    /// The buttons can change their position if the box colides with the bottom of the canvas.
    /// If the buttons are on top and the box is being moved down and it colides, the buttons
    /// will switch to being at the bottom of the box. This is to prevent seeing the buttons a second time in
    /// fullscreen mode.
    /// </summary>
    public bool isUnder = true;

    /// <summary>
    /// This is a loop index which is being used in the method
    /// HideNavigationButtons.
    /// </summary>
    private int i;

    /// <summary>Summed up width of the navigation buttons</summary>
    private float leftPanelSize;

    /// <summary>Original size and position of the application box</summary>
    private Vector2 rectOrgSize;
    private Vector2 rectOrgPos;

    /// <summary>Box dimensions before resizing</summary>
    private float orgWidth;
    private float orgHeight;

    /// <summary>Change of the box dimensions while resizing</summary>
    private float deltaWidth;
    private float deltaHeight;

    /// <summary>Boundaries of the application box when dragging started</summary>
    private Rect rectBeforeDrag;

    private Vector2 modifiedDelta;

    // Buffer vectors
    private Vector2 tempVec2;
    private Vector2 tempVector2;

    // Handles for the application box corners and borders
    [Header("ScreenshotCropHandle")]
    public ScreenshotCropHandle topLeftCornerHandle;
    public ScreenshotCropHandle topMiddleHandle;
    public ScreenshotCropHandle topRightCornerHandle;
    public ScreenshotCropHandle leftMiddleHandle;
    public ScreenshotCropHandle leftBottomCornerHandle;
    public ScreenshotCropHandle bottomMiddleHandle;
    public ScreenshotCropHandle bottomRightCornerHandle;
    public ScreenshotCropHandle rightMiddleHandle;

    // Borders, which won't get screenshoted
    [Header("Borders")]
    public RectTransform leftBorder;
    public RectTransform rightBorder;
    public RectTransform topBorder;
    public RectTransform bottomBorder;

    /// <summary>
    /// This is a list which holds the buttons on the screenshot navigation panel.
    /// They get added to the list in the inspector.
    /// </summary>
    public List<RectTransform> buttonList = new List<RectTransform>();

    // UI elements
    [Header("UI")]
    public RectTransform navigationPanel;
    public GameObject screenshotPanel;
    public GameObject screenshotButton;

    // Screenshot skin changer
    public ScreenshotSkinChanger screenshotSkinChanger;

    /// <summary>
    /// Sets the application box start position.
    /// </summary>
    public virtual void Start()
    {
        // Write all UI relevant values to the private variable, so the variable won't be always called in update
        scaleFactor = canvasScaler.scaleFactor; // Canvas scale factor
        res.x = (float)Screen.width / scaleFactor; // Screen width, divided by the canvas scale factor
        res.y = (float)Screen.height / scaleFactor; // Screen height, divided by the canvas scale factor

        // Set the AspectRatioFitter so the applications box won't get deformed
        aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.None;
        aspectRatioFitter.aspectRatio = res.x * 0.6f / (res.y * 0.6f);
        aspRatio = aspectRatioFitter.aspectRatio;

        // Set the application box size to 60 percent of the canvas (width & height)
        rectTransform.anchoredPosition = new Vector2(res.x * 0.5f, res.y * 0.5f);
        rectTransform.sizeDelta = new Vector2(res.x * 0.6f, res.y * 0.6f);

        // Write all relevant UI values to the private variable
        rectOrgSize = rectTransform.sizeDelta;
        rectOrgPos = rectTransform.anchoredPosition;


        canvasScaler.scaleFactor = kGlobals.skinSize;

        isUnder = false;
        isPortrait = aspRatio < 1; // Check for portrait mode

        screenshotSkinChanger.ChangeAspectRatioButtons(isPortrait);
        UpdateBorder();
        ChangeNavigationPanelPosition();

        UpdateImageMaterial();
    }

    /// <summary>
    /// Updates the screenshot cam view.
    /// Important for color change
    /// </summary>
    void UpdateImageMaterial()
    {
        if (manager == null)
            manager = GameObject.FindObjectOfType<GUIHierarchyManager>();

        int i = 0;
        if (manager != null)
        {

            Image[] images = transform.parent.gameObject.GetComponentsInChildren<Image>();
            if (images != null)
            {
                for (i = 0; i < images.Length; i++)
                {
                    images[i].material = manager.imageMaterial;
                }
            }

            RawImage[] rawImages = transform.parent.gameObject.GetComponentsInChildren<RawImage>();
            if (rawImages != null)
            {
                for (i = 0; i < rawImages.Length; i++)
                {
                    rawImages[i].material = manager.imageMaterial;
                }
            }
        }
    }

    private GUIHierarchyManager manager = null;

    /// <summary>
    /// Makes the screenshot application box snap back to the corners when the window size gets changed
    /// to prevent being cut off.
    /// Also sets the border in place and scales it. This is to prevent the borders being at the wrong place,
    /// when the cam is in standalone.
    /// </summary>
    public virtual void Update()
    {
        // Check if the window resolution has changed
        if (res.x != (float)Screen.width / scaleFactor || res.y != (float)Screen.height / scaleFactor)
        {
            MoveRect(0, 0);
            UpdateBorder(); // Scales the borders
            res.x = (float)Screen.width / scaleFactor; // Update resolution
            res.y = (float)Screen.height / scaleFactor;
        }

        // If the screen resolution has changed, update the values and snap back.
        if (scaleFactor != canvasScaler.scaleFactor)
        {
            rectTransform.sizeDelta *= scaleFactor / canvasScaler.scaleFactor;
            rectTransform.anchoredPosition *= scaleFactor / canvasScaler.scaleFactor;
            rectOrgSize *= scaleFactor / canvasScaler.scaleFactor;
            rectOrgPos *= scaleFactor / canvasScaler.scaleFactor;
            scaleFactor = canvasScaler.scaleFactor;
            MoveRect(0, 0);
            UpdateBorder(); // Scales the borders
            HideNavigationButtons();
        }
    }

    /// <summary>
    /// Signals when the cursor is dragging.
    /// Changes the size of the application box depending on wich handle is being used.
    /// </summary>
    /// <param name="delta">The change in cursor position</param>
    /// <param name="handle">The cropping handle which got requested</param>
    public virtual void AddDelta(Vector2 delta, ScreenshotCropHandle handle)
    {
        delta /= scaleFactor; // Dividing by the scale factor is neccessary to make the box movement more accurate

        // Handle for the top left corner
        if (handle == topLeftCornerHandle)
        {
            ResizeRect(delta, TextAnchor.LowerRight);
            MoveRect(deltaWidth, -deltaHeight);
        }
        // Handle for the top border
        else if (handle == topMiddleHandle)
        {
            ResizeRect(delta, TextAnchor.LowerCenter);
            MoveRect(0, -deltaHeight);
            SetRatio(0, 0);
        }
        // Handle for the top right corner
        else if (handle == topRightCornerHandle)
        {
            ResizeRect(delta, TextAnchor.LowerLeft);
            MoveRect(-deltaWidth, -deltaHeight);
        }
        // Handle for the left border
        else if (handle == leftMiddleHandle)
        {
            ResizeRect(delta, TextAnchor.MiddleRight);
            MoveRect(deltaWidth, 0);
            SetRatio(0, 0);
        }
        // Handle for the left bottom corner
        else if (handle == leftBottomCornerHandle)
        {
            ResizeRect(delta, TextAnchor.UpperRight);
            MoveRect(deltaWidth, deltaHeight);
        }
        // Handle for the bottom border
        else if (handle == bottomMiddleHandle)
        {
            ResizeRect(delta, TextAnchor.UpperCenter);
            MoveRect(0, deltaHeight);
            SetRatio(0, 0);
        }
        // Handle for the bottom right corner
        else if (handle == bottomRightCornerHandle)
        {
            ResizeRect(delta, TextAnchor.UpperLeft);
            MoveRect(-deltaWidth, deltaHeight);
        }
        // Handle for the right border
        else if (handle == rightMiddleHandle)
        {
            ResizeRect(delta, TextAnchor.MiddleLeft);
            MoveRect(-deltaWidth, 0);
            SetRatio(0, 0);
        }

        // Rotate Aspect Ratio buttons, if the portrait / landscape mode changes
        if (rectTransform.sizeDelta.x >= rectTransform.sizeDelta.y && isPortrait == true)
        {
            isPortrait = false;
            screenshotSkinChanger.ChangeAspectRatioButtons(isPortrait);
        }
        else if (rectTransform.sizeDelta.x < rectTransform.sizeDelta.y && isPortrait == false)
        {
            isPortrait = true;
            screenshotSkinChanger.ChangeAspectRatioButtons(isPortrait);
        }
    }

    /// <summary>
    /// Signals when the cursor initially starts dragging.
    /// Saves the current boundaries of the application box in rectBeforeDrag.
    /// </summary>
    /// <param name="eventData">Pointer data at beginning of dragging</param>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        rectBeforeDrag = new Rect(rectTransform.offsetMin.x * scaleFactor,
            rectTransform.offsetMin.y * scaleFactor,
            rectTransform.sizeDelta.x * scaleFactor,
            rectTransform.sizeDelta.y * scaleFactor);
    }

    /// <summary>
    /// Signals when the cursor is dragging.
    /// Moves the box according to the cursor movements.
    /// </summary>
    /// <param name="eventData">Pointer data while dragging</param>
    public virtual void OnDrag(PointerEventData eventData)
    {
        tempVec2.x = eventData.pressPosition.x;
        tempVec2.y = eventData.pressPosition.y;

        // Check if the cursor is on the box when the pointer is down
        if (rectBeforeDrag.Contains(tempVec2))
        {
            // Move the box based on the delta value from the cursor
            MoveRect(eventData.delta.x / scaleFactor * 2, eventData.delta.y / scaleFactor * 2);
        }
    }

    /// <summary>
    /// Sets the the box aspect ratio to the given value.
    /// </summary>
    /// <param name="wr">Holds the width ratio</param>
    /// <param name="hr">Holds the height ratio</param>
    public virtual void SetRatio(float wr, float hr)
    {
        if (wr == 0 && hr == 0) // Catch calls, when there is no ratio value
        {
            aspRatio = rectTransform.sizeDelta.x / rectTransform.sizeDelta.y;
        }
        else if (isPortrait) // Portrait mode
        {
            aspRatio = hr / wr;
        }
        else
            aspRatio = wr / hr; // Landscape mode

        aspectRatioFitter.aspectRatio = aspRatio; // Change the ratio fitter value
        ResizeRect(Vector2.zero, TextAnchor.LowerLeft); // Call resize rect with the lower left anchor
        MoveRect(0, 0); // Call move rect to snap back to the canvas if necessary
        UpdateBorder(); // Update the borders
        HideNavigationButtons();
    }

    /// <summary>
    /// Resizes the rectangle according to the handle which is in use.
    /// </summary>
    /// <param name="delta">delta to shift the size of the box</param>
    /// <param name="textAnchor">text anchor, from which side to resize</param>
    public virtual void ResizeRect(Vector2 delta, TextAnchor textAnchor)
    {
        // Save current dimensions
        orgWidth = rectTransform.sizeDelta.x;
        orgHeight = rectTransform.sizeDelta.y;

        // Set the ratio based on the handle
        switch (textAnchor)
        {
            case TextAnchor.MiddleLeft:
            case TextAnchor.MiddleRight:
            case TextAnchor.UpperCenter:
            case TextAnchor.LowerCenter:
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.None;
                break;
            default:
                if (Mathf.Abs(delta.x) < Mathf.Abs(delta.y)) // Choose the bigger delta
                {
                    aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                }
                else
                {
                    aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                }
                break;
        }

        #region apply width
        tempVec2 = rectTransform.sizeDelta;

        if (rectTransform.offsetMin.x + delta.x >= 0 &&
            (textAnchor == TextAnchor.UpperRight || textAnchor == TextAnchor.LowerRight) &&
            (rectTransform.sizeDelta.x - delta.x) / aspRatio > minSize / scaleFactor && // Check minimum size
            (rectTransform.sizeDelta.x - delta.x) / aspRatio < Screen.height / scaleFactor) // Check maximum size
        {
            tempVec2.x = Mathf.Clamp(rectTransform.sizeDelta.x - delta.x, minSize / scaleFactor, Screen.width / scaleFactor);
        }
        else if (rectTransform.offsetMax.x + delta.x <= Screen.width / scaleFactor &&
            (textAnchor == TextAnchor.UpperLeft || textAnchor == TextAnchor.LowerLeft) &&
            (rectTransform.sizeDelta.x + delta.x) / aspRatio >= minSize / scaleFactor && // Check minimum size
            (rectTransform.sizeDelta.x + delta.x) / aspRatio <= Screen.height / scaleFactor) // Check maximum size
        {
            tempVec2.x = Mathf.Clamp(rectTransform.sizeDelta.x + delta.x, minSize / scaleFactor, Screen.width / scaleFactor);
        }
        else if (rectTransform.offsetMin.x + delta.x >= 0 && textAnchor == TextAnchor.MiddleRight)
        {
            tempVec2.x = Mathf.Clamp(rectTransform.sizeDelta.x - delta.x, minSize / scaleFactor, Screen.width / scaleFactor);
        }
        else if (rectTransform.offsetMax.x + delta.x <= Screen.width / scaleFactor && textAnchor == TextAnchor.MiddleLeft)
        {
            tempVec2.x = Mathf.Clamp(rectTransform.sizeDelta.x + delta.x, minSize / scaleFactor, Screen.width / scaleFactor);
        }

        rectTransform.sizeDelta = tempVec2;
        #endregion

        #region apply height
        if (rectTransform.offsetMin.y + delta.y >= 0 &&
            (textAnchor == TextAnchor.UpperLeft || textAnchor == TextAnchor.UpperRight) &&
            (rectTransform.sizeDelta.y - delta.y) * aspRatio >= minSize / scaleFactor && // Check minimum size
            (rectTransform.sizeDelta.y - delta.y) * aspRatio <= Screen.width / scaleFactor) // Check maximum size
        {
            tempVec2.y = Mathf.Clamp(rectTransform.sizeDelta.y - delta.y, minSize / scaleFactor, Screen.height / scaleFactor);
        }
        else if (rectTransform.offsetMax.y + delta.y <= Screen.height / scaleFactor &&
         (textAnchor == TextAnchor.LowerLeft || textAnchor == TextAnchor.LowerRight) &&
            (rectTransform.sizeDelta.y + delta.y) * aspRatio >= minSize / scaleFactor && // Check minimum size
            (rectTransform.sizeDelta.y + delta.y) * aspRatio <= Screen.width / scaleFactor) // Check maximum size
        {
            tempVec2.y = Mathf.Clamp(rectTransform.sizeDelta.y + delta.y, minSize / scaleFactor, Screen.height / scaleFactor);
        }
        else if (rectTransform.offsetMin.y + delta.y >= 0 && textAnchor == TextAnchor.UpperCenter)
        {
            tempVec2.y = Mathf.Clamp(rectTransform.sizeDelta.y - delta.y, minSize / scaleFactor, Screen.height / scaleFactor);
        }
        else if (rectTransform.offsetMax.y + delta.y <= Screen.height / scaleFactor && textAnchor == TextAnchor.LowerCenter)
        {
            tempVec2.y = Mathf.Clamp(rectTransform.sizeDelta.y + delta.y, minSize / scaleFactor, Screen.height / scaleFactor);
        }

        rectTransform.sizeDelta = tempVec2;
        #endregion

        deltaHeight = orgHeight - rectTransform.sizeDelta.y;
        deltaWidth = orgWidth - rectTransform.sizeDelta.x;

        ChangeNavigationPanelPosition();
        HideNavigationButtons();
    }

    /// <summary>
    /// Moves the rectTransform position according to deltaX and deltaY.
    /// </summary>
    /// <param name="deltaX">The shifted x value</param>
    /// <param name="deltaY">The shifted y value</param>
    public virtual void MoveRect(float deltaX, float deltaY)
    {
        tempVec2 = rectTransform.anchoredPosition;
        tempVec2.x = Mathf.Clamp(rectTransform.anchoredPosition.x + deltaX * 0.5f, rectTransform.sizeDelta.x * 0.5f, (Screen.width / scaleFactor) - rectTransform.sizeDelta.x * 0.5f);
        tempVec2.y = Mathf.Clamp(rectTransform.anchoredPosition.y + deltaY * 0.5f, rectTransform.sizeDelta.y * 0.5f, (Screen.height / scaleFactor) - rectTransform.sizeDelta.y * 0.5f);
        rectTransform.anchoredPosition = tempVec2;

        UpdateBorder();
        ChangeNavigationPanelPosition();
    }

    /// <summary>
    /// Method changes the borders according to the application box size.
    /// It also updates the borders on window resize.
    /// </summary>
    public virtual void UpdateBorder()
    {
        // Change the width of the left border to fit the box width
        tempVec2 = leftBorder.sizeDelta;
        tempVec2.x = rectTransform.offsetMin.x;
        leftBorder.sizeDelta = tempVec2; // Write change line by line, because the compiler will give an error else wise
        // Change the width of the right border to fit the box width
        tempVec2 = rightBorder.sizeDelta;
        tempVec2.x = (Screen.width / scaleFactor) - rectTransform.offsetMax.x;
        rightBorder.sizeDelta = tempVec2;
        // Change the height of the top border to fit the box height
        tempVec2 = topBorder.sizeDelta;
        tempVec2.y = (Screen.height / scaleFactor) - rectTransform.offsetMax.y;
        topBorder.sizeDelta = tempVec2;
        // Change the height of the bottom border to fit the box height
        tempVec2 = bottomBorder.sizeDelta;
        tempVec2.y = rectTransform.offsetMin.y;
        bottomBorder.sizeDelta = tempVec2;

        // Fit the top and bottom border
        // Top
        tempVec2 = topBorder.anchoredPosition;
        tempVec2.y = (Screen.height / scaleFactor) - topBorder.sizeDelta.y * 0.5f;
        tempVec2.x = (Screen.width / scaleFactor) * 0.5f;
        topBorder.anchoredPosition = tempVec2;
        // Bottom
        tempVec2 = bottomBorder.anchoredPosition;
        tempVec2.y = bottomBorder.sizeDelta.y * 0.5f;
        tempVec2.x = (Screen.width / scaleFactor) * 0.5f;
        bottomBorder.anchoredPosition = tempVec2;

        // Reset the top and bottom border length when the window gets changed
        if (topBorder.sizeDelta.x != Screen.width / scaleFactor)
        {
            tempVec2 = topBorder.sizeDelta;
            tempVec2.x = (Screen.width / scaleFactor);
            topBorder.sizeDelta = tempVec2;
        }
        if (bottomBorder.sizeDelta.x != Screen.width / scaleFactor)
        {
            tempVec2 = bottomBorder.sizeDelta;
            tempVec2.x = (Screen.width / scaleFactor);
            bottomBorder.sizeDelta = tempVec2;
        }
    }

    /// <summary>
    /// Changes the position of the navigation panel below or above the application box. 
    /// </summary>
    public virtual void ChangeNavigationPanelPosition()
    {
        tempVec2 = navigationPanel.pivot; // Buffer vector to not create new vector every call
        tempVector2 = navigationPanel.anchoredPosition; // Buffer vector to not create new vector every call

        // Move the buttons to the bottom, if the box bottom collides with the canvas
        if (rectTransform.anchoredPosition.y - rectTransform.sizeDelta.y * 0.5f - navigationPanel.sizeDelta.y > 0 && isUnder == false)
        {
            isUnder = true;
            tempVec2.y = 1;
            tempVector2.y = 0;
        }
        // Move it back to the top, if the box bottom is no longer colliding with the canvas
        else if (rectTransform.anchoredPosition.y - rectTransform.sizeDelta.y * 0.5f - navigationPanel.sizeDelta.y < 0 && isUnder == true)
        {
            isUnder = false;
            tempVec2.y = 0;
            tempVector2.y = 0;
        }

        // Save operations to the transform
        navigationPanel.pivot = tempVec2;
        navigationPanel.anchoredPosition = tempVector2;
    }

    /// <summary>
    /// Resets the screenshot box to its original position and size.
    /// </summary>
    public virtual void ResetRect()
    {
        aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.None;
        rectTransform.anchoredPosition = rectOrgPos;
        rectTransform.sizeDelta = rectOrgSize;
        UpdateBorder();
        HideNavigationButtons();
    }

    /// <summary>
    /// Calculates the space between the start of the navigation buttons and the application box edge.
    /// If it's smaller than the buttons width, they will get deactivated.
    /// Prevents the buttons being on top of each other.
    /// </summary>
    public virtual void HideNavigationButtons()
    {
        // Start with 1 because the first element in the buttonList is the settings button,
        // which does not need to be deactivated.
        for (i = 1; i < buttonList.Count; i++)
        {
            leftPanelSize += buttonList[i].sizeDelta.x;

            if (leftPanelSize >= rectTransform.sizeDelta.x - buttonList[0].sizeDelta.x)
            {
                buttonList[i].gameObject.SetActive(false);
            }
            else if (!buttonList[i].gameObject.activeSelf)
            {
                buttonList[i].gameObject.SetActive(true);
            }
        }

        leftPanelSize = 0;
    }

    /// <summary>
    /// Calls the Start() method on the effect, if the game object gets activated.
    /// </summary>
    public virtual void OnEnable()
    {
        Start();
        canvasScaler.scaleFactor = kGlobals.skinSize;
    }

    /// <summary>
    /// Changes the skin in the screenshot mode.
    /// </summary>
    /// <param name="_params">Skin event params</param>
    public virtual void OnSkinChanged(object[] _params)
    {
        canvasScaler.scaleFactor = kGlobals.skinSize;
    }
}
