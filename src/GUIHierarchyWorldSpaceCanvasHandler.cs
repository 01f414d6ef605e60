/*
 * Switches the Canvas on this object between screen-space overlay and world space in front of the
 * current camera. Update runs SetWorldPosition or SetOverlay once per raised flag, in that order.
 * OnScreenResize recomputes placement while the canvas is in world space. In world space the
 * canvas is parented to targetQuad at unit size, or to the camera just past its near clip plane.
 * There it is scaled so each canvas pixel covers one screen pixel of the view. Transforms added
 * through AddHiddenTransform are hidden in world space and shown again in overlay. With
 * returnToOverlay set, a short countdown switches back automatically.
 */
using System;
using System.Linq;

using UnityEngine;


[Serializable]
[ExecuteInEditMode]
public class GUIHierarchyWorldSpaceCanvasHandler : MonoBehaviour
{

    [HideInInspector]
    public string additionalProperties;

    public Transform targetQuad = null;

    /// <summary>
    /// Countdown for returnToOverlay. SetWorldPosition sets it to 1, and each Update decrements it
    /// while it is 0 or more. The Update that sees 0 restores the overlay, which is the update
    /// after the one that first decrements it.
    /// </summary>
    private int worldPositionHasBeenSet = -1;

    public Camera renderCamera;
    public Canvas usedCanvas;

    public bool setWorldPosition;

    public bool setOverlay;

    public bool returnToOverlay = false;

    private float nearClippingPlaneDepth = 0.0f;
    private float nearClippingPlaneHeight = 0.0f;
    private float nearClippingPlaneWidth = 0.0f;

    private bool useActualScreenSize = true;

    private Vector2 screenSize = Vector2.zero;

    /// <summary>
    /// Parent the canvas returns to in SetOverlay. Awake sets it only while it is still null, so
    /// later reparenting never overwrites it.
    /// </summary>
    private Transform originalParent = null;

    private Vector3 tempVec3;

    private Transform[] hiddenTransforms =
        new Transform[0];

    virtual public void Awake()
    {
        SetRenderCamera();

        usedCanvas = gameObject.GetComponent<Canvas>();

        if (originalParent == null)
        {
            originalParent = usedCanvas.transform.parent;
        }

        k.events.AddToReceivers(gameObject, MessageSendingMethod.Send);
    }

    virtual public void SetRenderCamera()
    {
        // In VR headset mode renderCamera is left as assigned in the inspector.
        if (!kGlobals.vrHeadsetMode)
        {
            renderCamera = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();
        }
    }

    virtual public void SetOverlay()
    {
        int i;

        usedCanvas.renderMode = RenderMode.ScreenSpaceOverlay;

        usedCanvas.transform.SetParent(originalParent);
        // Uses the depth and scale from the last UpdateWorldPosition. Before any such call both
        // are 0, so the scale becomes zero.
        usedCanvas.transform.localPosition = Vector3.forward * nearClippingPlaneDepth;
        usedCanvas.transform.localRotation = Quaternion.identity;
        usedCanvas.transform.localScale = Vector3.one * nearClippingPlaneHeight;

        for (i = 0; i < hiddenTransforms.Length; i++)
        {
            hiddenTransforms[i].gameObject.SetActive(true);
        }
    }

    virtual public void SetWorldPosition()
    {
        int i;

        if (renderCamera != null && usedCanvas != null)
        {
            usedCanvas.worldCamera = renderCamera;
            usedCanvas.renderMode = RenderMode.WorldSpace;

            UpdateWorldPosition();

            // Puts the canvas object, without its children, on the lowest layer the camera
            // renders, so the camera can see it. If the mask has no layers, the layer stays as it
            // was.
            for (i = 0; i < 32; i++)
            {
                if (k.cameraManager.IsLayerOnLayerMask(i, renderCamera.cullingMask))
                {
                    SetLayer(usedCanvas.gameObject, i, false);
                    break;
                }
            }

            worldPositionHasBeenSet = 1;

            for (i = 0; i < hiddenTransforms.Length; i++)
            {
                hiddenTransforms[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sizes the canvas in pixels and then scales it to fit the camera view at the chosen depth.
    /// Both the renderCamera and usedCanvas references must be set.
    /// </summary>
    public void UpdateWorldPosition()
    {
        if (useActualScreenSize)
        {
            screenSize = new Vector2(Screen.width, Screen.height);
        }
        else
        {
            screenSize = new Vector2(980.0f, 610.0f);
        }

        // Places the canvas 0.1 units beyond the near plane so the camera does not clip it.
        nearClippingPlaneDepth = renderCamera.nearClipPlane + 0.1f;

        (usedCanvas.transform as RectTransform).sizeDelta = screenSize;

        // World height of one pixel. Perspective example: a field of view of 60 and a near plane
        // of 0.3 give a depth of 0.4 and a view height of 2·tan30°·0.4 ≈ 0.462. At 1080 px high
        // that is about 0.000428 per pixel. Orthographic example: a size of 5 gives 10/1080.
        if (renderCamera.orthographic) nearClippingPlaneHeight = renderCamera.orthographicSize * 2.0f / screenSize.y;
        else nearClippingPlaneHeight = 2.0f * Mathf.Tan(renderCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * nearClippingPlaneDepth / screenSize.y;

        nearClippingPlaneWidth = nearClippingPlaneHeight * screenSize.x / screenSize.y;

        if (targetQuad != null)
        {
            usedCanvas.transform.SetParent(targetQuad);
            usedCanvas.transform.localPosition = Vector3.zero;
            usedCanvas.transform.localRotation = Quaternion.identity;
            usedCanvas.transform.localScale = Vector3.one;

            tempVec3 = usedCanvas.transform.localScale;
            // Scales x and y by 1/pixels, so the whole canvas spans one unit of the quad's local
            // space, for example 1/1920 by 1/1080. Z stays 1.
            tempVec3.x = 1.0f / screenSize.x;
            tempVec3.y = 1.0f / screenSize.y;

            usedCanvas.transform.localScale = tempVec3;
        }
        else
        {
            usedCanvas.transform.SetParent(renderCamera.transform);
            usedCanvas.transform.localPosition = Vector3.forward * nearClippingPlaneDepth;
            usedCanvas.transform.localRotation = Quaternion.identity;
            usedCanvas.transform.localScale = Vector3.one * nearClippingPlaneHeight;
        }
    }

    virtual public void AddHiddenTransform(Transform exception)
    {
        // Appends the transform; the same transform may be added more than once.
        hiddenTransforms = hiddenTransforms.Concat
            (
                new Transform[1]
                {
                    exception
                }
            ).ToArray();
    }

    public virtual void SetLayer(GameObject _object, int newLayer, bool recursive)
    {
        if (_object != null)
        {
            _object.layer = newLayer;

            if (recursive)
            {
                foreach (Transform child in _object.transform)
                {
                    if (child != null)
                    {
                        SetLayer(child.gameObject, newLayer, recursive);
                    }
                }
            }
        }
    }

    virtual public void Update()
    {
        if (setWorldPosition)
        {
            SetWorldPosition();

            setWorldPosition = false;
        }

        if (setOverlay)
        {
            SetOverlay();

            setOverlay = false;
        }

        if (worldPositionHasBeenSet >= 0)
        {
            if (worldPositionHasBeenSet == 0 && returnToOverlay)
            {
                SetOverlay();
            }

            // Stops at -1, so the countdown does nothing until SetWorldPosition runs again.
            worldPositionHasBeenSet--;
        }
    }

    virtual public void OnScreenResize(object[] _params)
    {
        // In overlay mode the canvas follows the screen by itself, so placement is recomputed only
        // in world space.
        if (usedCanvas.renderMode == RenderMode.WorldSpace)
        {
            UpdateWorldPosition();
        }
    }
}
