/*
 * Drives a scene-wide drag-and-drop mode. When the mode is requested and the current camera can
 * drag, most renderers get ghostShader, the drag objects get back their cached shaders,
 * nullObjects get nullShader, and every managed camera clears to a solid colour; leaving the mode
 * reverts these. Static fields hold the requested mode, its availability and the derived
 * DragDropState, and Update reconciles them each frame, suspending the ghost view while the camera
 * cannot drag. Start must run InitDrags before CollectDragsMats, which sizes its cache from drags.
 * Toggles fade out a screen capture unless they are immediate.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Derived in Update: disabled while the mode is off, hidden while it is on but neither available
/// nor forced, and enabled otherwise.
/// </summary>
public enum DragDropState
{
	disabled,
	enabled,
	hidden
};

[System.Serializable]
public class ExportManager : MonoBehaviour
{
	private bool displayNormalObjects = true;
    private bool ghostMode = false;
    private Renderer[] rens;
    /// <summary>
    /// Shaders saved by ChangeMats, indexed by position in rens and by material slot. RevertMats
    /// reads them through the same rens array, so it relies on a prior ChangeMats.
    /// </summary>
    private Shader[,] tempShaders;
    /// <summary>
    /// Shaders of each drag's child renderers, captured once by CollectDragsMats and indexed by
    /// drag, renderer and material slot. ChangeMats reapplies them so drags show normally inside
    /// the ghost view.
    /// </summary>
    private Shader[,,] highlightedTempShaders;

    public bool useCustomProjectName = false;
    public string customProjectName = "";
	public Shader ghostShader;
	public Shader nullShader;
	public Texture2D ghostRamp;
	public Color bgColor = new Color(0.0f,0.0f,0.0f,0.0f);
	public Color ghostColor = new Color(1.0f,1.0f,1.0f,0.7f);
    public Color outlineColor = new Color(1.0f, 1.0f, 1.0f, 0.7f);

    /// <summary>
    /// A camera listed here skips the layer scan in CheckAvailability, so that method returns false
    /// for it.
    /// </summary>
    public Camera[] excludedCameras;

    private Texture2D renderTex;
	private DragComponent[] drags;
	/// <summary>
	/// Per-camera background colours and clear flags captured in Start, which
	/// SwitchCameraBackground(false) puts back.
	/// </summary>
	private Color[] tempBGColor;
	private CameraClearFlags[] tempFlags;

	/// <summary>
	/// Awake resets these statics, because static fields persist across scene loads.
	/// isDragDropActive is the requested mode; isDragDropAvailable is recomputed in every Update.
	/// </summary>
	public static bool isDragDropActive = false;
	public static bool isDragDropAvailable = false;
    /// <summary>
    /// When true, ModeSwitch skips the screenshot fade; SetDragDropEnabled sets it.
    /// </summary>
    public static bool isImmediate = false;

    public float outline = 0.08f;

    public GameObject[] nullObjects;

	public static DragDropState dragDropState = DragDropState.disabled;
    /// <summary>
    /// Assigned in Awake to the ExportManager found in the scene.
    /// </summary>
    public static ExportManager pubs;
    /// <summary>
    /// Makes the mode usable even when CheckAvailability returns false.
    /// </summary>
    public static bool forceEnabled = false;

    public GameObject[] disableColliders;

    /// <summary>
    /// If any of these renderers or GUI textures is enabled, CheckAvailability returns false before
    /// it looks at layers.
    /// </summary>
    public Renderer[] renderersToTerminate;
    public GUITexture[] guiTexturesToTerminate;
    private Camera oldCam;

    /// <summary>
    /// The value of isDragDropActive at the previous ModeSwitch call, used to detect a toggle.
    /// </summary>
    private bool modeSwitch = false;

    public static bool isFading = false;
    public float fadeSpeed = 1.0f;

    /// <summary>
    /// Set when SwitchCameraBackground turns off k.anaglyph; the next Update turns it back on and
    /// clears this flag.
    /// </summary>
    private bool anaglyphDirty = false;
    /// <summary>
    /// True while the mode is requested but the ghost materials and camera backgrounds are
    /// reverted, because the camera cannot drag.
    /// </summary>
    private bool temporaryDisabled = false;
    private bool displayExportObjects = false;
    /// <summary>
    /// Availability from the previous FixedUpdate, so a broadcast goes out only when it changes.
    /// </summary>
    private bool tempCheckAvailability = false;
    private GameObject fo;

    public virtual bool GetExportObjectsDisplay()
    {
        return displayExportObjects;
    }

    public virtual bool GetNormalObjectsDisplay()
    {
        return displayNormalObjects;
    }

    public virtual void SetExportObjectsDisplay(bool d)
    {
        displayExportObjects = d;
    }

    public virtual void SetNormalObjectsDisplay(bool d)
    {
        displayNormalObjects = d;
    }

    /// <summary>
    /// Reactivates the inactive direct parents of DragComponents, including inactive ones that
    /// FindObjectsOfTypeAll returns. This lets the FindObjectsOfType call in InitDrags, which
    /// returns only active objects, reach them.
    /// </summary>
    public virtual void Awake()
    {
        isDragDropActive = false;
        isDragDropAvailable = false;
        isImmediate = false;
        dragDropState = DragDropState.disabled;
        forceEnabled = false;
        isFading = false;
        pubs = GameObject.FindObjectOfType<ExportManager>().GetComponent<ExportManager>();
        DragComponent[] dc = Resources.FindObjectsOfTypeAll<DragComponent>();
        foreach (DragComponent d in dc)
        {
            if (d.gameObject.transform.parent != null && !d.gameObject.transform.parent.gameObject.gameObject.activeSelf)
            {
                d.gameObject.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    public virtual void Start()
    {
        // Both arrays are sized from the camera list before the null check below, so Start needs
        // k.cameraManager and its cameras array to exist.
        this.tempFlags = new CameraClearFlags[k.cameraManager.cameras.Length];
        this.tempBGColor = new Color[k.cameraManager.cameras.Length];
        if (k.cameraManager && (k.cameraManager.cameras != null) && (k.cameraManager.cameras.Length != 0))
        {
            for (int i = 0; i < k.cameraManager.cameras.Length; i += 1)
            {
                if (k.cameraManager.cameras[i])
                {
                    this.tempFlags[i] = k.cameraManager.cameras[i].GetComponent<Camera>().clearFlags;
                    this.tempBGColor[i] = k.cameraManager.cameras[i].GetComponent<Camera>().backgroundColor;
                }
            }
        }
        // Order matters: InitDrags fills drags, DisableDrags switches them off, and
        // CollectDragsMats caches their shaders and hides them with nullShader until ghost mode
        // starts.
        InitDrags();
        DisableDrags();
        CollectDragsMats();
        // These shader globals are set only here, so later edits to the public colour, ramp or
        // outline fields do not reach shaders.
        Shader.SetGlobalTexture("_GhostRamp", ghostRamp);
        Shader.SetGlobalColor("_GhostColor", ghostColor);
        Shader.SetGlobalColor("_DragOutlineColor", outlineColor);
        Shader.SetGlobalFloat("_DragOutline", outline);
    }

    /// <summary>
    /// Acts only when isDragDropActive changed since the last call. A normal toggle starts the
    /// screenshot fade; an immediate one just sets isFading, so Update swaps materials in the same
    /// frame.
    /// </summary>
    public virtual void ModeSwitch()
    {
        if (modeSwitch != isDragDropActive)
        {
            if (!isImmediate)
            {
                StartCoroutine(StartFade());
            }
            else
            {
                isFading = true;
            }
        }
        modeSwitch = isDragDropActive;
    }

    /// <summary>
    /// Broadcasts availability on the current camera only when it differs from the previous fixed
    /// step. Each CheckAvailability call also re-enables or disables individual drags.
    /// </summary>
    public virtual void FixedUpdate()
    {
        if (CheckAvailability() != tempCheckAvailability)
        {
            GetDragDropAvailableOnCamera(new System.Object[]{k.cameraManager.GetCurrentCamera()});
        }
        tempCheckAvailability = CheckAvailability();
    }

	/// <summary>
	/// Each frame this derives dragDropState, enables or disables drags, suspends or resumes the
	/// ghost view, handles the test hotkey and finishes fades. Example: the mode is active and the
	/// state enabled, and the camera switches to one without drag layers. The first branch below
	/// then sets temporaryDisabled, reverts materials and restores backgrounds.
	/// </summary>
	public virtual void Update()
    {
        if (!isDragDropActive)
        {
            dragDropState = DragDropState.disabled;
            // While the mode is off, this removes any object named dragIkon and re-enables the
            // current camera and the camera manager.
            fo = GameObject.Find("dragIkon");
            if (fo)
            {
                DestroyImmediate(fo);
            }
            k.cameraManager.GetCurrentCamera().enabled = true;
            k.cameraManager.enabled = true;
        }
        if (isDragDropActive)
        {
            if (!(isDragDropAvailable || forceEnabled))
            {
                dragDropState = DragDropState.hidden;
            }
        }
        if (isDragDropActive)
        {
            if (isDragDropAvailable || forceEnabled)
            {
                dragDropState = DragDropState.enabled;
            }
        }

        // While temporarily disabled, drags are switched off every frame; otherwise an active mode
        // switches every drag and its colliders back on every frame.
        if (temporaryDisabled)
        {
            DisableDrags();
        }
        else
        {
            if (isDragDropActive)
            {
                EnableDrags();
            }
        }

        // oldCam still holds last frame's camera here, so these two branches fire only on a camera
        // change.
        if (!temporaryDisabled && oldCam != k.cameraManager.GetCurrentCamera() && dragDropState == DragDropState.enabled && !CheckAvailability())
        {
            this.temporaryDisabled = true;
            RevertMats();
            SwitchCameraBackground(false);
        }
        else if (temporaryDisabled && oldCam != k.cameraManager.GetCurrentCamera() && dragDropState == DragDropState.hidden && !CheckAvailability(oldCam) && CheckAvailability())
        {
            this.temporaryDisabled = false;
            ChangeMats();
            SwitchCameraBackground(true);
        } 

        if (anaglyphDirty)
        {
            anaglyphDirty = false;
            k.anaglyph.activated = true;
        }
        
		// GetKey is true on every frame the keys are held, so holding Shift+Ctrl+G in test mode
		// flips the mode once per frame.
		if(isDragDropAvailable || forceEnabled)
        {
            if (k.testMode.enabled && Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.G))
            {
                isDragDropActive = !isDragDropActive;
            }
        }

        if (k.cameraManager.GetCurrentCamera())
        {
            ModeSwitch();

            // Availability is refreshed only after the state logic above, which therefore used
            // last frame's value.
            isDragDropAvailable = CheckAvailability();

            // Handles a loss of availability without a camera change, for example when a blocking
            // renderer is enabled. The ghost view is reverted while the mode stays requested, and
            // restored in the else branch once the mode is available or forced again.
            if (!temporaryDisabled && isDragDropActive && !isDragDropAvailable && !forceEnabled)
            {
                if (!temporaryDisabled)
                {
                    this.temporaryDisabled = true;
                    RevertMats();
                    SwitchCameraBackground(false);
                }
            }
            else
            {
                if (temporaryDisabled && isDragDropActive)
                {
                    if (isDragDropAvailable || forceEnabled)
                    {
                        if (temporaryDisabled)
                        {
                            this.temporaryDisabled = false;
                            ChangeMats();
                            SwitchCameraBackground(true);
                        }
                    }
                }
            }
            // Stored for next frame's camera-change test.
            oldCam = k.cameraManager.GetCurrentCamera().GetComponent<Camera>();

            

            // ghostMode records whether materials are currently swapped. Each direction therefore
            // runs once, even though isFading stays true over several frames.
            if (isFading)
            {
                Fade();
                if (isDragDropActive && !ghostMode)
                {
                    SwitchCameraBackground(true); //ensures that the camera will be blended out - for fade disable/enable
                    ghostMode = true;
                    ChangeMats();
                    EnableDrags();
                }
                else if (!isDragDropActive && ghostMode)
                {
                    SwitchCameraBackground(false);
                    ghostMode = false;
                    RevertMats();
                    DisableDrags();
                }
            }
        }
    }

    /// <summary>
    /// EnableDrags and ChangeMats pass false, while DisableDrags and RevertMats pass true. These
    /// colliders therefore follow the opposite of the drag state.
    /// </summary>
    public virtual void SetColliders(bool b)
    {
        foreach (GameObject g in disableColliders)
        {
            if (g && g.GetComponentsInChildren<Collider>() != null)
            {
                foreach (Collider col in g.GetComponentsInChildren<Collider>())
                {
                    col.enabled = b;
                }
            }
        }
    }

    /// <summary>
    /// Renderer.materials returns per-renderer material instances, so these shader changes affect
    /// only the listed renderers. Objects carrying kLine keep their shaders.
    /// </summary>
    public virtual void ChangeMats()
    {
        rens = FindObjectsOfType<Renderer>();
        // Gives 64 material slots per renderer and is rebuilt on every call, so RevertMats
        // restores the snapshot from the latest ChangeMats.
        tempShaders = new Shader[rens.Length, 64];

        SetColliders(false);

        for (int i = 0; i < rens.Length; i++)
        {
            for (int h = 0; h < rens[i].materials.Length; h++)
            {
                tempShaders[i, h] = rens[i].materials[h].shader;
                if (!rens[i].gameObject.GetComponent<kLine>())
                {                    
                    rens[i].materials[h].shader = ghostShader;
                }
            }
        }
        foreach (GameObject g in nullObjects)
        {
            foreach (Renderer rt in g.GetComponentsInChildren<Renderer>())
            {
                foreach (Material m in rt.materials)
                {
                    m.shader = nullShader;
                }
            }
        }
        // Drag renderers were ghosted above like any other. This pass gives them the shaders
        // captured by CollectDragsMats, matched by the order GetComponentsInChildren returns.
        for (int k = 0; k < drags.Length; k++)
        {
            Renderer[] ren = drags[k].gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < ren.Length; i++)
            {
                for (int h = 0; h < ren[i].materials.Length; h++)
                {
                    ren[i].materials[h].shader = highlightedTempShaders[k, i, h];
                }
            }
        }   
    }

    /// <summary>
    /// Restores the snapshot from ChangeMats and hides the drag objects again with nullShader. The
    /// nullObjects are not touched here.
    /// </summary>
    public virtual void RevertMats()
    {
        SetColliders(true);

        //RENDERER
        for (int i = 0; i < rens.Length; i++)
        {
            for (int h = 0; h < rens[i].materials.Length; h++)
            {
                rens[i].materials[h].shader = tempShaders[i, h];
            }
        }
        
        for (int k = 0; k < drags.Length; k++)
        {
            Renderer[] ren = drags[k].gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < ren.Length; i++)
            {
                for (int h = 0; h < ren[i].materials.Length; h++)
                {
                    ren[i].materials[h].shader = nullShader;
                }
            }
        }
    }

    /// <summary>
    /// Caches the shaders of each drag's child renderers, up to 300 renderers with 20 materials
    /// each, then applies nullShader. Drags stay invisible until ChangeMats restores them.
    /// </summary>
    public virtual void CollectDragsMats()
    {
        highlightedTempShaders = new Shader[drags.Length, 300, 20];
        for (int k = 0; k < drags.Length; k++)
        {
            Renderer[] ren = drags[k].gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < ren.Length; i++)
            {
                for (int h = 0; h < ren[i].materials.Length; h++)
                {
                    highlightedTempShaders[k, i, h] = ren[i].materials[h].shader;
                    ren[i].materials[h].shader = nullShader;
                }
            }
        }
    }

    /// <summary>
    /// Waiting for the end of the frame lets ReadPixels copy the finished frame. The copy is shown
    /// as a full-screen GUITexture named FadeObject on the current camera's first culling layer,
    /// and Fade then lowers its alpha.
    /// </summary>
    public virtual IEnumerator StartFade()
    {
        yield return new WaitForEndOfFrame();
        // Removes any earlier overlay, so that Fade finds only one FadeObject by name.
        if (GameObject.Find("FadeObject"))
        {
			DestroyImmediate(GameObject.Find("FadeObject"));
        }
        int w = Screen.width;
        int h = Screen.height;
        renderTex = new Texture2D(w, h, TextureFormat.RGB24, false);

        renderTex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        renderTex.Apply();

        GameObject ggg = new GameObject("FadeObject");
        ggg.layer = k.cameraManager.GetCurrentCamera().GetFirstCullingLayer();
        ggg.AddComponent<GUITexture>();
        // A GUITexture with zero scale is sized by pixelInset alone, so the inset below makes it
        // cover the screen exactly.
        ggg.transform.localScale = new Vector3(0, 0, 1);
        ggg.transform.position = new Vector3(0, 0, 0);
        ggg.GetComponent<GUITexture>().texture = renderTex;
        ggg.GetComponent<GUITexture>().pixelInset = new Rect(0, 0, Screen.width, Screen.height);
        isFading = true;
    }

    private Color tempColor;
    /// <summary>
    /// Lowers the overlay alpha by fadeSpeed per second. For example, a starting alpha of 0.5 with
    /// fadeSpeed 1 drops below zero after just over half a second, then the overlay is destroyed
    /// and isFading cleared. Immediate switches clear isFading on the first call.
    /// </summary>
    private void Fade()
    {
        if (!isImmediate)
        {
            GameObject ggg = GameObject.Find("FadeObject");
            if (ggg)
            {
                tempColor = ggg.GetComponent<GUITexture>().color;
                tempColor.a -= fadeSpeed * Time.deltaTime;
                ggg.GetComponent<GUITexture>().color = tempColor;
                if (ggg.GetComponent<GUITexture>().color.a < 0.0f)
                {
					DestroyImmediate(ggg);
                    isFading = false;
                }
            }
        }
        else
        {
            isFading = false;
        }
    }

	public virtual DragComponent[] FindDrags()
    {
        return GameObject.FindObjectsOfType<DragComponent>();
    }

	public virtual DragComponent[] GetDragsArray()
    {
		return drags;
    }

    private Shader outlineShader;
    private Shader outlineShaderMolecula;

    private Vector3 tempVec3;
    /// <summary>
    /// For each active DragComponent, every child Transform or Renderer gets outline shaders, a
    /// scaled Box or Sphere collider if it has none, and a DragChild pointing back to the drag.
    /// </summary>
    public virtual void InitDrags()
    {        
        outlineShader = Shader.Find("Hidden/QUANOVEX/Matcap Outline v2");
        outlineShaderMolecula = Shader.Find("Hidden/QUANOVEX/Matcap Outline Molecula v2");

        drags = GameObject.FindObjectsOfType<DragComponent>();
        foreach (DragComponent d in drags)
        {
            Component[] c = null;
            if (d.colliderPlace == ColliderPlace.Children)
            {
                c = d.gameObject.GetComponentsInChildren<Transform>();
            }
            else if (d.colliderPlace == ColliderPlace.Renderers)
            {
                c = d.gameObject.GetComponentsInChildren<Renderer>();
            }
            foreach (Component t in c)
            {
                Renderer r = t.gameObject.GetComponent<Renderer>();
                // Objects without a Renderer iterate an empty array, so only the collider and
                // DragChild steps apply to them.
                foreach (Material m in (r != null ? r.materials : new Material[0])) //outline shader
                {
                    // Only materials whose shader has exactly this name get the first outline
                    // shader; every other material gets the second.
                    if (m.shader.name == "SYDALIO | Unique/Matcap Outline")
                    {
                        m.shader = outlineShader;
                    }
                    else
                    {
                        m.shader = outlineShaderMolecula;
                    }
                }
                if (t.gameObject.GetComponent<Collider>() == null)
                {
                    if (d.colliderType == ColliderType.Box)
                    {
                        t.gameObject.AddComponent<BoxCollider>();
                        tempVec3 = t.gameObject.GetComponent<BoxCollider>().size;
                        // Scales the auto-sized box; for example, a 1x2x1 size with colliderScale
                        // 1.5 becomes 1.5x3x1.5.
                        tempVec3.x = tempVec3.x * d.colliderScale;
                        tempVec3.y = tempVec3.y * d.colliderScale;
                        tempVec3.z = tempVec3.z * d.colliderScale;
                        t.gameObject.GetComponent<BoxCollider>().size = tempVec3;
                    }
                    else if (d.colliderType == ColliderType.Spherical)
                    {
                        t.gameObject.AddComponent<SphereCollider>();
                        t.gameObject.GetComponent<SphereCollider>().radius = t.gameObject.GetComponent<SphereCollider>().radius * d.colliderScale;
                    }
                }
                t.gameObject.AddComponent<DragChild>();
                t.gameObject.GetComponent<DragChild>().dragParent = d;
            }
        }
    }

	/// <summary>
	/// Colliders are enabled even on inactive children, while only DragChild components on active
	/// objects are enabled.
	/// </summary>
	public virtual void EnableDrags()
    {
		foreach (DragComponent d in drags)
        {
            d.enabled = true;
            foreach (DragChild drgChild in d.gameObject.GetComponentsInChildren<DragChild>())
            {
                drgChild.enabled = true;
            }
            foreach (Collider col in d.gameObject.GetComponentsInChildren<Collider>(true))
            {
                col.enabled = true;
            }
            // Called inside the loop, so it runs once per drag; with no drags, the
            // disableColliders objects are left as they are.
            SetColliders(false);
        }
    }

	/// <summary>
	/// Mirrors EnableDrags, switching drags, their DragChild components and all child colliders
	/// off, and the disableColliders set back on.
	/// </summary>
	public virtual void DisableDrags()
    {
		foreach (DragComponent d in drags)
        {
            d.enabled = false;
            foreach (DragChild drgChild in d.gameObject.GetComponentsInChildren<DragChild>())
            {
                drgChild.enabled = false;
            }
            foreach (Collider col in d.gameObject.GetComponentsInChildren<Collider>(true))
            {
                col.enabled = false;
            }
            SetColliders(true);
        }
    }

    /// <summary>
    /// Every overload ends at the Camera version; these two resolve the current camera or a
    /// kCameraControl to its Camera component.
    /// </summary>
    public virtual bool CheckAvailability()
    {
        return CheckAvailability(k.cameraManager.GetCurrentCamera().GetComponent<Camera>());
    }

    public virtual bool CheckAvailability(kCameraControl camC)
    {
        return CheckAvailability(camC.GetComponent<Camera>());
    }

    /// <summary>
    /// Returns true only when no blocking renderer or GUI texture is enabled, the camera is not in
    /// excludedCameras, some drag's layer is in its culling mask, and any kCameraControl reports
    /// IsFlying() as false. The scan also enables the drags on visible layers and disables the
    /// rest. Example: with a mask of layer 8 only and drags on layers 8 and 9, the first drag is
    /// enabled, the second disabled, and the result is true.
    /// </summary>
    public virtual bool CheckAvailability(Camera camObj) //helper that determines whether an area is dragdroppable or not
    {
        foreach (Renderer r in renderersToTerminate)
        {
            if (r.enabled == true)
            {
                return false;
            }
        }
        foreach (GUITexture gt in guiTexturesToTerminate)
        {
            if (gt.enabled == true)
            {
                return false;
            }
        }
        bool b = false;
        int camMask = camObj.cullingMask;
        kCameraControl kCam = camObj.GetComponent<kCameraControl>();
        bool isExcluded = true;
        foreach (Camera c in excludedCameras)
        {
            if (camObj == c)
            {
                isExcluded = false;
            }
        }
        if (isExcluded)
        {
            foreach (DragComponent availableObject in drags)
            {
                availableObject.enabled = false;
                if (kUtils.IsLayerInLayerMask(availableObject.gameObject.layer, camMask))
                {
                    b = true;
                    availableObject.enabled = true;
                }
            }
        }
        if (kCam)
        {
            return (b && !kCam.IsFlying()); //handles flying problems
        }
        else
        {
            return b;
        }
    }

    /// <summary>
    /// With on, every managed camera clears to bgColor as a solid colour; with off, the saved flags
    /// and colours return. An active k.anaglyph is switched off first, and the next Update turns it
    /// back on.
    /// </summary>
    public virtual void SwitchCameraBackground(bool on) // ghost mode
    {
        if (k.anaglyph.activated)
        {
            k.anaglyph.activated = false;
            this.anaglyphDirty = true;
        }
        if (on)
        {
            for (int i = 0; i < k.cameraManager.cameras.Length; i += 1)
            {
                k.cameraManager.cameras[i].GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;
                k.cameraManager.cameras[i].GetComponent<Camera>().backgroundColor = bgColor;
            }
        }
        else
        {
            // Cameras added after Start have no saved values, so their current settings are
            // appended first. For example, with three saved and four cameras now, the fourth keeps
            // the settings it has at this moment.
            for (int j = 0; j < k.cameraManager.cameras.Length; j += 1) //when a new camera is added - prohibt error
            {
                if (j >= this.tempFlags.Length)
                {
                    this.tempFlags = kUtils.ConcatArrays(tempFlags, new CameraClearFlags[] { k.cameraManager.cameras[j].GetComponent<Camera>().clearFlags });
                }
                if (j >= this.tempBGColor.Length)
                {
                    this.tempBGColor = kUtils.ConcatArrays(tempBGColor, new Color[] { k.cameraManager.cameras[j].GetComponent<Camera>().backgroundColor });
                }
            }
            for (int i = 0; i < k.cameraManager.cameras.Length; i += 1)
            {
                k.cameraManager.cameras[i].GetComponent<Camera>().clearFlags = this.tempFlags[i];
                k.cameraManager.cameras[i].GetComponent<Camera>().backgroundColor = this.tempBGColor[i];
            }
        }
    }

    /// <summary>
    /// Toggles the mode with a fade, but only when the state is not hidden and the mode is
    /// available or forced; returns whether it toggled.
    /// </summary>
    public static bool SetDragDropEnabled()
    {
        if (dragDropState != DragDropState.hidden)
        {
            if (isDragDropAvailable || forceEnabled)
            {
                isImmediate = false;
                isDragDropActive = !isDragDropActive;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the mode explicitly; while hidden, only turning it off is accepted. Examples: hidden
    /// with s false is accepted; disabled, unavailable and not forced with s true is rejected.
    /// </summary>
    public static bool SetDragDropEnabled(bool s, bool imm)
    {
        if ((isDragDropAvailable || forceEnabled) && (dragDropState != DragDropState.hidden) || (dragDropState == DragDropState.hidden && s == false))
        {
            isImmediate = imm;
            isDragDropActive = s;
            return true;
        }
        return false;
    }

    public virtual void GetDragDropInformation()
    {
        // Sends the whole state through k.events as an object array ending in null.
        k.events.BroadcastMsg(kService.self.gameObject, "OnDragDropInformation", new System.Object[] { isDragDropActive, isDragDropAvailable, isImmediate, dragDropState, forceEnabled, isFading, null });
    }

    public virtual void GetDragDropAvailable()
    {
        k.events.BroadcastMsg(kService.self.gameObject, "OnDragDropAvailable", new System.Object[] { CheckAvailability(), null });
    }

    /// <summary>
    /// The first element must be a Camera or a kCameraControl; any other type, or a destroyed
    /// object, sends nothing.
    /// </summary>
    public virtual void GetDragDropAvailableOnCamera(System.Object[] _params)
    {
        if (_params[0] is Camera)
        {
            Camera camObj = (_params[0] as Camera);
            if (camObj)
            {
                k.events.BroadcastMsg(kService.self.gameObject, "OnDragDropAvailableOnCamera", new System.Object[] { CheckAvailability(camObj), null });
            }
        }
        else if (_params[0] is kCameraControl)
        {
            kCameraControl camC = (_params[0] as kCameraControl);
            if (camC)
            {
                k.events.BroadcastMsg(kService.self.gameObject, "OnDragDropAvailableOnCamera", new System.Object[] { CheckAvailability(camC), null });
            }
        }
    }

    /// <summary>
    /// Element 0 is the requested mode and element 1 the immediate flag. Both go through
    /// Convert.ToBoolean, so strings such as "true" also work.
    /// </summary>
    public virtual void SetDragDropEnabled(System.Object[] _params)
    {
        bool _imm = System.Convert.ToBoolean(_params[1]);
        bool _bool = System.Convert.ToBoolean(_params[0]);
        SetDragDropEnabled(_bool, _imm);
    }
}
