/*
 * Shows a right-aligned row of zoom, rotate and sound icons whose visibility follows the camera
 * the camera manager reports as current. Update finds the hierarchy manager and initializes once
 * it is available. When the current camera changes, UpdateIcons picks the cameraData entry that
 * lists that camera, and that entry's flags then drive the three icon visibilities every frame,
 * hidden during any camera transition. InitializeHierarchy builds the wrapper and the three icons
 * and appends them to images, which both Update and GetIconManagerOffset walk.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using ZXing;
using ZXing.Common;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine.Networking;

[Serializable]
public class GUIHierarchySoldarelIconManager : GUIHierarchyElement
{

    // assets

    [Space(10)]

    public GUIHierarchySoldarelIconManagerCameraData[] cameraData = new GUIHierarchySoldarelIconManagerCameraData[0];

    [Space(10)]

    public GUIHierarchyImage[] images = new GUIHierarchyImage[0];

    [Space(10)]

    public GUIHierarchyImage imageZoom;
    public GUIHierarchyImage imageRotate;
    public GUIHierarchyImage imageSound;

    public GUIHierarchyVirtualScreenLink virtualScreenLink;

    public GUIHierarchyElement wrapper;

    // private

    private kCameraControl currentCamera;
    /// <summary>
    /// Camera seen on the previous frame; comparing it with currentCamera limits UpdateIcons to
    /// frames where the camera has switched.
    /// </summary>
    private kCameraControl lastCamera;
    private TransitionStruct currentTransition;

    /// <summary>
    /// Index into cameraData used for the icon flags; it starts at 0, so entry 0 governs the icons
    /// until a camera matches another entry.
    /// </summary>
    private int activeIndex = 0;
    private int lastActiveIndex = 0;

    private bool playerEnabled = false;

    private kAnimationPlayer player;

    // init

    public override void Awake()
    {

        base.Awake();

    }

    public override void Start()
    {

        base.Start();

        player = FindObjectOfType<kAnimationPlayer>();

    }

    /// <summary>
    /// Sums the rect widths of images whose GameObject is active, so the result shrinks as Update
    /// deactivates icons; for example two active icons 48 wide give 96, and no active icons give 0.
    /// </summary>
    public virtual float GetIconManagerOffset()
    {

        int i = 0;

        float offset = 0;

        for (i = 0; i < images.Length; i++)
        {

            if (images[i].gameObject.activeSelf == true)
            {

                offset += images[i].rectTransform.rect.width;

            }

        }

        return offset;

    }

    public override void Update()
    {

        int i = 0;

        // base

        base.Update();

        // hierarchy manager

        if (manager == null)
        {

            manager = FindObjectOfType<GUIHierarchyManager>();

        }

        // initialization

        if (InitializationRequirementsMet() == true)
        {

            // Runs on the first frame where InitializationRequirementsMet holds, that is once the
            // manager has been found and initialized is still false.
            Initialize();

        }

        // camera

        currentCamera = k.cameraManager.GetCurrentCamera();
        currentTransition = k.cameraManager.GetCurrentTransition();

        if (lastCamera != currentCamera)
        {
            UpdateIcons();
            lastCamera = currentCamera;
        }

        // An icon shows only when no camera transition is running and the active entry enables it;
        // the values are exactly 1 or 0 so the toggle loop below reacts to them.
        if (imageZoom != null) { imageZoom.visibility = (currentTransition == null && cameraData[activeIndex].zoom == true) ? 1f : 0f; }
        if (imageRotate != null) { imageRotate.visibility = (currentTransition == null && cameraData[activeIndex].rotate == true) ? 1f : 0f; }

        // sound

        if (player != null && player.enabled == true)
        {

            playerEnabled = true;

        }
        else
        {

            playerEnabled = false;

        }

        // Sound additionally needs an animation player, looked up in Start, that is currently
        // enabled.
        if (imageSound != null) { imageSound.visibility = (currentTransition == null && cameraData[activeIndex].sound == true && playerEnabled == true) ? 1f : 0f; }

        // icons

        for (i = 0; i < images.Length; i++)
        {

            // Only the exact values 0 and 1 switch the GameObject; any value in between leaves its
            // active state as it is.
            if (images[i].visibility == 0f && images[i].gameObject.activeSelf == true)
            {

                images[i].gameObject.SetActive(false);

            }

            if (images[i].visibility == 1f && images[i].gameObject.activeSelf == false)
            {

                images[i].gameObject.SetActive(true);

            }

        }

    }

    public virtual void UpdateIcons()
    {

        int i = 0;

        // The loop does not stop at a match, so if the camera appears in several entries the last
        // one wins; if it appears in none, activeIndex keeps its previous value.
        for (i = 0; i < cameraData.Length; i++)
        {

            if (IsCameraInArray(currentCamera, cameraData[i].cameras) == true)
            {

                cameraData[i].active = true;

                activeIndex = i;

            }

        }
    }

    public virtual bool IsCameraInArray(kCameraControl cam, kCameraControl[] array)
    {

        int i = 0;

        for (i = 0; i < array.Length; i++)
        {

            // Returns on the first equal element; an empty array gives false.
            if (cam == array[i])
            {

                return true;

            }

        }

        return false;

    }

    public override bool InitializationRequirementsMet()
    {

        return initialized == false && manager != null;

    }

    public override bool ReadyToInitialize()
    {

        return InitializationAllowed() == true && InitializationRequirementsMet() == true;

    }

    public override void Initialize()
    {

        // base

        base.Initialize();

        AddHierarchyElement(wrapper);
        AddHierarchyElement(imageZoom);
        AddHierarchyElement(imageRotate);
        AddHierarchyElement(imageSound);

    }

    public override void InitializeHierarchy()
    {

        // base

        base.InitializeHierarchy();

        // create assets in hierarchy

        if (manager != null)
        {

            if (wrapper == null)
            {

                // A wrapper assigned beforehand is reused; only a missing one is created under
                // this transform.
                wrapper = manager.CreateGUIHierarchyElement("wrapper", transform);

            }

            wrapper.CreateRectTransformData(TextAnchor.LowerRight, new Vector2(0f, 40f));
            wrapper.layoutGroupSettings = new GUIHierarchyElementLayoutGroupSettings();
            // RectOffset takes left, right, top, bottom, so this gives 5 on both sides and at the
            // bottom and none on top.
            wrapper.layoutGroupSettings.padding = new RectOffset(5, 5, 0, 5);
            wrapper.layoutGroupSettings.spacing = 0f;
            wrapper.layoutGroupSettings.paddingMirror = true;
            wrapper.layoutGroupSettings.childAlignment = TextAnchor.MiddleRight;
            wrapper.layoutGroupSettings.childAlignmentMirror = true;
            wrapper.SetHorizontalLayoutGroup(wrapper.layoutGroupSettings);

            // zoom

            imageZoom = manager.CreateGUIHierarchyImage("image_zoom", wrapper.rectTransform, "Soldarel Icon Zoom");
            imageZoom.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            imageZoom.layoutElementSettings.minWidth = 48f;
            imageZoom.layoutElementSettings.minHeight = 48f;
            imageZoom.SetLayoutElement(imageZoom.layoutElementSettings);

            // Appending puts the icon in the list that Update toggles and GetIconManagerOffset
            // measures; each call of this method appends again.
            images = images.Concat(new GUIHierarchyImage[] { imageZoom }).ToArray();

            // rotate 

            imageRotate = manager.CreateGUIHierarchyImage("image_rotate", wrapper.rectTransform, "Soldarel Icon Rotate");
            imageRotate.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            imageRotate.layoutElementSettings.minWidth = 48f;
            imageRotate.layoutElementSettings.minHeight = 48f;
            imageRotate.SetLayoutElement(imageRotate.layoutElementSettings);

            images = images.Concat(new GUIHierarchyImage[] { imageRotate }).ToArray();

            // sound

            imageSound = manager.CreateGUIHierarchyImage("image_sound", wrapper.rectTransform, "Soldarel Icon Sound");
            imageSound.layoutElementSettings = new GUIHierarchyElementLayoutElementSettings();
            imageSound.layoutElementSettings.minWidth = 48f;
            imageSound.layoutElementSettings.minHeight = 48f;
            imageSound.SetLayoutElement(imageSound.layoutElementSettings);

            images = images.Concat(new GUIHierarchyImage[] { imageSound }).ToArray();

        }

    }

    public override void SetManager(GUIHierarchyManager _manager)
    {

        manager = _manager;

        // Stores the manager first so the parameterless overload and its base run with it already
        // set.
        SetManager();

    }

    public override void SetManager()
    {

        base.SetManager();

    }

    public override void SetupAutoLayout()
    {

        // base

        base.SetupAutoLayout();

    }

    public override void UpdateAutoLayout()
    {

        // base

        base.UpdateAutoLayout();

    }

    public override void LateUpdateAutoLayout()
    {

        // base

        base.LateUpdateAutoLayout();

    }

    public override void ForceUpdateAutoLayout(GUIHierarchyLayoutChangeType changeType)
    {

        // base

        base.ForceUpdateAutoLayout(changeType);

    }

    public override void UpdateLayoutOrientation()
    {

        // base

        base.UpdateLayoutOrientation();

    }

}
